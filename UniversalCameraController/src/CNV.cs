/*
 * Drives a camera over a serial link through 32-bit registers, and builds the WinForms controls of
 * its Status, Parameters and NUC panes on a host form. Write and Read frame each command with its
 * complement and a 16-bit checksum. Most handlers change a field of a cached register, write the
 * whole register, then call an Update method that reads it back into the controls. SetPane builds
 * and fills a pane and starts a 3-second poll, which ClearPane stops. Reprogramming,
 * initialization from a file and the settings dump run on a BackgroundWorker behind a modal
 * progress dialog, with the poll stopped.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.ComponentModel;
using System.Threading;

namespace Universal_Camera_Controller
{
    /// <summary>
    /// Holds the cached register values of one camera and the controls of the pane on show. Each
    /// Launch method creates its controls anew, so the control fields always point at the last pane
    /// built.
    /// </summary>
    class CNV : Camera
    {
        /// <summary>
        /// Poll timer with a 3000 ms interval, created stopped. SetPane starts it, and ClearPane
        /// and each long job stop it, so the periodic reads in VerifyConnection do not run while
        /// those jobs send their command sequences.
        /// </summary>
        System.Windows.Forms.Timer timer;
        
        #region CameraSync

        /// <summary>
        /// Runs one long job at a time. A new worker is made for each job, and the click handler
        /// disposes it after the job's progress dialog has closed.
        /// </summary>
        private BackgroundWorker bgWorker;
        /// <summary>
        /// Modal dialog shown while a worker runs. StopWork disposes it, which ends the ShowDialog
        /// call in the click handler so that handler's remaining steps run in order.
        /// </summary>
        private Progress progress;
        /// <summary>
        /// Host form given by SetPane. It supplies the log, the connection indicator,
        /// permissionLevel and the control collection the panes are added to. Read and Write check
        /// it for null before logging.
        /// </summary>
        private Blank parentForm;
        /// <summary>
        /// Name of the pane on show, or empty after ClearPane. VerifyConnection, UpdatePanel and
        /// ClearPane choose what to read or remove by this name.
        /// </summary>
        private string currentPane;
        /// <summary>
        /// Besides naming the window, this value names the saved command history file, with its
        /// spaces turned into underscores.
        /// </summary>
        public override string TitleBar { get; set; }
        
        /// <summary>
        /// The timer is set up here but not started. SetPane starts it once a host form and a pane
        /// exist, since OnTimer and the Update methods use both.
        /// </summary>
        public CNV()
        {
            TitleBar = "CNV Camera Controller";
            
            timer = new System.Windows.Forms.Timer();
            timer.Tick += new EventHandler(OnTimer);
            timer.Interval = 3000;
        }

        #region StatusGroupBox
        /// <summary>
        /// Controls of the three panes. They are rebuilt by each Launch method and set from
        /// register reads by the Update methods; controls of groups that are not added to the form
        /// are still created and still updated.
        /// </summary>
        GroupBox statusGroup;
        Label xilinxBuildText;
        Label latticeBuildText;
        Label serialNumberText;
        Label partNumberText;
        TextBox statusTextBox;

        GroupBox noiseSuppGroup;

        GroupBox cameraLinkGroup;
        RadioButton cameraLinkStandardButton;
        RadioButton cameraLinkUpper14Button;
        RadioButton cameraLinkLowLightButton;

        GroupBox resolutionGroup;
        RadioButton resolution640Button;
        RadioButton resolution1280Button;

        GroupBox binningGroup;
        RadioButton binningOffButton;
        RadioButton binningAveragedButton;
        RadioButton binningBrightButton;

        GroupBox exposureGroup;
        Label exposureLabel;
        CheckBox exposureCheckBox;
        TrackBar exposureTrackBar;
        TrackBar noiseSuppTrackBar;
        Label noiseSuppLabel;
        CheckBox noiseSuppCheckBox;
        GroupBox histogramGroup;
        CheckBox histogramCheckBox;
        GroupBox gammaGroup;
        CheckBox gammaCheckBox;
        Label histogramPlateauLabel;
        TextBox histogramPlateauTextBox;

        GroupBox nucGroup;
        Button nucCaptureDarkButton;
        Button nucSaveButton;

        GroupBox orientationGroup;
        CheckBox invertCheckBox;
        CheckBox revertCheckBox;

        ComboBox commandComboBox;
        TextBox commandTextBox;

        GroupBox colorBalanceGroup;
        Label colorBalanceIntervalLabel;
        TextBox colorBalanceIntervalTextBox;
        RadioButton colorBalanceAutoButton;
        RadioButton colorBalanceOffButton;
        RadioButton colorBalanceManualButton;
        Button colorBalanceDoButton;

        GroupBox darkCurrentGroup;
        CheckBox darkCurrentCheckBox;
        Button darkCurrentButton;
        Button darkCurrentSaveButton;
        TextBox darkCurrentScaleTextBox;
        Label darkCurrentScaleLabel;

        CheckBox nucEnableCheckBox;

        Label agcContrastLabel;
        GroupBox agcContrastGroup;
        CheckBox agcContrastCheckBox;
        TrackBar agcContrastTrackBar;
        Label agcBrightnessLabel;
        TrackBar agcBrightnessTrackBar;

        GroupBox colorEnhancementGroup;
        CheckBox colorEnhancementCheckBox;
        TrackBar colorEnhancementTrackBar;
        #endregion

        #region Initialize Group Box

        #region Reprogram

        GroupBox reprogramGroup;
        Button reprogramButton;
        RadioButton reprogramClockBoardButton;
        RadioButton reprogramSensorBoardButton;
        RadioButton reprogramIOBoardButton;
        #endregion

        #region Initialize
        GroupBox initializeGroup;
        Button initializeButton;
        CheckBox ignoreBusyCheckBox;
        #endregion
        #endregion Initialize Group Box

        #region Settings Dump
        GroupBox settingsDumpGroup;
        Button settingsDumpButton;
        #endregion

        GroupBox triggeringGroup;
        RadioButton triggeringInternalButton;
        RadioButton triggeringExternalButton;
        RadioButton triggeringFixedWidthButton;

        /// <summary>
        /// Set while the command dialog is open. OnCloseCommandDialog clears it, so the next
        /// CommandDialog call builds a fresh dialog instead of closing one.
        /// </summary>
        Command commandDlg;

        /// <summary>
        /// The workers open these, and the click handlers dispose them once the progress dialog has
        /// closed, so the files are released even when a worker returns early.
        /// </summary>
        BinaryReader binaryFile;
        Stream fileStream;
        StreamReader readFile;
        StreamWriter writeFile;

        /// <summary>
        /// Cached copies of the camera registers, named by address. Handlers change some bits in a
        /// copy and write the whole value, so every bit they do not touch is sent back as last read
        /// or set. A failed Read leaves the copy unchanged.
        /// </summary>
        UInt32 register06;
        UInt32 register07;
        UInt32 register60;
        UInt32 register6C;
        UInt32 register6D;
        UInt32 register70;
        UInt32 register71;
        UInt32 register73;
        UInt32 register74;
        UInt32 register75;
        UInt32 register76;
        UInt32 register7A;
        UInt32 register7B;
        UInt32 register7D;
        UInt32 register7E;
        /// <summary>
        /// color is set from bit 0 of 0x74 in VerifyConnection and is not cleared anywhere in this
        /// class; it decides which Parameters groups are built and whether 640 x 480 is written.
        /// invert mirrors whether 0x06 holds the larger row value. reprogrammed reports that the
        /// last transfer reached its end.
        /// </summary>
        bool color = false, invert = false, reprogrammed = false;
        /// <summary>
        /// Status byte from the last Write or Read exchange, shared with UpdateStatus. Bit 0 is
        /// shown as busy; while it is set, Write sends nothing and returns -4.
        /// </summary>
        int status;
        /// <summary>
        /// Time of the previous progress report; UpdateProgress measures one block's duration from
        /// it.
        /// </summary>
        DateTime timeNow;

        /// <summary>
        /// Frames a write as eight bytes: the command, its complement, the data big-endian and a
        /// 16-bit checksum. It returns SerialData's negative code on a serial failure, -4 without
        /// sending while the last status was busy, or on success the status with bit 0 cleared, so
        /// any nonzero result means the write did not go through cleanly.
        /// </summary>
        int Write(byte command, UInt32 data)
        {
            byte[] sendbuf = new byte[8];
            sendbuf[0] = command;
            sendbuf[1] = (byte)(~command);
            sendbuf[2] = (byte)(data >> 24);
            sendbuf[3] = (byte)(data >> 16);
            sendbuf[4] = (byte)(data >> 8);
            sendbuf[5] = (byte)(data);
            UInt32 checksum;
            // The checksum is the plain sum of the first six bytes. Example: command 0x75 with
            // data 0x00001000 gives 75 8A 00 00 10 00; the sum is 0x10F, so bytes 6 and 7 are 0x01
            // and 0x0F.
            checksum = (UInt32)sendbuf[0] + sendbuf[1] + sendbuf[2] + sendbuf[3] + sendbuf[4] + sendbuf[5];
            sendbuf[6] = (byte)(checksum >> 8);
            sendbuf[7] = (byte)checksum;

            // This test uses the status left by the previous exchange. Because this early return
            // skips the status update below, writes keep returning -4 until a successful Read
            // brings back a status with bit 0 clear.
            if ((status & 0x1) == 0x1)
            {
                parentForm.ChangeConnectionIndicator(3);
                return -4;
            }

            // Only bytes 0 to 5 are logged; the checksum bytes are left out of every log line in
            // this method.
            if (parentForm != null)
                parentForm.UpdateLog("Sending command " + string.Format("{0:X2}", sendbuf[0]) + " " + string.Format("{0:X2}", sendbuf[1]) + " " + string.Format("{0:X2}", sendbuf[2]) + " " + string.Format("{0:X2}", sendbuf[3]) + " " + string.Format("{0:X2}", sendbuf[4]) + " " + string.Format("{0:X2}", sendbuf[5]));
            // The full 8-byte frame is handed to SerialData.Write; the switch below only logs each
            // return code, and the code itself is passed on to the caller.
            int result = SerialData.Write(sendbuf, 8, 8);
            switch (result)
            {
                case -1:
                    if (parentForm != null)
                        parentForm.UpdateLog("Command " + string.Format("{0:X2}", sendbuf[0]) + " " + string.Format("{0:X2}", sendbuf[1]) + " " + string.Format("{0:X2}", sendbuf[2]) + " " + string.Format("{0:X2}", sendbuf[3]) + " " + string.Format("{0:X2}", sendbuf[4]) + " " + string.Format("{0:X2}", sendbuf[5]) + " failed, write error");
                    break;
                case -2:
                    if (parentForm != null)
                        parentForm.UpdateLog("Command " + string.Format("{0:X2}", sendbuf[0]) + " " + string.Format("{0:X2}", sendbuf[1]) + " " + string.Format("{0:X2}", sendbuf[2]) + " " + string.Format("{0:X2}", sendbuf[3]) + " " + string.Format("{0:X2}", sendbuf[4]) + " " + string.Format("{0:X2}", sendbuf[5]) + " failed, timeout");
                    break;
                case -3:
                    if (parentForm != null)
                        parentForm.UpdateLog("Command " + string.Format("{0:X2}", sendbuf[0]) + " " + string.Format("{0:X2}", sendbuf[1]) + " " + string.Format("{0:X2}", sendbuf[2]) + " " + string.Format("{0:X2}", sendbuf[3]) + " " + string.Format("{0:X2}", sendbuf[4]) + " " + string.Format("{0:X2}", sendbuf[5]) + " failed, read error");
                    break;
                case 0:
                    if (parentForm != null)
                        parentForm.UpdateLog("Command " + string.Format("{0:X2}", sendbuf[0]) + " " + string.Format("{0:X2}", sendbuf[1]) + " " + string.Format("{0:X2}", sendbuf[2]) + " " + string.Format("{0:X2}", sendbuf[3]) + " " + string.Format("{0:X2}", sendbuf[4]) + " " + string.Format("{0:X2}", sendbuf[5]) + " succeeded");
                    break;
                default:
                    if (parentForm != null)
                        parentForm.UpdateLog("Command " + string.Format("{0:X2}", sendbuf[0]) + " " + string.Format("{0:X2}", sendbuf[1]) + " " + string.Format("{0:X2}", sendbuf[2]) + " " + string.Format("{0:X2}", sendbuf[3]) + " " + string.Format("{0:X2}", sendbuf[4]) + " " + string.Format("{0:X2}", sendbuf[5]) + " failed, unknown error");
                    break;
            }
            // The status is taken from byte 1 of the buffer as it stands after the exchange, even
            // when the exchange failed, and it replaces the value Read and UpdateStatus will see
            // next.
            status = sendbuf[1];
            // On success the busy bit is masked off. Example: status 0x01 gives 0, which callers
            // treat as success; status 0x02 gives 2, which ReprogramWorker treats as a failed
            // write.
            if (result == 0)
                result = (int)(status & 0xFFFFFFFE);
            return result;
        }

        /// <summary>
        /// Sends a 4-byte read request: the register with bit 7 set, its complement and a 16-bit
        /// checksum. The same 8-byte buffer is then taken as the reply, byte 1 as the status and
        /// bytes 2 to 5 as the big-endian value. It returns false, leaving data unchanged, on any
        /// serial failure or on any status bit other than bit 0.
        /// </summary>
        bool Read(byte reg, ref UInt32 data)
        {
            byte[] sendbuf = new byte[8];
            sendbuf[0] = (byte)(reg | 0x80);
            sendbuf[1] = (byte)~sendbuf[0];
            UInt32 checksum;
            // Example: register 0x7D becomes 0xFD, its complement is 0x02, and their sum 0xFF
            // makes the checksum bytes 0x00 and 0xFF.
            checksum = (UInt32)sendbuf[0] + sendbuf[1];
            sendbuf[2] = (byte)(checksum >> 8);
            sendbuf[3] = (byte)checksum;
           
            if (parentForm != null)
                 parentForm.UpdateLog("Sending command " + string.Format("{0:X2}", sendbuf[0]) + " " + string.Format("{0:X2}", sendbuf[1]));
            // Only the four request bytes are passed as the length; the code below reads the
            // status and value from bytes 1 to 5 of this same buffer.
            int result = SerialData.Read(sendbuf, 4);
            switch (result)
            {
                case -1:
                    {
                        if (parentForm != null)
                            parentForm.UpdateLog("Command " + string.Format("{0:X2}", sendbuf[0]) + " failed, write error");
                        return false;
                    }
                case -2:
                    {
                        if (parentForm != null)
                            parentForm.UpdateLog("Command " + string.Format("{0:X2}", sendbuf[0]) + " failed, timeout");
                        return false;
                    }
                case -3:
                    {
                        if (parentForm != null)
                            parentForm.UpdateLog("Command " + string.Format("{0:X2}", sendbuf[0]) + " failed, read error");
                        return false;
                    }
                case 0:
                    {
                        if (parentForm != null)
                            parentForm.UpdateLog("Command " + string.Format("{0:X2}", sendbuf[0]) + " succeeded");
                        break;
                    }
                default:
                    {
                        if (parentForm != null)
                            parentForm.UpdateLog("Command " + string.Format("{0:X2}", sendbuf[0]) + " failed, unknown error");
                        return false;
                    }
            }
            
            // The busy bit alone still counts as a good read; any other status bit fails the read
            // before the connection indicator or the data are touched.
            status = sendbuf[1];
            if ((status & 0xFFFFFFFE) != 0x00000000)
                return false;
            
            if (parentForm != null)
            {
                // Indicator state 2 is used when the busy bit is set and 1 when it is clear; Write
                // uses 3 when it refuses to send.
                if ((status & 0x1) == 0x1)
                    parentForm.ChangeConnectionIndicator(2);
                else
                    parentForm.ChangeConnectionIndicator(1);
            }

            if (parentForm != null)
                parentForm.UpdateLog("Received " + string.Format("{0:X2}", sendbuf[0]) + " " + string.Format("{0:X2}", sendbuf[1]) + " " + string.Format("{0:X2}", sendbuf[2]) + " " + string.Format("{0:X2}", sendbuf[3]) + " " + string.Format("{0:X2}", sendbuf[4]) + " " + string.Format("{0:X2}", sendbuf[5]));
            // Bytes 2 to 5 are assembled most significant first. Example: 12 34 56 78 in those
            // positions give 0x12345678.
            data = ((UInt32)sendbuf[2] << 24) + ((UInt32)sendbuf[3] << 16) + ((UInt32)sendbuf[4] << 8) + sendbuf[5];
            return true;
        }

        #endregion

        #region CommandDialogControls

        /// <summary>
        /// Toggles the command dialog. The first call builds it, loads the history box from the
        /// saved file and shows it without blocking; a call while it is open closes it instead.
        /// </summary>
        public override void CommandDialog()
        {
            if (commandDlg == null)
            {
                commandDlg = new Command(this);

                commandComboBox = new ComboBox();
                commandComboBox.Location = new Point(12, 50);
                commandComboBox.Name = "commandComboBox";
                commandComboBox.Size = new System.Drawing.Size(251, 28);
                commandComboBox.TabIndex = 1;
                commandComboBox.DropDownClosed += new EventHandler(commandComboBox_DropDownClosed);
                try
                {
                    // The file sits in the application's startup folder and is named from
                    // TitleBar, giving CNV_Camera_Controller_savedcommands.jdt here. A missing
                    // file, or an empty one that makes setting SelectedIndex throw, is absorbed by
                    // the empty catch and the history starts empty.
                    string savedCommandPath = Application.StartupPath + "\\" + TitleBar.Replace(" ", "_") + "_savedcommands.jdt";
                    StreamReader savedFile = new StreamReader(savedCommandPath);
                    string line;

                    while (!savedFile.EndOfStream)
                    {
                        line = savedFile.ReadLine();
                        commandComboBox.Items.Add(line);
                    }

                    savedFile.Close();
                    // The first entry is the most recent command, since SendCommand inserts each
                    // sent command at index 0.
                    commandComboBox.SelectedIndex = 0;
                }
                catch
                {
                }
                
                // Typed commands are entered here; the Return key sends them through SendCommand.
                commandTextBox = new TextBox();
                commandTextBox.Location = new Point(12, 12);
                commandTextBox.Name = "commandTextBox";
                commandTextBox.Size = new System.Drawing.Size(251, 28);
                commandTextBox.TabIndex = 0;
                commandTextBox.KeyDown += new KeyEventHandler(commandTextBox_Enter);
                
                commandDlg.Controls.Add(commandComboBox);
                commandDlg.Controls.Add(commandTextBox);
                commandDlg.Show();
            }
            else
            {
                commandDlg.Close();
            }
        }

        //used to save the contents of the command history combobox
        public override void OnCloseCommandDialog()
        {
            // Writes each history entry on its own line, separated by CRLF with none after the
            // last, so CommandDialog reads back exactly the same entries. Any file error is
            // swallowed.
            try
            {
                string savedCommandPath = Application.StartupPath + "\\" + TitleBar.Replace(" ", "_") + "_savedcommands.jdt";

                StreamWriter savedFile = new StreamWriter(savedCommandPath);
                
                for (int numCommands = commandComboBox.Items.Count, index = 0; index < numCommands; index++)
                {
                    // Each entry is reached by selecting it, so after the loop the selection rests
                    // on the last entry.
                    commandComboBox.SelectedIndex = index;
                    savedFile.Write(commandComboBox.SelectedItem);
                    if (index < numCommands - 1)
                        savedFile.Write("\r\n");
                }

                savedFile.Close();
            }
            catch
            {
            }

            // Clearing the reference makes the next CommandDialog call build a new dialog rather
            // than close this one.
            commandDlg = null;
        }

        /// <summary>
        /// Picking a history entry copies it into the text box and sends it at once; SendCommand
        /// then moves it to the top of the list.
        /// </summary>
        private void commandComboBox_DropDownClosed(object sender, EventArgs e)
        {
            // With an empty history there is nothing to send.
            if (commandComboBox.Items.Count > 0)
            {
                commandTextBox.Text = commandComboBox.SelectedItem.ToString();
                SendCommand();
            }
        }

        /// <summary>
        /// Only the Return key sends; all other keys are left to the text box.
        /// </summary>
        private void commandTextBox_Enter(object sender, KeyEventArgs e) 
        {
            if (e.KeyCode == Keys.Return)
            {
                SendCommand();
            }
        }

        /// <summary>
        /// Parses the text box as hex with spaces removed: the first two digits are the command,
        /// the rest are the data for a write. Example: "75 0000 1000" sends command 0x75 with data
        /// 0x00001000. A command with bit 7 set is a read, and the text box is replaced with the
        /// command and the four data bytes read back. Text that is not valid hex sends nothing.
        /// </summary>
        private void SendCommand()
        {
            string hexText = commandTextBox.Text;
            string typedText = hexText;
            // Spaces are removed before splitting, so 'F5 00' and 'F500' parse the same way.
            hexText = hexText.Replace(" ", "");
            string commandText;

            // The first two characters are the command; text of one or two characters is taken
            // whole as the command.
            if (hexText.Length > 2)
                commandText = hexText.Remove(2);
            else
                commandText = hexText;
            byte command = 0;
            UInt32 data = 0;

            if (!byte.TryParse(commandText, System.Globalization.NumberStyles.HexNumber, null, out command))
                return;

            // Read sets bit 7 itself, so this test only decides the direction; any digits typed
            // after a read command are ignored.
            if ((command & 0x80) == 0x80)
            {
                Read(command, ref data);
                // If the read fails, data keeps its initial 0 and the box shows four zero bytes.
                // Example: command 0xFD returning 0x01020304 shows 'FD 01 02 03 04'.
                commandTextBox.Text = string.Format("{0:X2} {1:X2} {2:X2} {3:X2} {4:X2}", command, (data & 0xFF000000) >> 24, (data & 0xFF0000) >> 16, (data & 0xFF00) >> 8, data & 0xFF);
            }
            else
            {
                // For a write, the data part must be 1 to 8 hex digits; an empty remainder or more
                // than 32 bits sends nothing.
                string dataText = hexText.Substring(commandText.Length);
                if (!UInt32.TryParse(dataText, System.Globalization.NumberStyles.HexNumber, null, out data))
                    return;
                Write(command, data);
            }

            // The history keeps the text as typed, spaces included. An exact duplicate is removed
            // first, so resending an entry moves it to the top instead of adding a copy. Text that
            // failed to parse has already returned and is not recorded.
            int index = commandComboBox.FindStringExact(typedText);
            if (index >= 0)
                commandComboBox.Items.RemoveAt(index);
            commandComboBox.Items.Insert(0, typedText);
            commandComboBox.SelectedIndex = 0;
        }
        #endregion

        /// <summary>
        /// The timer is stopped while the check runs and restarted only if it passes. After a
        /// failed check it stays stopped and the host form is told the connection is lost.
        /// </summary>
        void OnTimer(object sender, EventArgs e)
        {
            timer.Stop();
            if (!VerifyConnection())
            {
                parentForm.LostConnection();
                timer.Stop();
                return;
            }

            timer.Start();
        }

        /// <summary>
        /// Above permission level 1 no reads are made and the camera is taken as present. Otherwise
        /// 0x7D must read and be nonzero, and then the color flag is updated and settings in
        /// automatic mode are re-read for the pane on show.
        /// </summary>
        public override bool VerifyConnection()
        {
            if ((parentForm != null) && (parentForm.permissionLevel > 1))
                return true;
            
            // A failed read of 0x7D, the register whose halves the build-number methods show,
            // counts as a lost camera.
            if (!Read(0x7D, ref register7D))
                return false;
            
            // A successful read of zero is treated the same as a failed one.
            if (register7D == 0)
                return false;

            // A failed read leaves register74 as it was, so color keeps its earlier value.
            // LaunchParameters reads color when it builds the pane, so the value at that moment
            // decides the layout.
            Read(0x74, ref register74);
            if ((register74 & 0x00000001) == 0x00000001)
                color = true;                

            // Only groups whose Automatic box is checked are re-read on each tick; manual settings
            // are read when the pane is filled or after the user changes them.
            if (currentPane == "Parameters")
            {
                if (agcContrastCheckBox.Checked)
                    UpdateAgc();
                if (exposureCheckBox.Checked)
                    UpdateExposure();
                if (noiseSuppCheckBox.Checked)
                    UpdateNoiseSuppression();
            }
            // The dark current scale is re-read on each tick only at permission level 1: at level
            // 0 its group is not built, and above level 1 this method has already returned.
            if ((currentPane == "NUC") && (parentForm.permissionLevel > 0))
                UpdateDarkCurrent();

            return true;
        }

        #region Panes

        /// <summary>
        /// Returns the count 1 whatever array is passed, and writes the tab name only into an array
        /// of exactly one slot; the image and config tab methods below follow the same rule.
        /// </summary>
        public override int GetStatusTabs(string[] statusTabs)
        {
            if (statusTabs.GetLength(0) == 1)
            {
                statusTabs[0] = "Status";
            }

            return 1;
        }

        public override int GetImageTabs(string[] imageTabs)
        {
            if (imageTabs.GetLength(0) == 1)
            {
                imageTabs[0] = "Parameters";
            }

            return 1;
        }

        public override int GetConfigTabs(string[] configTabs)
        {
            if (configTabs.GetLength(0) == 1)
            {
                configTabs[0] = "NUC";
            }

            return 1;
        }


        /// <summary>
        /// parentForm must be set before the Launch methods run, since they add their groups to it
        /// and test its permissionLevel. A title not in the switch builds no controls, but the
        /// panel update and the poll still run.
        /// </summary>
        public override void SetPane(string title, Blank newForm)
        {
            parentForm = newForm;
            currentPane = title;

            switch (title)
            {
                case "Status":
                    currentPane = "Status";
                    LaunchStatus();
                    break;
                case "Processing":
                    currentPane = "Processing";
                    LaunchProcessing();
                    break;
                case "Parameters":
                    currentPane = "Parameters";
                    LaunchParameters();
                    break;
                case "NUC":
                    currentPane = "NUC";
                    LaunchNUC();
                    break;
            }
            
            // The camera is read into the new controls before the poll starts, so the first tick
            // refreshes controls that already match the camera.
            UpdatePanel();
            timer.Start();
        }

        /// <summary>
        /// Removes the groups the current pane may have added. Removing a group that was never
        /// added, such as resolutionGroup on a colour camera, leaves the collection unchanged. The
        /// fields keep the old controls until the next Launch replaces them.
        /// </summary>
        public override void ClearPane()
        {
            timer.Stop();

            if (currentPane == "Status")
            {
                parentForm.Controls.Remove(statusGroup);
            }
            else if (currentPane == "Parameters")
            {
                parentForm.Controls.Remove(agcContrastGroup);
                parentForm.Controls.Remove(exposureGroup);
                parentForm.Controls.Remove(cameraLinkGroup);
                parentForm.Controls.Remove(resolutionGroup);
                parentForm.Controls.Remove(binningGroup);
                parentForm.Controls.Remove(orientationGroup);
                parentForm.Controls.Remove(noiseSuppGroup);
                parentForm.Controls.Remove(histogramGroup);
                parentForm.Controls.Remove(gammaGroup);
                parentForm.Controls.Remove(colorBalanceGroup);
                parentForm.Controls.Remove(colorEnhancementGroup);
            }
            else if (currentPane == "Processing")
            {
            }
            else if (currentPane == "NUC")
            {
                parentForm.Controls.Remove(nucGroup);
                parentForm.Controls.Remove(darkCurrentGroup);
                parentForm.Controls.Remove(reprogramGroup);
                parentForm.Controls.Remove(initializeGroup);
                parentForm.Controls.Remove(settingsDumpGroup);
                parentForm.Controls.Remove(triggeringGroup);
            }

            // An empty pane name turns off VerifyConnection's per-pane refreshes until the next
            // SetPane.
            currentPane = "";
        }
        #endregion

        /// <summary>
        /// Builds the status group. The labels are only placeholders until UpdatePanel fills in the
        /// status text, the two build numbers, the serial number and the part number.
        /// </summary>
        private void LaunchStatus()
        {
            this.statusGroup = new System.Windows.Forms.GroupBox();
            this.xilinxBuildText = new System.Windows.Forms.Label();
            this.latticeBuildText = new System.Windows.Forms.Label();
            this.serialNumberText = new System.Windows.Forms.Label();
            this.partNumberText = new System.Windows.Forms.Label();
            this.statusTextBox = new System.Windows.Forms.TextBox();
            this.statusGroup.AutoSize = true;
            this.statusGroup.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.statusGroup.BackColor = System.Drawing.Color.WhiteSmoke;
            this.statusGroup.Controls.Add(this.statusTextBox);
            this.statusGroup.Controls.Add(this.xilinxBuildText);
            this.statusGroup.Controls.Add(this.latticeBuildText);
            this.statusGroup.Controls.Add(this.serialNumberText);
            this.statusGroup.Controls.Add(this.partNumberText);
            this.statusGroup.ForeColor = System.Drawing.Color.Black;
            this.statusGroup.Location = new System.Drawing.Point(12, 12);
            this.statusGroup.Name = "statusGroup";
            this.statusGroup.Size = new System.Drawing.Size(85, 81);
            this.statusGroup.TabIndex = 0;
            this.statusGroup.TabStop = false;
            this.statusGroup.Text = "Camera Status";
            // The status box sits at x=150, beyond the group's initial width of 85; AutoSize with
            // GrowAndShrink lets the group size itself to its children.
            this.statusTextBox.Location = new System.Drawing.Point(150, 12);
            this.statusTextBox.Name = "statusTextBox";
            this.statusTextBox.Text = "Status";
            this.statusTextBox.ReadOnly = true;
            this.statusTextBox.Size = new System.Drawing.Size(110, 80);
            this.statusTextBox.Multiline = true;
            this.statusTextBox.TabStop = false;
            this.statusTextBox.WordWrap = true;
            this.serialNumberText.AutoSize = true;
            this.serialNumberText.Location = new System.Drawing.Point(6, 16);
            this.serialNumberText.Name = "serialNumberText";
            this.serialNumberText.Size = new System.Drawing.Size(66, 13);
            this.serialNumberText.TabIndex = 3;
            this.serialNumberText.Text = "Serial Number";
            this.serialNumberText.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.partNumberText.AutoSize = true;
            this.partNumberText.Location = new System.Drawing.Point(6, 34);
            this.partNumberText.Name = "partNumberText";
            this.partNumberText.Size = new System.Drawing.Size(73, 13);
            this.partNumberText.TabIndex = 4;
            this.partNumberText.Text = "Part Number";
            this.partNumberText.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.xilinxBuildText.AutoSize = true;
            this.xilinxBuildText.Location = new System.Drawing.Point(6, 52);
            this.xilinxBuildText.Name = "xilinxBuildText";
            this.xilinxBuildText.Size = new System.Drawing.Size(66, 13);
            this.xilinxBuildText.TabIndex = 3;
            this.xilinxBuildText.Text = "Xilinx Build Number";
            this.xilinxBuildText.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.latticeBuildText.AutoSize = true;
            this.latticeBuildText.Location = new System.Drawing.Point(6, 70);
            this.latticeBuildText.Name = "latticeBuildText";
            this.latticeBuildText.Size = new System.Drawing.Size(73, 13);
            this.latticeBuildText.TabIndex = 4;
            this.latticeBuildText.Text = "Lattice Build Number";
            this.latticeBuildText.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            
            parentForm.Controls.Add(statusGroup);
        }

        /// <summary>
        /// Builds the Parameters groups stacked down the form. Resolution and binning are built
        /// only for monochrome cameras; orientation, gamma and colour enhancement only above
        /// permission level 1; colour balance only for colour cameras at that level. Every group's
        /// position comes from the running top value.
        /// </summary>
        private void LaunchParameters()
        {
            this.agcContrastGroup = new System.Windows.Forms.GroupBox();
            this.agcContrastLabel = new System.Windows.Forms.Label();
            this.agcContrastCheckBox = new System.Windows.Forms.CheckBox();
            this.agcContrastTrackBar = new System.Windows.Forms.TrackBar();
            this.agcBrightnessLabel = new System.Windows.Forms.Label();
            this.agcBrightnessTrackBar = new System.Windows.Forms.TrackBar();
            this.exposureGroup = new System.Windows.Forms.GroupBox();
            this.exposureLabel = new System.Windows.Forms.Label();
            this.exposureCheckBox = new System.Windows.Forms.CheckBox();
            this.exposureTrackBar = new System.Windows.Forms.TrackBar();
            this.cameraLinkGroup = new System.Windows.Forms.GroupBox();
            this.cameraLinkStandardButton = new System.Windows.Forms.RadioButton();
            this.cameraLinkLowLightButton = new System.Windows.Forms.RadioButton();
            this.cameraLinkUpper14Button = new System.Windows.Forms.RadioButton();
            this.resolutionGroup = new System.Windows.Forms.GroupBox();
            this.resolution640Button = new System.Windows.Forms.RadioButton();
            this.resolution1280Button = new System.Windows.Forms.RadioButton();
            this.binningGroup = new System.Windows.Forms.GroupBox();
            this.binningOffButton = new System.Windows.Forms.RadioButton();
            this.binningAveragedButton = new System.Windows.Forms.RadioButton();
            this.binningBrightButton = new System.Windows.Forms.RadioButton();
            this.noiseSuppGroup = new System.Windows.Forms.GroupBox();
            this.noiseSuppCheckBox = new System.Windows.Forms.CheckBox();
            this.noiseSuppTrackBar = new System.Windows.Forms.TrackBar();
            this.noiseSuppLabel = new System.Windows.Forms.Label();
            this.histogramGroup = new System.Windows.Forms.GroupBox();
            this.histogramCheckBox = new System.Windows.Forms.CheckBox();
            this.histogramPlateauLabel = new System.Windows.Forms.Label();
            this.histogramPlateauTextBox = new System.Windows.Forms.TextBox();
            this.gammaGroup = new System.Windows.Forms.GroupBox();
            this.gammaCheckBox = new System.Windows.Forms.CheckBox();
            this.colorBalanceGroup = new System.Windows.Forms.GroupBox();
            this.colorBalanceIntervalLabel = new System.Windows.Forms.Label();
            this.colorBalanceIntervalTextBox = new System.Windows.Forms.TextBox();
            this.colorBalanceAutoButton = new System.Windows.Forms.RadioButton();
            this.colorBalanceManualButton = new System.Windows.Forms.RadioButton();
            this.colorBalanceOffButton = new System.Windows.Forms.RadioButton();
            this.colorBalanceDoButton = new System.Windows.Forms.Button();
            this.orientationGroup = new System.Windows.Forms.GroupBox();
            this.invertCheckBox = new System.Windows.Forms.CheckBox();
            this.revertCheckBox = new System.Windows.Forms.CheckBox();
            this.colorEnhancementGroup = new System.Windows.Forms.GroupBox();
            this.colorEnhancementCheckBox = new System.Windows.Forms.CheckBox();
            this.colorEnhancementTrackBar = new System.Windows.Forms.TrackBar();
            ((System.ComponentModel.ISupportInitialize)(this.exposureTrackBar)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.agcContrastTrackBar)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.agcBrightnessTrackBar)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.noiseSuppTrackBar)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.colorEnhancementTrackBar)).BeginInit();

            // While between BeginInit and EndInit, the track bars do not check Value against
            // Minimum and Maximum, so the order of these assignments is free. Each 61-pixel group
            // moves top down by 67 and the 84-pixel contrast group by 90. Example for a monochrome
            // camera at level 2: histogram 12, contrast 79, exposure 169, camera link 236,
            // resolution 303, binning 370, noise 437, orientation 504, gamma 571, colour
            // enhancement 638.
            int top = 12;
            this.histogramGroup.Controls.Add(this.histogramCheckBox);
            this.histogramGroup.Controls.Add(this.histogramPlateauLabel);
            this.histogramGroup.Controls.Add(this.histogramPlateauTextBox);
            this.histogramGroup.ForeColor = System.Drawing.Color.Black;
            this.histogramGroup.Location = new System.Drawing.Point(12, top);
            this.histogramGroup.Name = "histogramGroup";
            this.histogramGroup.Size = new System.Drawing.Size(327, 61);
            this.histogramGroup.TabIndex = 3;
            this.histogramGroup.TabStop = false;
            this.histogramGroup.Text = "Nonlinear Contrast Enhancement";
            top += 67;

            this.histogramCheckBox.AutoSize = true;
            this.histogramCheckBox.Location = new System.Drawing.Point(7, 20);
            this.histogramCheckBox.Name = "histogramCheckBox";
            this.histogramCheckBox.Size = new System.Drawing.Size(73, 17);
            this.histogramCheckBox.TabIndex = 1;
            this.histogramCheckBox.Text = "Enable";
            this.histogramCheckBox.UseVisualStyleBackColor = true;
            // The handlers are bound to Click rather than CheckedChanged, despite their names, so
            // setting Checked from an Update method sends no write back to the camera; a user
            // click on a box or button does.
            this.histogramCheckBox.Click += new System.EventHandler(this.histogramCheckBox_CheckedChanged);
            
            this.histogramPlateauTextBox.Location = new System.Drawing.Point(205, 18);
            this.histogramPlateauTextBox.Name = "histogramPlateauTextBox";
            this.histogramPlateauTextBox.Size = new System.Drawing.Size(100, 26);
            this.histogramPlateauTextBox.TabIndex = 31;
            // The plateau box and its label start hidden; UpdateHistogramEqualization shows them
            // when equalization is on and the permission level is above 0.
            this.histogramPlateauTextBox.Visible = false;
            this.histogramPlateauTextBox.KeyDown +=new System.Windows.Forms.KeyEventHandler(histogramPlateauTextBox_Enter);
            this.histogramPlateauLabel.Location = new System.Drawing.Point(152, 16);
            this.histogramPlateauLabel.Name = "histogramPlateauLabel";
            this.histogramPlateauLabel.Size = new System.Drawing.Size(50, 23);
            this.histogramPlateauLabel.TabIndex = 25;
            this.histogramPlateauLabel.Text = "Plateau:";
            this.histogramPlateauLabel.Visible = false;
            this.histogramPlateauLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;

            this.agcContrastGroup.Controls.Add(this.agcContrastCheckBox);
            this.agcContrastGroup.Controls.Add(this.agcContrastTrackBar);
            this.agcContrastGroup.Controls.Add(this.agcBrightnessTrackBar);
            this.agcContrastGroup.Controls.Add(this.agcBrightnessLabel);
            this.agcContrastGroup.Controls.Add(this.agcContrastLabel);
            this.agcContrastGroup.ForeColor = System.Drawing.Color.Black;
            this.agcContrastGroup.Location = new System.Drawing.Point(12, top);
            this.agcContrastGroup.Name = "agcContrastGroup";
            this.agcContrastGroup.Size = new System.Drawing.Size(327, 84);
            this.agcContrastGroup.TabIndex = 0;
            this.agcContrastGroup.TabStop = false;
            this.agcContrastGroup.Text = "Contrast Stretch";
            top += 90;

            this.agcContrastLabel.Location = new System.Drawing.Point(79, 16);
            this.agcContrastLabel.Name = "agcContrastLabel";
            this.agcContrastLabel.Size = new System.Drawing.Size(65, 23);
            this.agcContrastLabel.Text = "Contrast";
            this.agcContrastLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.agcBrightnessLabel.Location = new System.Drawing.Point(79, 45);
            this.agcBrightnessLabel.Name = "agcBrightnessLabel";
            this.agcBrightnessLabel.Size = new System.Drawing.Size(65, 23);
            this.agcBrightnessLabel.Text = "Brightness";
            this.agcBrightnessLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;

            this.agcBrightnessTrackBar.AutoSize = false;
            this.agcBrightnessTrackBar.Location = new System.Drawing.Point(140, 48);
            // The range -256 to 255 matches the clamp in UpdateBrightness, which reads the low 16
            // bits of 0x76 as a signed value.
            this.agcBrightnessTrackBar.Maximum = 255;
            this.agcBrightnessTrackBar.Minimum = -256;
            this.agcBrightnessTrackBar.Name = "agcBrightnessTrackBar";
            this.agcBrightnessTrackBar.Size = new System.Drawing.Size(181, 28);
            this.agcBrightnessTrackBar.TabIndex = 2;
            this.agcBrightnessTrackBar.TickStyle = System.Windows.Forms.TickStyle.None;
            this.agcBrightnessTrackBar.Scroll += new System.EventHandler(this.agcBrightnessTrackBar_Scroll);

            this.agcContrastCheckBox.AutoSize = true;
            this.agcContrastCheckBox.Location = new System.Drawing.Point(7, 20);
            this.agcContrastCheckBox.Name = "agcContrastCheckBox";
            this.agcContrastCheckBox.Size = new System.Drawing.Size(73, 17);
            this.agcContrastCheckBox.TabIndex = 1;
            this.agcContrastCheckBox.Text = "Automatic";
            this.agcContrastCheckBox.UseVisualStyleBackColor = true;
            this.agcContrastCheckBox.Click += new System.EventHandler(this.agcContrastCheckBox_CheckedChanged);

            this.agcContrastTrackBar.AutoSize = false;
            this.agcContrastTrackBar.Location = new System.Drawing.Point(140, 19);
            // 45056 (0xB000) is the same upper limit that ChangeContrast, EnableAutoContrast and
            // UpdateContrast clamp to.
            this.agcContrastTrackBar.Maximum = 45056;
            this.agcContrastTrackBar.Minimum = 4;
            // Set at the minimum, as the noise slider's Value, so that Mono does not raise
            // Scroll (and write the camera) when it moves the value there as the slider is shown.
            this.agcContrastTrackBar.Value = 4;
            this.agcContrastTrackBar.Name = "agcContrastTrackBar";
            this.agcContrastTrackBar.Size = new System.Drawing.Size(181, 28);
            this.agcContrastTrackBar.TabIndex = 2;
            this.agcContrastTrackBar.LargeChange = 100;
            this.agcContrastTrackBar.SmallChange = 10;
            this.agcContrastTrackBar.TickStyle = System.Windows.Forms.TickStyle.None;
            this.agcContrastTrackBar.Scroll += new System.EventHandler(this.agcContrastTrackBar_Scroll);

            this.exposureGroup.Controls.Add(this.exposureLabel);
            this.exposureGroup.Controls.Add(this.exposureCheckBox);
            this.exposureGroup.Controls.Add(this.exposureTrackBar);
            this.exposureGroup.ForeColor = System.Drawing.Color.Black;
            this.exposureGroup.Location = new System.Drawing.Point(12, top);
            this.exposureGroup.Name = "exposureGroup";
            this.exposureGroup.Size = new System.Drawing.Size(327, 61);
            this.exposureGroup.TabIndex = 1;
            this.exposureGroup.TabStop = false;
            this.exposureGroup.Text = "Exposure";
            top += 67;

            this.exposureLabel.Location = new System.Drawing.Point(79, 16);
            this.exposureLabel.Name = "exposureLabel";
            this.exposureLabel.Size = new System.Drawing.Size(65, 23);
            this.exposureLabel.Text = "ms";
            this.exposureLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.exposureCheckBox.AutoSize = true;
            this.exposureCheckBox.Location = new System.Drawing.Point(7, 20);
            this.exposureCheckBox.Name = "exposureCheckBox";
            this.exposureCheckBox.Size = new System.Drawing.Size(73, 17);
            this.exposureCheckBox.TabIndex = 1;
            this.exposureCheckBox.Text = "Automatic";
            this.exposureCheckBox.UseVisualStyleBackColor = true;
            this.exposureCheckBox.Click += new System.EventHandler(this.exposureCheckBox_CheckedChanged);

            this.exposureTrackBar.AutoSize = false;
            this.exposureTrackBar.Location = new System.Drawing.Point(140, 19);
            // This maximum is only a starting value; UpdateExposure resets it from the row window
            // held in 0x06 and 0x07.
            this.exposureTrackBar.Maximum = 1025;
            this.exposureTrackBar.Minimum = 1;
            this.exposureTrackBar.Value = 1;
            this.exposureTrackBar.Name = "exposureTrackBar";
            this.exposureTrackBar.Size = new System.Drawing.Size(181, 28);
            this.exposureTrackBar.TabIndex = 2;
            this.exposureTrackBar.TickStyle = System.Windows.Forms.TickStyle.None;
            this.exposureTrackBar.Scroll += new System.EventHandler(this.exposureTrackBar_Scroll);

            this.cameraLinkGroup.Controls.Add(this.cameraLinkStandardButton);
            this.cameraLinkGroup.Controls.Add(this.cameraLinkLowLightButton);
            this.cameraLinkGroup.Controls.Add(this.cameraLinkUpper14Button);
            this.cameraLinkGroup.ForeColor = System.Drawing.Color.Black;
            this.cameraLinkGroup.Location = new System.Drawing.Point(12, top);
            this.cameraLinkGroup.Name = "cameraLinkGroup";
            this.cameraLinkGroup.Size = new System.Drawing.Size(327, 61);
            this.cameraLinkGroup.TabIndex = 3;
            this.cameraLinkGroup.TabStop = false;
            this.cameraLinkGroup.Text = "Camera Link (Digital) Output";
            
            top += 67;
            this.cameraLinkStandardButton.AutoSize = true;
            this.cameraLinkStandardButton.Location = new System.Drawing.Point(7, 18);
            this.cameraLinkStandardButton.Name = "cameraLinkStandardButton";
            this.cameraLinkStandardButton.Size = new System.Drawing.Size(39, 17);
            this.cameraLinkStandardButton.TabIndex = 1;
            this.cameraLinkStandardButton.TabStop = true;
            this.cameraLinkStandardButton.Text = "Full Bit Depth";
            this.cameraLinkStandardButton.UseVisualStyleBackColor = true;
            this.cameraLinkStandardButton.Click += new System.EventHandler(this.cameraLinkStandardButton_CheckedChanged);
            this.cameraLinkLowLightButton.AutoSize = true;
            this.cameraLinkLowLightButton.Location = new System.Drawing.Point(7, 38);
            this.cameraLinkLowLightButton.Name = "cameraLinkLowLightButton";
            this.cameraLinkLowLightButton.Size = new System.Drawing.Size(39, 17);
            this.cameraLinkLowLightButton.TabIndex = 2;
            this.cameraLinkLowLightButton.Text = "Scaled to Upper 8 Bits";
            this.cameraLinkLowLightButton.UseVisualStyleBackColor = true;
            this.cameraLinkLowLightButton.Click += new System.EventHandler(this.cameraLinkLowLightButton_CheckedChanged);
            this.cameraLinkUpper14Button.AutoSize = true;
            this.cameraLinkUpper14Button.Location = new System.Drawing.Point(137, 18);
            this.cameraLinkUpper14Button.Name = "cameraLinkUpper14Button";
            this.cameraLinkUpper14Button.Size = new System.Drawing.Size(39, 17);
            this.cameraLinkUpper14Button.TabIndex = 3;
            this.cameraLinkUpper14Button.Text = "Full Bit Depth (Lower 14 Bits)";
            this.cameraLinkUpper14Button.UseVisualStyleBackColor = true;
            this.cameraLinkUpper14Button.Click += new System.EventHandler(this.cameraLinkUpper14Button_CheckedChanged);

            // Colour cameras get no resolution or binning groups. Those controls are still created
            // above and are still updated by UpdatePanel, off the form.
            if (!color)
            {
                this.resolutionGroup.Controls.Add(this.resolution640Button);
                this.resolutionGroup.Controls.Add(this.resolution1280Button);
                this.resolutionGroup.ForeColor = System.Drawing.Color.Black;
                this.resolutionGroup.Location = new System.Drawing.Point(12, top);
                this.resolutionGroup.Name = "resolutionGroup";
                this.resolutionGroup.Size = new System.Drawing.Size(327, 61);
                this.resolutionGroup.TabIndex = 4;
                this.resolutionGroup.TabStop = false;
                this.resolutionGroup.Text = "Resolution";
               
                top += 67;
                this.resolution640Button.AutoSize = true;
                this.resolution640Button.Location = new System.Drawing.Point(7, 18);
                this.resolution640Button.Name = "resolution640Button";
                this.resolution640Button.Size = new System.Drawing.Size(39, 17);
                this.resolution640Button.TabIndex = 1;
                this.resolution640Button.TabStop = true;
                this.resolution640Button.Text = "640 X 480";
                this.resolution640Button.UseVisualStyleBackColor = true;
                this.resolution640Button.Click += new System.EventHandler(this.resolution640Button_CheckedChanged);
                this.resolution1280Button.AutoSize = true;
                this.resolution1280Button.Location = new System.Drawing.Point(7, 38);
                this.resolution1280Button.Name = "resolution1280Button";
                this.resolution1280Button.Size = new System.Drawing.Size(39, 17);
                this.resolution1280Button.TabIndex = 2;
                this.resolution1280Button.TabStop = true;
                this.resolution1280Button.Text = "1280 X 960";
                this.resolution1280Button.UseVisualStyleBackColor = true;
                this.resolution1280Button.Click += new System.EventHandler(this.resolution1280Button_CheckedChanged);

                this.binningGroup.Controls.Add(this.binningOffButton);
                this.binningGroup.Controls.Add(this.binningAveragedButton);
                this.binningGroup.ForeColor = System.Drawing.Color.Black;
                this.binningGroup.Location = new System.Drawing.Point(12, top);
                this.binningGroup.Name = "binningGroup";
                this.binningGroup.Size = new System.Drawing.Size(327, 61);
                this.binningGroup.TabIndex = 5;
                this.binningGroup.TabStop = false;
                this.binningGroup.Text = "Binning";
                
                top += 67;
                this.binningOffButton.AutoSize = true;
                this.binningOffButton.Location = new System.Drawing.Point(7, 18);
                this.binningOffButton.Name = "binningOffButton";
                this.binningOffButton.Size = new System.Drawing.Size(39, 17);
                this.binningOffButton.TabIndex = 1;
                this.binningOffButton.TabStop = true;
                this.binningOffButton.Text = "Off";
                this.binningOffButton.UseVisualStyleBackColor = true;
                this.binningOffButton.Click += new System.EventHandler(this.binningOffButton_CheckedChanged);
                this.binningAveragedButton.AutoSize = true;
                this.binningAveragedButton.Location = new System.Drawing.Point(7, 38);
                this.binningAveragedButton.Name = "binningAveragedButton";
                this.binningAveragedButton.Size = new System.Drawing.Size(39, 17);
                this.binningAveragedButton.TabIndex = 2;
                this.binningAveragedButton.TabStop = true;
                this.binningAveragedButton.Text = "On";
                this.binningAveragedButton.UseVisualStyleBackColor = true;
                this.binningAveragedButton.Click += new System.EventHandler(this.binningAveragedButton_CheckedChanged);
                this.binningBrightButton.AutoSize = true;
                this.binningBrightButton.Location = new System.Drawing.Point(60, 18);
                this.binningBrightButton.Name = "binningBrightButton";
                this.binningBrightButton.Size = new System.Drawing.Size(39, 17);
                this.binningBrightButton.TabIndex = 3;
                this.binningBrightButton.TabStop = true;
                this.binningBrightButton.Text = "Bright";
                this.binningBrightButton.Visible = false;
                this.binningBrightButton.UseVisualStyleBackColor = true;
                this.binningBrightButton.Click += new System.EventHandler(this.binningBrightButton_CheckedChanged);

                this.parentForm.Controls.Add(this.resolutionGroup);
                this.parentForm.Controls.Add(this.binningGroup);
            }

            this.noiseSuppGroup.Controls.Add(this.noiseSuppTrackBar);
            this.noiseSuppGroup.Controls.Add(this.noiseSuppLabel);
            this.noiseSuppGroup.Controls.Add(this.noiseSuppCheckBox);
            this.noiseSuppGroup.ForeColor = System.Drawing.Color.Black;
            this.noiseSuppGroup.Location = new System.Drawing.Point(12, top);
            this.noiseSuppGroup.Name = "noiseSuppGroup";
            this.noiseSuppGroup.Size = new System.Drawing.Size(327, 61);
            this.noiseSuppGroup.TabIndex = 3;
            this.noiseSuppGroup.TabStop = false;
            this.noiseSuppGroup.Text = "Noise Suppression";
            top += 67;

            this.noiseSuppCheckBox.AutoSize = true;
            this.noiseSuppCheckBox.Location = new System.Drawing.Point(7, 20);
            this.noiseSuppCheckBox.Name = "noiseSuppCheckBox";
            this.noiseSuppCheckBox.Size = new System.Drawing.Size(73, 17);
            this.noiseSuppCheckBox.TabIndex = 1;
            this.noiseSuppCheckBox.Text = "Automatic";
            this.noiseSuppCheckBox.UseVisualStyleBackColor = true;
            this.noiseSuppCheckBox.Click += new System.EventHandler(this.noiseSuppCheckBox_CheckedChanged);

            this.noiseSuppTrackBar.AutoSize = false;
            this.noiseSuppTrackBar.Location = new System.Drawing.Point(140, 19);
            this.noiseSuppTrackBar.Minimum = 0;
            // The range 0 to 15 matches the 4-bit level field in bits 24 to 27 of 0x71.
            this.noiseSuppTrackBar.Maximum = 15;
            this.noiseSuppTrackBar.Name = "noiseSuppTrackBar";
            this.noiseSuppTrackBar.Size = new System.Drawing.Size(181, 28);
            this.noiseSuppTrackBar.TabIndex = 1;
            this.noiseSuppTrackBar.TickStyle = System.Windows.Forms.TickStyle.None;
            this.noiseSuppTrackBar.Value = 1;
            this.noiseSuppTrackBar.Scroll += new System.EventHandler(this.noiseSuppTrackBar_Scroll);

            this.noiseSuppLabel.Location = new System.Drawing.Point(79, 17);
            this.noiseSuppLabel.Name = "noiseSuppLabel";
            this.noiseSuppLabel.Size = new System.Drawing.Size(65, 23);
            this.noiseSuppLabel.TabIndex = 0;
            this.noiseSuppLabel.Text = "Off";
            this.noiseSuppLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;

            // Orientation, gamma and colour groups are built only above permission level 1;
            // UpdatePanel still updates the orientation and gamma controls at lower levels, where
            // they are not on the form.
            if(parentForm.permissionLevel > 1)
            {
                this.orientationGroup.Controls.Add(this.invertCheckBox);
                this.orientationGroup.Controls.Add(this.revertCheckBox);
                this.orientationGroup.ForeColor = System.Drawing.Color.Black;
                this.orientationGroup.Location = new System.Drawing.Point(12, top);
                this.orientationGroup.Name = "orientationGroup";
                this.orientationGroup.Size = new System.Drawing.Size(327, 61);
                this.orientationGroup.TabIndex = 7;
                this.orientationGroup.TabStop = false;
                this.orientationGroup.Text = "Orientation";
                top += 67;

                this.invertCheckBox.AutoSize = true;
                this.invertCheckBox.Location = new System.Drawing.Point(7, 20);
                this.invertCheckBox.Name = "invertCheckBox";
                this.invertCheckBox.Size = new System.Drawing.Size(73, 17);
                this.invertCheckBox.TabIndex = 1;
                this.invertCheckBox.Text = "Invert";
                this.invertCheckBox.UseVisualStyleBackColor = true;
                this.invertCheckBox.Click += new System.EventHandler(this.invertCheckBox_CheckedChanged);
                this.revertCheckBox.AutoSize = true;
                this.revertCheckBox.Location = new System.Drawing.Point(67, 20);
                this.revertCheckBox.Name = "revertCheckBox";
                this.revertCheckBox.Size = new System.Drawing.Size(73, 17);
                this.revertCheckBox.TabIndex = 2;
                this.revertCheckBox.Text = "Revert";
                this.revertCheckBox.UseVisualStyleBackColor = true;
                this.revertCheckBox.Click += new System.EventHandler(this.revertCheckBox_CheckedChanged);

                this.parentForm.Controls.Add(this.orientationGroup);

                this.gammaGroup.Controls.Add(this.gammaCheckBox);
                this.gammaGroup.ForeColor = System.Drawing.Color.Black;
                this.gammaGroup.Location = new System.Drawing.Point(12, top);
                this.gammaGroup.Name = "gammaGroup";
                this.gammaGroup.Size = new System.Drawing.Size(327, 61);
                this.gammaGroup.TabIndex = 3;
                this.gammaGroup.TabStop = false;
                this.gammaGroup.Text = "Gamma Correction";
                top += 67;

                this.gammaCheckBox.AutoSize = true;
                this.gammaCheckBox.Location = new System.Drawing.Point(7, 20);
                this.gammaCheckBox.Name = "gammaCheckBox";
                this.gammaCheckBox.Size = new System.Drawing.Size(73, 17);
                this.gammaCheckBox.TabIndex = 1;
                this.gammaCheckBox.Text = "Enable";
                this.gammaCheckBox.UseVisualStyleBackColor = true;
                this.gammaCheckBox.Click += new System.EventHandler(this.gammaCheckBox_CheckedChanged);

                this.parentForm.Controls.Add(this.gammaGroup);

                if (color)
                {
                    this.colorBalanceGroup.Controls.Add(this.colorBalanceAutoButton);
                    this.colorBalanceGroup.Controls.Add(this.colorBalanceManualButton);
                    this.colorBalanceGroup.Controls.Add(this.colorBalanceOffButton);
                    this.colorBalanceGroup.Controls.Add(this.colorBalanceDoButton);
                    this.colorBalanceGroup.ForeColor = System.Drawing.Color.Black;
                    this.colorBalanceGroup.Location = new System.Drawing.Point(12, top);
                    this.colorBalanceGroup.Name = "colorBalanceGroup";
                    this.colorBalanceGroup.Size = new System.Drawing.Size(327, 61);
                    this.colorBalanceGroup.TabIndex = 8;
                    this.colorBalanceGroup.TabStop = false;
                    this.colorBalanceGroup.Text = "Color Balance";
                    top += 67;
                    this.colorBalanceIntervalTextBox.Location = new System.Drawing.Point(117, 18);
                    this.colorBalanceIntervalTextBox.Name = "colorBalanceIntervalTextBox";
                    this.colorBalanceIntervalTextBox.Size = new System.Drawing.Size(60, 18);
                    this.colorBalanceIntervalTextBox.TabIndex = 1;
                    this.colorBalanceIntervalTextBox.KeyDown += new KeyEventHandler(colorBalanceIntervalTextBox_Enter);
                    this.colorBalanceIntervalLabel.Location = new System.Drawing.Point(7, 20);
                    this.colorBalanceIntervalLabel.Name = "colorBalanceIntervalLabel";
                    this.colorBalanceIntervalLabel.AutoSize = true;
                    this.colorBalanceIntervalLabel.Text = "Auto-Adjust Interval:";
                    this.colorBalanceIntervalLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;

                    this.colorBalanceAutoButton.AutoSize = true;
                    this.colorBalanceAutoButton.Location = new System.Drawing.Point(7, 18);
                    this.colorBalanceAutoButton.Name = "colorBalanceAutoButton";
                    this.colorBalanceAutoButton.Size = new System.Drawing.Size(39, 17);
                    this.colorBalanceAutoButton.TabIndex = 1;
                    this.colorBalanceAutoButton.TabStop = true;
                    this.colorBalanceAutoButton.Text = "Automatic";
                    this.colorBalanceAutoButton.UseVisualStyleBackColor = true;
                    this.colorBalanceAutoButton.Click += new System.EventHandler(this.colorBalanceAutoButton_CheckedChanged);

                    this.colorBalanceManualButton.AutoSize = true;
                    this.colorBalanceManualButton.Location = new System.Drawing.Point(7, 38);
                    this.colorBalanceManualButton.Name = "colorBalanceManualButton";
                    this.colorBalanceManualButton.Size = new System.Drawing.Size(39, 17);
                    this.colorBalanceManualButton.TabIndex = 2;
                    this.colorBalanceManualButton.Text = "Manual";
                    this.colorBalanceManualButton.UseVisualStyleBackColor = true;
                    this.colorBalanceManualButton.Click += new System.EventHandler(this.colorBalanceManualButton_CheckedChanged);

                    this.colorBalanceOffButton.AutoSize = true;
                    this.colorBalanceOffButton.Location = new System.Drawing.Point(87, 18);
                    this.colorBalanceOffButton.Name = "colorBalanceOffButton";
                    this.colorBalanceOffButton.Size = new System.Drawing.Size(39, 17);
                    this.colorBalanceOffButton.TabIndex = 3;
                    this.colorBalanceOffButton.Text = "Off";
                    this.colorBalanceOffButton.UseVisualStyleBackColor = true;
                    this.colorBalanceOffButton.Click += new System.EventHandler(this.colorBalanceOffButton_CheckedChanged);

                    this.colorBalanceDoButton.Location = new System.Drawing.Point(200, 20);
                    this.colorBalanceDoButton.Name = "colorBalanceDoButton";
                    this.colorBalanceDoButton.Size = new System.Drawing.Size(120, 25);
                    this.colorBalanceDoButton.TabIndex = 4;
                    this.colorBalanceDoButton.Text = "Do Color Balance";
                    this.colorBalanceDoButton.UseVisualStyleBackColor = true;
                    this.colorBalanceDoButton.Click += new System.EventHandler(this.colorBalanceDoButton_Click);

                    this.parentForm.Controls.Add(this.colorBalanceGroup);
                }

                this.colorEnhancementGroup.Controls.Add(this.colorEnhancementCheckBox);
                this.colorEnhancementGroup.Controls.Add(this.colorEnhancementTrackBar);
                this.colorEnhancementGroup.ForeColor = System.Drawing.Color.Black;
                this.colorEnhancementGroup.Location = new System.Drawing.Point(12, top);
                this.colorEnhancementGroup.Name = "colorEnhancementGroup";
                this.colorEnhancementGroup.Size = new System.Drawing.Size(327, 61);
                this.colorEnhancementGroup.TabIndex = 1;
                this.colorEnhancementGroup.TabStop = false;
                this.colorEnhancementGroup.Text = "Color Enhancement";
                top += 67;

                this.colorEnhancementCheckBox.AutoSize = true;
                this.colorEnhancementCheckBox.Location = new System.Drawing.Point(7, 20);
                this.colorEnhancementCheckBox.Name = "colorEnhancementCheckBox";
                this.colorEnhancementCheckBox.Size = new System.Drawing.Size(73, 17);
                this.colorEnhancementCheckBox.TabIndex = 1;
                this.colorEnhancementCheckBox.Text = "Enable";
                this.colorEnhancementCheckBox.UseVisualStyleBackColor = true;
                this.colorEnhancementCheckBox.Click += new System.EventHandler(this.colorEnhancementCheckBox_CheckedChanged);

                this.colorEnhancementTrackBar.AutoSize = false;
                this.colorEnhancementTrackBar.Location = new System.Drawing.Point(140, 19);
                // 0 to 255 matches the top byte of 0x74, which UpdateColorEnhancement assigns to
                // Value without a clamp.
                this.colorEnhancementTrackBar.Maximum = 255;
                this.colorEnhancementTrackBar.Minimum = 0;
                this.colorEnhancementTrackBar.Name = "colorEnhancementTrackBar";
                this.colorEnhancementTrackBar.Size = new System.Drawing.Size(181, 28);
                this.colorEnhancementTrackBar.TabIndex = 2;
                this.colorEnhancementTrackBar.TickStyle = System.Windows.Forms.TickStyle.None;
                this.colorEnhancementTrackBar.Scroll += new System.EventHandler(this.colorEnhancementTrackBar_Scroll);

                this.parentForm.Controls.Add(this.colorEnhancementGroup);
            }

            // The five groups built at every permission level are added to the form here, after
            // all the optional groups.
            this.parentForm.Controls.Add(this.agcContrastGroup);
            this.parentForm.Controls.Add(this.cameraLinkGroup);
            this.parentForm.Controls.Add(this.exposureGroup);
            this.parentForm.Controls.Add(this.noiseSuppGroup);
            this.parentForm.Controls.Add(this.histogramGroup); 
            
            ((System.ComponentModel.ISupportInitialize)(this.exposureTrackBar)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.agcContrastTrackBar)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.agcBrightnessTrackBar)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.noiseSuppTrackBar)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.colorEnhancementTrackBar)).EndInit();

            return;
        }

        #region Launch Image Processing

        private void LaunchProcessing()
        {

        }

        #endregion
        
        /// <summary>
        /// Builds the NUC pane. The flat field group is always added, with its enable box and Save
        /// button hidden until UpdateNUC shows them above permission level 0. Dark current,
        /// reprogramming, initialization, settings dump and triggering groups are built only above
        /// level 0, at fixed y positions from 79 to 347 in steps of 67.
        /// </summary>
        private void LaunchNUC()
        {
            this.nucGroup = new System.Windows.Forms.GroupBox();
            this.nucCaptureDarkButton = new System.Windows.Forms.Button();
            this.nucSaveButton = new System.Windows.Forms.Button();
            this.nucGroup.SuspendLayout();
            this.darkCurrentGroup = new System.Windows.Forms.GroupBox();
            this.darkCurrentCheckBox = new System.Windows.Forms.CheckBox();
            this.darkCurrentButton = new System.Windows.Forms.Button();
            this.darkCurrentSaveButton = new System.Windows.Forms.Button();
            this.darkCurrentScaleTextBox = new System.Windows.Forms.TextBox();
            this.darkCurrentScaleLabel = new System.Windows.Forms.Label();
            this.nucEnableCheckBox = new System.Windows.Forms.CheckBox();
            this.reprogramGroup = new System.Windows.Forms.GroupBox();
            this.reprogramButton = new System.Windows.Forms.Button();
            this.reprogramClockBoardButton = new System.Windows.Forms.RadioButton();
            this.reprogramSensorBoardButton = new System.Windows.Forms.RadioButton();
            this.reprogramIOBoardButton = new System.Windows.Forms.RadioButton();
            this.initializeGroup = new System.Windows.Forms.GroupBox();
            this.initializeButton = new System.Windows.Forms.Button();
            this.ignoreBusyCheckBox = new System.Windows.Forms.CheckBox();
            this.settingsDumpGroup = new System.Windows.Forms.GroupBox();
            this.settingsDumpButton = new System.Windows.Forms.Button();
            this.triggeringGroup = new System.Windows.Forms.GroupBox();
            this.triggeringInternalButton = new System.Windows.Forms.RadioButton();
            this.triggeringExternalButton = new System.Windows.Forms.RadioButton();
            this.triggeringFixedWidthButton = new System.Windows.Forms.RadioButton();
            
            this.nucGroup.Controls.Add(this.nucCaptureDarkButton);
            this.nucGroup.Controls.Add(this.nucSaveButton);
            this.nucGroup.Controls.Add(this.nucEnableCheckBox);
            this.nucGroup.ForeColor = System.Drawing.Color.Black;
            this.nucGroup.Location = new System.Drawing.Point(12, 12);
            this.nucGroup.Name = "nucGroup";
            this.nucGroup.Size = new System.Drawing.Size(327, 61);
            this.nucGroup.TabIndex = 0;
            this.nucGroup.TabStop = false;
            this.nucGroup.Text = "Flat Field Correction";
            this.nucEnableCheckBox.AutoSize = true;
            this.nucEnableCheckBox.Location = new System.Drawing.Point(7, 20);
            this.nucEnableCheckBox.Name = "nucEnableCheckBox";
            this.nucEnableCheckBox.Size = new System.Drawing.Size(73, 17);
            this.nucEnableCheckBox.TabIndex = 1;
            this.nucEnableCheckBox.Text = "Enable";
            this.nucEnableCheckBox.Visible = false;
            this.nucEnableCheckBox.UseVisualStyleBackColor = true;
            this.nucEnableCheckBox.Click += new System.EventHandler(this.nucEnableCheckBox_CheckedChanged);
            this.nucCaptureDarkButton.Location = new System.Drawing.Point(100, 20);
            this.nucCaptureDarkButton.Name = "nucCaptureDarkButton";
            this.nucCaptureDarkButton.Size = new System.Drawing.Size(100, 25);
            this.nucCaptureDarkButton.TabIndex = 0;
            this.nucCaptureDarkButton.Text = "Capture Dark Ref";
            this.nucCaptureDarkButton.UseVisualStyleBackColor = true;
            this.nucCaptureDarkButton.Click += new System.EventHandler(this.nucCaptureDarkButton_Click);
            this.nucSaveButton.Location = new System.Drawing.Point(280, 20);
            this.nucSaveButton.Name = "nucSaveButton";
            this.nucSaveButton.Size = new System.Drawing.Size(40, 25);
            this.nucSaveButton.TabIndex = 1;
            this.nucSaveButton.Text = "Save";
            this.nucSaveButton.UseVisualStyleBackColor = true;
            this.nucSaveButton.Visible = false;
            this.nucSaveButton.Click += new System.EventHandler(this.nucSaveButton_Click);

            if(this.parentForm.permissionLevel > 0)
            {
                this.darkCurrentGroup.Controls.Add(this.darkCurrentCheckBox);
                this.darkCurrentGroup.Controls.Add(this.darkCurrentButton);
                this.darkCurrentGroup.Controls.Add(this.darkCurrentSaveButton);
                this.darkCurrentGroup.Controls.Add(this.darkCurrentScaleTextBox);
                this.darkCurrentGroup.Controls.Add(this.darkCurrentScaleLabel);
                this.darkCurrentGroup.ForeColor = System.Drawing.Color.Black;
                this.darkCurrentGroup.Location = new System.Drawing.Point(12, 79);
                this.darkCurrentGroup.Name = "darkCurrentGroup";
                this.darkCurrentGroup.Size = new System.Drawing.Size(327, 61);
                this.darkCurrentGroup.TabIndex = 1;
                this.darkCurrentGroup.TabStop = false;
                this.darkCurrentGroup.Text = "Dark Current Correction";
                this.darkCurrentCheckBox.AutoSize = true;
                this.darkCurrentCheckBox.Location = new System.Drawing.Point(7, 20);
                this.darkCurrentCheckBox.Name = "darkCurrentCheckBox";
                this.darkCurrentCheckBox.Size = new System.Drawing.Size(73, 17);
                this.darkCurrentCheckBox.TabIndex = 1;
                this.darkCurrentCheckBox.Text = "Enable";
                this.darkCurrentCheckBox.UseVisualStyleBackColor = true;
                this.darkCurrentCheckBox.Click += new System.EventHandler(this.darkCurrentCheckBox_CheckedChanged);
                this.darkCurrentButton.Location = new System.Drawing.Point(100, 20);
                this.darkCurrentButton.Name = "darkCurrentButton";
                this.darkCurrentButton.Size = new System.Drawing.Size(60, 25);
                this.darkCurrentButton.TabIndex = 2;
                this.darkCurrentButton.Text = "Capture";
                this.darkCurrentButton.UseVisualStyleBackColor = true;
                this.darkCurrentButton.Click += new System.EventHandler(this.darkCurrentButton_Click);
                this.darkCurrentSaveButton.Location = new System.Drawing.Point(280, 20);
                this.darkCurrentSaveButton.Name = "darkCurrentSaveButton";
                this.darkCurrentSaveButton.Size = new System.Drawing.Size(40, 25);
                this.darkCurrentSaveButton.TabIndex = 3;
                this.darkCurrentSaveButton.Text = "Save";
                this.darkCurrentSaveButton.UseVisualStyleBackColor = true;
                this.darkCurrentSaveButton.Click += new System.EventHandler(this.darkCurrentSaveButton_Click);

                this.darkCurrentScaleLabel.Location = new System.Drawing.Point(185, 16);
                this.darkCurrentScaleLabel.Name = "darkCurrentScaleLabel";
                this.darkCurrentScaleLabel.AutoSize = true;
                this.darkCurrentScaleLabel.Text = "Scale Factor:";
                this.darkCurrentScaleLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
                this.darkCurrentScaleTextBox.Location = new System.Drawing.Point(190, 34);
                this.darkCurrentScaleTextBox.Name = "darkCurrentScaleTextBox";
                this.darkCurrentScaleTextBox.Size = new System.Drawing.Size(60, 26);
                // The scale is display only; UpdateDarkCurrent fills it from the upper half of
                // 0x76.
                this.darkCurrentScaleTextBox.TabStop = false;
                this.darkCurrentScaleTextBox.ReadOnly = true;
                this.parentForm.Controls.Add(this.darkCurrentGroup);

                this.reprogramGroup.Controls.Add(this.reprogramButton);
                this.reprogramGroup.Controls.Add(this.reprogramClockBoardButton);
                this.reprogramGroup.Controls.Add(this.reprogramSensorBoardButton);
                this.reprogramGroup.Controls.Add(this.reprogramIOBoardButton);
                this.reprogramGroup.ForeColor = System.Drawing.Color.Black;
                this.reprogramGroup.Location = new System.Drawing.Point(12, 146);
                this.reprogramGroup.Name = "reprogramGroup";
                this.reprogramGroup.Size = new System.Drawing.Size(327, 61);
                this.reprogramGroup.TabIndex = 2;
                this.reprogramGroup.TabStop = false;
                this.reprogramGroup.Text = "Reprogram Camera Firmware";
                this.reprogramButton.Location = new System.Drawing.Point(200, 20);
                this.reprogramButton.Name = "reprogramButton";
                this.reprogramButton.Size = new System.Drawing.Size(80, 25);
                this.reprogramButton.TabIndex = 2;
                this.reprogramButton.Text = "Reprogram";
                this.reprogramButton.UseVisualStyleBackColor = true;
                this.reprogramButton.Click += new System.EventHandler(this.reprogramButton_Click);
                this.reprogramClockBoardButton.AutoSize = true;
                this.reprogramClockBoardButton.Location = new System.Drawing.Point(7, 18);
                this.reprogramClockBoardButton.Name = "reprogramClockBoardButton";
                this.reprogramClockBoardButton.Size = new System.Drawing.Size(39, 17);
                this.reprogramClockBoardButton.TabIndex = 1;
                this.reprogramClockBoardButton.TabStop = true;
                this.reprogramClockBoardButton.Text = "Clock Board";
                this.reprogramClockBoardButton.UseVisualStyleBackColor = true;
                // None of the three board buttons starts checked, and reprogramButton_Click
                // refuses to run until one is chosen.
                this.reprogramSensorBoardButton.AutoSize = true;
                this.reprogramSensorBoardButton.Location = new System.Drawing.Point(7, 38);
                this.reprogramSensorBoardButton.Name = "reprogramSensorBoardButton";
                this.reprogramSensorBoardButton.Size = new System.Drawing.Size(39, 17);
                this.reprogramSensorBoardButton.TabIndex = 2;
                this.reprogramSensorBoardButton.Text = "Sensor Board";
                this.reprogramSensorBoardButton.UseVisualStyleBackColor = true;
                this.reprogramIOBoardButton.AutoSize = true;
                this.reprogramIOBoardButton.Location = new System.Drawing.Point(110, 18);
                this.reprogramIOBoardButton.Name = "reprogramIOBoardButton";
                this.reprogramIOBoardButton.Size = new System.Drawing.Size(39, 17);
                this.reprogramIOBoardButton.TabIndex = 3;
                this.reprogramIOBoardButton.Text = "IO Board";
                this.reprogramIOBoardButton.UseVisualStyleBackColor = true;
                this.parentForm.Controls.Add(this.reprogramGroup);

                this.initializeGroup.Controls.Add(this.initializeButton);
                this.initializeGroup.Controls.Add(this.ignoreBusyCheckBox);
                this.initializeGroup.ForeColor = System.Drawing.Color.Black;
                this.initializeGroup.Location = new System.Drawing.Point(12, 213);
                this.initializeGroup.Name = "initializeGroup";
                this.initializeGroup.Size = new System.Drawing.Size(327, 61);
                this.initializeGroup.TabIndex = 3;
                this.initializeGroup.TabStop = false;
                this.initializeGroup.Text = "Initialize Camera Wave Tables";
                this.ignoreBusyCheckBox.AutoSize = true;
                this.ignoreBusyCheckBox.Location = new System.Drawing.Point(7, 20);
                this.ignoreBusyCheckBox.Name = "ignoreBusyCheckBox";
                this.ignoreBusyCheckBox.Size = new System.Drawing.Size(73, 17);
                this.ignoreBusyCheckBox.TabIndex = 1;
                this.ignoreBusyCheckBox.Text = "Ignore Busy";
                this.ignoreBusyCheckBox.UseVisualStyleBackColor = true;
                this.ignoreBusyCheckBox.Click += new System.EventHandler(this.ignoreBusyCheckBox_CheckedChanged);
                this.initializeButton.Location = new System.Drawing.Point(100, 20);
                this.initializeButton.Name = "initializeButton";
                this.initializeButton.Size = new System.Drawing.Size(80, 25);
                this.initializeButton.TabIndex = 2;
                this.initializeButton.Text = "Initialize";
                this.initializeButton.UseVisualStyleBackColor = true;
                this.initializeButton.Click += new System.EventHandler(this.initializeButton_Click);
                this.parentForm.Controls.Add(this.initializeGroup);
                
                this.settingsDumpGroup.Controls.Add(this.settingsDumpButton);
                this.settingsDumpGroup.ForeColor = System.Drawing.Color.Black;
                this.settingsDumpGroup.Location = new System.Drawing.Point(12, 280);
                this.settingsDumpGroup.Name = "settingsDumpGroup";
                this.settingsDumpGroup.Size = new System.Drawing.Size(327, 61);
                this.settingsDumpGroup.TabIndex = 4;
                this.settingsDumpGroup.TabStop = false;
                this.settingsDumpGroup.Text = "Save Camera Settings to File";
                this.settingsDumpButton.Location = new System.Drawing.Point(100, 20);
                this.settingsDumpButton.Name = "settingsDumpButton";
                this.settingsDumpButton.Size = new System.Drawing.Size(80, 25);
                this.settingsDumpButton.TabIndex = 2;
                this.settingsDumpButton.Text = "Save";
                this.settingsDumpButton.UseVisualStyleBackColor = true;
                this.settingsDumpButton.Click += new System.EventHandler(this.settingsDumpButton_Click);
                this.parentForm.Controls.Add(this.settingsDumpGroup);
               
                this.triggeringGroup.Controls.Add(this.triggeringInternalButton);
                this.triggeringGroup.Controls.Add(this.triggeringExternalButton);
                this.triggeringGroup.Controls.Add(this.triggeringFixedWidthButton);
                this.triggeringGroup.ForeColor = System.Drawing.Color.Black;
                this.triggeringGroup.Location = new System.Drawing.Point(12, 347);
                this.triggeringGroup.Name = "triggeringGroup";
                this.triggeringGroup.Size = new System.Drawing.Size(327, 61);
                this.triggeringGroup.TabIndex = 5;
                this.triggeringGroup.TabStop = false;
                this.triggeringGroup.Text = "Triggering";
                this.triggeringInternalButton.AutoSize = true;
                this.triggeringInternalButton.Location = new System.Drawing.Point(7, 18);
                this.triggeringInternalButton.Name = "triggeringInternalButton";
                this.triggeringInternalButton.Size = new System.Drawing.Size(39, 17);
                this.triggeringInternalButton.TabIndex = 1;
                this.triggeringInternalButton.TabStop = true;
                this.triggeringInternalButton.Text = "Internal";
                this.triggeringInternalButton.UseVisualStyleBackColor = true;
                this.triggeringInternalButton.Click += new System.EventHandler(this.triggeringInternalButton_CheckedChanged);
                this.triggeringExternalButton.AutoSize = true;
                this.triggeringExternalButton.Location = new System.Drawing.Point(7, 38);
                this.triggeringExternalButton.Name = "triggeringExternalButton";
                this.triggeringExternalButton.Size = new System.Drawing.Size(39, 17);
                this.triggeringExternalButton.TabIndex = 2;
                this.triggeringExternalButton.Text = "External";
                this.triggeringExternalButton.UseVisualStyleBackColor = true;
                this.triggeringExternalButton.Click += new System.EventHandler(this.triggeringExternalButton_CheckedChanged);
                this.triggeringFixedWidthButton.AutoSize = true;
                this.triggeringFixedWidthButton.Location = new System.Drawing.Point(137, 18);
                this.triggeringFixedWidthButton.Name = "triggeringFixedWidthButton";
                this.triggeringFixedWidthButton.Size = new System.Drawing.Size(39, 17);
                this.triggeringFixedWidthButton.TabIndex = 3;
                this.triggeringFixedWidthButton.Text = "Fixed Width";
                this.triggeringFixedWidthButton.UseVisualStyleBackColor = true;
                this.triggeringFixedWidthButton.Click += new System.EventHandler(this.triggeringFixedWidthButton_CheckedChanged);
                this.parentForm.Controls.Add(this.triggeringGroup);
            }
            
            this.parentForm.Controls.Add(this.nucGroup);
        }

        /// <summary>
        /// Reads every register the current pane shows and sets its controls; the wait cursor is
        /// set only below permission level 2. Some steps depend on their order, as noted below.
        /// </summary>
        private void UpdatePanel()
        {
            if (parentForm.permissionLevel < 2)
                Cursor.Current = Cursors.WaitCursor;
            
            if (currentPane == "Status")
            {
                UpdateStatus();
                GetXilinxBuildNumber();
                GetLatticeBuildNumber();
                GetSerialNumber();
                GetPartNumber();
            }
            else if (currentPane == "Processing") { }
            else if (currentPane == "Parameters")
            {
                UpdateAgc();
                UpdateExposure();
                UpdateCameraLink();
                UpdateResolution();
                // UpdateBinning makes no read of its own; it decodes the 0x70 that
                // UpdateResolution has just cached, so it must stay after that call.
                UpdateBinning();
                UpdateOrientation();
                UpdateNoiseSuppression();
                // Runs after UpdateAgc so that, with equalization on, the contrast sliders and
                // labels end up hidden and their group disabled.
                UpdateHistogramEqualization();
                UpdateGammaCorrection();
                // Colour balance controls are updated even on monochrome cameras, where their
                // group is not on the form.
                UpdateColorBalance();
                if (parentForm.permissionLevel > 1)
                    UpdateColorEnhancement();
            }
            else if (currentPane == "NUC")
            {
                // UpdateNUC also caches 0x70, 0x71 and 0x7E, which the capture and save handlers
                // of this pane start from.
                UpdateNUC();
                UpdateDarkCurrent();
                UpdateTriggering();
                // The Ignore Busy box is read back only above level 1, although its group is on
                // the form from level 1.
                if(parentForm.permissionLevel > 1)
                    UpdateInitialize();
            }

            Cursor.Current = Cursors.Default;
        }

        /// <summary>
        /// Shows the status from the last exchange when it is nonzero. Only when it is zero is 0x60
        /// read, and its low byte then replaces it. Example: status 0x0A lists bad checksum and bad
        /// command format; 0x01 lists busy only.
        /// </summary>
        private void UpdateStatus()
        {
            string statusText = "";
            
            if (status == 0)
            {
                Read(0x60, ref register60);
                // The Read just above has already set status from its reply; the low byte of 0x60
                // overwrites that here.
                status = (byte)register60;
            }
            if (status == 0x00)
                statusText = "Camera is ready" + "\r\n" + "*No errors";
            else
            {
                if ((status & 0x01) == 0x01)
                    statusText += "Camera is busy" + "\r\n";
                if ((status & 0x02) == 0x02)
                    statusText += "*Bad checksum" + "\r\n";
                if ((status & 0x04) == 0x04)
                    statusText += "*Timeout" + "\r\n";
                if ((status & 0x08) == 0x08)
                    statusText += "*Bad command format" + "\r\n";
                if ((status & 0x10) == 0x10)
                    statusText += "*Undefined register" + "\r\n";
            }
            
            statusTextBox.Text = statusText;
        }

        //called in UpdatePanel to update firmware version string
        private void GetLatticeBuildNumber()
        {
            // 0xFD is register 0x7D with the read bit already set, which Read would add anyway.
            // The low 16 bits show as four hex digits: 0x01230456 gives 'Device 1 Build: 0456'.
            Read(0xFD, ref register7D);
            UInt32 buildNumber;
            buildNumber = register7D & 0xFFFF;
            latticeBuildText.Text = string.Format("Device 1 Build: {0:X4}", buildNumber);
        }

        //called in UpdatePanel to update firmware version string
        private void GetXilinxBuildNumber()
        {
            // The upper 16 bits of the same register: 0x01230456 shows 'Device 0 Build: 0123'.
            // Each build method reads 0x7D again, replacing the copy VerifyConnection tests.
            Read(0xFD, ref register7D);
            UInt32 buildNumber;
            buildNumber = register7D >> 16;
            xilinxBuildText.Text = string.Format("Device 0 Build: {0:X4}", buildNumber);
        }
        
        /// <summary>
        /// The serial number is the low 16 bits of 0x7B in decimal, so 0x00640005 shows 5.
        /// </summary>
        private void GetSerialNumber()
        {
            UInt32 data;
            Read(0x7B, ref register7B);
            data = register7B & 0xFFFF;
            string serialNumber = data.ToString();
            serialNumberText.Text = string.Format("Serial Number: {0}", serialNumber);
        }

        /// <summary>
        /// Joins decimal fields with dashes: bits 16 to 30 of 0x7B, then the four bytes of 0x7A
        /// with its top bit dropped, two bytes per group with no padding. Example: 0x7B =
        /// 0x00640005 and 0x7A = 0x01020304 give '100-12-34'.
        /// </summary>
        private void GetPartNumber()
        {
            UInt32 data;
            Read(0x7A, ref register7A);
            Read(0x7B, ref register7B);
            
            data = (register7B & 0x7FFF0000) >> 16;
            string partNumber = data.ToString();
            data = (register7A & 0x7F000000) >> 24;
            partNumber = partNumber + '-' + data.ToString();
            data = (register7A & 0xFF0000) >> 16;
            partNumber += data.ToString();
            data = (register7A & 0xFF00) >> 8;
            partNumber = partNumber + '-' + data.ToString();
            data = (register7A & 0xFF);
            partNumber += data.ToString();

            partNumberText.Text = string.Format("Part Number: {0}", partNumber);
        }

        #region AGC Contrast Stretch
        private void agcBrightnessTrackBar_Scroll(object sender, EventArgs e)
        {
            this.ChangeBrightness();
        }

        /// <summary>
        /// Writes the slider value into the low 16 bits of 0x76 as two's complement, keeping the
        /// upper half, which UpdateDarkCurrent shows as the dark current scale. Example: -1 becomes
        /// 0xFFFF and -256 becomes 0xFF00.
        /// </summary>
        private void ChangeBrightness()
        {
            UInt32 value;
            value = (UInt32)(agcBrightnessTrackBar.Value & 0xFFFF);
            register76 = register76 & 0xFFFF0000;
            register76 = register76 | value;
            Write(0x76, register76);
            // UpdateBrightness reads the register back and moves the slider to what the camera now
            // holds.
            this.UpdateBrightness();
        }

        private void agcContrastCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            this.EnableAutoContrast(agcContrastCheckBox.Checked); 
        }

        /// <summary>
        /// Automatic mode clears bits 29 and 30 of 0x75. Manual mode sets both and also loads both
        /// sliders, contrast into the low half of 0x75 and brightness into the low half of 0x76.
        /// Both registers are written in either case, then UpdateAgc reads them back; it tests bit
        /// 30 alone for manual mode.
        /// </summary>
        private void EnableAutoContrast(bool enable = true)
        {
            UInt32 value;
            if (enable)
            {
                register75 &= 0x9FFFFFFF;
            }
            else
            {
                // Manual AGC
                register75 |= 0x60000000;

                // Get Contrast TrackBar Value
                value = (UInt32)agcContrastTrackBar.Value;
                if (value > 45056)
                    value = 45056;
                // Only the low 16 bits are replaced, so the upper half of 0x75 goes back as last
                // read.
                register75 &= 0xFFFF0000;
                register75 = register75 | value;

                // Get Brightness TrackBar Value
                value = (UInt32)(agcBrightnessTrackBar.Value & 0xFFFF);
                register76 &= 0xFFFF0000;
                register76 |= value;
            }

            Write(0x75, register75);
            Write(0x76, register76);
            UpdateAgc();
        }

        private void agcContrastTrackBar_Scroll(object sender, EventArgs e)
        {
            this.ChangeContrast();
        }

        /// <summary>
        /// Writes the same contrast field as EnableAutoContrast, clamped the same way, without
        /// touching the mode bits, then reads it back through UpdateContrast.
        /// </summary>
        private void ChangeContrast()
        {
            UInt32 value;
            value = (UInt32)agcContrastTrackBar.Value;
            if (value > 45056)
                value = 45056;
            register75 &= 0xFFFF0000;
            register75 = register75 | value;
            Write(0x75, register75);
            this.UpdateContrast();
        }

        /// <summary>
        /// Reads the low 16 bits of 0x76 as signed and clamps to the slider's -256 to 255, since a
        /// Value outside the range would make the track bar throw. Example: 0xFF00 gives -256;
        /// 0x8000 gives -32768, clamped to -256; 0x0200 gives 512, clamped to 255.
        /// </summary>
        private void UpdateBrightness()
        {
            Read(0x76, ref register76);
            UInt32 value = register76 & 0xFFFF;
            // Sign extension: with bit 15 set, the upper 16 bits are filled with ones before the
            // cast to int.
            if ((value & 0x8000) == 0x8000)
                value |= 0xFFFF0000;

            int brightness = (int)value;

            if (brightness < -256)
                brightness = -256;
            if (brightness > 255)
                brightness = 255;
            
            agcBrightnessTrackBar.Value = brightness;
        }

        /// <summary>
        /// Clamps the low half of 0x75 to the slider's range of 4 to 45056 before assigning Value,
        /// so an out-of-range register value cannot make the track bar throw.
        /// </summary>
        private void UpdateContrast()
        {
            Read(0x75, ref register75);
            int contrast = (int)(register75 & 0xFFFF);
            if (contrast < 4)
                contrast = 4;
            if (contrast > 45056)
                contrast = 45056;
            agcContrastTrackBar.Value = contrast;
        }

        /// <summary>
        /// Bit 30 of 0x75 set means manual: the box is cleared and both sliders enabled. Otherwise
        /// the box is checked and the sliders locked. Setting Checked here sends nothing, since the
        /// handler is bound to Click.
        /// </summary>
        private void UpdateAgc()
        {
            Read(0x75, ref register75);
            if ((register75 & 0x40000000) == 0x40000000)
            {
                agcContrastCheckBox.Checked = false;
                agcContrastTrackBar.Enabled = true;
                agcBrightnessTrackBar.Enabled = true;
            }
            else
            {
                agcContrastCheckBox.Checked = true;
                agcContrastTrackBar.Enabled = false;
                agcBrightnessTrackBar.Enabled = false;
            }

            this.UpdateContrast();
            this.UpdateBrightness();

            return;
        }
        #endregion

        #region Exposure Group Box
        private void exposureCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            this.EnableAutoExposure(exposureCheckBox.Checked);
        }

        /// <summary>
        /// Bit 22 of 0x7E turns automatic exposure on. The other bits are written back from the
        /// cached copy, last read by UpdateExposure or UpdateNUC.
        /// </summary>
        private void EnableAutoExposure(bool enable = true)
        {
            if (enable)
            {
                register7E |= (1 << 22);
            }
            else
            {
                register7E &= ~(1u << 22);
            }
            Write(0x7E, register7E);

            this.UpdateExposure();
        }

        /// <summary>
        /// The slider value replaces the low 20 bits of 0x6D, keeping the top 12. Example: value
        /// 510 with 0x6D = 0x12300005 writes 0x123001FE.
        /// </summary>
        private void exposureTrackBar_Scroll(object sender, EventArgs e)
        {
            UInt32 value;
            value = (UInt32)exposureTrackBar.Value;
            register6D &= 0xFFF00000;
            register6D |= value;
            Write(0x6D, register6D);
            this.UpdateExposure();
        }

        /// <summary>
        /// Reads the exposure count from the low 20 bits of 0x6D, sets the slider's Maximum from
        /// the row window in 0x06 and 0x07, and shows the count in milliseconds using a fixed
        /// factor in seconds per count, capped at 33.3333 ms. The Automatic box mirrors bit 22 of
        /// 0x7E.
        /// </summary>
        private void UpdateExposure()
        {
            Double seconds;
            UInt32 dataWidth;
            UInt32 exposure;
            Read(0x6D, ref register6D);
            exposure = register6D & 0xFFFFF;
            Read(0x06, ref register06);
            // Bit 31 of both row registers is dropped before the width is worked out.
            register06 &= 0x7FFFFFFF;
            Read(0x07, ref register07);
            register07 &= 0x7FFFFFFF;
            Read(0x7E, ref register7E);
            if ((register7E & 0x00400000) == 0x00400000)
            {
                exposureCheckBox.Checked = true;
                exposureTrackBar.Enabled = false;
            }
            else
            {
                exposureCheckBox.Checked = false;
                exposureTrackBar.Enabled = true;
            }

            // The width is the distance between the two row values plus 32, so equal values still
            // give a Maximum of 31, above the Minimum of 1. Example: 61 and 1020, as written for
            // 1280 x 960, give 991 and a Maximum of 990; 301 and 780 give 511 and 510.
            if ((register07 & 0x7FFFFFFF) > (register06 & 0x7FFFFFF))
                dataWidth = (register07 & 0x7FFFFFFF) - (register06 & 0x7FFFFFF) + 32;
            else
                dataWidth = (register06 & 0x7FFFFFFF) - (register07 & 0x7FFFFFF) + 32;
            seconds = 3.398527e-05;
            exposureTrackBar.Maximum = (int)(dataWidth - 1);
            // The count is clamped into the slider's range before it is assigned, since a Value
            // outside Minimum to Maximum would throw.
            if (exposure > exposureTrackBar.Maximum)
                exposure = (uint)exposureTrackBar.Maximum;
            else if (exposure < exposureTrackBar.Minimum)
                exposure = (uint)exposureTrackBar.Minimum;

            exposureTrackBar.Value = (int)exposure;

            // Example: 510 counts give 17.33 ms; 990 counts give 33.65 ms, which is capped and
            // shown as 33.33 ms.
            Double milliseconds = seconds * exposure * 1000.0;
            if (milliseconds > 33.3333)
                milliseconds = 33.3333;
            exposureLabel.Text = string.Format("{0:0.00} ms", milliseconds);

            return;
        }
        #endregion

        #region Noise Suppression

        /// <summary>
        /// The level is bits 24 to 27 of 0x71, 0 to 15, the slider's range. The label shows level
        /// plus one as a multiplier, so level 3 shows '4x' and level 0 shows 'Off'. Bit 29 is the
        /// automatic flag.
        /// </summary>
        private void UpdateNoiseSuppression()
        {
            Read(0x71, ref register71);
            Byte level = (byte)((register71 >> 24) & 0x0F);
            noiseSuppTrackBar.Value = level;

            if(level > 0)
                noiseSuppLabel.Text = string.Format("{0}x", level + 1);
            else
                noiseSuppLabel.Text = "Off";

            if ((register71 & 0x20000000) == 0x20000000)
            {
                noiseSuppCheckBox.Checked = true;
            }
            else
            {
                noiseSuppCheckBox.Checked = false;
            }
        }

        /// <summary>
        /// Toggles only bit 29 of 0x71; the level bits go back as last read.
        /// </summary>
        private void noiseSuppCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            if (noiseSuppCheckBox.Checked)
            {
                register71 |= 0x20000000;
            }
            else
            {
                register71 &= 0xDFFFFFFF;
            }

            Write(0x71, register71);
            UpdateNoiseSuppression();
        }

        private void noiseSuppTrackBar_Scroll(object sender, EventArgs e)
        {
            UInt32 value;
            // 0xE0FFFFFF clears bits 24 to 28, and bit 28 is set again only for a nonzero level.
            // Example: level 3 with bits 29 to 31 clear makes the top byte 0x13; level 0 leaves
            // bits 24 to 28 all clear.
            value = (UInt32)(noiseSuppTrackBar.Value << 24);

            register71 &= 0xE0FFFFFF;

            register71 |= value;
            if (noiseSuppTrackBar.Value > 0)
                register71 |= 0x10000000;

            Write(0x71, register71);
            UpdateNoiseSuppression();
        }
        #endregion

        #region Camera Link

        /// <summary>
        /// The mode is 0x70 shifted right by 20 and cut to a byte, so it holds bits 20 to 27 and
        /// matches 4, 0 or 7 only when bits 23 to 27 are clear; any other value leaves the buttons
        /// as they were. The lower-14-bit choice is shown only above permission level 1.
        /// </summary>
        private void UpdateCameraLink()
        {
            Read(0x70, ref register70);
            Byte mode = (byte)(register70 >> 20);
            if (mode == 4)
            {
                cameraLinkStandardButton.Checked = true;
                cameraLinkLowLightButton.Checked = false;
                cameraLinkUpper14Button.Checked = false;
            }
            else if (mode == 0)
            {
                cameraLinkStandardButton.Checked = false;
                cameraLinkLowLightButton.Checked = true;
                cameraLinkUpper14Button.Checked = false;
            }
            else if (mode == 7)
            {
                cameraLinkStandardButton.Checked = false;
                cameraLinkLowLightButton.Checked = false;
                cameraLinkUpper14Button.Checked = true;
            }

            if (this.parentForm.permissionLevel < 2)
                cameraLinkUpper14Button.Visible = false;
            else
                cameraLinkUpper14Button.Visible = true;
        }

        private void cameraLinkStandardButton_CheckedChanged(object sender, EventArgs e)
        {
            this.ChangeCameraLinkMode();
        }

        private void cameraLinkLowLightButton_CheckedChanged(object sender, EventArgs e)
        {
            this.ChangeCameraLinkMode();
        }

        private void cameraLinkUpper14Button_CheckedChanged(object sender, EventArgs e)
        {
            this.ChangeCameraLinkMode();
        }

        /// <summary>
        /// Clears bits 20 to 22 of 0x70 and sets 4 for full bit depth or 7 for the lower 14 bits;
        /// the scaled mode leaves the field at 0. Clicking a button that is already checked writes
        /// the same value again.
        /// </summary>
        private void ChangeCameraLinkMode()
        {
            register70 &= 0xFF8FFFFF;

            if (cameraLinkStandardButton.Checked)
            {
                register70 |= 0x00400000;
            }
            else if (cameraLinkUpper14Button.Checked)
            {
                register70 |= 0x00700000;
            }
            Write(0x70, register70);
            UpdateCameraLink();
            
        }

        #endregion

        #region Histogram Equalization

        /// <summary>
        /// Bit 5 of 0x71 is the enable. While it is on, the contrast stretch group is disabled with
        /// its sliders and labels hidden, and the plateau box is shown above permission level 0.
        /// The plateau is the upper half of 0x73, capped at 128 for display.
        /// </summary>
        private void UpdateHistogramEqualization()
        {
            Read(0x71, ref register71);
            Read(0x73, ref register73);
            if (((register71 & 0x20) == 0x20))
            {
                histogramCheckBox.Checked = true;
                if (this.parentForm.permissionLevel > 0)
                {
                    histogramPlateauTextBox.Visible = true;
                    histogramPlateauLabel.Visible = true;
                }
                agcContrastGroup.Enabled = false;
                agcBrightnessLabel.Visible = false;
                agcContrastLabel.Visible = false;
                agcBrightnessTrackBar.Visible = false;
                agcContrastTrackBar.Visible = false;
            }
            else
            {
                histogramCheckBox.Checked = false;
                histogramPlateauTextBox.Visible = false;
                histogramPlateauLabel.Visible = false;
                agcContrastGroup.Enabled = true;
                agcBrightnessLabel.Visible = true;
                agcContrastLabel.Visible = true;
                agcBrightnessTrackBar.Visible = true;
                agcContrastTrackBar.Visible = true;
            }

            UInt32 plateau = register73 >> 16;
            if (plateau < 0) plateau = 0;
            if (plateau > 128) plateau = 128;

            histogramPlateauTextBox.Text = plateau.ToString();
        }

        private void histogramCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            this.ChangeHistogramEnable();
        }

        /// <summary>
        /// Enabling sets bits 5 and 12 of 0x71, clears bits 8 to 11, and clears bits 20 and 21 of
        /// 0x70, which lie in the camera link field: mode 7 becomes 4, so lower-14-bit output
        /// becomes full bit depth. At permission level 0 the plateau is also set to 0x5A (90).
        /// Disabling clears bit 5 only.
        /// </summary>
        private void ChangeHistogramEnable(bool update = true)
        {
            if (histogramCheckBox.Checked)
            {
                register71 |= 0x00001020;
                register71 &= ~0x00000F00u;
                register70 &= ~0x300000u;

                if (this.parentForm.permissionLevel == 0)
                {
                    register73 &= 0x0000ffff;
                    register73 |= 0x5a0000;
                    Write(0x73, register73);
                }
            }
            else
            {
                register71 &= ~0x20u;
            }
            Write(0x71, register71);
            // 0x70 is sent from its cache, as last read when the pane was filled or changed, even
            // when only 0x71 was meant to change.
            Write(0x70, register70);
            UpdateHistogramEqualization();
        }
 

        private void histogramPlateauTextBox_Enter(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                ChangePlateau();
            }
        }

        /// <summary>
        /// Takes the box as a decimal number, caps it at 128 and puts it in the upper half of 0x73,
        /// keeping the lower half. Example: '200' is capped to 128 and stored as 0x0080 in bits 16
        /// to 31. Convert.ToUInt32 throws on empty, negative or non-numeric text.
        /// </summary>
        private void ChangePlateau(bool update = true)
        {
            UInt32 plateau = Convert.ToUInt32(histogramPlateauTextBox.Text);

            if (plateau < 0) plateau = 0;
            if (plateau > 128) plateau = 128;

            register73 &= 0x0000ffff;
            register73 += ((plateau) << 16);
            Write(0x73, register73);
            UpdateHistogramEqualization();
        }
        #endregion

        #region Gamma Correction

        /// <summary>
        /// Gamma correction is bit 4 of 0x71.
        /// </summary>
        private void UpdateGammaCorrection()
        {
            Read(0x71, ref register71);
            if (((register71 & 0x10) == 0x10))
            {
                gammaCheckBox.Checked = true;
            }
            else
            {
                gammaCheckBox.Checked = false;
            }
        }

        private void gammaCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            this.ChangeGammaEnable();
        }

        private void ChangeGammaEnable()
        {
            if (gammaCheckBox.Checked)
            {
                register71 |= 0x00000010;
            }
            else
            {
                register71 &= ~0x10u;
            }
            Write(0x71, register71);
            UpdateGammaCorrection();
        }
        #endregion

        #region Non-Uniformity Correction
        /// <summary>
        /// Toggles bit 1 of 0x71, the bit UpdateNUC shows in this box, then reads the register
        /// back.
        /// </summary>
        private void nucEnableCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            if (nucEnableCheckBox.Checked)
            {
                register71 |= 0x00000002;
            }
            else
            {
                register71 &= ~0x02u;
            }
            
            Write(0x71, register71);
            UpdateNUC();
        }

        /// <summary>
        /// Captures the flat field reference in two passes with the poll stopped, after saving 0x71
        /// and 0x7E. Each pass writes fixed values to 0x7E and 0x71, polls bit 0 of 0x70 for
        /// completion up to 1000 reads with no delay between them, and ends by writing 0x71 =
        /// 0x4000. Afterwards 0x7E is restored, bit 15 of 0x70 is pulsed, and 0x71 returns to its
        /// saved value with bit 14 cleared.
        /// </summary>
        private void nucCaptureDarkButton_Click(object sender, EventArgs e)
        {
            if(MessageBox.Show("Please make sure the lens cover is in place before proceding.", null, MessageBoxButtons.OKCancel, MessageBoxIcon.Warning) == DialogResult.Cancel)
                return;

            timer.Stop();

            if (parentForm.permissionLevel < 2)
                Cursor.Current = Cursors.WaitCursor;

            UInt32 reg71, reg7E;
            reg71 = register71;
            reg7E = register7E;
            Write(0x7E, 0x10800558);
            Write(0x71, 0x00004001);

            for (int i = 0; i < 1000; i++)
            {
                UInt32 readStatus = 0;
                // A failed read leaves readStatus at 0, so it counts as not yet done rather than
                // as an error.
                Read(0x70, ref readStatus);
                if ((readStatus & 1) == 1)
                {
                    break;
                }

                // After the 1000th read without completion the connection is dropped and the
                // method returns without restoring 0x71 and 0x7E.
                if (i >= 999)
                {
                    MessageBox.Show("Dark frame NUC failed. UCC will disconnect from the camera following closure of this message box. Please cycle camera power.");
                    parentForm.LostConnection();
                    timer.Start();
                    return;
                }
            }
            Write(0x71, 0x00004000);
       
            Write(0x7E, 0x108005D8);
            Write(0x71, 0x00004040);

            for (int i = 0; i < 1000; i++)
            {
                UInt32 readStatus = 0;
                Read(0x70, ref readStatus);
                if ((readStatus & 1) == 1)
                {
                    break;
                }

                if (i >= 999)
                {
                    MessageBox.Show("Dark frame NUC failed. UCC will disconnect from the camera following closure of this message box. Please cycle camera power.");
                    parentForm.LostConnection();
                    timer.Start();
                    return;
                }
            }
            Write(0x71, 0x00004000);
            
             Write(0x7E, 0x10000558);
             Write(0x71, 0x00004002);

             // 0x71 returns with bit 14 added, together with the saved 0x7E, before the 0x70
             // pulse; bit 14 is dropped only after the pulse.
             register71 = reg71 | 0x00004000;
             register7E = reg7E;

            Write(0x71, register71);
            Write(0x7E, register7E);

            // After a 100 ms pause, bit 15 of the cached 0x70 is raised for another 100 ms and
            // lowered. These sleeps, like the whole capture, run on the UI thread.
            Thread.Sleep(100);
            register70 |= 0x8000;
            Write(0x70, register70);

            Thread.Sleep(100);
            register70 &= ~0x8000u;
            Write(0x70, register70);

            register71 = (reg71 & ~0x00004000u);
            Write(0x71, register71);

            Cursor.Current = Cursors.Default;
            timer.Start();
            return;
        }

        /// <summary>
        /// Caches 0x70, 0x71 and 0x7E for the capture and save handlers, and shows the enable box
        /// and Save button above permission level 0; they start hidden in each newly built pane.
        /// </summary>
        private void UpdateNUC()
        {
            Read(0x70, ref register70);
            Read(0x71, ref register71);
            Read(0x7E, ref register7E);
            if((register71 & 0x2) == 0x2)
            {
                nucEnableCheckBox.Checked = true;
            }
            else
            {
                nucEnableCheckBox.Checked = false;
            }

            if(this.parentForm.permissionLevel > 0)
            {
                nucSaveButton.Visible = true;
                nucEnableCheckBox.Visible = true;
            }
        }

        /// <summary>
        /// Waits for bit 2 of 0x70, which reports a store as done. After 6000 reads (at least a
        /// minute) or a failed read the user is told, the connection is dropped and false is
        /// returned.
        /// </summary>
        private bool WaitForStore(string job)
        {
            UInt32 readStatus = 0x0;
            // readStatus starts at 0, so at least one read is made; the completion bit is tested
            // only in the loop condition, after each read.
            for (int i = 0; (readStatus & 0x0004) != 0x0004; i++)
            {
                if ((i >= 6000) || !Read(0x70, ref readStatus))
                {
                    MessageBox.Show(job + " failed. UCC will disconnect from the camera following closure of this message box. Please cycle camera power.");
                    parentForm.LostConnection();
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Stores the flat-field data. Bit 14 of 0x71 is held on while 0x70 is driven through two
        /// store steps (bits 17 and 18). Each step waits for bit 2 of 0x70, then 0x70 and 0x71 are
        /// restored and bit 14 is cleared. Each wait is WaitForStore's.
        /// </summary>
        private void nucSaveButton_Click(object sender, EventArgs e)
        {
            timer.Stop();
            if (parentForm.permissionLevel < 2)
                Cursor.Current = Cursors.WaitCursor;

            UInt32 reg71, reg70;
             
            reg71 = register71;
            reg70 = register70;

            // first turn on NUC for miscellaneous (non flat field) corrections
            register71 |= 0x00004000;
            Write(0x71, register71);

            // pulse save dark
            register70 |= 0x00020000;
            // 0x70 is written as a fixed value rather than from the cache; the saved reg70 puts
            // the camera's own value back once both steps are done.
            register70 = 0x0002010D;
            Write(0x70, register70);

            // wait for save dark to complete
            if (!WaitForStore("Flat field save"))
                return;
            
            // Reached only when the first step finished; a failed wait has returned above with the
            // poll still stopped and both registers left as written.
            register70 &= 0xFFF1FFFF;
            register70 = 0x0000010D;
            Write(0x70, register70);

            // pulse save dark again
            register70 |= 0x00060000;
            register70 = 0x0006010D;
            Write(0x70, register70);

            // wait for save dark to complete
            if (!WaitForStore("Flat field save"))
                return;

            // clear save dark
            register70 &= 0xFFF1FFFF;
            register70 = 0x0000010D;
            Write(0x70, register70);

            // return 0x70 register to original value
            register70 = reg70;
            Write(0x70, register70);

            // return 0x71 register to original value
            register71 = reg71;
            // reg71 may already have had bit 14 set, so a second write clears it explicitly.
            Write(0x71, register71);

            // turn off NUC for miscellaneous display correction
            register71 &= 0xFFFFBFFF;
            Write(0x71, register71);

            Cursor.Current = Cursors.Default;
            timer.Start();
        }

        #endregion NUC

        #region Resolution

        /// <summary>
        /// Derives invert from the row window, 0x06 above 0x07 being the order ChangeResolution
        /// writes for invert, and the resolution from bits 8 and 9 of 0x70: 0 is 640 x 480 and 1 is
        /// 1280 x 960; other values leave the buttons. It leaves 0x70 cached for UpdateBinning.
        /// </summary>
        void UpdateResolution()
        {
            Read(0x06, ref register06);
            Read(0x07, ref register07);
            Read(0x70, ref register70);

            if((register06 & 0xffff) > (register07 & 0xffff))
            {
                invertCheckBox.Checked = true;
                invert = true;
            }
            else
            {
                invertCheckBox.Checked = false;
                invert = false;
            }

            byte mode = (byte)((register70 >> 8) & 0x3);
            if (mode == 0)
            {
                resolution640Button.Checked = true;
                resolution1280Button.Checked = false;
            }
            else if (mode == 1)
            {
                resolution640Button.Checked = false;
                resolution1280Button.Checked = true;
            }

            return;
        }

        private void resolution640Button_CheckedChanged(object sender, EventArgs e)
        {
            ChangeResolution(false);
        }

        private void resolution1280Button_CheckedChanged(object sender, EventArgs e)
        {
            ChangeResolution();
        }

        /// <summary>
        /// medium true selects 1280 x 960 and false 640 x 480. Bits 8 and 9 of 0x70 are cleared and
        /// bit 8 set for 1280. Each branch writes the row window to 0x06 and 0x07, the larger value
        /// first when invert is set, then fixed values to 0x08, 0x03 and 0x02, clears bit 15 of
        /// 0x7E and writes 0x70 last, so binning and revert bits set by the callers go out with it.
        /// </summary>
        private void ChangeResolution(bool medium = true)
        {
            register70 &= 0xFFFFFCFF;

            if (medium)
            {
                if (invert)
                {
                    // 61 to 1020 spans 960 values; the order of the pair is what UpdateResolution
                    // and UpdateOrientation read back as invert.
                    Write(0x06, 1020);
                    Write(0x07, 61);
                }
                else
                {
                    Write(0x06, 61);
                    Write(0x07, 1020);
                }
                Write(0x08, 0x4003F2);
                Write(0x03, 0xA63);
                Write(0x02, 0x124FF3C);
                register7E &= 0xFFFF7FFF;
                Write(0x7E, register7E);
                register70 |= 0x100;
                Write(0x70, register70);
            }
            else if (!medium && !color)
            {
                // Reached only on monochrome cameras; on a colour camera a request for 640 x 480
                // writes nothing and only rereads the state.
                if (invert)
                {
                    // 301 to 780 spans 480 values.
                    Write(0x06, 780);
                    Write(0x07, 301);
                }
                else
                {
                    Write(0x06, 301);
                    Write(0x07, 780);
                }
                Write(0x08, 0x400212);
                Write(0x03, 0x144F);
                Write(0x02, 0x124FF3C);
                register7E &= 0xFFFF7FFF;
                Write(0x7E, register7E);
                Write(0x70, register70);
            }

            UpdateResolution();
        }

        #endregion Resolution

        #region Binning
        /// <summary>
        /// Decodes bits 29 and 30 of the cached 0x70 without reading it, so it relies on a fresh
        /// read just before: UpdateResolution in UpdatePanel, or ChangeResolution in
        /// ChangeBinningMode. Mode 3 leaves the buttons as they were.
        /// </summary>
        void UpdateBinning()
        {
            UInt32 mode = (register70 & 0x60000000) >> 29;

            switch (mode)
            {
                case 0: // Off
                    binningOffButton.Checked = true;
                    binningAveragedButton.Checked = false;
                    binningBrightButton.Checked = false;
                    break;
                case 1: // Averaged
                    binningOffButton.Checked = false;
                    binningAveragedButton.Checked = true;
                    binningBrightButton.Checked = false;
                    break;
                case 2: // Bright
                    binningOffButton.Checked = false;
                    binningAveragedButton.Checked = false;
                    binningBrightButton.Checked = true;
                    break;
            }
        }

        private void binningOffButton_CheckedChanged(object sender, EventArgs e)
        {
            ChangeBinningMode();
        }

        private void binningAveragedButton_CheckedChanged(object sender, EventArgs e)
        {
            ChangeBinningMode();
        }

        private void binningBrightButton_CheckedChanged(object sender, EventArgs e)
        {
            ChangeBinningMode();
        }

        /// <summary>
        /// Binning fixes the resolution: off switches to 640 x 480, averaged sets bit 29 and bright
        /// sets bit 30, each with 1280 x 960. The bits go into the cached 0x70 before
        /// ChangeResolution, which writes them together with the resolution bits.
        /// </summary>
        private void ChangeBinningMode(bool update = true)
        {
            register70 &= 0x9FFFFFFF;

            if (binningOffButton.Checked)
            {
                resolution640Button.Checked = true;
                resolution1280Button.Checked = false;
                ChangeResolution(false);
            }
            else if (binningAveragedButton.Checked)
            {
                resolution640Button.Checked = false;
                resolution1280Button.Checked = true;
                register70 |= 0x20000000;
                ChangeResolution();
            }
            else if (binningBrightButton.Checked)
            {
                resolution640Button.Checked = false;
                resolution1280Button.Checked = true;
                register70 |= 0x40000000;
                ChangeResolution();
            }

            UpdateBinning();
        }

        #endregion Binning

        #region Orientation

        /// <summary>
        /// Uses the same invert test as UpdateResolution; revert is bit 12 of 0x70.
        /// </summary>
        private void UpdateOrientation()
        {
            Read(0x06, ref register06);
            Read(0x07, ref register07);
            Read(0x70, ref register70);

            if ((register06 & 0xffff) > (register07 & 0xffff))
            {
                invertCheckBox.Checked = true;
                invert = true;
            }
            else
            {
                invertCheckBox.Checked = false;
                invert = false;
            }
            if ((register70 & 0x1000) == 0x1000)
            {
                revertCheckBox.Checked = true;
            }
            else
            {
                revertCheckBox.Checked = false;
            }

            return;
        }

        /// <summary>
        /// Invert is applied by rewriting the row window at the resolution shown, since
        /// ChangeResolution writes the pair in the order invert chooses.
        /// </summary>
        private void invertCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            invert = invertCheckBox.Checked;
            ChangeResolution(!resolution640Button.Checked);
            UpdateOrientation();
        }

        /// <summary>
        /// The bit is only changed in the cached 0x70. ChangeResolution then writes it to the
        /// camera, in the resolution that is shown.
        /// </summary>
        private void revertCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            if (revertCheckBox.Checked)
            {
                register70 |= 0x1000;
            }
            else
            {
                register70 &= ~0x1000u;
            }
            ChangeResolution(!resolution640Button.Checked);
            UpdateOrientation();
        }
        #endregion Orientation

        #region Color Controls

        /// <summary>
        /// Bit 21 of 0x74 turns colour balance on and bit 22 picks manual over automatic; the Do
        /// button is enabled only in manual mode.
        /// </summary>
        private void UpdateColorBalance()
        {
            Read(0x74, ref register74);

            if ((register74 & 0x200000) == 0x200000)
            {
                colorBalanceOffButton.Checked = false;
                if ((register74 & 0x400000) == 0x400000)
                {
                    colorBalanceManualButton.Checked = true;
                    colorBalanceAutoButton.Checked = false;
                    colorBalanceDoButton.Enabled = true;
                }
                else
                {
                    colorBalanceManualButton.Checked = false;
                    colorBalanceAutoButton.Checked = true;
                    colorBalanceDoButton.Enabled = false;
                }
            }
            else
            {
                colorBalanceOffButton.Checked = true;
                colorBalanceManualButton.Checked = false;
                colorBalanceAutoButton.Checked = false;
                colorBalanceDoButton.Enabled = false;
            }
        }
        
        void colorBalanceIntervalTextBox_Enter(Object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                UInt32 interval = Convert.ToUInt32(colorBalanceIntervalTextBox.Text);
                register75 &= 0xff00ffff;
                register75 |= interval << 16;
                Write(0x75, register75);
                UpdateColorBalance();
            }
        }

        /// <summary>
        /// Automatic sets bit 21 and clears bit 22.
        /// </summary>
        private void colorBalanceAutoButton_CheckedChanged(object sender, EventArgs e)
        {
            register74 |= 0x200000;
            register74 &= 0xffbfffff;
            Write(0x74, register74);
            UpdateColorBalance();
        }

        /// <summary>
        /// Manual sets bits 21 and 22 together.
        /// </summary>
        private void colorBalanceManualButton_CheckedChanged(object sender, EventArgs e)
        {
            register74 |= 0x600000;
            Write(0x74, register74);
            UpdateColorBalance();
        }

        /// <summary>
        /// Off clears bits 21 and 22.
        /// </summary>
        private void colorBalanceOffButton_CheckedChanged(object sender, EventArgs e)
        {
            register74 &= 0xff9fffff;
            Write(0x74, register74);
            UpdateColorBalance();
        }

        /// <summary>
        /// Drops bit 22 for 35 ms and raises it again, giving the camera a fresh rising edge while
        /// in manual mode; the register is not read back afterwards.
        /// </summary>
        private void colorBalanceDoButton_Click(object sender, EventArgs e)
        {
            register74 &= 0xffbfffff;
            Write(0x74, register74);
            System.Threading.Thread.Sleep(35);
            register74 |= 0x400000;
            Write(0x74, register74);
        }

        /// <summary>
        /// Bit 7 of 0x71 is the dark current enable. The scale is the upper 16 bits of 0x76 divided
        /// by 1024: 0x0800 shows 2.00 and 0x0400 shows 1.00. It also caches 0x70 and 0x71 for the
        /// capture and save handlers.
        /// </summary>
        private void UpdateDarkCurrent()
        {
            Read(0x70, ref register70);
            Read(0x71, ref register71);
            Read(0x76, ref register76);

            if ((register71 & 0x80) == 0x80)
            {
                darkCurrentCheckBox.Checked = true;
            }
            else
            {
                darkCurrentCheckBox.Checked = false;
            }

            Double scale = (register76 >> 16) / 1024.0;
            darkCurrentScaleTextBox.Text = string.Format("{0:0.00}", scale);
        }

        /// <summary>
        /// Toggles bit 7 of 0x71, then reads it back together with the scale.
        /// </summary>
        private void darkCurrentCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            if (darkCurrentCheckBox.Checked)
            {
                register71 |= 0x80;
            }
            else
            {
                register71 &= ~0x80u;
            }
   
            Write(0x71, register71);

            UpdateDarkCurrent();
        }

        /// <summary>
        /// Captures dark current with the poll stopped. Bit 14 of 0x71 is set, then bit 1 set and
        /// bit 7 cleared, and bit 10 of 0x70 is held until bit 0 of 0x70 reports completion, up to
        /// 1000 reads. Then bit 10 is lowered and 0x71 is restored from its saved value with bit 7
        /// set, so dark current correction ends up on whatever its state before.
        /// </summary>
        private void darkCurrentButton_Click(object sender, EventArgs e)
        {
            if (MessageBox.Show("Please make sure the lens cover is in place before proceding.", null, MessageBoxButtons.OKCancel, MessageBoxIcon.Warning) == DialogResult.Cancel)
                return;

            timer.Stop();

            if (parentForm.permissionLevel < 2)
                Cursor.Current = Cursors.WaitCursor;

            UInt32 reg71;
            reg71 = register71;

            // Bit 14 goes out in its own write before the other 0x71 bits change.
            register71 |= 0x00004000;
            Write(0x71, register71);

            register71 |= 0x00000002;
            register71 &= ~0x00000080u;
            Write(0x71, register71);

            register70 |= 0x00000400;
            Write(0x70, register70);

            for (int i = 0; i < 1000; i++)
                {
                    UInt32 readStatus = 0;
                    // As in the flat field capture, a failed read leaves readStatus at 0 and
                    // counts as not done.
                    Read(0x70, ref readStatus);
                    if((readStatus & 1) == 1)
                    {
                        break;
                    }

                    // On timeout the connection is dropped and the poll restarted, with bit 10 of
                    // 0x70 still set.
                    if (i >= 999)
                    {
                        MessageBox.Show("Dark current NUC failed. UCC will disconnect from the camera following closure of this message box. Please cycle camera power.");
                        parentForm.LostConnection();
                        timer.Start();
                        return;
                    }
                }

            register70 &= ~0x00000400u;
            Write(0x70, register70);

            register71 = reg71 | 0x80;
            Write(0x71, register71);

            Cursor.Current = Cursors.Default;

            timer.Start();
            UpdateDarkCurrent();
        }

        /// <summary>
        /// Stores the dark current data. Bit 14 of 0x71 is held while bits 17 and 19 of 0x70
        /// request the store, and WaitForStore waits for bit 2 of 0x70.
        /// </summary>
        private void darkCurrentSaveButton_Click(object sender, EventArgs e)
        {
            timer.Stop();

            if (parentForm.permissionLevel < 2)
                Cursor.Current = Cursors.WaitCursor;

            register71 |= 0x00004000;
            Write(0x71, register71);

            register70 |= 0xA0000;
            Write(0x70, register70);

            if (!WaitForStore("Dark current save"))
                return;

            // 0xFFF1FFFF clears bits 17 to 19 together.
            register70 &= 0xFFF1FFFF;
            Write(0x70, register70);

            register71 &= 0xFFFFBFFF;
            Write(0x71, register71);

            Cursor.Current = Cursors.Default;
            timer.Start();
            return;
        }

        /// <summary>
        /// Bit 23 of 0x74 enables colour enhancement and the top byte is its level; that byte is
        /// always 0 to 255, inside the slider's range.
        /// </summary>
        private void UpdateColorEnhancement()
        {
            Read(0x74, ref register74);

            if ((register74 & 0x800000) == 0x800000)
            {
                colorEnhancementCheckBox.Checked = true;
            }
            else
            {
                colorEnhancementCheckBox.Checked = false;
            }
            colorEnhancementTrackBar.Value = (int)(register74 >> 24);
        }

        private void colorEnhancementCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            this.ChangeColorEnhancementEnable();
        }

        /// <summary>
        /// Toggles bit 23 of 0x74 and reads it back.
        /// </summary>
        private void ChangeColorEnhancementEnable(bool update = true)
        {
            if (colorEnhancementCheckBox.Checked)
            {
                register74 |= 0x800000;
            }
            else
            {
                register74 &= ~0x800000u;
            }
            Write(0x74, register74);
            UpdateColorEnhancement();
        }

        private void colorEnhancementTrackBar_Scroll(object sender, EventArgs e)
        {
            // The slider's 0 to 255 becomes the top byte; the lower 24 bits, colour balance bits
            // included, are kept. Example: 128 puts 0x80 in bits 24 to 31.
            UInt32 value = (UInt32)(colorEnhancementTrackBar.Value << 24);
            register74 &= 0x00FFFFFF;
            register74 |= value;
            Write(0x74, register74);
            UpdateColorEnhancement();
        }

        #endregion Color Controls

        #region Camera Reprogram

        /// <summary>
        /// Reprogramming runs in two phases, each with its own modal progress dialog. First the
        /// file is streamed with bit 27 of 0x70 set and the serial link switched to the other baud
        /// rate. Then the link is set back and, if every block went through, the selected board is
        /// told to store the image in non-volatile memory. ShowDialog blocks until StopWork closes
        /// the dialog, which keeps the steps in order.
        /// </summary>
        private void reprogramButton_Click(object sender, EventArgs e)
        {
            if (!reprogramClockBoardButton.Checked && !reprogramSensorBoardButton.Checked && !reprogramIOBoardButton.Checked)
            {
                MessageBox.Show("Please select which board you wish to reprogram");
                return;
            }

            OpenFileDialog dlg = new OpenFileDialog();
            dlg.Filter = "Bin File|*.bin";
            dlg.Title = "Select file for reprogramming";
            // Cancelling the dialog leaves FileName empty, which ends the click with nothing sent.
            dlg.ShowDialog();
            if (dlg.FileName == "")
                return;

            timer.Stop();

            bgWorker = new BackgroundWorker();
            bgWorker.DoWork +=new DoWorkEventHandler(ReprogramWorker);
            bgWorker.RunWorkerCompleted +=new RunWorkerCompletedEventHandler(StopWork);
            bgWorker.WorkerReportsProgress = true;
            bgWorker.ProgressChanged +=new ProgressChangedEventHandler(UpdateProgress);
            progress = new Progress();
            progress.Text = "Reprogramming...";
            // The bar counts blocks: ReprogramWorker reports each block number, 1 to 580, as its
            // progress value.
            progress.progressBar.Maximum = 580;

            // Bit 27 goes out at the current baud rate and the rate is switched only afterwards;
            // on the way back, the write clearing it is sent before the rate is restored.
            register70 |= (1 << 27);
            Write(0x70, register70);
            SerialData.ChangeBaudRate(1);
            bgWorker.RunWorkerAsync(dlg.FileName);
            progress.ShowDialog(parentForm);
           
            register70 &= ~(1u << 27);
            Write(0x70, register70);
            SerialData.ChangeBaudRate(0);

            // The worker leaves the file open however it ends, so both objects are disposed here
            // once the dialog has closed.
            if (binaryFile != null)
                binaryFile.Dispose();
            if (fileStream != null)
                fileStream.Dispose();

            bgWorker.Dispose();

            // A transfer that stopped part way is not stored.
            if (!reprogrammed)
            {
                timer.Start();
                return;
            }

            // The second dialog hides its cancel button and shows a marquee, since
            // ReprogramSaveWorker reports no progress.
            progress = new Progress();
            progress.Text = "Saving to non-volatile memory...";
            progress.progressCancelButton.Visible = false;
            progress.progressBar.Style = ProgressBarStyle.Marquee;

            bgWorker = new BackgroundWorker();
            bgWorker.DoWork += new DoWorkEventHandler(ReprogramSaveWorker);
            bgWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(StopWork);
            bgWorker.RunWorkerAsync();
            progress.ShowDialog(parentForm);
            bgWorker.Dispose();

            timer.Start();
        }

        /// <summary>
        /// Sends 580 blocks of 640 32-bit words, read big-endian from the file. Words after index
        /// 540 in block 580 are sent as zero, so the file supplies 579 x 2560 + 541 x 4 = 1,484,404
        /// bytes. Each block is opened with 0x61 = block number, filled through 0x62, and committed
        /// by writing the number again with bit 14 set. Bit 31 of 0x61 is then polled up to 1000
        /// reads. The final write of 0 to 0x61 ends the transfer, and only then is reprogrammed set.
        /// </summary>
        private void ReprogramWorker(object sender, DoWorkEventArgs e)
        {
            // Cleared first, so any early return leaves it false and the click handler skips the
            // store phase.
            reprogrammed = false;
            try
            {
                // FileMode.Open fails on a missing file; the message box is shown from the worker
                // and the worker ends.
                fileStream = new FileStream(e.Argument.ToString(), FileMode.Open);
            }
            catch (Exception ex)
            {
                MessageBox.Show(String.Format("File error, {0}", ex.ToString()));
                return;
            }

            try
            {
                binaryFile = new BinaryReader(fileStream);
            }
            catch
            {
                return;
            }

            timeNow = DateTime.Now;
            for (uint block = 1; block < 581; block++)
            {
                // Write returns nonzero on a serial failure or any status error bit, and the
                // transfer stops there with reprogrammed still false.
                if (Write(0x61, block) != 0)
                {
                    MessageBox.Show("Write command failed.");
                    return;
                }

                for (uint i = 0; i < 640; i++)
                {
                    UInt32 data = 0;
                    if ((block >= 580) && (i > 540))
                        data = 0;
                    else
                    {
                        // BinaryReader.ReadByte throws at end of stream, so a shorter file ends
                        // the worker with an exception, which StopWork shows.
                        data = (UInt32)(binaryFile.ReadByte() << 24);
                        data += (UInt32)(binaryFile.ReadByte() << 16);
                        data += (UInt32)(binaryFile.ReadByte() << 8);
                        data += binaryFile.ReadByte();
                    }

                    if (Write(0x62, data) != 0)
                    {
                        MessageBox.Show("Write command failed.");
                        return;
                    }
                }

                // The commit bit is set in the loop variable itself, so it must be cleared again
                // before ReportProgress and the loop's increment. Example: block 5 becomes 0x4005
                // for the commit and 5 again after it.
                block |= (uint)(1 << 14);
                if (Write(0x61, block) != 0)
                {
                    MessageBox.Show("Write command failed.");
                    return;
                }
                // Unlike the capture polls, a failed read here stops the transfer at once; only
                // the 1000th read without the bit drops the connection.
                for (int i = 0; i < 1000; i++)
                {
                    UInt32 readStatus = 0;
                    if (!Read(0x61, ref readStatus))
                    {
                        MessageBox.Show("Read command failed.");
                        return;
                    }
                    if ((readStatus & 0x80000000) == 0x80000000)
                        break;
                    if (i >= 999)
                    {
                        MessageBox.Show("Reprogramming failed. UCC will disconnect from the camera following closure of this message box. Please cycle camera power.");
                        parentForm.LostConnection();
                        return;
                    }
                }
                
                block &= 0xFFFFBFFF;
                // The plain block number is the progress value that UpdateProgress turns into a
                // time estimate.
                bgWorker.ReportProgress((int)block);
            }

            // If this closing write fails, reprogrammed stays false and the click handler restarts
            // the poll without storing anything.
            if (Write(0x61, 0x00) != 0)
            {
                MessageBox.Show("Write command failed.");
                return;
            }
            reprogrammed = true;
        }

        /// <summary>
        /// Completion handler for all four workers. An exception thrown in DoWork, such as ReadByte
        /// past the end of the file, arrives as e.Error and is shown. Disposing the progress dialog
        /// lets the click handler's ShowDialog return, so its next steps run.
        /// </summary>
        public void StopWork(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Error != null)
                MessageBox.Show(String.Format("Error, {0}", e.Error.Message));
            progress.Dispose();
            return;
        }

        /// <summary>
        /// Estimates the time left from the last block alone: the time since the previous report
        /// multiplied by the blocks remaining. Example: 2000 ms for the last block at block 100
        /// gives 2000 x 480 = 960 s, shown as 16 minutes, with leftover seconds dropped. A report
        /// with no measurable time since the last is skipped, bar update included.
        /// </summary>
        private void UpdateProgress(object sender, ProgressChangedEventArgs e)
        {
            DateTime timeTwo = DateTime.Now;
            TimeSpan timeSpan;
            Double milliseconds = 0;

            timeSpan = timeTwo - timeNow;
            milliseconds = timeSpan.TotalMilliseconds;
            if (milliseconds == 0)
                return;

            milliseconds *= (580 - e.ProgressPercentage);
            int seconds = (int)(milliseconds / 1000.0);
            int minutes = 0;

            while (seconds >= 60)
            {
                minutes++;
                seconds -= 60;
            }

            // Reset on each report, so the next estimate measures exactly one block.
            timeNow = DateTime.Now;

            if (minutes > 0)
                progress.Text = string.Format("Reprogramming...{0} minutes remaining", minutes);
            else
                progress.Text = string.Format("Reprogramming...{0} seconds remaining", seconds);
            progress.progressBar.Value = e.ProgressPercentage;
            progress.progressBar.Update();
        }

        /// <summary>
        /// The store command picks the board by bit 16 (clock), 17 (sensor) or 18 (IO). The loop
        /// polls 0x61 until bit 30 reports completion, up to 6000 reads (at least a minute).
        /// </summary>
        private void ReprogramSaveWorker(object sender, DoWorkEventArgs e)
        {
            UInt32 command = 0;

            if (reprogramClockBoardButton.Checked)
                command = 0x010000;
            else if(reprogramSensorBoardButton.Checked)
                command = 0x020000;
            else if(reprogramIOBoardButton.Checked)
                command = 0x040000;

            // The store command's own result is not checked; completion is judged only from the
            // polled bit.
            Write(0x61, command);
            UInt32 value = 0;
            // value starts at 0, so at least one read is made. A failed read ends the worker with
            // a message but, unlike the timeout, does not drop the connection.
            for (int i = 0; (value & 0x40000000) != 0x40000000; i++)
            {
                if (i >= 6000)
                {
                    MessageBox.Show("Reprogramming failed. UCC will disconnect from the camera following closure of this message box. Please cycle camera power.");
                    parentForm.LostConnection();
                    return;
                }
                if (!Read(0x61, ref value))
                {
                    MessageBox.Show("Read command failed.");
                    return;
                }
            }

            return;
        }

        #endregion Camera Reprogram

        #region Camera Initialization

        /// <summary>
        /// The box is the inverse of bit 16 of 0x60: the bit set shows Ignore Busy unchecked.
        /// </summary>
        private void UpdateInitialize()
        {
            Read(0x60, ref register60);
            if ((register60 & 0x00010000) == 0x00010000)
            {
                ignoreBusyCheckBox.Checked = false;
            }
            else
            {
                ignoreBusyCheckBox.Checked = true;
            }
        }

        /// <summary>
        /// Checked clears bit 16 of 0x60 and unchecked sets it; the register is then read back.
        /// </summary>
        private void ignoreBusyCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            if (ignoreBusyCheckBox.Checked)
            {
                register60 &= 0xFFFEFFFF;
            }
            else
            {
                register60 |= 0x00010000;
            }
            Write(0x60, register60);
            UpdateInitialize();
        }

        /// <summary>
        /// Runs InitializeWorker on the chosen text file behind a marquee dialog with the poll
        /// stopped, and disposes the reader the worker left open once the dialog closes.
        /// </summary>
        private void initializeButton_Click(object sender, EventArgs e)
        {
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.Filter = "Text File|*.txt";
            dlg.Title = "Select file for camera initialization";
            dlg.ShowDialog();
            if (dlg.FileName == "")
                return;

            timer.Stop();

            bgWorker = new BackgroundWorker();
            bgWorker.DoWork += new DoWorkEventHandler(InitializeWorker);
            bgWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(StopWork);
            bgWorker.WorkerReportsProgress = true;
            progress = new Progress();
            progress.Text = "Initializing...";
            progress.progressBar.Style = ProgressBarStyle.Marquee;
            bgWorker.RunWorkerAsync(dlg.FileName);
            progress.ShowDialog(parentForm);

            if (readFile != null)
                readFile.Dispose();
            bgWorker.Dispose();

            timer.Start();
        }

        /// <summary>
        /// Replays a text file of raw commands, one per line: pairs of hex digits, spaces ignored,
        /// ended by ';', '-' or a tab. After six bytes the checksum is added and the frame goes
        /// straight to SerialData.Write, bypassing Write, so there is no busy check, log or status
        /// update, and byte 1 is sent as written. SaveSettingsWorker's lines have this form. At the
        /// end, bit 31 of 0x7E is held for 5 seconds.
        /// </summary>
        private void InitializeWorker(object sender, DoWorkEventArgs e)
        {
            try
            {
                readFile = new StreamReader(e.Argument.ToString());
            }
            catch
            {
                MessageBox.Show("File error");
                return;
            }

            while (!readFile.EndOfStream)
            {
                byte[] sendbuf = new byte[8];
                byte bytes = 0;
                string hexDigits = "";
                byte digitCount = 0;
                string line = readFile.ReadLine();

                // Only a completely empty line is skipped; a line holding nothing but spaces runs
                // the scan below past its end.
                if (line == "")
                    continue;

                // The scan has no end bound: a line must reach six bytes or a terminator, or
                // Substring throws past its end, the worker stops and StopWork shows the error.
                // Example: '75 8A 00 00 10 00' sends those six bytes with checksum 01 0F.
                for (int index = 0; ; index++)
                {
                    string character = line.Substring(index, 1);
                    if ((character == ";") || (character == "-") || (character == "\t"))
                        break;
                    else if (character == " ") { }
                    else
                    {
                        hexDigits += character;
                        digitCount++;
                        if (digitCount == 2)
                        {
                            // A non-hex character makes Int32.Parse throw, which also ends the
                            // worker with the error shown by StopWork.
                            sendbuf[bytes] = Convert.ToByte(Int32.Parse(hexDigits, System.Globalization.NumberStyles.HexNumber));
                            digitCount = 0;
                            hexDigits = "";
                            bytes++;
                            if (bytes == 6)
                            {
                                UInt32 checksum;
                                checksum = (UInt32)sendbuf[0] + sendbuf[1] + sendbuf[2] + sendbuf[3] + sendbuf[4] + sendbuf[5];
                                sendbuf[6] = (byte)(checksum >> 8);
                                sendbuf[7] = (byte)checksum;
                                // The serial result is not checked, so a failed line does not stop
                                // the replay.
                                SerialData.Write(sendbuf, 8, 8);
                                bytes = 0;
                                break;
                            }
                        }
                    }
                }
            }

            // Raised after the last line and lowered 5 s later; the sleep runs on the worker
            // thread, so the dialog stays up meanwhile.
            register7E |= 0x80000000;
            Write(0x7E, register7E);
            Thread.Sleep(5000);
            register7E &= 0x7FFFFFFF;
            Write(0x7E, register7E);
        }

        #endregion Camera Initialization

        #region Save All Register Settings to File

        /// <summary>
        /// Works like initialization: the worker writes the file, and the writer is disposed here
        /// after the dialog closes, which flushes any lines still buffered.
        /// </summary>
        private void settingsDumpButton_Click(object sender, EventArgs e)
        {
            SaveFileDialog dlg = new SaveFileDialog();
            dlg.Filter = "Text File|*.txt";
            dlg.Title = "Save settings";
            dlg.ShowDialog();
            if (dlg.FileName == "")
                return;

            timer.Stop();

            bgWorker = new BackgroundWorker();
            bgWorker.DoWork += new DoWorkEventHandler(SaveSettingsWorker);
            bgWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(StopWork);
            bgWorker.WorkerReportsProgress = true;
            progress = new Progress();
            progress.Text = "Saving...";
            progress.progressBar.Style = ProgressBarStyle.Marquee;
            bgWorker.RunWorkerAsync(dlg.FileName);
            progress.ShowDialog(parentForm);

            if (writeFile != null)
                writeFile.Dispose();
            bgWorker.Dispose();

            timer.Start();
        }

        /// <summary>
        /// Writes each register as one line in the format InitializeWorker replays: the register,
        /// its complement, four data bytes and ';'. Registers 0x10 to 0x2F are dumped twice, with
        /// bit 0 of 0x7E cleared and then set, and a 0x7E line precedes each bank so a replay
        /// switches banks in the same order. Example: 0x05 holding 0x12345678 gives '05 FA 12 34 56
        /// 78;'.
        /// </summary>
        private void SaveSettingsWorker(object sender, DoWorkEventArgs e)
        {
            try
            {
                writeFile = new StreamWriter(e.Argument.ToString());
            }
            catch
            {
                MessageBox.Show("File error");
                return;
            }
            
            byte i;
            for (i = 0x2; i < 0x10; i++)
            {
                UInt32 data = 0;
                // A failed read leaves data at 0, so the register is written out as zero.
                Read(i, ref data);
                string line = string.Format("{0:X2} {1:X2} {2:X2} {3:X2} {4:X2} {5:X2};", i, (byte)~i, (byte)(data >> 24), (byte)(data >> 16), (byte)(data >> 8), (byte)data);
                writeFile.WriteLine(line);
            }

            register7E &= ~(1u << 0);
            Write(0x7E, register7E);
            // 0x81 is the complement of 0x7E, as byte 1 of a frame requires; 0x7E is written from
            // its cache with only bit 0 changed.
            string line2 = string.Format("{0:X2} {1:X2} {2:X2} {3:X2} {4:X2} {5:X2};", 0x7e, 0x81, (byte)(register7E >> 24), (byte)(register7E >> 16), (byte)(register7E >> 8), (byte)register7E);
            writeFile.WriteLine(line2);


            for (i = 0x10; i < 0x30; i++)
            {
                UInt32 data = 0;
                Read(i, ref data);
                string line = string.Format("{0:X2} {1:X2} {2:X2} {3:X2} {4:X2} {5:X2};", i, (byte)~i, (byte)(data >> 24), (byte)(data >> 16), (byte)(data >> 8), (byte)data);
                writeFile.WriteLine(line);
            }

            register7E |= (1 << 0);
            Write(0x7E, register7E);
            string line3 = string.Format("{0:X2} {1:X2} {2:X2} {3:X2} {4:X2} {5:X2};", 0x7e, 0x81, (byte)(register7E >> 24), (byte)(register7E >> 16), (byte)(register7E >> 8), (byte)register7E);
            writeFile.WriteLine(line3);

            for (i = 0x10; i < 0x30; i++)
            {
                UInt32 data = 0;
                Read(i, ref data);
                string line = string.Format("{0:X2} {1:X2} {2:X2} {3:X2} {4:X2} {5:X2};", i, (byte)~i, (byte)(data >> 24), (byte)(data >> 16), (byte)(data >> 8), (byte)data);
                writeFile.WriteLine(line);
            }

            // Bit 0 is cleared again on the camera without a line of its own; the block below
            // records 0x7E as read back.
            register7E &= ~(1u << 0);
            Write(0x7E, register7E);

            // The loop stops before 0x7F, so 0x70 to 0x7E, fifteen registers, are written, for 95
            // lines in the whole file.
            for (i = 0x70; i < 0x7F; i++)
            {
                UInt32 data = 0;
                Read(i, ref data);
                string line = string.Format("{0:X2} {1:X2} {2:X2} {3:X2} {4:X2} {5:X2};", i, (byte)~i, (byte)(data >> 24), (byte)(data >> 16), (byte)(data >> 8), (byte)data);
                writeFile.WriteLine(line);
            }
        }

        #endregion

        /// <summary>
        /// The mode is the top four bits of 0x6C: 0 internal, 1 external, 2 fixed width; any other
        /// value leaves the buttons as they were.
        /// </summary>
        private void UpdateTriggering()
        {
            Read(0x6C, ref register6C);

            byte mode = (byte)((register6C >> 28));
            if (mode == 0)
            {
                triggeringInternalButton.Checked = true;
                triggeringExternalButton.Checked = false;
                triggeringFixedWidthButton.Checked = false;
            }
            else if (mode == 1)
            {
                triggeringInternalButton.Checked = false;
                triggeringExternalButton.Checked = true;
                triggeringFixedWidthButton.Checked = false;
            }
            else if (mode == 2)
            {
                triggeringInternalButton.Checked = false;
                triggeringExternalButton.Checked = false;
                triggeringFixedWidthButton.Checked = true;
            }
        }

        private void triggeringInternalButton_CheckedChanged(object sender, EventArgs e)
        {
            this.ChangeTriggeringMode();
        }

        private void triggeringExternalButton_CheckedChanged(object sender, EventArgs e)
        {
            this.ChangeTriggeringMode();
        }

        private void triggeringFixedWidthButton_CheckedChanged(object sender, EventArgs e)
        {
            this.ChangeTriggeringMode();
        }

        /// <summary>
        /// Clears the top four bits of 0x6C and sets 1 for external or 2 for fixed width; internal
        /// leaves 0. The lower 28 bits go back as last read by UpdateTriggering.
        /// </summary>
        private void ChangeTriggeringMode()
        {
            register6C &= ~(0xF0000000);

            if (triggeringExternalButton.Checked)
            {
                register6C |= 0x10000000;
            }
            else if (triggeringFixedWidthButton.Checked)
            {
                register6C |= 0x20000000;
            }
            Write(0x6C, register6C);
            UpdateTriggering();
        }
    }
}
