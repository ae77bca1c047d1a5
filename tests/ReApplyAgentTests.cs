/*
 * Runs the reapply agent after "/I" on a fresh Machine. Each test checks the agent's exit code as
 * a ReApplyStatus and whether the agent sent the loader the reapply command. A changed EDID or a
 * system default other than the adaptive profile leads to a reapply, and a missing adaptive file
 * is reported instead.
 */
extern alias component;
using System;
using System.IO;
using System.Threading.Tasks;
using component::AICCCoreComponent;
using DalreNo.Common;
using Xunit;

namespace DalreNo.Tests
{
    /// <summary>
    /// The reapply agent run as a program on a fresh stand-in machine after the tool's install.
    /// </summary>
    public class ReApplyAgentTests
    {

        [Fact]
        public void TheSamePanelAndDefaultNeedNoReapply()
        {
            using (Machine machine = new Machine())
            {
                Assert.Equal(0, machine.Tool("/I"));
                // Nothing has changed since the install, so the agent reports DisplayNotReplaced
                // and sends no command.
                Assert.Equal((int)ReApplyStatus.DisplayNotReplaced, machine.Agent());
                Assert.Null(Panel.LoaderCommands);
            }
        }

        [Fact]
        public void AReplacedPanelIsReapplied()
        {
            using (Machine machine = new Machine())
            {
                Assert.Equal(0, machine.Tool("/I"));
                // Changing red x makes the EDID differ from the one installed.
                Panel.SetRedX(0xA5);
                Assert.Equal((int)ReApplyStatus.None, machine.Agent());
                Assert.Equal(new[] { Constants.ReApplyServiceCMD.ToString() }, Panel.LoaderCommands);
            }
        }

        [Fact]
        public async Task ALostSystemDefaultIsReapplied()
        {
            using (Machine machine = new Machine())
            {
                Assert.Equal(0, machine.Tool("/I"));
                // Making the base profile the system default replaces the adaptive one that the
                // install set.
                Assert.True(await new AICCProfileManager().SetSystemProfile(Panel.SdrBase, 1));
                Assert.Equal((int)ReApplyStatus.None, machine.Agent());
                Assert.Equal(new[] { Constants.ReApplyServiceCMD.ToString() }, Panel.LoaderCommands);
            }
        }

        [Fact]
        public void NoAdaptiveProfileIsReported()
        {
            using (Machine machine = new Machine())
            {
                Assert.Equal(0, machine.Tool("/I"));
                // With the SDR adaptive file gone, the agent reports NotFoundAICCProfile.
                File.Delete(Machine.ColorDirectory + Panel.SdrAdaptive);
                Assert.Equal((int)ReApplyStatus.NotFoundAICCProfile, machine.Agent());
            }
        }
    }
}
