using System;
using System.Drawing;
using System.Windows;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace Universal_Camera_Controller
{
    /// <summary>
    /// Camera control for SWIR camera
    /// </summary>
    public class SWIR : Camera
    {
        System.Windows.Forms.Timer timer;
        Blank parentForm;
        string currentPane;
   
        // Cooling controls
        private GroupBox coolingGroup;
        private RadioButton coolingOnButton;
        private RadioButton coolingOffButton;

        // Output controls
        private GroupBox outputGroup;
        private RadioButton outputDigitalButton;
        private RadioButton outputNTSCButton;

        // Readout controls
        private GroupBox readoutGroup;
        private CheckBox readoutRevertCheckBox;
        private CheckBox readoutInvertCheckBox;

        // Status controls
        private GroupBox statusGroup;
        private Label tempLockedText;
        private Label serialNumberText;
        private Label partNumberText;

        // Brightness controls
        private GroupBox brightGroup;
        private TrackBar brightnessTrackBar;
        private CheckBox brightnessCheckBox;

        // Contrast controls
        private GroupBox contrastGroup;
        private TrackBar contrastTrackBar;
        private CheckBox contrastCheckBox;

        // Exposure controls
        private GroupBox exposureGroup;
        private CheckBox exposureCheckBox;
        private TrackBar exposureTrackBar;
        private Label exposureLabel;

        // Noise suppression controls
        private GroupBox noiseSuppGroup;
        private TrackBar noiseSuppTrackBar;
        private Label noiseSuppLabel;

        // Gain options controls
        private GroupBox gainGroup;
        private CheckBox gainAutoCheckBox;
        private RadioButton gainLowRadioButton;
        private RadioButton gainHighRadioButton;

        // Test pattern controls
        private GroupBox testPatternGroup;
        private RadioButton testPatternOnButton;
        private RadioButton testPatternOffButton;

        // Digital zoom controls
        private GroupBox zoomGroup;
        private RadioButton zoom2XButton;
        private RadioButton zoomOffButton;

        // Non-uniformity correction controls
        private GroupBox nucGroup;
        private Button nucCaptureDarkButton;
        private Button nucCaptureFlashingButton;

        // Command dialog controls
        private ComboBox commandComboBox;
        private TextBox commandTextBox;

        // Random phase controls
        private GroupBox randomPhaseGroup;
        private CheckBox randomPhaseCheckBox;

        Command commandDlg;

        bool SWIR15 = false;

        // TitleBar
        public override string TitleBar { get; set; }

        /// <summary>
        /// -1 means no NUC state is held. EnableTestPattern stores a value from 0 to 255 when the
        /// pattern is turned on.
        /// </summary>
        private int saveNUCState = -1; // control for disabling NUC during test pattern

        /// <summary>
        /// Constructor
        /// </summary>
        public SWIR()
        {
            TitleBar = "SWIR Camera Controller";
            timer = new System.Windows.Forms.Timer();
            timer.Tick += new EventHandler(OnTimer);
            // Together with OnTimer, this 3-second interval sets how often the connection is
            // checked and how often auto values are refreshed on the Image pane.
            timer.Interval = 3000;      // timeout every 3 seconds
        }


        #region Acquire from camera and print to display space

        /// <summary>
        /// Processes all commands as a read
        /// </summary>
        /// <param name="response">Command using command bitmask</param>
        /// <returns>True for success</returns>
        private bool Read(byte[] response)
        {
            if (parentForm != null) parentForm.UpdateLog(String.Format("Sending command {0:X2}", response[0]));

            // Every read transfers 2 bytes, and the reply overwrites the array in place. After
            // success, response[1] holds the camera's answer.
            int result = SerialData.Read(response, 2);
            switch (result)
            {
                // The codes -1, -2 and -3 are logged separately, and any other non-zero code
                // counts as failure. On failure the array keeps what the caller put in it, which
                // is usually the complement byte.
                case -1:    // write failed
                    if (parentForm != null) parentForm.UpdateLog(String.Format("Command {0:X2} failed, write error", response[0]));
                    return false;
                case -2:    // read timeout
                    if (parentForm != null) parentForm.UpdateLog(String.Format("Command {0:X2} failed, timeout", response[0]));
                    return false;
                case -3:    // read fail
                    if (parentForm != null) parentForm.UpdateLog(String.Format("Command {0:X2} failed, read error", response[0]));
                    return false;
                case 0:
                    if (parentForm != null) parentForm.UpdateLog(String.Format("Command {0:X2} succeeded", response[0]));
                    break;
                default:
                    if (parentForm != null) parentForm.UpdateLog(String.Format("Command {0:X2} failed, unknown error", response[0]));
                    return false;
            }

            // log response to command
            int length = response.GetLength(0);
            String output = "Received";
            for (int i = 1; i < length; i++)
            {
                output += String.Format(" {0:X2}", response[i]);
            }

            if (parentForm != null) parentForm.UpdateLog(output);

            return true;
        }


        /// <summary>
        /// Processes all commands as a write and read
        /// </summary>
        /// <param name="command">Command using command bitmask</param>
        /// <returns>True for success</returns>
        private bool Write(byte[] command, int writeDbc = 2, int readDbc = 1)
        {
            if (parentForm != null) parentForm.UpdateLog(String.Format("Sending command {0:X2}", command[0]));

            // writeDbc is the number of bytes sent from command and readDbc is the number expected
            // back. With writeDbc = 1, only command[0] goes out and command[1] is left as the
            // reply slot.
            int result = SerialData.Write(command, writeDbc, readDbc);
            switch (result)
            {
                case -1:    // write failed
                    if (parentForm != null) parentForm.UpdateLog(String.Format("Command {0:X2} failed, write error", command[0]));
                    return false;
                case -2:    // read timeout
                    if (parentForm != null) parentForm.UpdateLog(String.Format("Command {0:X2} failed, timeout", command[0]));
                    return false;
                case -3:    // read fail
                    if (parentForm != null) parentForm.UpdateLog(String.Format("Command {0:X2} failed, read error", command[0]));
                    return false;
                case 0:
                    if (parentForm != null) parentForm.UpdateLog(String.Format("Command {0:X2} succeeded", command[0]));
                    break;
                default:
                    if (parentForm != null) parentForm.UpdateLog(String.Format("Command {0:X2} failed, unknown error", command[0]));
                    return false;
            }

            return true;
        }

        #endregion

        #region Command Window

        /// <summary>
        /// Creates the command dialog
        /// </summary>
        public override void CommandDialog()
        {
            if (commandDlg == null)
            {
                commandDlg = new Command(this);

                // Create combo box to hold caption and hexadecimal command
                commandComboBox = new ComboBox();
                commandComboBox.Location = new Point(12, 50);
                commandComboBox.Name = "commandComboBox";
                commandComboBox.Size = new Size(251, 28);
                commandComboBox.TabIndex = 1;
                // The command is sent when the drop-down closes, so choosing a saved entry runs it
                // at once. Closing the list without changing the selection sends the current entry
                // again.
                commandComboBox.DropDownClosed += new EventHandler(commandComboBox_DropDownClosed);

                // Fill combo box from file, if available
                try
                {
                    StreamReader sr;
                    string line;
                    //Pass the file path and file name to the StreamReader constructor
                    string fn = Application.StartupPath + "\\" + TitleBar.Replace(" ", "_") + "_savedcommands.jdt";
                    sr = new StreamReader(fn);
                    //Read the first line of text
                    while (sr.EndOfStream == false)
                    {
                        //Continue to read until you reach end of file
                        line = sr.ReadLine();
                        commandComboBox.Items.Add(line);
                    }
                    //close the file
                    sr.Close();
                    commandComboBox.SelectedIndex = 0;
                }
                catch
                {
                }

                commandTextBox = new TextBox();
                commandTextBox.Location = new Point(12, 12);
                commandTextBox.Name = "commandTextBox";
                commandTextBox.Size = new Size(251, 28);
                commandTextBox.TabIndex = 0;
                commandTextBox.KeyDown += new KeyEventHandler(commandTextBox_Enter);

                // adding controls to the form
                commandDlg.Controls.Add(this.commandComboBox);
                commandDlg.Controls.Add(commandTextBox);

                // display the dialog box
                commandDlg.Show();
            }
            else
            {
                // A second call closes the open dialog instead of opening another.
                // OnCloseCommandDialog then clears commandDlg so the next call builds a new one.
                commandDlg.Close();
            }
        }

        /// <summary>
        /// Triggered when a new command is selected
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void commandComboBox_DropDownClosed(object sender, EventArgs e)
        {
            if (commandComboBox.Items.Count > 0)
            {
                commandTextBox.Text = commandComboBox.SelectedItem.ToString();
                SendCommand();
            }
        }

        /// <summary>
        /// Triggered when new command is entered
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void commandTextBox_Enter(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                SendCommand();
            }
        }

        /// <summary>
        /// Extracts command from dialog box ands sends when user hits enter
        /// </summary>
        private void SendCommand()
        {
            // get text string representing hex command
            string command = commandTextBox.Text;

            // save a copy that contains spaces
            string typedText = command;

            // convert to a byte array
            command = command.Replace(" ", "");
            // The byte count is one more than the number of hex pairs (an odd trailing digit
            // counting as one), because the complement byte is inserted after the opcode. Typing
            // "56 03" gives byteCount = 3 and sends 56 A9 03.
            int byteCount = ((command.Length + 1) / 2) + 1;
            byte[] commandBytes = new byte[byteCount];
            int dataPairsRead = 0;
            // The text must be whole hex pairs. An empty string or a non-hex character sends
            // nothing, and an odd trailing digit is parsed as a byte by itself.
            for (int k = 0; k < byteCount; k++)
            {
                string pairText = command;
                if (k > 0)
                {
                    // From k = 2 on, all earlier pairs are removed (dataPairsRead + 1 of them), so
                    // the next unread pair ends up at the start of pairText.
                    pairText = pairText.Remove(0, (dataPairsRead + 1) * 2);
                    dataPairsRead = dataPairsRead + 1;
                }
                if (pairText.Length > 2)
                {
                    pairText = pairText.Remove(2);
                }
                if (!Byte.TryParse(pairText, System.Globalization.NumberStyles.HexNumber, null, out commandBytes[k]))
                    return;
                if (k == 0)
                {
                    // k is advanced past slot 1 here, which holds the complement. The pair after
                    // the opcode therefore lands in commandBytes[2].
                    k = k + 1;
                    commandBytes[1] = (byte)~commandBytes[0];        // status query command complement
                }
            }

            int responseLength = 1;
            // The high nibble of the opcode chooses the transfer. 0x0n is sent as a read with a
            // 2-byte reply; 0x1n..0x3n are sent as writes of all byteCount bytes expecting 2 back.
            // Any other opcode is not sent, and the box then shows only the opcode.
            switch (commandBytes[0] >> 4)
            {
                case 0: // reads
                    responseLength = 2;
                    Read(commandBytes);
                    break;
                case 1:
                case 2:
                case 3: // writes
                    responseLength = 2;
                    Write(commandBytes, byteCount, responseLength);
                    break;
            }

            // update the text box with response, if available
            commandTextBox.Text = "";
            for (int k = 0; k < responseLength; k++)
            {
                commandTextBox.Text += String.Format("{0:X2} ", commandBytes[k]);
            }

            // add command to combo box list
            int i = commandComboBox.FindStringExact(typedText);
            if (i >= 0)
            {
                commandComboBox.Items.RemoveAt(i);
            }
            commandComboBox.Items.Insert(0, typedText);
            // Selecting the item from code does not raise DropDownClosed, so updating the history
            // does not resend the command.
            commandComboBox.SelectedIndex = 0;
        }

        /// <summary>
        /// Called by Command.cs when command window is closed
        /// </summary>
        public override void OnCloseCommandDialog()
        {
            // Add combo box items to file 
            try
            {
                string fn = Application.StartupPath + "\\" + TitleBar.Replace(" ", "_") + "_savedcommands.jdt";
                StreamWriter sw = new StreamWriter(fn);
                int numCommands = commandComboBox.Items.Count;
                for (int k = 0; k < numCommands; k++)
                {
                    // Setting SelectedIndex from code does not raise DropDownClosed, so saving the
                    // history sends no commands.
                    commandComboBox.SelectedIndex = k;
                    sw.Write(commandComboBox.SelectedItem);
                    // Line breaks go only between entries, with none after the last, so reading
                    // the file back does not add an empty entry.
                    if (k < numCommands - 1) sw.Write("\r\n");
                }
                sw.Close();
            }
            catch
            {
            }

            commandDlg = null;
        }

        #endregion

        #region Window management

        /// <summary>
        /// Return list of tab names used by Status tab group
        /// </summary>
        /// <param name="statusTabs">List user defined names for Status tabs</param>
        /// <returns>Number of Status tabs used, 0..16</returns>
        public override int GetStatusTabs(string[] statusTabs)
        {
            // Names are filled in only when the array has exactly the length this camera uses, but
            // the count is always returned. A caller can therefore ask for the count first.
            if (statusTabs.GetLength(0) == 1)
                statusTabs[0] = "Status";
            return 1;
        }

        /// <summary>
        /// Return list of tab names used by Image tab group
        /// </summary>
        /// <param name="imageTabs">List user defined names for Image tabs</param>
        /// <returns>Number of Image tabs used, 0..16</returns>
        public override int GetImageTabs(string[] imageTabs)
        {
            if (imageTabs.GetLength(0) == 1)
                imageTabs[0] = "Image";
            return 1;
        }

        /// <summary>
        /// Return list of tab names used by Config tab group
        /// </summary>
        /// <param name="configTabs">List user defined names for Config tabs</param>
        /// <returns>Number of Config tabs used, 0..16</returns>
        public override int GetConfigTabs(string[] configTabs)
        {
            // Two config tabs are used: "Setup" and "NUC" map to LaunchSetup and LaunchNUC in
            // SetPane.
            if (configTabs.GetLength(0) == 2)
            {
                configTabs[0] = "Setup";
                configTabs[1] = "NUC";
            }
            return 2;
        }


        /// <summary>
        /// Initiated by timer
        /// Verifies connection to camera
        /// </summary>
        /// <param name="sender">Reference to object sending the event</param>
        /// <param name="e">Arguments for the event</param>
        void OnTimer(object sender, System.EventArgs e)
        {
            // The timer is stopped while the serial query runs, so a slow reply cannot let a
            // second tick start another query on top of it. It is restarted only when the camera
            // answers.
            timer.Stop();

            if (VerifyConnection() == false)
            {
                // The timer is left stopped after a lost connection. Only SetPane starts it again.
                parentForm.LostConnection();
                timer.Stop();
                return;
            }

            timer.Start();
        }


        /// <summary>
        /// Verify the communication port is working
        /// </summary>
        /// <returns>True if find a camera to talk to</returns>
        public override bool VerifyConnection()
        {

            byte[] command = new byte[2];
            command[0] = 0x04;
            command[1] = (byte)~command[0];        // status query command complement

            Read(command);

            // Check if it is using 20MHz or 15MHz board
            if (command[1] == 0x27)  // 20MHz
            {

            }
            else if (command[1] == 0x32)  // 15MHz
            {
                // SWIR15 is set here and cleared only in gainHighRadioButton_CheckedChanged.
                // LaunchSetup reads it, so Setup shows random phase only after a successful check
                // has seen 0x32.
                SWIR15 = true;
            }
            else
            {
                return false;
            }

            // On each 3-second check, the Image pane refreshes only the values the camera changes
            // by itself, that is, those in automatic mode. Manual values are left as the user set
            // them.
            if (currentPane == "Image")
            {
                if (brightnessCheckBox.Checked == true)
                    UpdateBrightness();

                if (contrastCheckBox.Checked == true)
                    UpdateContrast();

                if (exposureCheckBox.Checked == true)
                    UpdateExposure();
                if (gainAutoCheckBox.Checked)
                    UpdateGain();
            }

            return true;
        }

        /// <summary>
        /// Called when user selects tab from main form.
        /// Argument title is the tab selected.  Launch the correct
        /// menu
        /// </summary>
        /// <param name="title">Title of tab selected</param>
        public override void SetPane(string title, Blank newForm)
        {
            // parentForm must be set before the Launch methods, because they add their controls to
            // it.
            parentForm = newForm;
            switch (title)
            {
                // "Config" and "Setup" open the same pane, so currentPane is always one of the
                // four names ClearPane tests.
                case "Config":
                case "Setup":
                    currentPane = "Setup";
                    this.LaunchSetup();
                    break;
                case "Status":
                    currentPane = "Status";
                    this.LaunchStatus();
                    break;
                case "Image":
                    currentPane = "Image";
                    this.LaunchImage();
                    break;
                case "NUC":
                    currentPane = "NUC";
                    this.LaunchNUC();
                    break;
            }

            // UpdatePanel reads the camera into the controls the Launch method just built, so it
            // must come after the switch. The timer starts only after the first read has finished.
            this.UpdatePanel();
            timer.Start();
        }


        /// <summary>
        /// Cleans up the last pane before loading new one.
        /// Everything added by Launch must be deleted here including
        /// all event handlers.
        /// </summary>
        public override void ClearPane()
        {
            // The timer is stopped first, so a tick cannot touch controls that are being removed.
            timer.Stop();

            if (currentPane == "Status")
            {   
                parentForm.Controls.Remove(this.statusGroup);
            }

            if (currentPane == "Image")
            {
                parentForm.Controls.Remove(this.zoomGroup);
                parentForm.Controls.Remove(this.testPatternGroup);
                parentForm.Controls.Remove(this.gainGroup);
                parentForm.Controls.Remove(this.noiseSuppGroup);
                parentForm.Controls.Remove(this.exposureGroup);
                parentForm.Controls.Remove(this.contrastGroup);
                parentForm.Controls.Remove(this.brightGroup);
            }

            if (currentPane == "Setup")
            {
                parentForm.Controls.Remove(this.readoutGroup);
                parentForm.Controls.Remove(this.outputGroup);
                parentForm.Controls.Remove(this.coolingGroup);
                // randomPhaseGroup exists even when it was never added. Removing a control that is
                // not in the collection does nothing.
                parentForm.Controls.Remove(this.randomPhaseGroup);
            }

            if (currentPane == "NUC")
            {
                parentForm.Controls.Remove(this.nucGroup);
            }

            // setting panel to undefined
            currentPane = "";
        }

        #endregion

        #region Tab Panels

        /// <summary>
        /// Controls for the status tab
        /// </summary>
        private void LaunchStatus()
        {
            // Generate group box to contain all status components
            this.statusGroup = new System.Windows.Forms.GroupBox();
            this.partNumberText = new System.Windows.Forms.Label();
            this.serialNumberText = new System.Windows.Forms.Label();
            this.tempLockedText = new System.Windows.Forms.Label();
            this.statusGroup.AutoSize = true;
            this.statusGroup.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.statusGroup.BackColor = System.Drawing.Color.WhiteSmoke;
            this.statusGroup.Controls.Add(this.tempLockedText);
            this.statusGroup.Controls.Add(this.serialNumberText);
            this.statusGroup.Controls.Add(this.partNumberText);
            this.statusGroup.ForeColor = System.Drawing.Color.Black;
            this.statusGroup.Location = new System.Drawing.Point(12, 12);
            this.statusGroup.Name = "statusGroup";
            this.statusGroup.Size = new System.Drawing.Size(85, 81);
            this.statusGroup.TabIndex = 0;
            this.statusGroup.TabStop = false;
            this.statusGroup.Text = "Camera Status";

            // 
            // partNumberText
            // 
            this.partNumberText.AutoSize = true;
            this.partNumberText.Location = new System.Drawing.Point(6, 16);
            this.partNumberText.Name = "partNumberText";
            this.partNumberText.Size = new System.Drawing.Size(66, 13);
            this.partNumberText.TabIndex = 3;
            this.partNumberText.Text = "Part Number";
            this.partNumberText.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // serialNumberText
            // 
            this.serialNumberText.AutoSize = true;
            this.serialNumberText.Location = new System.Drawing.Point(6, 34);
            this.serialNumberText.Name = "serialNumberText";
            this.serialNumberText.Size = new System.Drawing.Size(73, 13);
            this.serialNumberText.TabIndex = 4;
            this.serialNumberText.Text = "Serial Number";
            this.serialNumberText.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // tempLockedText
            // 
            this.tempLockedText.AutoSize = true;
            this.tempLockedText.Location = new System.Drawing.Point(6, 52);
            this.tempLockedText.Name = "tempLockedText";
            this.tempLockedText.Size = new System.Drawing.Size(43, 13);
            this.tempLockedText.TabIndex = 5;
            this.tempLockedText.Text = "Stability";

            parentForm.Controls.Add(this.statusGroup);
        }

        /// <summary>
        /// Launch Image tab
        /// </summary>
        private void LaunchImage()
        {
            // 
            // brightGroup
            // 
            this.brightGroup = new System.Windows.Forms.GroupBox();
            this.brightnessTrackBar = new System.Windows.Forms.TrackBar();
            this.brightnessCheckBox = new System.Windows.Forms.CheckBox();
            ((System.ComponentModel.ISupportInitialize)(this.brightnessTrackBar)).BeginInit();
            this.brightGroup.Controls.Add(this.brightnessTrackBar);
            this.brightGroup.Controls.Add(this.brightnessCheckBox);
            this.brightGroup.ForeColor = System.Drawing.Color.Black;
            this.brightGroup.Location = new System.Drawing.Point(12, 12);
            this.brightGroup.Name = "brightGroup";
            this.brightGroup.Size = new System.Drawing.Size(327, 61);
            this.brightGroup.TabIndex = 0;
            this.brightGroup.TabStop = false;
            this.brightGroup.Text = "Brightness";
            // 
            // brightnessTrackBar
            // 
            this.brightnessTrackBar.AutoSize = false;
            this.brightnessTrackBar.Location = new System.Drawing.Point(140, 19);
            this.brightnessTrackBar.Maximum = 7;
            this.brightnessTrackBar.Minimum = -8;
            this.brightnessTrackBar.Name = "brightnessTrackBar";
            this.brightnessTrackBar.Size = new System.Drawing.Size(181, 28);
            this.brightnessTrackBar.TabIndex = 1;
            this.brightnessTrackBar.TickFrequency = 0;
            this.brightnessTrackBar.TickStyle = System.Windows.Forms.TickStyle.None;
            this.brightnessTrackBar.Scroll += new System.EventHandler(this.brightnessTrackBar_Scroll);
            // 
            // brightnessCheckBox
            // 
            this.brightnessCheckBox.AutoSize = true;
            this.brightnessCheckBox.Location = new System.Drawing.Point(7, 19);
            this.brightnessCheckBox.Name = "brightnessCheckBox";
            this.brightnessCheckBox.Size = new System.Drawing.Size(73, 17);
            this.brightnessCheckBox.TabIndex = 0;
            this.brightnessCheckBox.Text = "Automatic";
            this.brightnessCheckBox.UseVisualStyleBackColor = true;
            // Handlers are hooked to Click rather than CheckedChanged, so the Update methods can
            // set Checked from camera state without sending the command back.
            this.brightnessCheckBox.Click += new System.EventHandler(this.brightnessCheckBox_CheckedChanged);
            // 
            // contrastGroup
            // 
            this.contrastGroup = new System.Windows.Forms.GroupBox();
            this.contrastTrackBar = new System.Windows.Forms.TrackBar();
            this.contrastCheckBox = new System.Windows.Forms.CheckBox();
            ((System.ComponentModel.ISupportInitialize)(this.contrastTrackBar)).BeginInit();
            this.contrastGroup.Controls.Add(this.contrastTrackBar);
            this.contrastGroup.Controls.Add(this.contrastCheckBox);
            this.contrastGroup.ForeColor = System.Drawing.Color.Black;
            this.contrastGroup.Location = new System.Drawing.Point(12, 79);
            this.contrastGroup.Name = "contrastGroup";
            this.contrastGroup.Size = new System.Drawing.Size(327, 61);
            this.contrastGroup.TabIndex = 1;
            this.contrastGroup.TabStop = false;
            this.contrastGroup.Text = "Contrast";
            // 
            // contrastTrackBar
            // 
            this.contrastTrackBar.AutoSize = false;
            this.contrastTrackBar.Location = new System.Drawing.Point(140, 19);
            this.contrastTrackBar.Maximum = 63;
            this.contrastTrackBar.Name = "contrastTrackBar";
            this.contrastTrackBar.Size = new System.Drawing.Size(181, 28);
            this.contrastTrackBar.TabIndex = 1;
            this.contrastTrackBar.TickStyle = System.Windows.Forms.TickStyle.None;
            this.contrastTrackBar.Scroll += new System.EventHandler(this.contrastTrackBar_Scroll);
            // 
            // contrastCheckBox
            // 
            this.contrastCheckBox.AutoSize = true;
            this.contrastCheckBox.Location = new System.Drawing.Point(7, 19);
            this.contrastCheckBox.Name = "contrastCheckBox";
            this.contrastCheckBox.Size = new System.Drawing.Size(73, 17);
            this.contrastCheckBox.TabIndex = 0;
            this.contrastCheckBox.Text = "Automatic";
            this.contrastCheckBox.UseVisualStyleBackColor = true;
            this.contrastCheckBox.Click += new System.EventHandler(this.contrastCheckBox_CheckedChanged);
            // 
            // exposureGroup
            // 
            this.exposureGroup = new System.Windows.Forms.GroupBox();
            this.exposureLabel = new System.Windows.Forms.Label();
            this.exposureCheckBox = new System.Windows.Forms.CheckBox();
            this.exposureTrackBar = new System.Windows.Forms.TrackBar();
            ((System.ComponentModel.ISupportInitialize)(this.exposureTrackBar)).BeginInit();
            this.exposureGroup.Controls.Add(this.exposureLabel);
            this.exposureGroup.Controls.Add(this.exposureCheckBox);
            this.exposureGroup.Controls.Add(this.exposureTrackBar);
            this.exposureGroup.ForeColor = System.Drawing.Color.Black;
            this.exposureGroup.Location = new System.Drawing.Point(12, 146);
            this.exposureGroup.Name = "exposureGroup";
            this.exposureGroup.Size = new System.Drawing.Size(327, 61);
            this.exposureGroup.TabIndex = 2;
            this.exposureGroup.TabStop = false;
            this.exposureGroup.Text = "Exposure";
            // 
            // exposureLabel
            // 
            this.exposureLabel.Location = new System.Drawing.Point(79, 16);
            this.exposureLabel.Name = "exposureLabel";
            this.exposureLabel.Size = new System.Drawing.Size(65, 23);
            this.exposureLabel.TabIndex = 2;
            this.exposureLabel.Text = "ms";
            this.exposureLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // exposureCheckBox
            // 
            this.exposureCheckBox.AutoSize = true;
            this.exposureCheckBox.Location = new System.Drawing.Point(7, 20);
            this.exposureCheckBox.Name = "exposureCheckBox";
            this.exposureCheckBox.Size = new System.Drawing.Size(73, 17);
            this.exposureCheckBox.TabIndex = 1;
            this.exposureCheckBox.Text = "Automatic";
            this.exposureCheckBox.UseVisualStyleBackColor = true;
            this.exposureCheckBox.Click += new System.EventHandler(this.exposureCheckBox_CheckedChanged);
            //
            // exposureTrackBar
            // 
            this.exposureTrackBar.AutoSize = false;
            this.exposureTrackBar.Location = new System.Drawing.Point(140, 19);
            // The maximum of 23 matches the highest EXP_VAL case in UpdateExposure.
            this.exposureTrackBar.Maximum = 23;
            this.exposureTrackBar.Name = "exposureTrackBar";
            // RightToLeft puts the maximum value at the left end of the bar.
            this.exposureTrackBar.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            this.exposureTrackBar.Size = new System.Drawing.Size(181, 28);
            this.exposureTrackBar.TabIndex = 0;
            this.exposureTrackBar.TickStyle = System.Windows.Forms.TickStyle.None;
            this.exposureTrackBar.Scroll += new System.EventHandler(this.exposureTrackBar_Scroll);
            // 
            // noiseSuppGroup
            // 
            this.noiseSuppGroup = new System.Windows.Forms.GroupBox();
            this.noiseSuppTrackBar = new System.Windows.Forms.TrackBar();
            this.noiseSuppLabel = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.noiseSuppTrackBar)).BeginInit();
            this.noiseSuppGroup.Controls.Add(this.noiseSuppTrackBar);
            this.noiseSuppGroup.Controls.Add(this.noiseSuppLabel);
            this.noiseSuppGroup.ForeColor = System.Drawing.Color.Black;
            this.noiseSuppGroup.Location = new System.Drawing.Point(12, 213);
            this.noiseSuppGroup.Name = "noiseSuppGroup";
            this.noiseSuppGroup.Size = new System.Drawing.Size(327, 61);
            this.noiseSuppGroup.TabIndex = 3;
            this.noiseSuppGroup.TabStop = false;
            this.noiseSuppGroup.Text = "Noise Suppression";
            // 
            // noiseSuppTrackBar
            // 
            this.noiseSuppTrackBar.AutoSize = false;
            this.noiseSuppTrackBar.Location = new System.Drawing.Point(140, 19);
            this.noiseSuppTrackBar.Minimum = 1;
            this.noiseSuppTrackBar.Name = "noiseSuppTrackBar";
            this.noiseSuppTrackBar.Size = new System.Drawing.Size(181, 28);
            this.noiseSuppTrackBar.TabIndex = 1;
            this.noiseSuppTrackBar.TickStyle = System.Windows.Forms.TickStyle.None;
            this.noiseSuppTrackBar.Value = 1;
            this.noiseSuppTrackBar.Scroll += new System.EventHandler(this.noiseSuppTrackBar_Scroll);
            // 
            // noiseSuppLabel
            // 
            this.noiseSuppLabel.Location = new System.Drawing.Point(79, 17);
            this.noiseSuppLabel.Name = "noiseSuppLabel";
            this.noiseSuppLabel.Size = new System.Drawing.Size(65, 23);
            this.noiseSuppLabel.TabIndex = 0;
            this.noiseSuppLabel.Text = "Off";
            this.noiseSuppLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // gainGroup
            // 
            this.gainGroup = new System.Windows.Forms.GroupBox();
            this.gainHighRadioButton = new System.Windows.Forms.RadioButton();
            this.gainLowRadioButton = new System.Windows.Forms.RadioButton();
            this.gainAutoCheckBox = new System.Windows.Forms.CheckBox();
            this.gainGroup.Controls.Add(this.gainHighRadioButton);
            this.gainGroup.Controls.Add(this.gainLowRadioButton);
            this.gainGroup.Controls.Add(this.gainAutoCheckBox);
            this.gainGroup.ForeColor = System.Drawing.Color.Black;
            this.gainGroup.Location = new System.Drawing.Point(12, 280);
            this.gainGroup.Name = "gainGroup";
            this.gainGroup.Size = new System.Drawing.Size(105, 94);
            this.gainGroup.TabIndex = 4;
            this.gainGroup.TabStop = false;
            this.gainGroup.Text = "Gain Mode";
            // 
            // gainHighRadioButton
            // 
            this.gainHighRadioButton.AutoSize = true;
            this.gainHighRadioButton.Location = new System.Drawing.Point(22, 66);
            this.gainHighRadioButton.Name = "gainHighRadioButton";
            this.gainHighRadioButton.Size = new System.Drawing.Size(47, 17);
            this.gainHighRadioButton.TabIndex = 2;
            this.gainHighRadioButton.Text = "High";
            this.gainHighRadioButton.UseVisualStyleBackColor = true;
            this.gainHighRadioButton.Click += new System.EventHandler(this.gainHighRadioButton_CheckedChanged);
            // 
            // gainLowRadioButton
            // 
            this.gainLowRadioButton.AutoSize = true;
            this.gainLowRadioButton.Location = new System.Drawing.Point(22, 46);
            this.gainLowRadioButton.Name = "gainLowRadioButton";
            this.gainLowRadioButton.Size = new System.Drawing.Size(45, 17);
            this.gainLowRadioButton.TabIndex = 1;
            this.gainLowRadioButton.TabStop = true;
            this.gainLowRadioButton.Text = "Low";
            this.gainLowRadioButton.UseVisualStyleBackColor = true;
            this.gainLowRadioButton.Click += new System.EventHandler(this.gainLowRadioButton_CheckedChanged);
            // 
            // gainAutoCheckBox
            // 
            this.gainAutoCheckBox.AutoSize = true;
            this.gainAutoCheckBox.Location = new System.Drawing.Point(7, 20);
            this.gainAutoCheckBox.Name = "gainAutoCheckBox";
            this.gainAutoCheckBox.Size = new System.Drawing.Size(48, 17);
            this.gainAutoCheckBox.TabIndex = 0;
            this.gainAutoCheckBox.Text = "Auto";
            this.gainAutoCheckBox.UseVisualStyleBackColor = true;
            this.gainAutoCheckBox.Click += new System.EventHandler(this.gainAutoCheckBox_CheckedChanged);
            // 
            // testPatternGroup
            // 
            this.testPatternGroup = new System.Windows.Forms.GroupBox();
            this.testPatternOffButton = new System.Windows.Forms.RadioButton();
            this.testPatternOnButton = new System.Windows.Forms.RadioButton();
            this.testPatternGroup.Controls.Add(this.testPatternOffButton);
            this.testPatternGroup.Controls.Add(this.testPatternOnButton);
            this.testPatternGroup.ForeColor = System.Drawing.Color.Black;
            this.testPatternGroup.Location = new System.Drawing.Point(123, 280);
            this.testPatternGroup.Name = "testPatternGroup";
            this.testPatternGroup.Size = new System.Drawing.Size(105, 94);
            this.testPatternGroup.TabIndex = 5;
            this.testPatternGroup.TabStop = false;
            this.testPatternGroup.Text = "Test Pattern";
            // 
            // testPatternOffButton
            // 
            this.testPatternOffButton.AutoSize = true;
            this.testPatternOffButton.Location = new System.Drawing.Point(6, 19);
            this.testPatternOffButton.Name = "testPatternOffButton";
            this.testPatternOffButton.Size = new System.Drawing.Size(39, 17);
            this.testPatternOffButton.TabIndex = 0;
            this.testPatternOffButton.TabStop = true;
            this.testPatternOffButton.Text = "Off";
            this.testPatternOffButton.UseVisualStyleBackColor = true;
            this.testPatternOffButton.Click += new System.EventHandler(this.testPatternOffButton_CheckedChanged);
            // 
            // testPatternOnButton
            // 
            this.testPatternOnButton.AutoSize = true;
            this.testPatternOnButton.Location = new System.Drawing.Point(6, 39);
            this.testPatternOnButton.Name = "testPatternOnButton";
            this.testPatternOnButton.Size = new System.Drawing.Size(39, 17);
            this.testPatternOnButton.TabIndex = 1;
            this.testPatternOnButton.Text = "On";
            this.testPatternOnButton.UseVisualStyleBackColor = true;
            this.testPatternOnButton.Click += new System.EventHandler(this.testPatternOnButton_CheckedChanged);
            // 
            // zoomGroup
            // 
            this.zoomGroup = new System.Windows.Forms.GroupBox();
            this.zoom2XButton = new System.Windows.Forms.RadioButton();
            this.zoomOffButton = new System.Windows.Forms.RadioButton();
            this.zoomGroup.Controls.Add(this.zoom2XButton);
            this.zoomGroup.Controls.Add(this.zoomOffButton);
            this.zoomGroup.ForeColor = System.Drawing.Color.Black;
            this.zoomGroup.Location = new System.Drawing.Point(234, 280);
            this.zoomGroup.Name = "zoomGroup";
            this.zoomGroup.Size = new System.Drawing.Size(105, 94);
            this.zoomGroup.TabIndex = 6;
            this.zoomGroup.TabStop = false;
            this.zoomGroup.Text = "Digital Zoom";
            // 
            // zoom2XButton
            // 
            this.zoom2XButton.AutoSize = true;
            this.zoom2XButton.Location = new System.Drawing.Point(6, 39);
            this.zoom2XButton.Name = "zoom2XButton";
            this.zoom2XButton.Size = new System.Drawing.Size(38, 17);
            this.zoom2XButton.TabIndex = 1;
            this.zoom2XButton.TabStop = true;
            this.zoom2XButton.Text = "2X";
            this.zoom2XButton.UseVisualStyleBackColor = true;
            this.zoom2XButton.Click += new System.EventHandler(this.zoom2XButton_CheckedChanged);
            // 
            // zoomOffButton
            // 
            this.zoomOffButton.AutoSize = true;
            this.zoomOffButton.Location = new System.Drawing.Point(6, 20);
            this.zoomOffButton.Name = "zoomOffButton";
            this.zoomOffButton.Size = new System.Drawing.Size(39, 17);
            this.zoomOffButton.TabIndex = 0;
            this.zoomOffButton.TabStop = true;
            this.zoomOffButton.Text = "Off";
            this.zoomOffButton.UseVisualStyleBackColor = true;
            this.zoomOffButton.Click += new System.EventHandler(this.zoomOffButton_CheckedChanged);
            // 
            parentForm.Controls.Add(this.zoomGroup);
            parentForm.Controls.Add(this.testPatternGroup);
            parentForm.Controls.Add(this.gainGroup);
            parentForm.Controls.Add(this.noiseSuppGroup);
            parentForm.Controls.Add(this.exposureGroup);
            parentForm.Controls.Add(this.contrastGroup);
            parentForm.Controls.Add(this.brightGroup);

            ((System.ComponentModel.ISupportInitialize)(this.brightnessTrackBar)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.contrastTrackBar)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.exposureTrackBar)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.noiseSuppTrackBar)).EndInit();

        }

        /// <summary>
        /// Launch Configure tab
        /// </summary>
        private void LaunchSetup()
        {
            // Cooling Controls
            this.coolingGroup = new System.Windows.Forms.GroupBox();
            this.coolingOnButton = new System.Windows.Forms.RadioButton();
            this.coolingOffButton = new System.Windows.Forms.RadioButton();
            this.coolingGroup.Controls.Add(this.coolingOnButton);
            this.coolingGroup.Controls.Add(this.coolingOffButton);
            this.coolingGroup.ForeColor = System.Drawing.Color.Black;
            this.coolingGroup.Location = new System.Drawing.Point(12, 12);
            this.coolingGroup.Name = "coolingGroup";
            this.coolingGroup.Size = new System.Drawing.Size(67, 73);
            this.coolingGroup.TabIndex = 0;
            this.coolingGroup.TabStop = false;
            this.coolingGroup.Text = "Cooling";
            // 
            // coolingOnButton
            // 
            this.coolingOnButton.AutoSize = true;
            this.coolingOnButton.Location = new System.Drawing.Point(7, 41);
            this.coolingOnButton.Name = "coolingOnButton";
            this.coolingOnButton.Size = new System.Drawing.Size(39, 17);
            this.coolingOnButton.TabIndex = 1;
            this.coolingOnButton.Text = "On";
            this.coolingOnButton.UseVisualStyleBackColor = true;
            this.coolingOnButton.Click += new System.EventHandler(this.coolingOnButton_CheckedChanged);
            // 
            // coolingOffButton
            // 
            this.coolingOffButton.AutoSize = true;
            this.coolingOffButton.Location = new System.Drawing.Point(7, 20);
            this.coolingOffButton.Name = "coolingOffButton";
            this.coolingOffButton.Size = new System.Drawing.Size(39, 17);
            this.coolingOffButton.TabIndex = 0;
            this.coolingOffButton.TabStop = true;
            this.coolingOffButton.Text = "Off";
            this.coolingOffButton.UseVisualStyleBackColor = true;
            this.coolingOffButton.Click += new System.EventHandler(this.coolingOffButton_CheckedChanged);
            // 
            // outputGroup
            // 
            this.outputGroup = new System.Windows.Forms.GroupBox();
            this.outputDigitalButton = new System.Windows.Forms.RadioButton();
            this.outputNTSCButton = new System.Windows.Forms.RadioButton();
            this.outputGroup.Controls.Add(this.outputDigitalButton);
            this.outputGroup.Controls.Add(this.outputNTSCButton);
            this.outputGroup.ForeColor = System.Drawing.Color.Black;
            this.outputGroup.Location = new System.Drawing.Point(85, 12);
            this.outputGroup.Name = "outputGroup";
            this.outputGroup.Size = new System.Drawing.Size(80, 73);
            this.outputGroup.TabIndex = 1;
            this.outputGroup.TabStop = false;
            this.outputGroup.Text = "Output";
            // 
            // outputDigitalButton
            // 
            this.outputDigitalButton.AutoSize = true;
            this.outputDigitalButton.Location = new System.Drawing.Point(7, 41);
            this.outputDigitalButton.Name = "outputDigitalButton";
            this.outputDigitalButton.Size = new System.Drawing.Size(54, 17);
            this.outputDigitalButton.TabIndex = 1;
            this.outputDigitalButton.Text = "Digital";
            this.outputDigitalButton.UseVisualStyleBackColor = true;
            this.outputDigitalButton.Click += new System.EventHandler(this.outputDigitalButton_CheckedChanged);
            // 
            // outputNTSCButton
            // 
            this.outputNTSCButton.AutoSize = true;
            this.outputNTSCButton.Location = new System.Drawing.Point(7, 20);
            this.outputNTSCButton.Name = "outputNTSCButton";
            this.outputNTSCButton.Size = new System.Drawing.Size(54, 17);
            this.outputNTSCButton.TabIndex = 0;
            this.outputNTSCButton.TabStop = true;
            this.outputNTSCButton.Text = "NTSC";
            this.outputNTSCButton.UseVisualStyleBackColor = true;
            this.outputNTSCButton.Click += new System.EventHandler(this.outputNTSCButton_CheckedChanged);

            // Readout controls
            this.readoutGroup = new System.Windows.Forms.GroupBox();
            this.readoutRevertCheckBox = new System.Windows.Forms.CheckBox();
            this.readoutInvertCheckBox = new System.Windows.Forms.CheckBox();
            this.randomPhaseGroup = new System.Windows.Forms.GroupBox();
            this.randomPhaseCheckBox = new System.Windows.Forms.CheckBox();
            this.readoutGroup.Controls.Add(this.readoutRevertCheckBox);
            this.readoutGroup.Controls.Add(this.readoutInvertCheckBox);
            this.readoutGroup.ForeColor = System.Drawing.Color.Black;
            this.readoutGroup.Location = new System.Drawing.Point(171, 12);
            this.readoutGroup.Name = "readoutGroup";
            this.readoutGroup.Size = new System.Drawing.Size(109, 73);
            this.readoutGroup.TabIndex = 2;
            this.readoutGroup.TabStop = false;
            this.readoutGroup.Text = "Readout";
            // The readout group is hidden, but UpdateReadout still sets its check boxes whenever
            // Setup opens.
            this.readoutGroup.Visible = false;
            // 
            // readoutRevertCheckBox
            // 
            this.readoutRevertCheckBox.AutoSize = true;
            this.readoutRevertCheckBox.Location = new System.Drawing.Point(7, 41);
            this.readoutRevertCheckBox.Name = "readoutRevertCheckBox";
            this.readoutRevertCheckBox.Size = new System.Drawing.Size(58, 17);
            this.readoutRevertCheckBox.TabIndex = 1;
            this.readoutRevertCheckBox.Text = "Revert";
            this.readoutRevertCheckBox.UseVisualStyleBackColor = true;
            this.readoutRevertCheckBox.Click += new System.EventHandler(this.readoutRevertCheckBox_CheckedChanged);
            // 
            // readoutInvertCheckBox
            // 
            this.readoutInvertCheckBox.AutoSize = true;
            this.readoutInvertCheckBox.Location = new System.Drawing.Point(7, 20);
            this.readoutInvertCheckBox.Name = "readoutInvertCheckBox";
            this.readoutInvertCheckBox.Size = new System.Drawing.Size(53, 17);
            this.readoutInvertCheckBox.TabIndex = 0;
            this.readoutInvertCheckBox.Text = "Invert";
            this.readoutInvertCheckBox.UseVisualStyleBackColor = true;
            this.readoutInvertCheckBox.Click += new System.EventHandler(this.readoutInvertCheckBox_CheckedChanged);

            // Only add these controls if the camera is 15MHz
            if (SWIR15)
            {
                this.randomPhaseGroup.Controls.Add(this.randomPhaseCheckBox);
                this.randomPhaseGroup.ForeColor = System.Drawing.Color.Black;
                this.randomPhaseGroup.Location = new System.Drawing.Point(12, 100);
                this.randomPhaseGroup.Name = "randomPhaseGroup";
                this.randomPhaseGroup.Size = new System.Drawing.Size(109, 73);
                this.randomPhaseGroup.TabStop = false;
                this.randomPhaseGroup.Text = "Random Phase";
                // 
                // randomPhaseCheckBox
                // 
                this.randomPhaseCheckBox.AutoSize = true;
                this.randomPhaseCheckBox.Location = new System.Drawing.Point(7, 41);
                this.randomPhaseCheckBox.Name = "randomPhaseCheckBox";
                this.randomPhaseCheckBox.Size = new System.Drawing.Size(58, 17);
                this.randomPhaseCheckBox.TabIndex = 1;
                this.randomPhaseCheckBox.Text = "Invert Phase";
                this.randomPhaseCheckBox.UseVisualStyleBackColor = true;
                this.randomPhaseCheckBox.Click += new System.EventHandler(this.randomPhaseCheckBox_CheckedChanged);

                this.parentForm.Controls.Add(this.randomPhaseGroup);
            }

            // Add to the parent panel
            this.parentForm.Controls.Add(this.readoutGroup);
            this.parentForm.Controls.Add(this.outputGroup);
            this.parentForm.Controls.Add(this.coolingGroup);

        }

        /// <summary>
        /// Launch Non-Uniformity Correction (NUC) tab
        /// </summary>
        private void LaunchNUC()
        {
            // NUC Controls
            this.nucGroup = new System.Windows.Forms.GroupBox();
            this.nucCaptureDarkButton = new System.Windows.Forms.Button();

            this.nucCaptureFlashingButton = new System.Windows.Forms.Button();
            this.nucGroup.SuspendLayout();

            this.nucGroup.Controls.Add(this.nucCaptureDarkButton);
            this.nucGroup.ForeColor = System.Drawing.Color.Black;
            this.nucGroup.Location = new System.Drawing.Point(12, 12);
            this.nucGroup.Name = "nucGroup";
            this.nucGroup.Size = new System.Drawing.Size(327, 89);
            this.nucGroup.TabIndex = 0;
            this.nucGroup.TabStop = false;
            this.nucGroup.Text = "Flat Field Correction";
            // 
            // nucCaptureDarkButton
            // 
            this.nucCaptureDarkButton.Location = new System.Drawing.Point(23, 31);
            this.nucCaptureDarkButton.Name = "nucCaptureDarkButton";
            this.nucCaptureDarkButton.Size = new System.Drawing.Size(75, 37);
            this.nucCaptureDarkButton.TabIndex = 0;
            this.nucCaptureDarkButton.Text = "Capture Dark Ref";
            this.nucCaptureDarkButton.UseVisualStyleBackColor = true;
            this.nucCaptureDarkButton.Click += new System.EventHandler(this.nucCaptureDarkButton_Click);

            // NUC Flashing Controls only display when password correct
            if (this.parentForm.permissionLevel > 0)
            {
                this.nucGroup.Controls.Add(this.nucCaptureFlashingButton);

                this.nucCaptureFlashingButton.Location = new System.Drawing.Point(103, 31);
                this.nucCaptureFlashingButton.Name = "nucCaptureFlashingButton";
                this.nucCaptureFlashingButton.Size = new System.Drawing.Size(75, 37);
                this.nucCaptureFlashingButton.TabIndex = 1;
                this.nucCaptureFlashingButton.Text = "Capture Flashing Ref";
                this.nucCaptureFlashingButton.UseVisualStyleBackColor = true;
                this.nucCaptureFlashingButton.Click += new System.EventHandler(this.nucCaptureFlashingButton_Click);

            }

            this.parentForm.Controls.Add(this.nucGroup);

        }

        /// <summary>
        /// Update all parameters of the current tab
        /// </summary>
        private void UpdatePanel()
        {
            // display wait cursor while updating panel with current settings
            Cursor.Current = Cursors.WaitCursor;

            // read camera and update status indicators
            if (currentPane == "Status")
            {
                this.GetPartNumber();
                this.GetSerialNumber();
                this.GetSensorTemperature();
            }

            // read camera and update status indicators
            if (currentPane == "Image")
            {
                this.UpdateBrightness();
                this.UpdateContrast();
                this.UpdateExposure();
                this.UpdateNoiseSuppression();
                this.UpdateGain();
                this.UpdateTestPattern();
                this.UpdateZoom();
            }


            // update controls in setup panel
            if (currentPane == "Setup")
            {
                UpdateCooling();
                UpdateOutput();
                UpdateReadout();
            }

            // update controls in NUC panel
            if (currentPane == "NUC")
            {
                // no controls to update
            }

            // restore default cursor
            Cursor.Current = Cursors.Default;
        }

        #endregion

        #region Control handlers

        /// <summary>
        /// Verify cooling is enabled
        /// </summary>
        private void UpdateCooling()
        {
            byte[] status = new byte[2];
            status[0] = 0x40;
            status[1] = (byte)~status[0];

            Read(status);

            // verify cooling is enabled
            if ((status[1] & 1) == 1)
            {
                coolingOnButton.Checked = true;
                coolingOffButton.Checked = false;
            }
            else
            {
                coolingOnButton.Checked = false;
                coolingOffButton.Checked = true;
            }
        }

        /// <summary>
        /// Verify output mode
        /// </summary>
        private void UpdateOutput()
        {
            byte[] status = new byte[2];
            status[0] = 0x40;
            status[1] = (byte)~status[0];

            Read(status);

            // verify NTSC output is enabled
            if ((status[1] & 2) == 2)
            {
                outputNTSCButton.Checked = true;
                outputDigitalButton.Checked = false;
            }
            else
            {
                outputNTSCButton.Checked = false;
                outputDigitalButton.Checked = true;
            }
        }

        /// <summary>
        /// Verify readout mode (mirror current state of physical switches)
        /// </summary>
        private void UpdateReadout()
        {
            byte[] status = new byte[2];
            status[0] = 0x41;
            status[1] = (byte)~status[0];

            Read(status);

            // check for revert enabled
            if ((status[1] & 1) == 1)
            {
                readoutRevertCheckBox.Checked = true;
            }
            else
            {
                readoutRevertCheckBox.Checked = false;
            }
            // check for invert enabled
            if ((status[1] & 2) == 2)
            {
                readoutInvertCheckBox.Checked = true;
            }
            else
            {
                readoutInvertCheckBox.Checked = false;
            }
        }

        /// <summary>
        /// Turns temperature cooling off
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void coolingOffButton_CheckedChanged(object sender, EventArgs e)
        {
            EnableCooling(false);
        }

        /// <summary>
        /// Turns temperature cooling on
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void coolingOnButton_CheckedChanged(object sender, EventArgs e)
        {
            EnableCooling();
        }

        /// <summary>
        /// Sends command to enalbe / disable Cooling
        /// </summary>
        /// <param name="enable">Enable or disable cooling</param>
        private void EnableCooling(bool enable = true)
        {
            // build enable command
            byte[] command = new byte[3];
            // 0x70 with a bit sets that bit, and 0x60 with its complement (0xFE = ~0x01) clears
            // it. UpdateCooling reads the same bit 0 back from 0x40.
            if (enable == true)
            {
                command[0] = 0x70;
                command[1] = (byte)~command[0];
                command[2] = 0x01;
            }
            else
            {
                command[0] = 0x60;
                command[1] = (byte)~command[0];
                command[2] = 0xFE;
            }

            // send the command
            Write(command,3,2);

            // update current state
            UpdateCooling();
        }

        /// <summary>
        /// Enables NTSC output mode
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void outputNTSCButton_CheckedChanged(object sender, EventArgs e)
        {
            ChangeOutput();
        }

        /// <summary>
        /// Enables digital (non-NTSC) output mode
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void outputDigitalButton_CheckedChanged(object sender, EventArgs e)
        {
            ChangeOutput(false);
        }

        /// <summary>
        /// Change between NTSC and Digital output modes
        /// </summary>
        private void ChangeOutput(bool NTSC = true)
        {
            // send the command
            byte[] command = new byte[3];
            if (NTSC)
            {
                command[0] = 0x10;
                command[1] = (byte)~command[0];
                Write(command,2,1);

                // This blocks the UI thread for 2 seconds after the NTSC command, before the state
                // is read back. The timer's tick is also held off during this time.
                System.Windows.Forms.Cursor.Current = Cursors.WaitCursor;   // display wait cursor during delay
                Thread.Sleep(2000);                                         // allow time for tech to reset camera
                System.Windows.Forms.Cursor.Current = Cursors.Default;      // restore default cursor

            }
            else
            {
                command[0] = 0x60;
                command[1] = (byte)~command[0];
                // 0x7D = ~0x82 clears bits 1 and 7 together. Bit 1 is the NTSC flag that
                // UpdateOutput reads from 0x40.
                command[2] = 0x7D;
                Write(command,3,2);
            }

            // update current state
            UpdateOutput();
        }

        /// <summary>
        /// Checks the current state of the Invert checkbox and calls EnableInvert
        /// Invert needs to be called even when disabling to ensure softwrae is set
        /// to allow switches to control state
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void readoutInvertCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            // The command is sent for both states, because clearing the bit returns control of
            // this setting to the switches.
            EnableInvert(readoutInvertCheckBox.Checked);
        }

        /// <summary>
        /// Changes Serial Line Invert state
        /// Invert needs to be called even when disabling to ensure softwrae is set
        /// to allow switches to control state
        /// </summary>
        /// <param name="enable">Enable or disable the line invert function.</param>
        private void EnableInvert(bool enable = true)
        {
            // build enable or disable command
            byte[] command = new byte[3];
            // Invert uses bit 1 and Revert bit 0 of the same register, which UpdateReadout reads
            // through 0x41. 0xFD and 0xFE are the complements that clear each one alone.
            if (enable)
            {
                command[0] = 0x71;
                command[1] = (byte)~command[0];
                command[2] = 0x02;
            }
            else
            {
                command[0] = 0x61;
                command[1] = (byte)~command[0];
                command[2] = 0xFD;
            }

            // send the command
            Write(command,3,2);

            // update current state
            UpdateReadout();
        }

        /// <summary>
        /// Checks the current state of the Revert checkbox and calls EnableRevert
        /// Revert needs to be called even when disabling to ensure softwrae is set
        /// to allow switches to control state
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void readoutRevertCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            // The command is sent for both states, because clearing the bit returns control of
            // this setting to the switches.
            EnableRevert(readoutRevertCheckBox.Checked);
        }

        /// <summary>
        /// Changes frame revert
        /// Revert needs to be called even when disabling to ensure softwrae is set
        /// to allow switches to control state
        /// </summary>
        /// <param name="enable">Enable or disable revert</param>
        private void EnableRevert(bool enable = true)
        {
            // build enable or disable command
            byte[] command = new byte[3];
            if (enable)
            {
                command[0] = 0x71;
                command[1] = (byte)~command[0];
                command[2] = 0x01;
            }
            else
            {
                command[0] = 0x61;
                command[1] = (byte)~command[0];
                command[2] = 0xFE;
            }

            // send the command
            Write(command,3,2);

            // update ourrent state
            UpdateReadout();
        }

        /// <summary>
        /// Reads the part number from the camera
        /// </summary>
        private void GetPartNumber()
        {
            int partNumber = 0;
            byte[] command = new byte[2];

            // Start pin read command
            command[0] = 0x3A;
            // The complement is set only on the 2-byte opening command. The single-byte steps
            // after it send command[0] alone and use command[1] for the reply.
            command[1] = (byte)~command[0];
            Write(command);
            command[0] = 0x58;
            Write(command,1,1);

            // Read Eprom command
            command[0] = 0x90;
            // If the first EPROM step fails, the label shows "15um SWIR" and no further steps are
            // attempted.
            if (Write(command,1,2) == false)
            {
                this.partNumberText.Text = "15um SWIR";
                return;
            }
            command[0] = 0x7C;
            Write(command,1,1);
            command[0] = 0x92;
            Write(command,1,2);
            command[0] = 0x59;
            Write(command,1,1);
            command[0] = 0x90;
            Write(command,1,2);
            command[0] = 0xFF;
            Write(command,1,1);
            command[0] = 0x80;
            Write(command,1,2);
            command[0] = 0xFF;
            Write(command,1,1);
            command[0] = 0xB1;
            Write(command,1,2);
            // Each block ends with command[1] holding one EPROM byte. The first two blocks form a
            // 16-bit number, low byte first.
            partNumber = command[1];

            // Start pin read command
            command[0] = 0x3A;
            command[1] = (byte)~command[0];
            Write(command,2,1);
            command[0] = 0x58;
            Write(command,1,1);

            // Read Eprom command
            command[0] = 0x90;
            Write(command,1,2);
            command[0] = 0x6C;
            Write(command,1,1);
            command[0] = 0x92;
            Write(command,1,2);
            command[0] = 0x59;
            Write(command,1,1);
            command[0] = 0x90;
            Write(command,1,2);
            command[0] = 0xFF;
            Write(command,1,1);
            command[0] = 0x80;
            Write(command,1,2);
            command[0] = 0xFF;
            Write(command,1,1);
            command[0] = 0xB1;
            Write(command,1,2);
            // A worked number: bytes 0xD2 then 0x04 give 0x04D2 = 1234.
            partNumber += ( command[1] << 8 );

            // Start pin read command
            command[0] = 0x3A;
            command[1] = (byte)~command[0];
            Write(command,2,1);
            command[0] = 0x58;
            Write(command,1,1);

            // Read Eprom command
            command[0] = 0x90;
            Write(command,1,2);
            command[0] = 0x8C;
            Write(command,1,1);
            command[0] = 0x92;
            Write(command,1,2);
            command[0] = 0x59;
            Write(command,1,1);
            command[0] = 0x90;
            Write(command,1,2);
            command[0] = 0xFF;
            Write(command,1,1);
            command[0] = 0x80;
            Write(command,1,2);
            command[0] = 0xFF;
            Write(command,1,1);
            command[0] = 0xB1;
            Write(command,1,2);
            String append = "-";
            // The last four blocks return characters. The label is built as "43-000" + number +
            // "-AB-CD", for example "43-0001234-AB-CD".
            append += System.Convert.ToChar(command[1]);

            // Start pin read command
            command[0] = 0x3A;
            command[1] = (byte)~command[0];
            Write(command,2,1);
            command[0] = 0x58;
            Write(command,1,1);

            // Read Eprom command
            command[0] = 0x90;
            Write(command,1,2);
            command[0] = 0x9C;
            Write(command,1,1);
            command[0] = 0x92;
            Write(command,1,2);
            command[0] = 0x59;
            Write(command,1,1);
            command[0] = 0x90;
            Write(command,1,2);
            command[0] = 0xFF;
            Write(command,1,1);
            command[0] = 0x80;
            Write(command,1,2);
            command[0] = 0xFF;
            Write(command,1,1);
            command[0] = 0xB1;
            Write(command,1,2);
            append += System.Convert.ToChar(command[1]);


            // Start pin read command
            command[0] = 0x3A;
            command[1] = (byte)~command[0];
            Write(command,2,1);
            command[0] = 0x58;
            Write(command,1,1);

            // Read Eprom command
            command[0] = 0x90;
            Write(command,1,2);
            command[0] = 0xAC;
            Write(command,1,1);
            command[0] = 0x92;
            Write(command,1,2);
            command[0] = 0x59;
            Write(command,1,1);
            command[0] = 0x90;
            Write(command,1,2);
            command[0] = 0xFF;
            Write(command,1,1);
            command[0] = 0x80;
            Write(command,1,2);
            command[0] = 0xFF;
            Write(command,1,1);
            command[0] = 0xB1;
            Write(command,1,2);
            append += "-" + System.Convert.ToChar(command[1]);


            // Start pin read command
            command[0] = 0x3A;
            command[1] = (byte)~command[0];
            Write(command,2,1);
            command[0] = 0x58;
            Write(command,1,1);

            // Read Eprom command
            command[0] = 0x90;
            Write(command,1,2);
            command[0] = 0xBC;
            Write(command,1,1);
            command[0] = 0x92;
            Write(command,1,2);
            command[0] = 0x59;
            Write(command,1,1);
            command[0] = 0x90;
            Write(command,1,2);
            command[0] = 0xFF;
            Write(command,1,1);
            command[0] = 0x80;
            Write(command,1,2);
            command[0] = 0xFF;
            Write(command,1,1);
            command[0] = 0xB1;
            Write(command,1,2);
            append += System.Convert.ToChar(command[1]);

            // The number is printed in decimal without padding, so its digit count varies.
            partNumberText.Text = "Part Number: 43-000" + partNumber + append;
        }

        /// <summary>
        /// Reads the serial number from the camera
        /// </summary>
        private void GetSerialNumber()
        {
            int serialNumber = 0;
            byte[] command = new byte[2];

            // Start pin read command
            command[0] = 0x3A;
            command[1] = (byte)~command[0];
            Write(command,2,1);
            command[0] = 0x58;
            // On the first failed step the label is emptied and no further bytes are read.
            if (Write(command,1,1) == false)
            {
                this.serialNumberText.Text = "";
                return;
            }

            // Read Eprom command
            command[0] = 0x90;
            if (Write(command, 1, 2) == false)
            {
                this.serialNumberText.Text = "";
                return;
            }
            command[0] = 0xEC;
            Write(command,1,1);
            command[0] = 0x92;
            Write(command,1,2);
            command[0] = 0x59;
            Write(command,1,1);
            command[0] = 0x90;
            Write(command,1,2);
            command[0] = 0xFF;
            Write(command,1,1);
            command[0] = 0x80;
            Write(command,1,2);
            command[0] = 0xFF;
            Write(command,1,1);
            command[0] = 0xB1;
            Write(command,1,2);
            serialNumber = command[1];

            // Start pin read command
            command[0] = 0x3A;
            command[1] = (byte)~command[0];
            Write(command,2,1);
            command[0] = 0x58;
            Write(command,1,1);

            // Read Eprom command
            command[0] = 0x90;
            Write(command,1,2);
            command[0] = 0xDC;
            Write(command,1,1);
            command[0] = 0x92;
            Write(command,1,2);
            command[0] = 0x59;
            Write(command,1,1);
            command[0] = 0x90;
            Write(command,1,2);
            command[0] = 0xFF;
            Write(command,1,1);
            command[0] = 0x80;
            Write(command,1,2);
            command[0] = 0xFF;
            Write(command,1,1);
            command[0] = 0xB1;
            Write(command,1,2);
            // The serial number is three bytes, low byte first. For example, 0x01, 0x02, 0x03 give
            // 0x030201 = 197121.
            serialNumber += ( command[1] << 8 );

            // Start pin read command
            command[0] = 0x3A;
            command[1] = (byte)~command[0];
            Write(command,2,1);
            command[0] = 0x58;
            Write(command,1,1);

            // Read Eprom command
            command[0] = 0x90;
            Write(command,1,2);
            command[0] = 0xCC;
            Write(command,1,1);
            command[0] = 0x92;
            Write(command,1,2);
            command[0] = 0x59;
            Write(command,1,1);
            command[0] = 0x90;
            Write(command,1,2);
            command[0] = 0xFF;
            Write(command,1,1);
            command[0] = 0x80;
            Write(command,1,2);
            command[0] = 0xFF;
            Write(command,1,1);
            command[0] = 0xB1;
            Write(command,1,2);
            serialNumber += ( command[1] << 16 );

            // The serial number is shown in decimal, not hex.
            serialNumberText.Text = String.Format("Serial Number: {0}", serialNumber);
        }


        /// <summary>
        /// Clears the temperature stability message
        /// </summary>
        private void GetSensorTemperature()
        {

            // No temperature is read; the stability label is only cleared.
            tempLockedText.Text = "";
        }

        /// <summary>
        /// Read brightness controls and update the brightness trackbar
        /// </summary>
        private void UpdateBrightness()
        {
            byte[] status = new byte[2];
            status[0] = 0x42;
            status[1] = (byte)~status[0];

            // If a read fails the control is left as it was, rather than being set from the
            // unanswered request bytes.
            if (!Read(status))
                return;

            // verify auto brightness is enabled
            if ((status[1] & 4) == 4)
            {
                brightnessCheckBox.Checked = true;
                brightnessTrackBar.Enabled = false;
            }
            else
            {
                brightnessCheckBox.Checked = false;
                brightnessTrackBar.Enabled = true;
            }

            // now read the brightness value setting based of mode
            if (brightnessCheckBox.Checked)
            {
                status[0] = 0x0E;
                status[1] = (byte)~status[0];
            }
            else
            {
                // read BRI_VAL manual setting ( -8 to 7, 2's complement )
                status[0] = 0x46;
                status[1] = (byte)~status[0];
            }

            if (!Read(status))
                return;

            // get brightness bits
            int brightness = status[1];

            // test highest bit for sign (2's complement -8..7)
            if ((brightness & 0x08) == 0x08)
            {
                // set upper bits to convert to negative value 0xF8..0xFF -> -8..-1
                brightness = (int)(brightness | 0xFFFFFFF0);
            }

            // limit to nominal trackbar range (a sanity check)
            if (brightness < brightnessTrackBar.Minimum)
                brightness = brightnessTrackBar.Minimum;
            if (brightness > brightnessTrackBar.Maximum)
                brightness = brightnessTrackBar.Maximum;

            //Update the trackbar
            brightnessTrackBar.Value = brightness;
        }

        /// <summary>
        /// Read constrast controls and update
        /// </summary>
        private void UpdateContrast()
        {
            byte[] status = new byte[2];
            status[0] = 0x42;
            status[1] = (byte)~status[0];

            Read(status);

            // verify auto contrast is enabled
            if ((status[1] & 8) == 8)
            {
                contrastCheckBox.Checked = true;
                contrastTrackBar.Enabled = false;
            }
            else
            {
                contrastCheckBox.Checked = false;
                contrastTrackBar.Enabled = true;
            }

            // read CON_VAL setting (0..63)
            status[0] = 0x0F;
            status[1] = (byte)~status[0];

            Read(status);

            int contrast = status[1];

            // limit to nominal trackbar range (a sanity check)
            if (contrast < contrastTrackBar.Minimum)
                contrast = contrastTrackBar.Minimum;
            if (contrast > contrastTrackBar.Maximum)
                contrast = contrastTrackBar.Maximum;

            //Update the trackbar
            contrastTrackBar.Value = contrast;
        }

        /// <summary>
        /// Read the exposure controls and update the exposure trackbar
        /// </summary>
        private void UpdateExposure()
        {
            // check whether last frame uses manual or auto exposure
            byte[] status = new byte[2];
            status[0] = 0x40;
            status[1] = (byte)~status[0];

            Read(status);

            // verify auto exposure is enabled
            if ((status[1] & 32) == 32)
            {
                exposureCheckBox.Checked = true;
                exposureTrackBar.Enabled = false;
            }
            else
            {
                exposureCheckBox.Checked = false;
                exposureTrackBar.Enabled = true;
            }

            // read EXP_VAL setting
            status[0] = 0x0A;
            status[1] = (byte)~status[0];

            Read(status);

            // The trackbar is drawn right-to-left, so a higher EXP_VAL sits further left and gives
            // a shorter time in the label.
            int exp = status[1];

            int cols = 640;
            int rows = 480;

            // limit to nominal trackbar range (a sanity check)
            if (exp < exposureTrackBar.Minimum)
                exp = exposureTrackBar.Minimum;
            if (exp > exposureTrackBar.Maximum)
                exp = exposureTrackBar.Maximum;

            //Update the trackbar
            exposureTrackBar.Value = exp;

            int dQ = 0;
            int dQf = 0;

            // exp is already clamped to the trackbar range 0..23 above, so the default branch is
            // reached only if that range is widened.
            switch (exp) // EXP_VAL is inverted relative to user so negative line times are impossible
            {
                case 1:     // Continuous Integration
                    dQ = 1199;
                    break;
                case 2:
                    dQ = 2048;
                    break;
                case 3:
                    dQ = 2647;
                    break;
                case 4:
                    dQ = 3072;
                    break;
                case 5:
                    dQ = 3371;
                    break;
                case 6:
                    dQ = 3584;
                    break;
                case 7:
                    dQ = 3733;
                    break;
                case 8:
                    dQ = 3840;
                    break;
                case 9:
                    dQ = 3914;
                    break;
                case 10:
                    dQ = 3968;
                    break;
                case 11:
                    dQ = 4005;
                    break;
                case 12:
                    dQ = 4032;
                    break;
                case 13:
                    dQ = 4050;
                    break;
                case 14:
                    dQ = 4064;
                    break;
                case 15:
                    dQ = 4073;
                    break;
                case 16:
                    dQ = 4080;
                    break;
                case 17:
                    dQ = 4084;
                    break;
                case 18:
                    dQ = 4088;
                    break;
                case 19:
                    dQ = 4090;
                    break;
                case 20:
                    dQ = 4092;
                    dQf = 0x80;
                    break;
                case 21:
                    dQ = 4093;
                    dQf = 0xC0;
                    break;
                case 22:
                    dQ = 4094;
                    dQf = 0xE0;
                    break;
                case 23:
                    dQ = 4094;
                    dQf = 0xF0;
                    break;
                case 0:     // Minimum exposure time ( 1ms )
                    break;
                default:
                    dQ = 4095;
                    dQf = 0xF0;
                    break;
            }

            double ResetTime = 0;
            double LineTime = (cols + 32) / 10.909;
            // This is a worked number for 640 x 480. LineTime = 672 / 10.909 ≈ 61.60 and FrameTime
            // = (483 * 672 + 2) / 10.909 ≈ 29753.3, both in the same unit before the / 1000 below.
            double FrameTime = ((rows + 3) * (cols + 32) + 2) / 10.909;
            // (rows + 2) * dQ / 4096 is integer division, so Math.Floor sees an already truncated
            // value. For exp = 2: 482 * 2048 / 4096 = 241, plus 1 = 242 rows. The largest product,
            // 482 * 4095, fits in an int.
            double NoIntRows = Math.Floor((double)((rows + 2) * dQ / 4096)) + 1;

            // The frame-based formula is used only below 20, because dQf is zero there. Values 20
            // to 23 set dQf and use the line-based formula instead.
            if (exp < 20)
            {
                // For exp = 2: (29753.3 - 242 * 61.60) / 1000 ≈ 14.85 ms. For exp = 0, dQ = 0
                // gives NoIntRows = 1 and ≈ 29.69 ms, which is the longest value shown.
                ResetTime = (FrameTime - NoIntRows * LineTime) / 1000;
            }
            else
            {
                // From 20 up, the time is a fraction of two line times set by dQf. For exp = 20,
                // dQf = 0x80 gives 61.60 * (1 - 0.5) * 2 / 1000 ≈ 0.06 ms; for exp = 23, 0xF0
                // gives ≈ 0.008 ms.
                ResetTime = LineTime * ((1 - dQf / 256.0) * 2) / 1000;
            }

            exposureLabel.Text = String.Format("{0:0.00} ms", ResetTime);
        }

        /// <summary>
        /// Read noise controls and update
        /// </summary>
        private void UpdateNoiseSuppression()
        {
            // read NOISE SUPP setting 
            byte[] status = new byte[2];
            status[0] = 0x45;
            status[1] = (byte)~status[0];

            Read(status);

            // test register values for that set button was most recently
            int noiseSupp = 0;
            int noiseSuppValue = status[1];
            // The tests run from the highest threshold down, and each later match overwrites the
            // earlier one, so the smallest threshold the value is below wins. For example, 230
            // ends at 4x, and 160 ends at 2x.
            if (noiseSuppValue < 255)
            {
                noiseSupp = 10;
                this.noiseSuppLabel.Text = "10x";
            }
            if (noiseSuppValue < 251)
            {
                noiseSupp = 9;
                this.noiseSuppLabel.Text = "9x";
            }
            if (noiseSuppValue < 250)
            {
                noiseSupp = 8;
                this.noiseSuppLabel.Text = "8x";
            }
            if (noiseSuppValue < 248)
            {
                noiseSupp = 7;
                this.noiseSuppLabel.Text = "7x";
            }
            if (noiseSuppValue < 246)
            {
                noiseSupp = 6;
                this.noiseSuppLabel.Text = "6x";
            }
            if (noiseSuppValue < 243)
            {
                noiseSupp = 5;
                this.noiseSuppLabel.Text = "5x";
            }
            if (noiseSuppValue < 237)
            {
                noiseSupp = 4;
                this.noiseSuppLabel.Text = "4x";
            }
            if (noiseSuppValue < 226)
            {
                noiseSupp = 3;
                this.noiseSuppLabel.Text = "3x";
            }
            if (noiseSuppValue < 205)
            {
                noiseSupp = 2;
                this.noiseSuppLabel.Text = "2x";
            }
            if (noiseSuppValue < 160)
            {
                noiseSupp = 1;
                this.noiseSuppLabel.Text = "Off";
            }

            // limit to nominal trackbar range (a sanity check)
            if (noiseSupp < noiseSuppTrackBar.Minimum)
                noiseSupp = noiseSuppTrackBar.Minimum;
            if (noiseSupp > noiseSuppTrackBar.Maximum)
                noiseSupp = noiseSuppTrackBar.Maximum;

            // update the trackbar
            noiseSuppTrackBar.Value = noiseSupp;
        }

        /// <summary>
        /// Update the gain mode status
        /// </summary>
        private void UpdateGain()
        {
            // verify Auto Gain Mode control correct
            byte[] status = new byte[2];
            status[0] = 0x40;
            status[1] = (byte)~status[0];

            Read(status);

            int response = status[1];

            // verify auto gain is enabled
            if ((response & 16) == 16)
            {
                gainAutoCheckBox.Checked = true;
                gainHighRadioButton.Enabled = false;
                this.gainLowRadioButton.Enabled = false;

                // Forces automatic exposure when Auto Gain Mode is selected
                this.EnableAutoExposure(true);
                this.exposureCheckBox.Visible = false;
            }
            else
            {
                gainAutoCheckBox.Checked = false;
                this.gainHighRadioButton.Enabled = true;
                this.gainLowRadioButton.Enabled = true;
                // The exposure check box is shown again only after auto gain has been cleared.
                this.exposureCheckBox.Visible = true;
            }

            // verify gain mode setting correct default
            status[0] = 0x0C;
            status[1] = (byte)~status[0];

            Read(status);

            response = status[1];

            // verify low gain is enabled
            if ((response & 32) == 32)
            {
                this.gainHighRadioButton.Checked = false;
                this.gainLowRadioButton.Checked = true;
            }
            else
            {
                this.gainHighRadioButton.Checked = true;
                this.gainLowRadioButton.Checked = false;
            }
        }

        /// <summary>
        /// Update the test pattern status
        /// </summary>
        private void UpdateTestPattern()
        {
            // verify TEST_PATTERN setting correct
            byte[] status = new byte[2];
            status[0] = 0x4F;
            status[1] = (byte)~status[0];

            Read(status);

            // Only the high nibble is tested. Test pattern counts as on only when it equals 1.
            int tp = status[1] >> 4;

            // verify test pattern is enabled
            if (tp == 0x01)
            {
                testPatternOnButton.Checked = true;
                testPatternOffButton.Checked = false;
            }
            else
            {
                testPatternOnButton.Checked = false;
                testPatternOffButton.Checked = true;
            }
        }

        /// <summary>
        /// Update the digital zoom status
        /// </summary>
        private void UpdateZoom()
        {
            // verify digital zoom setting correct
            byte[] status = new byte[2];
            status[0] = 0x89;
            status[1] = (byte)~status[0];

            Read(status);

            // Only bit 7 of the reply is used. 0xF7 and 0x77 in EnableZoom differ only in that
            // bit.
            int dz = status[1] >> 7;

            // verify zoom is enabled
            if (dz > 0)
            {
                this.zoom2XButton.Checked = true;
                this.zoomOffButton.Checked = false;
            }
            else
            {
                this.zoom2XButton.Checked = false;
                this.zoomOffButton.Checked = true;
            }
        }

        /// <summary>
        /// Enable automatic brightness setting
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void brightnessCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            EnableAutoBrightness(brightnessCheckBox.Checked);
        }

        /// <summary>
        /// Sends command to toggle automatic brightness mode
        /// </summary>
        /// <param name="enable">Enable or disable the automatic control</param>
        private void EnableAutoBrightness(bool enable = true)
        {
            // build enable command
            byte[] command = new byte[3];
            // 0x72 and 0x62 set and clear bit 2 in the register that UpdateBrightness reads from
            // 0x42. 0xFB = ~0x04.
            if (enable)
            {
                command[0] = 0x72;
                command[1] = (byte)~command[0];
                command[2] = 0x04;
            }
            else
            {
                command[0] = 0x62;
                command[1] = (byte)~command[0];
                command[2] = 0xFB;
            }

            // send the command
            Write(command,3,2);

            // update current state
            UpdateBrightness();
        }

        /// <summary>
        /// Sets brightness to desired level (manual only)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void brightnessTrackBar_Scroll(object sender, EventArgs e)
        {
            // build command packet
            byte[] command = new byte[3];
            command[0] = 0x56;
            command[1] = (byte)~command[0];
            // Casting a negative value gives its two's complement byte. For example, -5 is sent as
            // 0xFB and 7 as 0x07.
            command[2] = (byte)brightnessTrackBar.Value;

            // send the command
            if (!Write(command,3,2))
                return;

            // update current state
            UpdateBrightness();
        }

        /// <summary>
        /// Toggles automatic contrast
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void contrastCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            EnableAutoContrast(contrastCheckBox.Checked);
        }

        /// <summary>
        /// Sends command to toggle automatic control
        /// </summary>
        /// <param name="enable">Enable or disable the control</param>
        private void EnableAutoContrast(bool enable = true)
        {
            // build enable command
            byte[] command = new byte[3];
            // 0x72 and 0x62 set and clear bit 3 in the register that UpdateContrast reads from
            // 0x42. 0xF7 = ~0x08.
            if (enable)
            {
                command[0] = 0x72;
                command[1] = (byte)~command[0];
                command[2] = 0x08;
            }
            else
            {
                command[0] = 0x62;
                command[1] = (byte)~command[0];
                command[2] = 0xF7;
            }

            // send the command
            Write(command,3,2);

            // update current state
            UpdateContrast();
        }

        private void contrastTrackBar_Scroll(object sender, EventArgs e)
        {
            byte[] command = new byte[3];
            command[0] = 0x57;
            command[1] = (byte)~command[0];
            // Contrast runs from 0 to 63, so the value always fits in one byte.
            command[2] = (byte)contrastTrackBar.Value;
            Write(command,3,2);

            UpdateContrast();
        }

        /// <summary>
        /// Toggles automatic exposure
        /// </summary>
        private void exposureCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            EnableAutoExposure(exposureCheckBox.Checked);
        }

        /// <summary>
        /// Sends command to toggle automatic exposure mode
        /// </summary>
        /// <param name="enable">Enable or disable the automatic control</param>
        private void EnableAutoExposure(bool enable = true)
        {
            // build enable command
            byte[] command = new byte[3];
            // Bit 5 is the auto exposure flag UpdateExposure reads from 0x40. 0xDF = ~0x20.
            if (enable)
            {
                command[0] = 0x70;
                command[1] = (byte)~command[0];
                command[2] = 0x20;
            }
            else
            {
                command[0] = 0x60;
                command[1] = (byte)~command[0];
                command[2] = 0xDF;
            }

            // send the command
            Write(command,3,2);

            // update current state
            UpdateExposure();
        }

        /// <summary>
        /// Sets exposure level when track bar moved.
        /// EXP_VAL is sticky.  Have to call EnableAutoExposure(false) to release control
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void exposureTrackBar_Scroll(object sender, EventArgs e)
        {
            // build command
            byte[] command = new byte[3];
            command[0] = 0x54;
            command[1] = (byte)~command[0];
            // The exposure value is sticky on the camera: it stays in force until
            // EnableAutoExposure(false) releases it.
            command[2] = (byte)exposureTrackBar.Value;
            
            // send the command
            Write(command,3,2);

            // update current state
            UpdateExposure();
        }

        /// <summary>
        /// Change noise suppression level based on slider
        /// Send command and read current value
        /// </summary>
        private void noiseSuppTrackBar_Scroll(object sender, EventArgs e)
        {
            // build command
            byte[] command = new byte[3];
            command[0] = 0x55;
            command[1] = (byte)~command[0];
            int ns = 0;
            // The trackbar keeps the TrackBar default maximum of 10, so only positions 1..10
            // occur. Position 1 writes 0, which UpdateNoiseSuppression reads back as Off.
            switch ( noiseSuppTrackBar.Value )
            {
                case 1:             
                    ns = 0;
                    break;
                case 2:
                    ns = 160;
                    break;
                case 3:
                    ns = 205;
                    break;
                case 4:
                    ns = 226;
                    break;
                case 5:
                    ns = 237;
                    break;
                case 6:
                    ns = 243;
                    break;
                case 7:
                    ns = 246;
                    break;
                case 8:
                    ns = 248;
                    break;
                case 9:
                    ns = 250;
                    break;
                case 10:
                    ns = 251;
                    break;
            }

            command[2] = (byte)ns;

            // send the command
            Write(command,3,2);

            // update current state
            this.UpdateNoiseSuppression();
        }

        /// <summary>
        /// Toggles automatic gain
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void gainAutoCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            EnableAutoGain(gainAutoCheckBox.Checked);
        }

        /// <summary>
        /// Sends command to toggle Auto Gain Control
        /// </summary>
        /// <param name="enable">Enable or disable the automatic control</param>
        private void EnableAutoGain(bool enable = true)
        {
            // build enable command
            byte[] command = new byte[3];
            // Bit 4 is the auto gain flag UpdateGain reads from 0x40. 0xEF = ~0x10.
            if (enable)
            {
                command[0] = 0x70;
                command[1] = (byte)~command[0];
                command[2] = 0x10;
            }
            else
            {
                command[0] = 0x60;
                command[1] = (byte)~command[0];
                command[2] = 0xEF;
            }

            // send the command
            Write(command,3,2);

            // update current state
            this.UpdateGain();
        }

        /// <summary>
        /// Triggered when LOW gain option radio button is checked
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void gainLowRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            ChangeGainMode();
        }

        /// <summary>
        /// Calls ChangeGainMode to High Mode
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void gainHighRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            // Clearing SWIR15 means Setup will leave out random phase until VerifyConnection sees
            // 0x32 again.
            SWIR15 = false;

            //Call the Changing mode function
            ChangeGainMode(false);
        }

        /// <summary>
        /// Change the gain mode
        /// </summary>
        /// <param name="low">True if LOW gain option is selected.</param>
        private void ChangeGainMode(bool low = true)
        {
            //Mode is manually changed and update gain
            byte[] command = new byte[2];
            if (low)
            {
                // Set gain mode to LOW
                command[0] = 0x1F;
                command[1] = (byte)~command[0];
            }
            else
            {
                // Set gain mode to High
                command[0] = 0x1E;
                command[1] = (byte)~command[0];
            }
            Write(command, 2, 1);
            // The camera is given 100 ms after the mode change before the setting is read back.
            Thread.Sleep(100);
            this.UpdateGain();
        }

        /// <summary>
        /// Triggered when OFF test pattern option radio button is selected
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void testPatternOffButton_CheckedChanged(object sender, EventArgs e)
        {
            EnableTestPattern(false);
        }

        /// <summary>
        /// Triggered when ON test pattern option radio button is selected
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void testPatternOnButton_CheckedChanged(object sender, EventArgs e)
        {
            EnableTestPattern();
        }

        /// <summary>
        /// Enables disables test pattern
        /// </summary>
        /// <param name="enable">Enable or disable test pattern</param>
        private void EnableTestPattern(bool enable = true)
        {
            byte[] command = new byte[3];
            if (enable)
            {
                // test camera non-uniformity state
                byte[] state = new byte[2];
                state[0] = 0x42;
                state[1] = (byte)~state[0];
                Read(state);

                // The 0x42 reply is kept so that turning the pattern off can write it back. -1
                // means nothing is saved; a state already saved is kept, as 0x42 is zero by now.
                if (saveNUCState < 0)
                    saveNUCState = state[1];
                command[0] = 0x52;
                command[1] = (byte)~command[0];
                // The NUC register is written as zero before the pattern is turned on, so the
                // correction is off while the pattern shows.
                command[2] = 0x00;      // disable NUC during test pattern
                Write(command, 3, 2);   // send the command
                command[0] = 0x5F;
                command[1] = (byte)~command[0];
                command[2] = 0x1F;
            }
            else
            {
                // restore NUC state
                if (saveNUCState >= 0)
                {
                    command[0] = 0x52;
                    command[1] = (byte)~command[0];
                    command[2] = (byte)saveNUCState;
                    Write(command, 3, 2);   // send the command
                    saveNUCState = -1;      // forget the saved state
                }

                command[0] = 0x5F;
                command[1] = (byte)~command[0];
                command[2] = 0x00;
            }

            // This writes the 0x5F command set up in whichever branch ran. In the on branch, it
            // comes after the NUC write.
            Write(command,3,2);

            // update current state
            this.UpdateTestPattern();
        }

        /// <summary>
        /// Triggered when OFF digital zoom radio button is checked
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void zoomOffButton_CheckedChanged(object sender, EventArgs e)
        {
            EnableZoom(false);
        }

        /// <summary>
        /// Triggered when ON digital zoom radio button is selected
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void zoom2XButton_CheckedChanged(object sender, EventArgs e)
        {
            EnableZoom();
        }

        /// <summary>
        /// Enables / disables digital zoom
        /// </summary>
        /// <param name="enable">Zoom or default</param>
        private void EnableZoom(bool enable = true)
        {
            byte[] command = new byte[3];
            command[0] = 0x99;
            command[1] = (byte)~command[0];
            if (enable)
            {
                command[2] = 0xF7;
            }
            else
            {
                command[2] = 0x77;
            }

            Write(command,3,2);

            UpdateZoom();
        }

        /// <summary>
        /// Captures the dark reference frame
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void nucCaptureDarkButton_Click(object sender, EventArgs e)
        {
            // verify lens is covered
            if (MessageBox.Show("Is the lens covered?", "Cover the lens before proceding", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                return;

            // disable automatic exposure and auto black
            byte[] command = new byte[3];

            // reset with auto exposure disabled 
            command[0] = 0x60;
            command[1] = (byte)~command[0];
            command[2] = 0xDF;
            Write(command,3,2);
            command[0] = 0x54;
            command[1] = (byte)~command[0];
            command[2] = 0x00;
            Write(command,3,2);

            // enable dark capture
            command[0] = 0x20;
            command[1] = (byte)~command[0];

            // send the command
            Write(command);
        }

        /// <summary>
        /// Captures the flashing reference frame
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void nucCaptureFlashingButton_Click(object sender, EventArgs e)
        {
            // verify lens is covered
            if (MessageBox.Show("Is the lens covered?", "Cover the lens before proceding", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                return;

            // disable automatic exposure and auto black
            byte[] command = new byte[3];

            // reset with auto exposure disabled 
            command[0] = 0x60;
            command[1] = (byte)~command[0];
            command[2] = 0xDF;
            Write(command,3,2);
            command[0] = 0x54;
            command[1] = (byte)~command[0];
            command[2] = 0x00;
            Write(command,3,2);

            // enable flash capture
            command[0] = 0x23;
            command[1] = (byte)~command[0];

            // send the command
            Write(command);
        }

        /// <summary>
        /// Sends a reference frame from a local file to the camera
        /// </summary>
        private void PushFrame()
        {
            // stop polling the camera while the frame is sent
            timer.Stop();

            // The baud rate is changed before the 5A 5A lead-in, so the camera receives the
            // lead-in at the new rate.
            SerialData.ChangeBaudRate(1);

            byte[] command = new byte[2];
            command[0] = 0x5A;
            command[1] = 0x5A;
            SerialData.PureWrite(command, 2);

            Cursor.Current = Cursors.WaitCursor;

            string startupPath = Application.StartupPath;
            DirectoryInfo di = new DirectoryInfo(startupPath);
            // Only the first *.bin file in the startup folder is used. If there is none, nothing
            // more is sent and polling starts again.
            FileInfo[] fi = di.GetFiles("*.bin");
            if (fi.Length == 0)
            {
                timer.Start();
                return;
            }

            Stream fs = new FileStream(fi[0].FullName, FileMode.Open);
            BinaryReader file;
            try
            {
                file = new BinaryReader(fs);
            }
            catch
            {
                return;
            }

            // Each block is 640 * 512 = 327680 words of two bytes, so every pass reads and sends
            // 655360 bytes. With the 3-byte header, the file must hold 3 + 6 * 655360 = 3932163
            // bytes, or ReadByte throws before the last block.
            int wordsPerBlock = 640 * 512;
            // The header is a 3-byte frame id, most significant byte first. For example, 01 02 03
            // gives 0x010203 = 66051.
            byte readData = file.ReadByte();
            int fileFrameId = readData << 16;
            readData = file.ReadByte();
            fileFrameId = fileFrameId + (readData << 8);
            readData = file.ReadByte();
            fileFrameId = fileFrameId + readData;
            //Send packets
            for (int i = 0; i <= 7; i++)
            {
                // Only passes 1, 2, 3, 5, 6 and 7 send a block, which makes six blocks in all.
                // Passes 0 and 4 read nothing from the file, so the file holds no data for them.
                if (i == 0 || i == 4) continue;
                byte[] img = new byte[wordsPerBlock * 2];
                for (int j = 0; j < wordsPerBlock * 2; j++)
                {
                    img[j] = file.ReadByte();
                }

                // The block header is derived from the pass index. For i = 1 it is D9 26; for i =
                // 7 it is DF 20.
                command[0] = (byte)(0xD8 + i);
                command[1] = (byte)(0x27 - i);

                int result = SerialData.Write(command, 2, 1);

                if (result >= 0)
                {
                    // send the image in 4-byte packets
                    for (int n = 0; n < wordsPerBlock / 2; n++)
                    {
                        byte[] sendPackets = new byte[4];
                        int packetIndex = 0;
                        for (int k = n * 4; k < n * 4 + 4; k++)
                        {
                            sendPackets[packetIndex] = img[k];
                            packetIndex = packetIndex + 1;
                        }

                        if (SerialData.PureWrite(sendPackets, 4) == false)
                            return;
                    }
                    if (SerialData.PureWrite(command, 1) == false)
                        return;
                }
                else
                {
                    return;
                }
            }

            file.Close();
            Cursor.Current = Cursors.Default;

            // restart the timer
            timer.Start();
        }

        /// <summary>
        /// Random phase control toggling
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void randomPhaseCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            // build command
            byte[] command = new byte[3];
            // Both states use opcode 0x53, with 1 or 0 as the value. Nothing reads the setting
            // back, so the check box shows only the last click.
            if (this.randomPhaseCheckBox.Checked == true)
            {
                command[0] = 0x53;
                command[1] = (byte)~command[0];
                command[2] = 0x01;
            }
            else
            {
                command[0] = 0x53;
                command[1] = (byte)~command[0];
                command[2] = 0x00;
            }
            this.Write(command, 3, 2);  // send the command
        }
        #endregion
    }
}
