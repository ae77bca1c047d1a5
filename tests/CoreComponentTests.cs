/*
 * Calls AICCCore and AICCProfileManager in this process on a fresh Machine, whose registry and
 * task folder this process reaches through the environment variables Machine sets. The profile
 * tests pin down three states. A profile that is associated and is the scope's default for its
 * type reports ProfileSet, one that is associated but not the default reports ProfileReset, and
 * one that is not associated reports ProfileDisassociated. Other tests cover the EDID read, task
 * creation and deletion, and the values WaitForUsrUpdate returns.
 */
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

        [Fact]
        public void EDIDBaseBlockIsThePanelsFirst128Bytes()
        {
            using (new Machine())
            {
                byte[] edid = (byte[])Registry.LocalMachine.OpenSubKey(Panel.DeviceParametersKey).GetValue("EDID");
                // EDIDBaseBlock is exactly the first 128 bytes of the panel's EDID value.
                Assert.Equal(edid[..128], new AICCCore().EDIDBaseBlock);

                // A 127-byte EDID is too short for a base block and gives null.
                Registry.LocalMachine.OpenSubKey(Panel.DeviceParametersKey, true).SetValue("EDID", edid[..127]);
                Assert.Null(new AICCCore().EDIDBaseBlock);
            }
        }

        [Fact]
        public async Task SystemProfileStateFollowsTheAssociations()
        {
            using (new Machine())
            {
                AICCProfileManager manager = new AICCProfileManager();
                // A system default is associated only in the system scope, so the user query stays
                // ProfileDisassociated.
                Assert.True(await manager.SetSystemProfile(Panel.SdrBase, 1));
                Assert.True(await new AICCCore().IsDefaultSysProfile(1, Panel.SdrBase));
                Assert.Equal((int)ProfileStatus.ProfileSet, await manager.GetSystemProfileState(Panel.SdrBase, Panel.HdrBase, 1));
                Assert.Equal((int)ProfileStatus.ProfileDisassociated, await manager.GetUserProfileState(Panel.SdrBase, Panel.HdrBase, 1));

                // A new system default for the same type moves SdrBase to ProfileReset: still
                // associated, no longer the default.
                Assert.True(await manager.SetSystemProfile(Panel.HdrBase, 1));
                Assert.False(await new AICCCore().IsDefaultSysProfile(1, Panel.SdrBase));
                Assert.Equal((int)ProfileStatus.ProfileReset, await manager.GetSystemProfileState(Panel.SdrBase, Panel.HdrBase, 1));

                // Disassociating is what takes SdrBase to ProfileDisassociated.
                Assert.True(await manager.DisAssociateProfile(Panel.SdrBase, 1));
                Assert.Equal((int)ProfileStatus.ProfileDisassociated, await manager.GetSystemProfileState(Panel.SdrBase, Panel.HdrBase, 1));
            }
        }

        [Fact]
        public async Task AssociatingKeepsTheDefaultAndOnlyInstalledProfilesAreTaken()
        {
            using (new Machine())
            {
                AICCProfileManager manager = new AICCProfileManager();
                // A file not present in the color directory cannot be set.
                Assert.False(await manager.SetUserProfile("AICCP_V1_missing.icm", 2));
                Assert.True(await manager.SetUserProfile(Panel.HdrBase, 2));
                // Associating a second profile keeps the existing default, so HdrBase stays Set
                // and SdrBase is Reset. States are per type, so under type 1 HdrBase is
                // disassociated.
                Assert.True(await manager.AssociateUserProfile(Panel.SdrBase, 2));
                Assert.Equal((int)ProfileStatus.ProfileSet, await manager.GetUserProfileState(Panel.HdrBase, Panel.SdrBase, 2));
                Assert.Equal((int)ProfileStatus.ProfileReset, await manager.GetUserProfileState(Panel.SdrBase, Panel.HdrBase, 2));
                Assert.Equal((int)ProfileStatus.ProfileDisassociated, await manager.GetUserProfileState(Panel.HdrBase, Panel.SdrBase, 1));
            }
        }

        [Fact]
        public async Task SettingAllProfilesKeepsOrDropsTheBaseAndUninstallDropsAdaptiveOnes()
        {
            using (new Machine())
            {
                // Copying the base file under the adaptive name puts an adaptive profile in place
                // for the manager.
                File.Copy(Machine.ColorDirectory + Panel.SdrBase, Machine.ColorDirectory + Panel.SdrAdaptive);
                string adaptive = Panel.SdrAdaptive;
                AICCProfileManager manager = new AICCProfileManager();

                // The AssocBase variant sets the adaptive profile for the user and keeps the base
                // associated, but not the default, in the system scope.
                Assert.True(await manager.SetAllProfilesAndAssocBase(adaptive, Panel.SdrBase, 1));
                Assert.Equal((int)ProfileStatus.ProfileSet, await manager.GetUserProfileState(adaptive, Panel.SdrBase, 1));
                Assert.Equal((int)ProfileStatus.ProfileReset, await manager.GetSystemProfileState(Panel.SdrBase, adaptive, 1));

                // With the base made the system default again, VerifyDefaultAndSetProfile puts the
                // adaptive profile back as system default.
                Assert.True(await manager.SetSystemProfile(Panel.SdrBase, 1));
                Assert.True(await manager.VerifyDefaultAndSetProfile(adaptive, Panel.SdrBase, 1));
                Assert.Equal((int)ProfileStatus.ProfileSet, await manager.GetSystemProfileState(adaptive, Panel.SdrBase, 1));

                // The DisAssocBase variant removes the base's system association.
                Assert.True(await manager.SetAllProfilesAndDisAssocBase(adaptive, Panel.SdrBase, 1));
                Assert.Equal((int)ProfileStatus.ProfileDisassociated, await manager.GetSystemProfileState(Panel.SdrBase, adaptive, 1));

                // After the uninstall, the adaptive profile has no user association left.
                Assert.True(await manager.UninstallAllProfiles());
                Assert.Equal((int)ProfileStatus.ProfileDisassociated, await manager.GetUserProfileState(adaptive, Panel.SdrBase, 1));
            }
        }

        [Fact]
        public async Task TasksAreCreatedWithTheirDescriptionAndDeleted()
        {
            using (Machine machine = new Machine())
            {
                AICCCore core = new AICCCore();
                // The task file must hold the description, a logon trigger and the system group
                // id. Deleting returns true once, and false when the task file is already gone.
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

                // WaitForUsrUpdate returns 3 when State becomes 0, 2 when it becomes 1, and 1 when
                // the State key is deleted.
                Task<int> reset = WaitAndThen(core, () => state.SetValue(Constants.State, 0, RegistryValueKind.DWord));
                Assert.Equal(3, await reset);
                Task<int> set = WaitAndThen(core, () => state.SetValue(Constants.State, 1, RegistryValueKind.DWord));
                Assert.Equal(2, await set);
                Task<int> gone = WaitAndThen(core, () => Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Evritra\AICC", true).DeleteSubKey("State"));
                Assert.Equal(1, await gone);
            }
        }

        /// <summary>
        /// Starts WaitForUsrUpdate on a pool thread and waits 500 ms, so the change is made while
        /// the wait is underway. It then returns the wait's result.
        /// </summary>
        private static async Task<int> WaitAndThen(AICCCore core, System.Action change)
        {
            Task<int> wait = Task.Run(async () => await core.WaitForUsrUpdate());
            await Task.Delay(500);
            change();
            return await wait;
        }
    }
}
