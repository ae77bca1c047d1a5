/*
 * Gives each test its own home under the temp folder and points this process's registry and task
 * calls at it through environment variables. The built programs run through the winhost script
 * with that home. The color directory lies outside the home and is shared by every machine, so the
 * constructor empties it, and tests do not run in parallel. Tool and Agent build a dotnet command
 * for a built DLL and pass it to Run, which launches it through Start.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DalreNo.Tests
{
    /// <summary>
    /// A fresh copy of the stand-in machine (stubs/winhost): this process's registry and task
    /// calls reach it, and the built programs run on it.
    /// </summary>
    internal sealed class Machine : IDisposable
    {
        /// <summary>
        /// Found by walking up from the test output folder to the folder that holds DalreNo.sln.
        /// </summary>
        public static readonly string RepositoryRoot = FindRoot(AppContext.BaseDirectory);
        public static readonly string ColorDirectory = "/spool/drivers/color/";
        /// <summary>
        /// The folder above the target-framework folder. For ".../bin/Debug/net10.0/" this is
        /// "Debug", so the programs run from the same build configuration as the tests.
        /// </summary>
        public static readonly string Configuration = Path.GetFileName(Path.GetDirectoryName(AppContext.BaseDirectory.TrimEnd('/')));

        /// <summary>
        /// A new GUID per machine keeps homes apart; Dispose deletes the home.
        /// </summary>
        public string Home { get; } = Path.Combine(Path.GetTempPath(), "winhost-" + Guid.NewGuid());

        /// <summary>
        /// Set to a list of hardware IDs (";"-separated) to change the devices present.
        /// </summary>
        public string Devices { get; set; }

        public Machine()
        {
            // Removes profiles left by an earlier test; a missing directory counts as empty.
            foreach (string profile in Directory.Exists(ColorDirectory) ? Directory.GetFiles(ColorDirectory) : new string[0])
            {
                File.Delete(profile);
            }
            // A first winhost run with this home, before this process's registry and task
            // variables point into it.
            Run("true");
            Environment.SetEnvironmentVariable("WINHOST_REGISTRY", Path.Combine(Home, "registry"));
            Environment.SetEnvironmentVariable("WINHOST_TASKS", Path.Combine(Home, "tasks"));
            string bin = Path.Combine(RepositoryRoot, "stubs", "bin");
            string path = Environment.GetEnvironmentVariable("PATH");
            // Every Machine runs in the same process, so this check keeps PATH from gaining
            // stubs/bin more than once.
            if (!path.Split(':').Contains(bin))
            {
                Environment.SetEnvironmentVariable("PATH", bin + ":" + path);
            }
        }

        /// <summary>
        /// Strips the leading backslash and turns the remaining backslashes into folders, so "\A\B"
        /// becomes Home/tasks/A/B.
        /// </summary>
        public string TaskFile(string taskName) => Path.Combine(Home, "tasks", taskName.TrimStart('\\').Replace('\\', '/'));

        /// <summary>
        /// Runs the configuration tool; the result is its exit code.
        /// </summary>
        public int Tool(params string[] arguments) => Run(new[] { "dotnet", Program("DalreNo", "DalreNo") }.Concat(arguments).ToArray());

        /// <summary>
        /// Runs the reapply agent; the result is its exit code.
        /// </summary>
        public int Agent() => Run("dotnet", Program("TalteTia", "TalteTia"));

        public Process Start(params string[] command)
        {
            // Output is redirected so Run can drain it. WINHOST_DEVICES is passed only when
            // Devices is set, so null keeps the default devices and "" means none.
            ProcessStartInfo startInfo = new ProcessStartInfo(Path.Combine(RepositoryRoot, "stubs", "winhost")) { RedirectStandardOutput = true, RedirectStandardError = true };
            foreach (string argument in command)
            {
                startInfo.ArgumentList.Add(argument);
            }
            startInfo.Environment["WINHOST_HOME"] = Home;
            if (Devices != null)
            {
                startInfo.Environment["WINHOST_DEVICES"] = Devices;
            }
            return Process.Start(startInfo);
        }

        /// <summary>
        /// Blocks until the command ends and returns its exit code.
        /// </summary>
        public int Run(params string[] command)
        {
            using (Process process = Start(command))
            {
                process.StandardOutput.ReadToEnd();
                process.StandardError.ReadToEnd();
                process.WaitForExit();
                return process.ExitCode;
            }
        }

        public void Dispose()
        {
            Directory.Delete(Home, true);
        }

        private static string Program(string folder, string name) => Path.Combine(RepositoryRoot, folder, "bin", Configuration, "net10.0", name + ".dll");

        /// <summary>
        /// Recurses one folder up until DalreNo.sln is found.
        /// </summary>
        private static string FindRoot(string folder)
        {
            return File.Exists(Path.Combine(folder, "DalreNo.sln")) ? folder : FindRoot(Path.GetDirectoryName(folder.TrimEnd('/')));
        }
    }
}
