/*
 * Tests the SWIR camera panes of the main form against a StandIn that has a SWIR camera on port
 * 00. Covers connecting and disconnecting, the command dialog and its history file, and the
 * status, image, setup and NUC panes. Settings changed before the App starts set the permission
 * level, port and log. Level 1 opens the Tools and Type menus, and level 2 opens the command
 * dialog. Many checks open a pane, change controls as a user would, then reopen it. Each reopened
 * pane must show the values that were set.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Universal_Camera_Controller;
using Xunit;
using Settings = Universal_Camera_Controller.Properties.Settings;

namespace Tests
{
    [Collection("serial")]
    public class SwirTests : FormTest
    {
        const string Port = "Camera Link 00, SWIR camera stand-in";
        static bool OnPane(App app, string group)
        {
            // A pane counts as shown when its named control is a child of the form's Blank host;
            // the check runs on the UI thread through Do.
            Blank blank = App.Field<Blank>(app.Main, "blank");
            Control control = app.Pane<Control>(group);
            return app.Do(() => blank.Controls.Contains(control));
        }

        [Fact]
        public void AutoConnectFindsTheCameraAndOpensTheStatusPane()
        {
            using (App app = new App())
            {
                app.Connect(Port);
                Assert.Equal("SWIR Camera Controller", app.Do(() => app.Main.Text));
                Assert.True(app.Do(() => App.Field<Button>(app.Main, "statusButton").Visible && App.Field<Button>(app.Main, "imageButton").Visible && App.Field<Button>(app.Main, "configButton").Visible));
                Assert.True(OnPane(app, "statusGroup"));
            }
        }

        [Fact]
        public void ConnectsToTheChosenPortAndType()
        {
            // Level 1 shows the Tools and Type menus needed to pick the port and camera type by
            // hand.
            Settings.Default.Advanced = 1;
            using (App app = new App())
            {
                // Connect before a port is chosen shows a message box, answered here. The same
                // happens before a type is chosen, two lines down.
                app.AnswerMessageBox(app.Menu(false, "Camera", "Connect"), "Please select a port.");
                app.Menu("Tools", "Connection", Port);
                app.AnswerMessageBox(app.Menu(false, "Camera", "Connect"), "Please select a camera.");
                app.Menu("Camera", "Type", "SWIR");

                app.Connect(Port);
            }
        }

        [Fact]
        public void DisconnectHidesTheCategories()
        {
            using (App app = new App())
            {
                app.Connect(Port);
                app.Menu("Camera", "Disconnect");

                // After a disconnect the status text ends in a space, unlike the "Not Connected"
                // shown at start.
                Assert.Equal("Not Connected ", app.Status());
                Assert.False(app.Do(() => App.Field<Button>(app.Main, "statusButton").Visible));
                Assert.False(OnPane(app, "statusGroup"));
            }
        }

        [Fact]
        public void ACameraThatStopsAnsweringIsDisconnected()
        {
            using (App app = new App())
            {
                app.Connect(Port);
                // Unplug writes a marker file for port 00 in the StandIn folder. The program
                // should drop the silent camera by itself, so the test polls up to ten seconds for
                // the status.
                standIn.Unplug(0);

                Assert.True(System.Threading.SpinWait.SpinUntil(() => app.Status() == "Not Connected ", 10000));
            }
        }

        [Fact]
        public void TheCommandDialogSendsATypedCommandAndKeepsItsHistory()
        {
            // Level 2 shows the Command Dialog menu item; Auto lets Connect find the camera
            // without a chosen port.
            Settings.Default.Advanced = 2;
            Settings.Default.Port = "Auto";
            // The history file sits in the program's folder and is deleted before and after the
            // test.
            string history = Path.Combine(Application.StartupPath, "SWIR_Camera_Controller_savedcommands.jdt");
            File.Delete(history);
            using (App app = new App())
            {
                app.Connect(Port);
                app.Menu("View", "Command Dialog");
                TextBox text = app.Pane<TextBox>("commandTextBox");
                app.Enter(text, "04");
                // The reply follows the sent command in the same box.
                Assert.Equal("04 27 ", app.Do(() => text.Text));
                app.Enter(text, "");
                // After the empty entry, "4" leaves the box showing the same text as "04" did.
                app.Enter(text, "4");
                Assert.Equal("04 27 ", app.Do(() => text.Text));
                // An EPROM write of the serial number's low byte, 0x2A.
                app.Enter(text, "3A 58 90 E0 90 2A 91");

                app.Menu("View", "Command Dialog");
                // The history is written when the dialog closes, newest first, one command per
                // line; the empty entry is not kept.
                Assert.Equal("3A 58 90 E0 90 2A 91\r\n4\r\n04", File.ReadAllText(history));
                app.Button("statusButton");
                // 42 is the 0x2A written by the typed command, read back when the status pane
                // opens.
                Assert.Equal("Serial Number: 42", app.Do(() => app.Pane<Label>("serialNumberText").Text));
                // Closing the main form also closes the Command dialog, so no form of that name is
                // left open.
                Assert.False(app.Do(() => { app.Main.Close(); return Application.OpenForms["Command"] != null; }));
            }
            File.Delete(history);
        }

        [Fact]
        public void StatusPaneShowsPartAndSerialNumber()
        {
            byte[] eprom = new byte[16];
            // Bytes 6 and 7 give 0x04D2 = 1234 for the part number and bytes 8 to B its letters.
            // Bytes C to E give the serial 0x01162E = 71214, high byte first.
            eprom[0x7] = 0xD2; eprom[0x6] = 0x04;
            eprom[0x8] = (byte)'A'; eprom[0x9] = (byte)'B'; eprom[0xA] = (byte)'C'; eprom[0xB] = (byte)'D';
            eprom[0xE] = 0x2E; eprom[0xD] = 0x16; eprom[0xC] = 0x01;
            standIn.SwirEprom(eprom);
            using (App app = new App())
            {
                app.Connect(Port);
                Assert.Equal("Part Number: 43-0001234-AB-CD", app.Do(() => app.Pane<Label>("partNumberText").Text));
                Assert.Equal("Serial Number: 71214", app.Do(() => app.Pane<Label>("serialNumberText").Text));
            }
        }

        [Fact]
        public void ImagePaneShowsWhatWasSetWhenOpenedAgain()
        {
            using (App app = new App())
            {
                app.Connect(Port);
                app.Button("imageButton");
                // Controls are moved as a user would, so the form's own handlers send the values
                // to the camera.
                app.Slide(app.Pane<TrackBar>("brightnessTrackBar"), -3);
                app.Slide(app.Pane<TrackBar>("contrastTrackBar"), 40);
                app.Slide(app.Pane<TrackBar>("exposureTrackBar"), 10);
                app.Slide(app.Pane<TrackBar>("noiseSuppTrackBar"), 4);
                app.UserClick(app.Pane<RadioButton>("gainLowRadioButton"));
                app.UserClick(app.Pane<RadioButton>("testPatternOnButton"));
                app.UserClick(app.Pane<RadioButton>("zoom2XButton"));
                app.UserClick(app.Pane<CheckBox>("contrastCheckBox"));

                // The checks below hold only if the image pane shows the set values after it is
                // opened again.
                app.Reopen("imageButton");

                Assert.Equal(-3, app.Value("brightnessTrackBar"));
                Assert.Equal(40, app.Value("contrastTrackBar"));
                Assert.True(app.Checked("contrastCheckBox"));
                Assert.Equal(10, app.Value("exposureTrackBar"));
                Assert.Equal(4, app.Value("noiseSuppTrackBar"));
                Assert.True(app.Checked("gainLowRadioButton"));
                Assert.True(app.Checked("testPatternOnButton"));
                Assert.True(app.Checked("zoom2XButton"));

                // A second On keeps the NUC state saved by the first, which Off puts back.
                app.UserClick(app.Pane<RadioButton>("testPatternOffButton"));
                app.UserClick(app.Pane<CheckBox>("brightnessCheckBox"));
                app.UserClick(app.Pane<RadioButton>("testPatternOnButton"));
                app.UserClick(app.Pane<RadioButton>("testPatternOnButton"));
                app.UserClick(app.Pane<RadioButton>("testPatternOffButton"));
                app.Reopen("imageButton");
                Assert.True(app.Checked("brightnessCheckBox"));
            }
        }

        [Fact]
        public void SetupPaneShowsWhatWasSetWhenOpenedAgain()
        {
            // Replaces the port list FormTest set, before the App starts, so the StandIn uses this
            // list instead.
            Environment.SetEnvironmentVariable("CLALLSERIAL_PORTS", "swir15");
            using (App app = new App())
            {
                app.Connect(Port);
                app.Button("configButton");
                Assert.True(OnPane(app, "randomPhaseGroup"));
                // The button's image while its pane is open is kept, and is compared after
                // switching panes to show that the image changes.
                System.Drawing.Image pressed = app.Do(() => App.Field<Button>(app.Main, "configButton").Image);
                app.Button("statusButton");
                Assert.NotSame(pressed, app.Do(() => App.Field<Button>(app.Main, "configButton").Image));
                app.Button("configButton");
                app.UserClick(app.Pane<RadioButton>("coolingOnButton"));
                app.UserClick(app.Pane<RadioButton>("outputNTSCButton"));
                app.UserClick(app.Pane<CheckBox>("readoutInvertCheckBox"));

                app.Reopen("configButton");

                Assert.True(app.Checked("coolingOnButton"));
                Assert.True(app.Checked("outputNTSCButton"));
                Assert.True(app.Checked("readoutInvertCheckBox"));
            }
        }

        [Fact]
        public void NucPaneCapturesBothReferences()
        {
            Settings.Default.Advanced = 1;
            Settings.Default.Port = "Auto";
            // The log window opens at start, so the sent commands are recorded and can be read
            // back.
            Settings.Default.ViewLog = true;
            using (App app = new App())
            {
                app.Connect(Port);
                app.Button("configButton");
                app.Tab("NUC");

                // Each capture asks whether the lens is covered, so the click is not awaited and
                // the box is answered Yes.
                app.AnswerMessageBox(app.UserClick(app.Pane<Button>("nucCaptureDarkButton"), false), "Is the lens covered?", "Yes");
                app.AnswerMessageBox(app.UserClick(app.Pane<Button>("nucCaptureFlashingButton"), false), "Is the lens covered?", "Yes");

                string log = app.LogText();
                // The log records each command as sent and then as succeeded, for both captures.
                Assert.Contains("Sending command 20\r\nCommand 20 succeeded", log);
                Assert.Contains("Sending command 23\r\nCommand 23 succeeded", log);
            }
        }
    }
}
