/*
 * Drives the program end to end against the CNV camera on port 01. Each test writes user settings,
 * starts the program through App, connects, then works its panes, menus and dialogs as a user
 * would. It then checks pane controls, the status bar, the log or the files written. Clicks that
 * open a modal dialog or message box are started without waiting; the dialog is answered and the
 * click is then ended.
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
    /// <summary>
    /// xUnit runs the tests of one collection one at a time, which they need because they share
    /// App's static program thread and Settings.Default.
    /// </summary>
    [Collection("serial")]
    public class CnvTests : FormTest
    {
        /// <summary>
        /// Used both as the port the program is given and as the text Connect expects after
        /// "Connected on ".
        /// </summary>
        const string Port = "Camera Link 01, CNV camera stand-in";
        public CnvTests()
            : base("none,cnv")
        {
        }

        /// <summary>Starts at the level, with the CNV camera on port 01 chosen, and connects.</summary>
        static App Start(uint level)
        {
            // Settings.Default is shared within the process, and App runs the program's Main in
            // this same process. So these values must be written before new App to be in place
            // when the program starts.
            Settings.Default.Advanced = level;
            Settings.Default.Port = Port;
            Settings.Default.Camera = "CNV";
            App app = new App();
            app.Connect(Port);
            return app;
        }

        /// <summary>
        /// The button opens a modal file dialog, so the click is not waited for. ChooseFile finds
        /// the dialog by title, enters the path and presses Open or Save; EndInvoke then waits
        /// until the click handler has returned.
        /// </summary>
        static void ClickAndChoose(App app, string button, string title, string path)
        {
            IAsyncResult click = app.UserClick(app.Pane<Button>(button), false);
            App.ChooseFile(title, path);
            app.Main.EndInvoke(click);
        }

        [Fact]
        public void AutoConnectFindsTheCameraInItsSecondPass()
        {
            // No Advanced, Port or Camera setting is written here; after Connect reports the port,
            // the window title is expected to name the CNV type.
            using (App app = new App())
            {
                app.Connect(Port);
                Assert.Equal("CNV Camera Controller", app.Do(() => app.Main.Text));
            }
        }

        [Fact]
        public void ConnectsToTheChosenPortAndType()
        {
            // Level 1 is written before start. The port and type are then picked from the Tools
            // and Camera menus by text, with the port item named by the full port string.
            Settings.Default.Advanced = 1;
            using (App app = new App())
            {
                app.Menu("Tools", "Connection", Port);
                app.Menu("Camera", "Type", "CNV");
                app.Connect(Port);
            }
        }

        [Fact]
        public void StatusPaneShowsStatusBuildsSerialAndPartNumber()
        {
            // The Status pane controls are read at level 0 right after connecting, with no
            // category button clicked.
            using (App app = Start(0))
            {
                Assert.Equal("Camera is ready\r\n*No errors", app.Do(() => app.Pane<TextBox>("statusTextBox").Text));
                Assert.Equal("Device 0 Build: 1234", app.Do(() => app.Pane<Label>("xilinxBuildText").Text));
                Assert.Equal("Device 1 Build: 0056", app.Do(() => app.Pane<Label>("latticeBuildText").Text));
                Assert.Equal("Serial Number: 5678", app.Do(() => app.Pane<Label>("serialNumberText").Text));
                Assert.Equal("Part Number: 1234-12-34", app.Do(() => app.Pane<Label>("partNumberText").Text));
            }
        }

        [Fact]
        public void ParametersPaneShowsWhatWasSetWhenOpenedAgain()
        {
            // At level 2, each control is changed as a user would. Reopen goes to Status and back,
            // so the asserts see what the pane loads again rather than what was just set.
            using (App app = Start(2))
            {
                app.Button("imageButton");
                app.UserClick(app.Pane<CheckBox>("agcContrastCheckBox"));
                app.Slide(app.Pane<TrackBar>("agcContrastTrackBar"), 1000);
                app.Slide(app.Pane<TrackBar>("agcBrightnessTrackBar"), -20);
                app.Slide(app.Pane<TrackBar>("exposureTrackBar"), 300);
                app.UserClick(app.Pane<RadioButton>("cameraLinkLowLightButton"));
                app.UserClick(app.Pane<RadioButton>("resolution640Button"));
                app.Slide(app.Pane<TrackBar>("noiseSuppTrackBar"), 5);
                app.UserClick(app.Pane<CheckBox>("noiseSuppCheckBox"));
                app.UserClick(app.Pane<CheckBox>("histogramCheckBox"));
                // Enter sets the text and then raises KeyDown with Return, which is how the
                // plateau value is taken.
                app.Enter(app.Pane<TextBox>("histogramPlateauTextBox"), "77");
                app.UserClick(app.Pane<CheckBox>("gammaCheckBox"));
                app.UserClick(app.Pane<CheckBox>("invertCheckBox"));
                app.Reopen("imageButton");

                // One click on this box is expected to leave it unchecked once the pane is loaded
                // again.
                Assert.False(app.Checked("agcContrastCheckBox"), "agcContrastCheckBox");
                Assert.Equal(1000, app.Value("agcContrastTrackBar"));
                Assert.Equal(-20, app.Value("agcBrightnessTrackBar"));
                Assert.Equal(300, app.Value("exposureTrackBar"));
                Assert.True(app.Checked("cameraLinkLowLightButton"), "cameraLinkLowLightButton");
                Assert.True(app.Checked("resolution640Button"), "resolution640Button");
                Assert.Equal(5, app.Value("noiseSuppTrackBar"));
                Assert.True(app.Checked("noiseSuppCheckBox"), "noiseSuppCheckBox");
                Assert.True(app.Checked("histogramCheckBox"), "histogramCheckBox");
                Assert.Equal("77", app.Do(() => app.Pane<TextBox>("histogramPlateauTextBox").Text));
                Assert.True(app.Checked("gammaCheckBox"), "gammaCheckBox");
                // Invert is checked here with 640 x 480 chosen; the second round checks it again
                // after the binning change.
                Assert.True(app.Checked("invertCheckBox"), "invertCheckBox in 640 x 480");

                // Choosing averaged binning is expected to change the resolution: after Reopen,
                // resolution1280Button is checked though 640 was chosen above.
                app.UserClick(app.Pane<RadioButton>("binningAveragedButton"));
                app.UserClick(app.Pane<CheckBox>("revertCheckBox"));
                app.Reopen("imageButton");

                Assert.True(app.Checked("binningAveragedButton"), "binningAveragedButton");
                Assert.True(app.Checked("resolution1280Button"), "resolution1280Button");
                Assert.True(app.Checked("invertCheckBox"), "invertCheckBox");
                Assert.True(app.Checked("revertCheckBox"), "revertCheckBox");
            }
        }

        [Fact]
        public void ParametersPaneOfAColourCameraShowsItsColourSettings()
        {
            // Written before Start so it is in place when the program starts. With cnvcolor
            // instead of cnv, the pane is expected to lack the resolution group and to hold colour
            // controls.
            Environment.SetEnvironmentVariable("CLALLSERIAL_PORTS", "none,cnvcolor");
            using (App app = Start(2))
            {
                app.Button("imageButton");
                // Parent is null when the group is not on the pane.
                Assert.Null(app.Do(() => app.Pane<GroupBox>("resolutionGroup").Parent));
                app.UserClick(app.Pane<RadioButton>("colorBalanceManualButton"));
                app.UserClick(app.Pane<CheckBox>("colorEnhancementCheckBox"));
                app.Slide(app.Pane<TrackBar>("colorEnhancementTrackBar"), 100);
                app.Reopen("imageButton");

                Assert.True(app.Checked("colorBalanceManualButton"), "colorBalanceManualButton");
                Assert.True(app.Checked("colorEnhancementCheckBox"), "colorEnhancementCheckBox");
                Assert.Equal(100, app.Value("colorEnhancementTrackBar"));
            }
        }

        [Fact]
        public void NucPaneCapturesSavesAndSetsTriggering()
        {
            // Each capture button waits on a message box about the lens cover; AnswerMessageBox
            // presses OK and waits for that click to end.
            using (App app = Start(1))
            {
                app.Button("configButton");
                app.AnswerMessageBox(app.UserClick(app.Pane<Button>("nucCaptureDarkButton"), false), "lens cover is in place");
                app.UserClick(app.Pane<CheckBox>("nucEnableCheckBox"));
                app.UserClick(app.Pane<Button>("nucSaveButton"));
                app.UserClick(app.Pane<CheckBox>("darkCurrentCheckBox"));
                app.AnswerMessageBox(app.UserClick(app.Pane<Button>("darkCurrentButton"), false), "lens cover is in place");
                app.UserClick(app.Pane<Button>("darkCurrentSaveButton"));
                app.UserClick(app.Pane<RadioButton>("triggeringExternalButton"));
                app.Reopen("configButton");

                Assert.Equal("Connected on " + Port, app.Status());
                // The enable box, clicked once, is expected off after reload, while dark current,
                // also clicked once, is expected on.
                Assert.False(app.Checked("nucEnableCheckBox"), "nucEnableCheckBox");
                Assert.True(app.Checked("darkCurrentCheckBox"), "darkCurrentCheckBox");
                Assert.True(app.Checked("triggeringExternalButton"), "triggeringExternalButton");

                // A camera that stops answering while saving is disconnected.
                standIn.Unplug(1);
                // With port 01 unplugged, the save ends in a box with the failure text. Status()
                // then reads "Not Connected" plus a space and an empty port label.
                app.AnswerMessageBox(app.UserClick(app.Pane<Button>("darkCurrentSaveButton"), false), "Dark current save failed");
                Assert.Equal("Not Connected ", app.Status());
                // The port01.unplugged file in standIn.Folder is removed before reconnecting on
                // the same port; the flat field save is then made to fail in the same way.
                File.Delete(Path.Combine(standIn.Folder, "port01.unplugged"));
                app.Connect(Port);
                app.Button("configButton");
                standIn.Unplug(1);
                app.AnswerMessageBox(app.UserClick(app.Pane<Button>("nucSaveButton"), false), "Flat field save failed");
                Assert.Equal("Not Connected ", app.Status());
            }
        }

        [Fact]
        public void TheCommandDialogSendsATypedCommand()
        {
            // The history file sits in the program's start folder and is deleted before and after,
            // so only this run's commands can be in it.
            string history = Path.Combine(Application.StartupPath, "CNV_Camera_Controller_savedcommands.jdt");
            File.Delete(history);
            using (App app = Start(2))
            {
                app.Menu("View", "Command Dialog");
                TextBox text = app.Pane<TextBox>("commandTextBox");
                // Three commands are entered; the box is expected to end holding FD followed by
                // four byte values.
                app.Enter(text, "zz");
                app.Enter(text, "75");
                app.Enter(text, "FD");
                Assert.Equal("FD 12 34 00 56", app.Do(() => text.Text));
                // The same menu item is chosen again before the program ends; the Command window's
                // FormClosed is what has the camera save the history.
                app.Menu("View", "Command Dialog");
            }
            // Read after the using block, once the program has ended; of the three commands
            // entered, only FD is expected in the file.
            Assert.Equal("FD", File.ReadAllText(history));
            File.Delete(history);
        }

        [Fact]
        public void ReprogramRunsThroughItsProgressDialogs()
        {
            // 3000 zero bytes written to standIn.Folder make a reprogram file too short to finish.
            string file = Path.Combine(standIn.Folder, "short.bin");
            File.WriteAllBytes(file, new byte[3000]);
            // Set before start so that the Log window, which LogText reads, records the commands
            // sent.
            Settings.Default.ViewLog = true;
            using (App app = Start(1))
            {
                app.Button("configButton");
                // The IO board button is found by name inside reprogramGroup, not read as a camera
                // field.
                app.UserClick(app.Do(() => app.Pane<GroupBox>("reprogramGroup").Controls["reprogramIOBoardButton"]));
                // Not waited for: the click shows the file dialog and then the error box, and
                // AnswerMessageBox ends it.
                IAsyncResult click = app.UserClick(app.Pane<Button>("reprogramButton"), false);
                App.ChooseFile("Select file for reprogramming", file);
                // The file ends in block 2: the error is shown and nothing is stored.
                app.AnswerMessageBox(click, "Error, ");

                // Progress closes itself when disposed while modal, so none may remain in
                // OpenForms after the job stops.
                Assert.False(app.Do(() => Application.OpenForms.OfType<Progress>().Any()));
                string log = app.LogText();
                // The first command is expected in the log; the second must not have been sent.
                Assert.Contains("Sending command 61 9E 00 00 40 01", log);
                Assert.DoesNotContain("Sending command 61 9E 00 04 00 00", log);
            }
        }

        [Fact]
        public void InitializeReplaysARegisterTable()
        {
            string table = Path.Combine(standIn.Folder, "table.txt");
            // Each line holds six hex bytes ended by a semicolon, with optional text after it.
            // Replaying them is expected to turn on fixed-width triggering and dark current.
            File.WriteAllText(table, "6C 93 20 00 00 00; fixed width triggering\r\n71 8E 00 00 00 82;\r\n");
            using (App app = Start(1))
            {
                app.Button("configButton");
                ClickAndChoose(app, "initializeButton", "Select file for camera initialization", table);
                app.Reopen("configButton");

                Assert.True(app.Checked("triggeringFixedWidthButton"), "triggeringFixedWidthButton");
                Assert.True(app.Checked("darkCurrentCheckBox"), "darkCurrentCheckBox");
            }
        }

        [Fact]
        public void SettingsSaveWritesARegisterTable()
        {
            string dump = Path.Combine(standIn.Folder, "dump.txt");
            using (App app = Start(1))
            {
                app.Button("configButton");
                // The path goes into the save dialog's file name box, and its Save button is
                // pressed.
                ClickAndChoose(app, "settingsDumpButton", "Save settings", dump);
            }

            // Read after the program has ended; the dump must have 95 lines in the same
            // hex-and-semicolon form as the table above, these two among them.
            string[] lines = File.ReadAllLines(dump);
            Assert.Equal(95, lines.Length);
            Assert.Contains("71 8E 00 00 00 02;", lines);
            Assert.Contains("7D 82 12 34 00 56;", lines);
        }
    }
}
