using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Dcl.Simulation;
using DRAVEVIO.Robotics.Tps.Calibration;
using DRAVEVIO.Robotics.Tps.Windows.Forms;
using Xunit;
using ListView = DRAVEVIO.Robotics.Tps.Windows.Forms.ListView;
using MenuItem = DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem;

namespace DRAVEVIO.Robotics.Tps.Controls.Tests
{
    /// <summary>The data commands of the tool, work object and payload dialogs, through the host dialogs.</summary>
    public class DataCommandTests
    {
        /// <summary>
        /// Data paths of task T_ROB1's MainModule; a name is appended to get one.
        /// </summary>
        private const string Module = "RAPID/T_ROB1/MainModule/";
        /// <summary>
        /// The one value used throughout: written by Change Value and Change Declaration, then
        /// expected unchanged through Copy and Define.
        /// </summary>
        private const string Value = "[TRUE,[[0,0,100],[1,0,0,0]],[1.5,[0,0,40],[1,0,0,0],0,0,0]]";

        [Fact]
        public void DataCommandsCreateChangeCopyDeleteAndDefineToolData()
        {
            using (JogHost host = new JogHost())
            {
                // Row 4 of the view is the tool row, as 5 is the work object and 6 the payload.
                TpsJoggingToolDlg dlg = host.TapRow<TpsJoggingToolDlg>(4);
                ListView list = JogHost.Find<ListView>(dlg, "JogLV");

                // Item 0 is New. With tool0 and tool1 present, the proposed name is tool2.
                dlg.Menu.MenuItems[0].PerformClick();
                TpsCtrlRapidDataAdd add = JogHost.Find<TpsCtrlRapidDataAdd>(dlg);
                Assert.Equal("tool2", add.NameText);
                add.ActionItem.PerformClick();
                Assert.Equal("tooldata", host.Sim.FindData(Module + "tool2").Type);
                Assert.Contains("tool2", Names(list));

                PropertiesRowTests.Tap(list, "tool2");
                Command(dlg, "Change Value...");
                TpsCtrlRapidDataEditValue edit = JogHost.Find<TpsCtrlRapidDataEditValue>(dlg);
                edit.ValueText = Value;
                edit.ActionItem.PerformClick();
                Assert.Equal(Value, host.Sim.FindData(Module + "tool2").Value);

                Command(dlg, "Change Declaration...");
                TpsCtrlRapidDataEditDeclaration declaration = JogHost.Find<TpsCtrlRapidDataEditDeclaration>(dlg);
                // A declaration with another name renames the data: tool2 disappears and gripper
                // takes its place in the list.
                declaration.ValueText = "PERS tooldata gripper := " + Value + ";";
                declaration.ActionItem.PerformClick();
                Assert.Null(host.Sim.FindData(Module + "tool2"));
                Assert.Equal(new[] { "tool0", "tool1", "gripper" }, Names(list));

                PropertiesRowTests.Tap(list, "gripper");
                Command(dlg, "Copy");
                AlphaPad pad = JogHost.Find<AlphaPad>(dlg);
                pad.SelectedText = "gripper2";
                pad.ActionItem.PerformClick();
                Assert.Equal(Value, host.Sim.FindData(Module + "gripper2").Value);
                Assert.Equal("gripper2", list.SelectedItem.Text);
                // The dialog's header label, reached through its non-public LabelItem, must name
                // the new copy.
                Assert.Equal("gripper2", ((Label)typeof(GTPUMasterDialog_Input1).GetProperty("LabelItem", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(dlg)).Text);

                Command(dlg, "Delete");
                // Delete asks first; only the Yes answer removes the data.
                JogHost.Boxes.Single().Answer(DialogResult.Yes);
                Assert.Null(host.Sim.FindData(Module + "gripper2"));
                Assert.Equal(new[] { "tool0", "tool1", "gripper" }, Names(list));

                PropertiesRowTests.Tap(list, "gripper");
                Command(dlg, "Define...");
                TpsCtrlToolCalib define = JogHost.Find<TpsCtrlToolCalib>(dlg);
                Assert.Equal(Value, define.ValueText);
                define.ActionItem.PerformClick();
                // Running the action closes the define control.
                Assert.Null(JogHost.Find<TpsCtrlToolCalib>(dlg));
            }
        }

        /// <summary>
        /// Copy refuses a name that is no RAPID name or already exists; the pad stays open. An empty name passes the
        /// pad and the controller refuses to write it.
        /// </summary>
        [Theory]
        [InlineData("2abc", "The name is not a valid RAPID name.")]
        [InlineData("wobj1", "The name wobj1 is already in use.")]
        [InlineData("", "\"\" is not a valid RAPID name.")]
        public void CopyRefusesAnInvalidOrExistingName(string name, string message)
        {
            using (JogHost host = new JogHost())
            {
                TpsJoggingWobjDlg dlg = host.TapRow<TpsJoggingWobjDlg>(5);
                PropertiesRowTests.Tap(JogHost.Find<ListView>(dlg, "JogLV"), "wobj1");
                int count = host.Sim.Data.Count;
                Command(dlg, "Copy");
                AlphaPad pad = JogHost.Find<AlphaPad>(dlg);
                pad.SelectedText = name;
                pad.ActionItem.PerformClick();

                Assert.Equal(message, JogHost.Boxes.Single().Text);
                // A refused name keeps the pad open. The empty name closes it, because only the
                // controller refuses that one. In every case no data is added.
                Assert.Equal(name.Length > 0, JogHost.Find<AlphaPad>(dlg) == pad);
                Assert.Equal(count, host.Sim.Data.Count);
            }
        }

        [Fact]
        public void BuiltInDataHasTheDataCommandsDisabled()
        {
            using (JogHost host = new JogHost())
            {
                TpsJoggingPayloadDlg dlg = host.TapRow<TpsJoggingPayloadDlg>(6);
                PropertiesRowTests.Tap(JogHost.Find<ListView>(dlg, "JogLV"), "load0");
                MenuItem data = dlg.Menu.MenuItems[1];
                data.PerformClick();
                // All four data commands exist but stay disabled for built-in load0.
                Assert.Equal(4, data.MenuItems.Count);
                Assert.DoesNotContain(data.MenuItems, m => m.Enabled);
            }
        }

        /// <summary>Without the RAPID rights (view level uasview) New and the data commands give the access-denied message.</summary>
        [Theory]
        [InlineData(null)]
        [InlineData("Change Value...")]
        public void WithoutRightsTheCommandsGiveAccessDenied(string command)
        {
            // With no rights, New and the data commands must stop at the message and open no data
            // dialog.
            using (JogHost host = new JogHost(sim => sim.Rights.Clear()))
            {
                TpsJoggingToolDlg dlg = host.TapRow<TpsJoggingToolDlg>(4);
                PropertiesRowTests.Tap(JogHost.Find<ListView>(dlg, "JogLV"), "tool1");
                string before = string.Join("|", host.Sim.Data.Select(d => d.Declaration));
                if (command == null)
                {
                    dlg.Menu.MenuItems[0].PerformClick();
                }
                else
                {
                    Command(dlg, command);
                }

                GTPUMessageBox.Box box = JogHost.Boxes.Single();
                Assert.Equal(new[] { "Access denied", "You do not have the rights to perform this action." }, new[] { box.Caption, box.Text });
                Assert.Null(JogHost.Find<TpsCtrlRapidDataDialog>(dlg));
                // Comparing every declaration proves nothing was written or removed.
                Assert.Equal(before, string.Join("|", host.Sim.Data.Select(d => d.Declaration)));
            }
        }

        /// <summary>Opens the dialog's data menu (its pop-up enables the commands for the selected item) and clicks a command.</summary>
        private static void Command(TpsJoggingDialog dlg, string text)
        {
            // Item 1 is the data menu; clicking it runs the pop-up that enables its commands, so
            // it must come first.
            MenuItem data = dlg.Menu.MenuItems[1];
            data.PerformClick();
            data.MenuItems.First(m => m.Text == text).PerformClick();
            JogHost.Pump();
        }

        private static string[] Names(ListView list)
        {
            return list.Items.Select(i => i.Text).ToArray();
        }
    }
}
