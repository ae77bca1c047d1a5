/*
 * Drives the built configuration tool by its switches on a fresh Machine for each test. Results
 * are checked through the files in the color directory, the registry, task files, the loader's
 * recorded commands and AICCProfileManager queries. Most tests first run "/I" and need its exit
 * code 0 before anything else is checked. They then change the panel's EDID, the device list or
 * the user State value and run the tool or the user agent again. Exit codes are compared with
 * ICCProfileUpdateStatus values, and profile states with ProfileStatus values.
 */
extern alias component;
using System;
using System.Buffers.Binary;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using component::AICCCoreComponent;
using DalreNo.AICC_Install.Helper;
using DalreNo.Common;
using Microsoft.Win32;
using Xunit;

namespace DalreNo.Tests
{
    /// <summary>
    /// The configuration tool run as a program on a fresh stand-in machine, one job a test.
    /// </summary>
    public class ConfigurationToolTests
    {

        [Fact]
        public async Task InstallBuildsSetsAndRecordsTheAdaptiveProfiles()
        {
            // The registry and the task files live under the machine's home, which Dispose
            // deletes, so one test's values do not reach the next.
            using (Machine machine = new Machine())
            {
                Assert.Equal(0, machine.Tool("/I"));

                // The SDR adaptive profile must carry an MHC2 tag and the panel's primaries. Red x
                // = X/(X+Y+Z) of the first colorant row must be 0.640, and green y = Y/(X+Y+Z) of
                // the second row must be 0.600, to three decimals.
                ICC_Binary2String sdr = new ICC_Binary2String(File.ReadAllBytes(Machine.ColorDirectory + Panel.SdrAdaptive));
                Assert.Contains("MHC2", sdr.TagSignature());
                float[,] xyz = sdr.nCIEXYZ_XYZ();
                Assert.Equal(0.640, xyz[0, 0] / (xyz[0, 0] + xyz[0, 1] + xyz[0, 2]), 3);
                Assert.Equal(0.600, xyz[1, 1] / (xyz[1, 0] + xyz[1, 1] + xyz[1, 2]), 3);
                Assert.StartsWith("AICCP ", new ICCDataToString { bs = sdr.bs }.dmdd());
                // Tag-table entries start at byte 132 and are 12 bytes each (signature, offset,
                // size), so the size of tag i sits at 132 + 12*i + 8.
                int dmdd = Array.IndexOf(sdr.TagSignature(), "dmdd");
                int offset = (int)sdr.TagOffset()[dmdd];
                int size = BinaryPrimitives.ReadInt32BigEndian(sdr.bs.AsSpan(132 + 12 * dmdd + 8));
                // The byte at offset+11 is read as the text length. Everything from the end of
                // that text up to the tag's last byte must be zero, and the last byte must be 3.
                // For size 100 and length 20, that is 100 - 13 - 20 = 67 zero bytes, from
                // offset+32 up to offset+99.
                int length = sdr.bs[offset + 11];
                Assert.Equal(new byte[size - 13 - length], sdr.bs[(offset + 12 + length)..(offset + size - 1)]);
                Assert.Equal(3, sdr.bs[offset + size - 1]);
                Assert.True(File.Exists(Machine.ColorDirectory + Panel.HdrAdaptive));

                AICCProfileManager manager = new AICCProfileManager();
                // Type 1 goes with the SDR files and type 2 with the HDR files. For each, the
                // adaptive profile is set in both scopes, and the base profile, queried the other
                // way round, reports ProfileReset in the system scope.
                foreach ((string adaptive, string baseProfile, int type) in new[] { (Panel.SdrAdaptive, Panel.SdrBase, 1), (Panel.HdrAdaptive, Panel.HdrBase, 2) })
                {
                    Assert.Equal((int)ProfileStatus.ProfileSet, await manager.GetUserProfileState(adaptive, baseProfile, type));
                    Assert.Equal((int)ProfileStatus.ProfileSet, await manager.GetSystemProfileState(adaptive, baseProfile, type));
                    Assert.Equal((int)ProfileStatus.ProfileReset, await manager.GetSystemProfileState(baseProfile, adaptive, type));
                }

                // The install keeps a record key per adaptive profile, holding the type and, under
                // the base file's name, the SHA-256 of the base file's bytes.
                RegistryKey record = Registry.LocalMachine.OpenSubKey(Constants.RegAICCSystemProfiles + @"\AICCP_V1_TPLCD_9B0A_SDR");
                Assert.Equal(1, record.GetValue(Constants.RegKeyProfileType));
                byte[] hash = System.Security.Cryptography.SHA256.HashData(File.ReadAllBytes(Machine.ColorDirectory + Panel.SdrBase));
                Assert.Equal(hash, record.GetValue("TPLCD_9B0A_SDR"));

                // Primaries are stored as UTF-8 "x:y" text; red 0.640/0.330 becomes "0.64:0.33".
                RegistryKey colours = Registry.LocalMachine.OpenSubKey(Constants.RegAICCEDID);
                Assert.Equal("0.64:0.33", Encoding.UTF8.GetString((byte[])colours.GetValue(Constants.RegKeyRedXY)));
                Assert.Equal("0.15:0.06", Encoding.UTF8.GetString((byte[])colours.GetValue(Constants.RegKeyBlueXY)));

                // After the install there is a task file for each of the three jobs: the user
                // agent, the reapply handler and the uninstall.
                foreach (string task in new[] { Constants.AICCUsrAgentTaskName, Constants.AICCReApplyHandlerTaskName, Constants.AICCUninstallTaskName })
                {
                    Assert.True(File.Exists(machine.TaskFile(task)), task);
                }
            }
        }

