/*
 * Runs one installer or updater operation chosen from the command line and exits the process with
 * that operation's ICCProfileUpdateStatus as an integer. Main blocks on MainAsync, which parses
 * the arguments once and dispatches to an AICCInstaller method or to a separate handler. Any
 * exception along the way maps to Fail.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using DalreNo.AICCPCommon;
using DalreNo.Common;

namespace DalreNo
{
    /// <summary>
    /// Undefined is zero, so a default-initialised value means no preference has been chosen.
    /// </summary>
    public enum DefaultProfilePreference
    {
        Undefined = 0,
        AICCPProfile = 1,
        BaseProfile = 2,
    }

    /// <summary>
    /// Console entry point; the process exit code is the ICCProfileUpdateStatus of the operation
    /// that the first argument names, or Fail if that throws.
    /// </summary>
    internal class Program
    {
        static void Main(string[] args)
        {
            int exitCode = (int)ICCProfileUpdateStatus.Fail;
            try
            {
                // GetAwaiter().GetResult() blocks until MainAsync finishes and rethrows its
                // exception directly, not wrapped in an AggregateException.
                exitCode = MainAsync(args).GetAwaiter().GetResult();
            }
            catch (Exception)
            {
                exitCode = (int)ICCProfileUpdateStatus.Fail;
            }

            // Environment.Exit ends the process at once, using the status as the exit code.
            Environment.Exit(exitCode);
        }

        private static async Task<int> MainAsync(string[] args)
        {
            // An operation the parser does not map stays an invalid command line.
            ICCProfileUpdateStatus status = ICCProfileUpdateStatus.InvalidCommandLine;
            try
            {
                // One installer instance serves every installer case. ReApply and UserAgent
                // construct their own handlers instead.
                AICCInstaller installer = new AICCInstaller();
                switch (CMDLineParser.Parse(args))
                {
                    case OperationType.Install:
                        status = await installer.Install();
                        break;
                    case OperationType.ReApply:
                        status = await new AICCReApplyHandler().Handle();
                        break;
                    case OperationType.SetUsrProfile:
                        status = await installer.SetDefaultProfile(WinProfileType.User);
                        break;
                    case OperationType.SetSysProfile:
                        status = await installer.SetDefaultProfile(WinProfileType.System);
                        break;
                    case OperationType.SetOrAssociateSysProfile:
                        status = await installer.VerifyAndUpdateSystemProfile();
                        break;
                    case OperationType.ResetSysProfile:
                        status = await installer.ResetDefaultProfile(WinProfileType.System);
                        break;
                    case OperationType.DisAssociateProfiles:
                        status = await installer.DisassociateProfile();
                        break;
                    case OperationType.RemoveProfile:
                        status = await installer.RemoveProfile();
                        break;
                    case OperationType.UserAgent:
                        // Ctrl+C or Ctrl+Break raises CancelKeyPress, which cancels the token
                        // handed to the updater. The source is disposed only after Handle has
                        // completed.
                        using (CancellationTokenSource cancelSource = new CancellationTokenSource())
                        {
                            Console.CancelKeyPress += (sender, e) => cancelSource.Cancel();
                            status = await new AICCUpdater().Handle(cancelSource.Token);
                        }
                        break;
                }
            }
            catch (Exception)
            {
                // Exceptions from parsing, from constructing the installer or from the chosen
                // operation all become Fail.
                status = ICCProfileUpdateStatus.Fail;
            }

            return (int)status;
        }
    }
}
