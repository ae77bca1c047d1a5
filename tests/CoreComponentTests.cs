extern alias component;
using System;
using System.IO;
using System.Threading.Tasks;
using component::AICCCoreComponent;
using DalreNo.Common;
using Microsoft.Win32;
using Xunit;

namespace DalreNo.Tests
{
    /// <summary>
    /// The core component through its projection, as the programs call it.
    /// </summary>
    public class CoreComponentTests
    {
        private const string SdrBase = "TPLCD_9B0A_SDR.icm";
        private const string HdrBase = "TPLCD_9B0A_HDR.icm";
        private const string PanelKey = Panel.DeviceParametersKey;

        [Fact]
        public void EDIDBaseBlockIsThePanelsFirst128Bytes()
        {
            using (new Machine())
            {
                byte[] edid = (byte[])Registry.LocalMachine.OpenSubKey(PanelKey).GetValue("EDID");
                Assert.Equal(edid[..128], new AICCCore().EDIDBaseBlock);

                Registry.LocalMachine.OpenSubKey(PanelKey, true).SetValue("EDID", edid[..127]);
                Assert.Null(new AICCCore().EDIDBaseBlock);
            }
        }

        [Fact]
        public async Task SystemProfileStateFollowsTheAssociations()
        {
            using (new Machine())
            {
                AICCProfileManager manager = new AICCProfileManager();
                Assert.True(await manager.SetSystemProfile(SdrBase, 1));
                Assert.True(await new AICCCore().IsDefaultSysProfile(1, SdrBase));
                Assert.Equal((int)ProfileStatus.ProfileSet, await manager.GetSystemProfileState(SdrBase, HdrBase, 1));
                Assert.Equal((int)ProfileStatus.ProfileDisassociated, await manager.GetUserProfileState(SdrBase, HdrBase, 1));

                Assert.True(await manager.SetSystemProfile(HdrBase, 1));
                Assert.False(await new AICCCore().IsDefaultSysProfile(1, SdrBase));
                Assert.Equal((int)ProfileStatus.ProfileReset, await manager.GetSystemProfileState(SdrBase, HdrBase, 1));

                Assert.True(await manager.DisAssociateProfile(SdrBase, 1));
                Assert.Equal((int)ProfileStatus.ProfileDisassociated, await manager.GetSystemProfileState(SdrBase, HdrBase, 1));
            }
        }

        [Fact]
        public async Task AssociatingKeepsTheDefaultAndOnlyInstalledProfilesAreTaken()
        {
            using (new Machine())
            {
                AICCProfileManager manager = new AICCProfileManager();
                Assert.False(await manager.SetUserProfile("AICCP_V1_missing.icm", 2));
                Assert.True(await manager.SetUserProfile(HdrBase, 2));
                Assert.True(await manager.AssociateUserProfile(SdrBase, 2));
                Assert.Equal((int)ProfileStatus.ProfileSet, await manager.GetUserProfileState(HdrBase, SdrBase, 2));
                Assert.Equal((int)ProfileStatus.ProfileReset, await manager.GetUserProfileState(SdrBase, HdrBase, 2));
                Assert.Equal((int)ProfileStatus.ProfileDisassociated, await manager.GetUserProfileState(HdrBase, SdrBase, 1));
            }
        }

        [Fact]
        public async Task SettingAllProfilesKeepsOrDropsTheBaseAndUninstallDropsAdaptiveOnes()
        {
            using (new Machine())
            {
                File.Copy(Machine.ColorDirectory + SdrBase, Machine.ColorDirectory + "AICCP_V1_" + SdrBase);
                string adaptive = "AICCP_V1_" + SdrBase;
                AICCProfileManager manager = new AICCProfileManager();

                Assert.True(await manager.SetAllProfilesAndAssocBase(adaptive, SdrBase, 1));
                Assert.Equal((int)ProfileStatus.ProfileSet, await manager.GetUserProfileState(adaptive, SdrBase, 1));
                Assert.Equal((int)ProfileStatus.ProfileReset, await manager.GetSystemProfileState(SdrBase, adaptive, 1));

                Assert.True(await manager.SetSystemProfile(SdrBase, 1));
                Assert.True(await manager.VerifyDefaultAndSetProfile(adaptive, SdrBase, 1));
                Assert.Equal((int)ProfileStatus.ProfileSet, await manager.GetSystemProfileState(adaptive, SdrBase, 1));

                Assert.True(await manager.SetAllProfilesAndDisAssocBase(adaptive, SdrBase, 1));
                Assert.Equal((int)ProfileStatus.ProfileDisassociated, await manager.GetSystemProfileState(SdrBase, adaptive, 1));

                Assert.True(await manager.UninstallAllProfiles());
                Assert.Equal((int)ProfileStatus.ProfileDisassociated, await manager.GetUserProfileState(adaptive, SdrBase, 1));
            }
        }

        [Fact]
        public async Task TasksAreCreatedWithTheirDescriptionAndDeleted()
        {
            using (Machine machine = new Machine())
            {
                AICCCore core = new AICCCore();
                Assert.True(await core.CreateReApplyAgentTask("TalteTia.exe", "/R"));
                string task = File.ReadAllText(machine.TaskFile(Constants.AICCReApplyHandlerTaskName));
                Assert.Contains(Constants.AICCReApplyHandlerDesc, task);
                Assert.Contains("<LogonTrigger", task);
                Assert.Contains(Constants.WinTaskSystemGroupId, task);

                Assert.True(await core.DeleteTask(Constants.AICCReApplyHandlerTaskName));
                Assert.False(File.Exists(machine.TaskFile(Constants.AICCReApplyHandlerTaskName)));
                Assert.False(await core.DeleteTask(Constants.AICCReApplyHandlerTaskName));
            }
        }

        [Fact]
        public async Task WaitForUsrUpdateAnswersAStateChange()
        {
            using (new Machine())
            {
                AICCCore core = new AICCCore();
                RegistryKey state = Registry.CurrentUser.OpenSubKey(Constants.AICCUserStateRegistryNode, true);

                Task<int> reset = WaitAndThen(core, () => state.SetValue(Constants.State, 0, RegistryValueKind.DWord));
                Assert.Equal(3, await reset);
                Task<int> set = WaitAndThen(core, () => state.SetValue(Constants.State, 1, RegistryValueKind.DWord));
                Assert.Equal(2, await set);
                Task<int> gone = WaitAndThen(core, () => Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Evritra\AICC", true).DeleteSubKey("State"));
                Assert.Equal(1, await gone);
            }
        }

        private static async Task<int> WaitAndThen(AICCCore core, System.Action change)
        {
            Task<int> wait = Task.Run(async () => await core.WaitForUsrUpdate());
            await Task.Delay(500);
            change();
            return await wait;
        }
    }
}