        [Fact]
        public void InstallRefusesAPanelOutsideTheValidationRanges()
        {
            using (Machine machine = new Machine())
            {
                // Narrowing the red x range to 0.650–0.700 puts the panel's red x of 0.640 below
                // the minimum.
                Registry.LocalMachine.OpenSubKey(Constants.RegColorValidation, true).SetValue("RxMinMax", Encoding.UTF8.GetBytes("0.650:0.700"), RegistryValueKind.Binary);

                // After the rejection, no adaptive file and no system-profiles record key exist.
                Assert.Equal((int)ICCProfileUpdateStatus.IncorrectColorValues, machine.Tool("/I"));
                Assert.False(File.Exists(Machine.ColorDirectory + Panel.SdrAdaptive));
                Assert.Null(Registry.LocalMachine.OpenSubKey(Constants.RegAICCSystemProfiles));
            }
        }

        [Fact]
        public async Task SetSwitchesMakeTheAdaptiveProfileTheDefaultOfTheirScope()
        {
            using (Machine machine = new Machine())
            {
                Assert.Equal(0, machine.Tool("/I"));
                AICCProfileManager manager = new AICCProfileManager();
                // Making the base profile the default in both scopes gives each switch something
                // to replace.
                Assert.True(await manager.SetUserProfile(Panel.SdrBase, 1));
                Assert.True(await manager.SetSystemProfile(Panel.SdrBase, 1));

                // "/SU" brings the adaptive profile back only as the user default. The system
                // default stays the base, so the system query reports ProfileReset until "/SS"
                // runs.
                Assert.Equal(0, machine.Tool("/SU"));
                Assert.Equal((int)ProfileStatus.ProfileSet, await manager.GetUserProfileState(Panel.SdrAdaptive, Panel.SdrBase, 1));
                Assert.Equal((int)ProfileStatus.ProfileReset, await manager.GetSystemProfileState(Panel.SdrAdaptive, Panel.SdrBase, 1));

                Assert.Equal(0, machine.Tool("/SS"));
                Assert.Equal((int)ProfileStatus.ProfileSet, await manager.GetSystemProfileState(Panel.SdrAdaptive, Panel.SdrBase, 1));
            }
        }

        [Fact]
        public async Task ResetAndSetOrAssociateTheSystemProfile()
        {
            using (Machine machine = new Machine())
            {
                Assert.Equal(0, machine.Tool("/I"));
                AICCProfileManager manager = new AICCProfileManager();

                // "/RS" takes the HDR adaptive profile off as system default and leaves the user
                // scope set.
                Assert.Equal(0, machine.Tool("/RS"));
                Assert.Equal((int)ProfileStatus.ProfileReset, await manager.GetSystemProfileState(Panel.HdrAdaptive, Panel.HdrBase, 2));
                Assert.Equal((int)ProfileStatus.ProfileSet, await manager.GetUserProfileState(Panel.HdrAdaptive, Panel.HdrBase, 2));

                // "/SA" makes it the system default again.
                Assert.Equal(0, machine.Tool("/SA"));
                Assert.Equal((int)ProfileStatus.ProfileSet, await manager.GetSystemProfileState(Panel.HdrAdaptive, Panel.HdrBase, 2));

                // "/DP" removes the SDR adaptive profile's associations in both scopes.
                Assert.Equal(0, machine.Tool("/DP"));
                Assert.Equal((int)ProfileStatus.ProfileDisassociated, await manager.GetSystemProfileState(Panel.SdrAdaptive, Panel.SdrBase, 1));
                Assert.Equal((int)ProfileStatus.ProfileDisassociated, await manager.GetUserProfileState(Panel.SdrAdaptive, Panel.SdrBase, 1));

                // After "/DP", "/SA" leaves the SDR adaptive profile ProfileReset in the system
                // scope and still disassociated for the user.
                Assert.Equal(0, machine.Tool("/SA"));
                Assert.Equal((int)ProfileStatus.ProfileReset, await manager.GetSystemProfileState(Panel.SdrAdaptive, Panel.SdrBase, 1));
                Assert.Equal((int)ProfileStatus.ProfileDisassociated, await manager.GetUserProfileState(Panel.SdrAdaptive, Panel.SdrBase, 1));

                // With the panel instance's Driver value emptied, "/RS" exits with
                // ICCProfileUpdateStatus.Fail instead of 0.
                Registry.LocalMachine.OpenSubKey(Panel.InstanceKey, true).SetValue("Driver", "");
                Assert.Equal((int)ICCProfileUpdateStatus.Fail, machine.Tool("/RS"));
            }
        }

        [Fact]
        public void RemoveProfileDeletesTheAdaptiveFiles()
        {
            using (Machine machine = new Machine())
            {
                Assert.Equal(0, machine.Tool("/I"));
                // "/RP" deletes both adaptive files and leaves the base profile in place.
                Assert.Equal(0, machine.Tool("/RP"));
                Assert.False(File.Exists(Machine.ColorDirectory + Panel.SdrAdaptive));
                Assert.False(File.Exists(Machine.ColorDirectory + Panel.HdrAdaptive));
                Assert.True(File.Exists(Machine.ColorDirectory + Panel.SdrBase));
            }
        }

        [Fact]
        public void ReApplyAsksTheLoaderAfterAPanelChangeAndDropsItsTaskWithoutTheDevice()
        {
            using (Machine machine = new Machine())
            {
                Assert.Equal(0, machine.Tool("/I"));
                // With the panel unchanged since the install, "/R" exits 0 and sends the loader no
                // command.
                Assert.Equal(0, machine.Tool("/R"));
                Assert.Null(Panel.LoaderCommands);

                // A high byte of 0xA5 (165) moves red x to 660–663/1024, about 0.645, so the EDID
                // differs from the one installed. "/R" then sends exactly one reapply command.
                Panel.SetRedX(0xA5);
                Assert.Equal(0, machine.Tool("/R"));
                Assert.Equal(new[] { Constants.ReApplyServiceCMD.ToString() }, Panel.LoaderCommands);

                // An empty device list means no display is present. "/R" still exits 0 and deletes
                // the reapply handler's task file.
                machine.Devices = "";
                Assert.Equal(0, machine.Tool("/R"));
                Assert.False(File.Exists(machine.TaskFile(Constants.AICCReApplyHandlerTaskName)));
            }
        }

        [Fact]
        public async Task UserAgentFollowsTheUsersStateUntilItsKeyIsRemoved()
        {
            using (Machine machine = new Machine())
            {
                Assert.Equal(0, machine.Tool("/I"));
                // The system reset done by "/RS" is what the agent is awaited to report with
                // SysProfileResetOrDisassocCMD.
                Assert.Equal(0, machine.Tool("/RS"));
                AICCProfileManager manager = new AICCProfileManager();
                RegistryKey state = Registry.CurrentUser.OpenSubKey(Constants.AICCUserStateRegistryNode, true);
                // The agent is started without waiting. The test steers it through the user State
                // value and ends it by deleting the State key.
                using (Process agent = machine.Start("dotnet", Path.Combine(Machine.RepositoryRoot, "DalreNo", "bin", Machine.Configuration, "net10.0", "DalreNo.dll"), "/usragent"))
                {
                    // The one-second pause after the agent's first loader report comes before the
                    // first State change.
                    await Until(async () => Panel.LoaderCommands is string[] commands && commands.Contains(Constants.SysProfileResetOrDisassocCMD.ToString()));
                    await Task.Delay(1000);
                    // State 0 must lead to the SDR user default being reset, and State 1 to the
                    // HDR adaptive profile being the user default.
                    state.SetValue(Constants.State, 0, RegistryValueKind.DWord);
                    await Until(async () => await manager.GetUserProfileState(Panel.SdrAdaptive, Panel.SdrBase, 1) == (int)ProfileStatus.ProfileReset);

                    state.SetValue(Constants.State, 1, RegistryValueKind.DWord);
                    await Until(async () => await manager.GetUserProfileState(Panel.HdrAdaptive, Panel.HdrBase, 2) == (int)ProfileStatus.ProfileSet);

                    // Deleting the State subkey must end the agent with exit code 0 within 20
                    // seconds.
                    Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Evritra\AICC", true).DeleteSubKey("State");
                    Assert.True(agent.WaitForExit(20000));
                    Assert.Equal(0, agent.ExitCode);
                }
            }
        }

        [Fact]
        public void UserAgentTellsTheLoaderOfAPanelIDChangeOnlyAfterThreeAbsences()
        {
            using (Machine machine = new Machine())
            {
                Assert.Equal(0, machine.Tool("/I"));
                RegistryKey userAgent = Registry.LocalMachine.OpenSubKey(Constants.RegUserAgent);
                machine.Devices = "";
                // With no device present, each "/usragent" run returns PanelIDChanged and raises
                // the absence counter from 1 up to MaxCountDevNodeNotAvailable, without telling
                // the loader.
                for (int absence = 1; absence <= Constants.MaxCountDevNodeNotAvailable; absence++)
                {
                    Assert.Equal((int)ICCProfileUpdateStatus.PanelIDChanged, machine.Tool("/usragent"));
                    Assert.Equal(absence, userAgent.GetValue(Constants.RegKeyDevNodeStateCount));
                }
                Assert.Null(Panel.LoaderCommands);

                // The next absence past that limit is the first to send PanelIDChangeServiceCMD.
                Assert.Equal((int)ICCProfileUpdateStatus.PanelIDChanged, machine.Tool("/usragent"));
                Assert.Equal(new[] { Constants.PanelIDChangeServiceCMD.ToString() }, Panel.LoaderCommands);

                // Null stops WINHOST_DEVICES from being passed, so the default devices return.
                // With the State key deleted, as in the previous test, the run exits 0 and sets
                // the counter back to 0.
                machine.Devices = null;
                Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Evritra\AICC", true).DeleteSubKey("State");
                Assert.Equal(0, machine.Tool("/usragent"));
                Assert.Equal(0, userAgent.GetValue(Constants.RegKeyDevNodeStateCount));
            }
        }

        [Theory]
        [InlineData("/X")]
        [InlineData("/verifyprofile")]
        public void AnUnknownSwitchIsAnInvalidCommandLine(string argument)
        {
            using (Machine machine = new Machine())
            {
                // An unknown switch and a call with no switch both give InvalidCommandLine.
                Assert.Equal((int)ICCProfileUpdateStatus.InvalidCommandLine, machine.Tool(argument));
                Assert.Equal((int)ICCProfileUpdateStatus.InvalidCommandLine, machine.Tool());
            }
        }

        /// <summary>
        /// Polls the condition every 200 ms for at most 100 tries (about 20 seconds), then asserts
        /// it once more, so a condition that never holds fails the test instead of hanging it.
        /// </summary>
        private static async Task Until(Func<Task<bool>> condition)
        {
            for (int attempt = 0; attempt < 100 && !await condition(); attempt++)
            {
                await Task.Delay(200);
            }
            Assert.True(await condition());
        }
    }
}
