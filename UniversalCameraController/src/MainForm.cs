/*
 * Main window of a camera control tool. At start it builds the File, View, Camera and Tools menus
 * and restores the saved port, camera type, panel, button and permission level from application
 * settings; OnFormClosing saves them again. Connecting opens a port through SerialData and then
 * asks the current camera object to verify it. On success the Status, Image and Config buttons
 * that have tabs are shown and the last group and tab are reopened; on failure Disconnect resets
 * the UI. Panels share one embedded Blank form and the tabMenu strip, so button clicks clear every
 * panel before launching one, and permissionLevel decides which menu items are visible.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.Threading;
using System.Runtime.InteropServices;

using System.IO;

namespace Universal_Camera_Controller
{
   public class MainForm : System.Windows.Forms.Form
   {
       /// <summary>
       /// Imports from clallserial.dll, all using stdcall; each returns an int status, and counts,
       /// handles and byte lengths are passed by ref so the library can write them back.
       /// </summary>
       [DllImport("clallserial.dll", EntryPoint = "clGetNumPorts", CharSet = CharSet.Unicode, CallingConvention=CallingConvention.StdCall)]
       static extern int clGetNumPorts(ref uint numPorts);

       [DllImport("clallserial.dll", EntryPoint = "clGetPortInfo", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
       static extern int clGetPortInfo(uint serialIndex, byte[] manName, ref uint nameBytes, byte[] portID, ref uint idBytes, ref uint version);

       [DllImport("clallserial.dll", EntryPoint = "clSerialInit", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
       static extern int clSerialInit(uint ports, ref uint serialRefPtr);

       [DllImport("clallserial.dll", EntryPoint = "clSetBaudRate", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
       static extern int clSetBaudRate(uint serialRef, uint baudRate);

       [DllImport("clallserial.dll", EntryPoint = "clFlushPort", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
       static extern int clFlushPort(uint serialRef);

       [DllImport("clallserial.dll", EntryPoint = "clSerialClose", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
       static extern int clSerialClose(uint serialRef);

       [DllImport("clallserial.dll", EntryPoint = "clSerialRead", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
       static extern int clSerialRead(uint serialRef, byte[] buffer, ref uint numBytes, uint timeout);

       [DllImport("clallserial.dll", EntryPoint = "clSerialWrite", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
       static extern int clSerialWrite(uint serialRef, byte[] buffer, ref uint bufferSize, uint timeout);

      



      // Variables for Connection dialog
      private string selectedPort = "";
      /// <summary>
      /// Port actually being tried or in use; in Auto mode it holds each port in turn, and it feeds
      /// the log messages and the status bar's port label.
      /// </summary>
      private string connectedPort = "";
      /// <summary>
      /// Camera type name; SetCamera builds an object only for "SWIR" or "CNV", and any other value
      /// leaves the default title.
      /// </summary>
      private string selectedCamera = "";

      // Variables for 'Advanced' Mode and Console
      public uint permissionLevel = 0;

      // Variables for panels and log
      private string currentPanel = "";
      /// <summary>
      /// Last tab chosen under each of the three groups, so returning to a group reopens that tab;
      /// empty means the first tab the camera lists is picked on the next launch.
      /// </summary>
      private string currentStatusPanel = "";
      private string currentImagePanel = "";
      private string currentConfigPanel = "";
      /// <summary>
      /// Group last launched, "Status", "Image" or "Config"; VerifyConnection reopens it, and any
      /// other value falls back to Status.
      /// </summary>
      private string currentButton = "";


      // Toolstrip menu items
      private ToolStripMenuItem connect;
      /// <summary>
      /// Visibility of these items follows permissionLevel, set in the constructor and in
      /// advanced_Click.
      /// </summary>
      private ToolStripMenuItem advanced;
      private ToolStripMenuItem command;
      private ToolStripMenuItem tools;
      private ToolStripMenuItem type;

      // Menu and statusbar element declarations
      private IContainer components;
      private MenuStrip mainMenu;
      private StatusStrip statusStrip;
      private SplitContainer splitContainer1;
      private MenuStrip tabMenu;
      private ToolStripStatusLabel statusLabel;
      private ToolStripStatusLabel portLabel;
      private Button statusButton;
      private Button imageButton;
      private ToolStripMenuItem logoItem;
      private Button configButton;

      // Variable declarations for forms
      private Form blank;
      /// <summary>
      /// Current camera model object; it is null until SetCamera matches a known type, and
      /// KillPanels and the Launch methods dereference it, so they need a camera set first.
      /// </summary>
      private Camera camera = null;
      /// <summary>
      /// Open log window, or null when none is shown; OnFormClosing saves this null state as
      /// ViewLog.
      /// </summary>
      private Log log = null;

      /////////////////////////////////////////////////////////////////////////////
      // Form code

      public MainForm()
      {
         // Version number
         // Version 1.96.7.0, October 24, 2012

         InitializeComponent();

         // Center on screen if on a mutliscreen with a primary monitor
         // implemented in version 1.90.10003
         Rectangle bounds = new Rectangle(Universal_Camera_Controller.Properties.Settings.Default.Location, this.Size);
         // Screen.FromRectangle returns the screen the saved bounds mostly overlap, or the nearest
         // one.
         Screen screen = Screen.FromRectangle(bounds);
         // If that screen is the primary one but the window was not saved on the primary screen,
         // the saved position is not reused and the form is centered instead.
         if (screen.Primary && !Universal_Camera_Controller.Properties.Settings.Default.PrimaryMonitor)
         {
            this.StartPosition = FormStartPosition.CenterScreen;
         }
         else
         {
            // StartPosition must be Manual, or the form would move itself when shown and ignore
            // the saved location.
            this.Location = Universal_Camera_Controller.Properties.Settings.Default.Location;
            this.StartPosition = FormStartPosition.Manual;
         }
         
         // Populate Tools menu
         this.BuildMenu();

         // Restore variables
         this.selectedPort = Universal_Camera_Controller.Properties.Settings.Default.Port;
         this.selectedCamera = Universal_Camera_Controller.Properties.Settings.Default.Camera;
         this.currentPanel = Universal_Camera_Controller.Properties.Settings.Default.Panel;
         this.currentButton = Universal_Camera_Controller.Properties.Settings.Default.Button;
         this.permissionLevel = Universal_Camera_Controller.Properties.Settings.Default.Advanced;

         // Advanced settings
         if (this.permissionLevel < 1)
         {
            // Below level 1 the Advanced, Type and Tools items are hidden and the port is forced
            // to Auto whatever was saved; the logo item widens from 266 to 310.
            this.advanced.Visible = false;
            this.type.Visible = false;
            this.tools.Visible = false;
            this.selectedPort = "Auto";
            this.logoItem.Size = new Size(310, 30);
         }
         if (this.permissionLevel < 2)
         {
            // Command Dialog needs level 2 or higher.
            this.command.Visible = false;
         }

         // Create the camera for the selected type
         this.SetCamera();

         // Create an empty blank Form
         BuildBlank();

         // Check to see if there's a log to launch
         if (Universal_Camera_Controller.Properties.Settings.Default.ViewLog)
         {
            // The log reopens only if it was open at the last close; ToggleLog creates it because
            // log is still null here.
            this.ToggleLog();
         }
      }

      /// <summary>
      /// Each Insert(0, ...) places its menu before the ones already there, so building Tools,
      /// Camera, View, File in that order yields File, View, Camera, Tools, then the logo item
      /// added by InitializeComponent. All port items share connection_Click and both type items
      /// share cameraType_Click, which read the clicked item's text.
      /// </summary>
      private void BuildMenu()
      {
         // Create the Connection SubMenu
         this.tools = new ToolStripMenuItem("Tools");

         ToolStripMenuItem connector = new ToolStripMenuItem("Connection");

         ToolStripMenuItem autoSetting = new ToolStripMenuItem("Auto", null, new EventHandler(connection_Click));
         connector.DropDownItems.Add(autoSetting);
         string[] ports = new string[0];
         // Two-call pattern: a zero-length array returns the port count, then an array of that
         // size is passed again to be filled.
         int numPorts = SerialData.GetSerialPorts(ports);
         ports = new string[numPorts];
         SerialData.GetSerialPorts(ports);
         foreach (string port in ports)
         {
            ToolStripMenuItem portSetting = new ToolStripMenuItem(port, null, new EventHandler(connection_Click));
            connector.DropDownItems.Add(portSetting);
         }
         this.tools.DropDownItems.Insert(0, connector);

         // Insert the toolstrip menu items
         this.mainMenu.Items.Insert(0, this.tools);


         // Create the Camera Submenu
         ToolStripMenuItem camera = new ToolStripMenuItem("Camera");

         // Create the Connection, Type, and View subsubmenus
         this.connect = new ToolStripMenuItem("Connect", null, new EventHandler(connect_Click));
         camera.DropDownItems.Add(connect);

         this.type = new ToolStripMenuItem("Type");
         ToolStripMenuItem cameraSetting = new ToolStripMenuItem("SWIR", null, new EventHandler(cameraType_Click));
         this.type.DropDownItems.Add(cameraSetting);
         cameraSetting = new ToolStripMenuItem("CNV", null, new EventHandler(cameraType_Click));
         this.type.DropDownItems.Add(cameraSetting);
         camera.DropDownItems.Add(type);

         // Insert the menu
         this.mainMenu.Items.Insert(0, camera);


         // Create the View Submenu
         ToolStripMenuItem view = new ToolStripMenuItem("View");

         // Create the Log, Advanced, and Command sub items
         ToolStripMenuItem setting = new ToolStripMenuItem("Log", null, new EventHandler(viewLog_Click));
         view.DropDownItems.Add(setting);

         this.advanced = new ToolStripMenuItem("Advanced", null, new EventHandler(advanced_Click));
         // Ctrl+Shift+M toggles advanced mode through advanced_Click.
         this.advanced.ShortcutKeys = Keys.Control | Keys.Shift | Keys.M;
         view.DropDownItems.Add(advanced);

         this.command = new ToolStripMenuItem("Command Dialog", null, new EventHandler(command_Click));
         this.command.ShortcutKeys = Keys.Control | Keys.Shift | Keys.C;
         view.DropDownItems.Add(this.command);

         this.mainMenu.Items.Insert(0, view);


         // Create File Submenu
         ToolStripMenuItem file = new ToolStripMenuItem("File");

         // Create Exit submenu entry
         ToolStripMenuItem exit = new ToolStripMenuItem("Exit", null, new EventHandler(fileExit_Click));
         file.DropDownItems.Add(exit);

         this.mainMenu.Items.Insert(0, file);
      }

      /// <summary>
      /// At level 0 it shows the Password dialog modally, passing this form, then reads
      /// permissionLevel again, so whatever level the dialog leaves decides which items appear. At
      /// any other level it drops straight back to 0, hides the items and forces Auto.
      /// </summary>
      private void advanced_Click(System.Object sender, System.EventArgs e)
      {
         if (permissionLevel == 0)
         {
            Password password = new Password(this);
            password.ShowDialog();
            if (permissionLevel > 0)
            {
               this.advanced.Visible = true;
               this.tools.Visible = true;
               this.type.Visible = true;
               this.logoItem.Size = new Size(266, 30);
            }
            if (permissionLevel > 1)
            {
               this.command.Visible = true;
            }
         }
         else
         {
            permissionLevel = 0;
            this.advanced.Visible = false;
            this.command.Visible = false;
            this.tools.Visible = false;
            this.type.Visible = false;
            this.logoItem.Size = new Size(310, 30);
            this.selectedPort = "Auto";
         }

         // With a camera object present the panels are torn down, the Blank form is replaced and
         // verification reruns, so buttons and panels are rebuilt from the camera's answer or the
         // connection is dropped.
         if (this.camera != null)
         {
            KillPanels();
            this.blank.Dispose();
            BuildBlank();
            VerifyConnection();
         }

      }

      /// <summary>
      /// Does nothing until a camera object exists.
      /// </summary>
      private void command_Click(object sender, EventArgs e)
      {
         if (this.camera != null)
         {
            this.camera.CommandDialog();
         }
      }

      /// <summary>
      /// A ToolStripMenuItem's ToString returns its Text, so this stores the port name or "Auto";
      /// it only records the choice, and Connect acts on it later.
      /// </summary>
      private void connection_Click(object sender, EventArgs e)
      {
         this.selectedPort = sender.ToString();
      }

      /// <summary>
      /// Replaces the camera object at once through SetCamera; no connection is attempted until
      /// Connect.
      /// </summary>
      private void cameraType_Click(object sender, EventArgs e)
      {
         this.selectedCamera = sender.ToString();

         this.SetCamera();
      }

      

      /// <summary>
      /// Close raises OnFormClosing, which saves settings and disconnects as well.
      /// </summary>
      private void fileExit_Click(System.Object sender, System.EventArgs e)
      {
         this.Disconnect();
         this.Close();
      }

      private void connect_Click(System.Object sender, System.EventArgs e)
      {
         this.Connect();
      }

      private void viewLog_Click(System.Object sender, System.EventArgs e)
      {
         this.ToggleLog();
      }

      /// <summary>
      /// Disposes the log window and clears the reference, so ToggleLog and UpdateLog then see no
      /// log.
      /// </summary>
      public void CloseLog()
      {
         this.log.Dispose();
         this.log = null;
      }

      /// <summary>
      /// Opens a new Log owned by this form when none exists, otherwise closes the current one;
      /// only CloseLog clears the reference.
      /// </summary>
      private void ToggleLog()
      {
         if (log == null)
         {
            // Create Log if None Exists
            this.log = new Log(this);
            this.log.Show();
         }
         else
         {
            this.log.Close(); // See CloseLog ^
         }
      }

      /// <summary>
      /// Messages sent while no log is open are dropped, not kept for later.
      /// </summary>
      public void UpdateLog(string logText)
      {
         if (this.log != null)
            this.log.WriteLog(logText);
      }

      /// <summary>
      /// TopLevel must be false before a Form can be added as a child control. Docking it to the
      /// top and bringing it to the front of Panel2's z-order makes it dock after the tab menu
      /// strip, below it. Camera panes are placed into this form through SetPane.
      /// </summary>
      private void BuildBlank()
      {
         // Build a blank form
         this.blank = new Blank(this);
         this.blank.TopLevel = false;
         this.splitContainer1.Panel2.Controls.Add(this.blank);
         this.blank.Show();
         this.blank.Dock = DockStyle.Top;
         this.blank.BringToFront();
      }

      /// <summary>
      /// Each known name builds a new camera object and takes its title-bar text. An unknown or
      /// empty name leaves camera unchanged, possibly null, and restores the default title.
      /// </summary>
      private void SetCamera()
      {
         switch (this.selectedCamera)
         {
            case "SWIR":
               this.camera = new Universal_Camera_Controller.SWIR();
               this.Text = this.camera.TitleBar;
                     
               return;
            case "CNV":
               this.camera = new Universal_Camera_Controller.CNV();
               this.Text = this.camera.TitleBar;


               return;
         }
         this.Text = "Universal Camera Controller";
      }

      /// <summary>
      /// The Connect item's text doubles as the connection flag: "Disconnect" means connected, so
      /// the same item disconnects. Auto scans every port, an empty port or camera shows a warning,
      /// and a named port is opened and verified once.
      /// </summary>
      private void Connect()
      {
         System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;

         if (connect.Text == "Disconnect")
         {
            Disconnect();
            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
         }
         // Detect Port and Connect if necessary
         else if (this.selectedPort == "Auto")
         {
            string[] ports = new string[0];
            int numPorts = SerialData.GetSerialPorts(ports);
            ports = new string[numPorts];
            SerialData.GetSerialPorts(ports);

            // Loop through each COM port and type and send a command to identify
            this.selectedCamera = "SWIR";
            // SWIR is tried on every port first, then CNV on every port, and the first port where
            // both opening and verification succeed ends the search. Example: with COM1 and COM2
            // and a CNV camera on COM2, the order is SWIR/COM1, SWIR/COM2, CNV/COM1, CNV/COM2.
            // Each failed verification calls Disconnect, and if nothing answers, the scan ends
            // with no message and the status stays Not Connected.
            this.SetCamera();
            foreach (string port in ports)
            {
               this.connectedPort = port;
               if (SerialData.Connect(port))
                  if(VerifyConnection())
                  {
                     System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
                     return;
                  }
            }
            // Second pass of loop
            this.selectedCamera = "CNV";
            this.SetCamera();
            foreach (string port in ports)
            {
               this.connectedPort = port;
               if (SerialData.Connect(port))
                  if(VerifyConnection())
                  {
                     System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
                     return;
                  }
            }
         }
         else if (this.selectedPort == "")
         {
            MessageBox.Show("Please select a port.", "No Port Selected", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
         }
         else if (this.selectedCamera == "")
         {
            MessageBox.Show("Please select a camera.", "No Camera Selected", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
         }
         // Connect to port
         else
         {
            // connectedPort is set before opening, so the log lines and the status label name this
            // port.
            this.connectedPort = this.selectedPort;
            if(SerialData.Connect(this.selectedPort))
               VerifyConnection();
         }
         // Reached after every branch, including an Auto scan that found nothing.
         System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
      }

      /// <summary>
      /// Closes the serial link and returns the indicator to Not Connected, which also resets the
      /// Connect item's text. It then hides the three group buttons and, when a camera exists,
      /// clears its panes and the tab menu.
      /// </summary>
      public void Disconnect()
      {
         UpdateLog(string.Format("Disconnecting from {0} camera on port {1}", this.selectedCamera, this.connectedPort));      

         SerialData.Disconnect();

         ChangeConnectionIndicator();

         this.statusButton.Visible = false;
         this.imageButton.Visible = false;
         this.configButton.Visible = false;

         if (this.camera != null)
         {
            KillPanels();
         }
      }
      
      /// <summary>
      /// Default and 0 show Not Connected; 1 shows Connected and turns the menu item into
      /// Disconnect; 2 shows Busy and leaves the menu text alone.
      /// </summary>
      public void ChangeConnectionIndicator(int state = 0)
      {
         // sets the indicator based on the connect or busy state.
         // state == 0, not connected, state == 1, connected, state == 2, busy
         switch (state)
         {
            case 1:
               this.connect.Text = "Disconnect";
               this.statusLabel.ForeColor = Color.Green;
               this.statusLabel.Text = "Connected";
               this.portLabel.Text = "on " + this.connectedPort;
               this.statusLabel.Image = Universal_Camera_Controller.Properties.Resources.ledGreen;
               break;
            case 2:
               this.statusLabel.ForeColor = Color.Yellow;
               this.statusLabel.Text = "Busy";
               this.portLabel.Text = "on " + this.connectedPort;
               this.statusLabel.Image = Universal_Camera_Controller.Properties.Resources.ledYellow;
               break;
            // Flashes red and yellow three times at 300 ms each, repainting the status strip
            // before each wait and blocking the calling thread for about 1.8 s, and ends on yellow
            // "Busy". Like state 2, it leaves the Connect menu text unchanged.
            case 3:
               // This is for error situations
               this.statusLabel.ForeColor = Color.Red;
               this.statusLabel.Text = "Busy";
               this.portLabel.Text = "on " + this.connectedPort;
               this.statusLabel.Image = Universal_Camera_Controller.Properties.Resources.ledRed;
               this.statusStrip.Refresh();
               Thread.Sleep(300);
               this.statusLabel.ForeColor = Color.Yellow;
               this.statusLabel.Text = "Busy";
               this.portLabel.Text = "on " + this.connectedPort;
               this.statusLabel.Image = Universal_Camera_Controller.Properties.Resources.ledYellow;
               this.statusStrip.Refresh();
               Thread.Sleep(300);
               this.statusLabel.ForeColor = Color.Red;
               this.statusLabel.Text = "Busy";
               this.portLabel.Text = "on " + this.connectedPort;
               this.statusLabel.Image = Universal_Camera_Controller.Properties.Resources.ledRed;
               this.statusStrip.Refresh();
               Thread.Sleep(300);
               this.statusLabel.ForeColor = Color.Yellow;
               this.statusLabel.Text = "Busy";
               this.portLabel.Text = "on " + this.connectedPort;
               this.statusLabel.Image = Universal_Camera_Controller.Properties.Resources.ledYellow;
               this.statusStrip.Refresh();
               Thread.Sleep(300);
               this.statusLabel.ForeColor = Color.Red;
               this.statusLabel.Text = "Busy";
               this.portLabel.Text = "on " + this.connectedPort;
               this.statusLabel.Image = Universal_Camera_Controller.Properties.Resources.ledRed;
               this.statusStrip.Refresh();
               Thread.Sleep(300);
               this.statusLabel.ForeColor = Color.Yellow;
               this.statusLabel.Text = "Busy";
               this.portLabel.Text = "on " + this.connectedPort;
               this.statusLabel.Image = Universal_Camera_Controller.Properties.Resources.ledYellow;
               break;
            default:
               this.connect.Text = "Connect";
               this.statusLabel.ForeColor = Color.Red;
               this.statusLabel.Text = "Not Connected";
               this.portLabel.Text = "";
               this.statusLabel.Image = Universal_Camera_Controller.Properties.Resources.ledRed;
               break;
         }
      }

      /// <summary>
      /// ViewLog is taken from whether log is set, so it is saved before ToggleLog closes the log
      /// further down.
      /// </summary>
      protected override void OnFormClosing(FormClosingEventArgs e)
      {
         Universal_Camera_Controller.Properties.Settings.Default.Port = this.selectedPort;
         Universal_Camera_Controller.Properties.Settings.Default.Camera = this.selectedCamera;
         Universal_Camera_Controller.Properties.Settings.Default.Panel = this.currentPanel;
         Universal_Camera_Controller.Properties.Settings.Default.Button = this.currentButton;
         Universal_Camera_Controller.Properties.Settings.Default.Advanced = this.permissionLevel;

         if (this.log != null)
         {
            Universal_Camera_Controller.Properties.Settings.Default.ViewLog = true;
         }
         else
         {
            Universal_Camera_Controller.Properties.Settings.Default.ViewLog = false;
         }

         Universal_Camera_Controller.Properties.Settings.Default.Location = this.Location;
         Rectangle bounds = new Rectangle(this.Location, this.Size);
         Screen screen = Screen.FromRectangle(bounds);
         // Records whether the window ends on the primary screen; the constructor checks this
         // against the screen found for the saved location at the next start.
         Universal_Camera_Controller.Properties.Settings.Default.PrimaryMonitor = screen.Primary;

         Universal_Camera_Controller.Properties.Settings.Default.Save();

         if (this.log != null)
         {
            this.ToggleLog();
         }

         // CommandDialog opens the dialog when none is open, so it is called only to close one.
         if (this.camera != null && Application.OpenForms["Command"] != null)
         {
            this.camera.CommandDialog();
         }

         // Disconnect runs after the settings are saved and the command dialog is closed; base
         // handling then raises FormClosing.
         this.Disconnect();
         base.OnFormClosing(e);
      }

      /// <summary>
      /// Asks the camera to confirm it answers on the open port. On failure it logs, calls
      /// Disconnect and returns false. On success a group button is shown only if the camera
      /// reports at least one tab for it, the indicator turns green, and the saved group and tab
      /// are reopened, with an empty currentPanel becoming "Status". Example: currentButton
      /// "Config" with a saved tab name launches the Config group with that tab bolded.
      /// </summary>
      private bool VerifyConnection()
      {
         this.UpdateLog(string.Format("Connecting to {0} camera on port {1}", this.selectedCamera, this.connectedPort));
         if (!this.camera.VerifyConnection())
         {
            this.UpdateLog(string.Format("Could not connect to {0} camera on port {1}", this.selectedCamera, this.connectedPort));
            this.Disconnect();
            return false;
         }
         else
         {
            this.UpdateLog(string.Format("Connected to {0} camera on port {1}", this.selectedCamera, this.connectedPort));
            
            string[] tabs = new string[0];
            // The empty array only asks for the count; the Launch methods fetch the tab names
            // themselves.
            if (this.camera.GetStatusTabs(tabs) > 0)
            {
               this.statusButton.Visible = true;
            }
            if (this.camera.GetImageTabs(tabs) > 0)
            {
               this.imageButton.Visible = true;
            }
            if (this.camera.GetConfigTabs(tabs) > 0)
            {
               this.configButton.Visible = true;
            }

            ChangeConnectionIndicator(1);
            
            if (this.currentPanel == "")
               this.currentPanel = "Status";

            switch (this.currentButton)
            {
               case "Image":
                  this.LaunchImage(this.currentPanel);
                  break;
               case "Config":
                  this.LaunchConfig(this.currentPanel);
                  break;
               default:
                  this.LaunchStatus(this.currentPanel);
                  break;
            }

            return true;
         }
      }

      /////////////////////////////////////////////////////////////////////////
      // Tab Buttons

      private void KillPanels()
      {
         // Each Kill clears the camera pane and the whole tab menu, so calling all three resets
         // every button image to its up state, whichever group was open.
         KillStatus();
         KillImage();
         KillConfig();
      }

      /// <summary>
      /// sender is a panel name string from VerifyConnection, the Status button, or a status tab
      /// menu item, and its text picks the tab. A bare "Status" means the stored
      /// currentStatusPanel, or the first tab if none is stored. The tab items are rebuilt on each
      /// call and the chosen one is bolded.
      /// </summary>
      private void LaunchStatus(object sender)
      {
         string[] tabs = new string[0];
         int numTabs = this.camera.GetStatusTabs(tabs);
         tabs = new string[numTabs];
         this.camera.GetStatusTabs(tabs);
         
         string tab = sender.ToString();

         // Remove the 'Windows.Forms.ToolStripMenuItem, Text: ' from the string
         if (tab.Contains("Windows"))
         {
            // A Button's ToString gives "System.Windows.Forms.Button, Text: Status", and dropping
            // its first 35 characters leaves "Status"; menu items and plain strings already give
            // just their text.
            tab = tab.Remove(0, 35);
         }

         // Build the submenu of status tabs
         foreach (string tabText in tabs)
         {
            ToolStripMenuItem tabSub = new ToolStripMenuItem(tabText, null, new EventHandler(statusButton_Click));
            
            // Trace with tabs A and B and nothing stored: on A, tab "Status" becomes A, which is
            // bolded and stored; on B, tab is no longer "Status", so B stays plain.
            if (tab == "Status")
            {
               if (this.currentStatusPanel == "")
               {
                  this.currentStatusPanel = tabText;
               }
               tab = this.currentStatusPanel;
            }
            if (tab == tabText)
            {
               tabSub.Font = new System.Drawing.Font(tabSub.Font.ToString(), tabSub.Font.SizeInPoints, FontStyle.Bold);
               this.currentStatusPanel = tabText;
            }

            this.tabMenu.Items.Add(tabSub);
         }

         // Launch the panel
         this.camera.SetPane(tab, (Blank)this.blank);

         // Change the buttons
         this.statusButton.Image = Universal_Camera_Controller.Properties.Resources.statusbuttondown;

         // Stores the resolved tab name rather than "Status", so the next start reopens this exact
         // tab.
         this.currentPanel = tab;
         this.currentButton = "Status";
      }

      private void KillStatus()
      {
         this.camera.ClearPane();
         this.tabMenu.Items.Clear();
         this.statusButton.Image = Universal_Camera_Controller.Properties.Resources.statusbutton;
      }

      /// <summary>
      /// Handles both the Status button and every status tab item built in LaunchStatus, so picking
      /// a tab also clears all panels and rebuilds the tab menu.
      /// </summary>
      private void statusButton_Click(object sender, System.EventArgs e)
      {
         KillPanels();
         
         LaunchStatus(sender);
      }
            
      /// <summary>
      /// Same flow as LaunchStatus for the Image group, where a bare "Image" means the stored or
      /// first image tab. Unlike the other groups, the pane is opened with currentImagePanel rather
      /// than tab; the two match whenever tab names a listed image tab.
      /// </summary>
      private void LaunchImage(object sender)
      {
         string[] tabs = new string[0];
         int numTabs = this.camera.GetImageTabs(tabs);
         tabs = new string[numTabs];
         this.camera.GetImageTabs(tabs);

         string tab = sender.ToString();

         // Remove the 'Windows.Forms.ToolStripMenuItem, Text: ' from the string
         if (tab.Contains("Windows"))
         {
            tab = tab.Remove(0, 35);
         }

         //Build the submenu of image tabs
         foreach (string tabText in tabs)
         {
            ToolStripMenuItem tabSub = new ToolStripMenuItem(tabText, null, new EventHandler(imageButton_Click));

            if (tab == "Image")
            {
               if (this.currentImagePanel == "")
               {
                  this.currentImagePanel = tabText;
               }
               tab = this.currentImagePanel;
            }
            if (tab == tabText)
            {
               tabSub.Font = new System.Drawing.Font(tabSub.Font.ToString(), tabSub.Font.SizeInPoints, FontStyle.Bold);
               this.currentImagePanel = tabText;
            }
            this.tabMenu.Items.Add(tabSub);
         }

         // Launch the panel
         this.camera.SetPane(this.currentImagePanel, (Blank)this.blank);

         // Change the buttons
         this.imageButton.Image = Universal_Camera_Controller.Properties.Resources.videobuttondown;
         this.currentPanel = tab;
         this.currentButton = "Image";
      }

      private void KillImage()
      {
         this.camera.ClearPane();
         this.tabMenu.Items.Clear();
         this.imageButton.Image = Universal_Camera_Controller.Properties.Resources.videobutton;
      }

      /// <summary>
      /// Config counterpart of LaunchStatus: a bare "Config" resolves to the stored or first config
      /// tab, and the pane opens for tab.
      /// </summary>
      private void LaunchConfig(object sender)
      {
         string[] tabs = new string[0];
         int numTabs = this.camera.GetConfigTabs(tabs);
         tabs = new string[numTabs];
         this.camera.GetConfigTabs(tabs);

         string tab = sender.ToString();

         // Remove the 'Windows.Forms.ToolStripMenuItem, Text: ' from the string
         if (tab.Contains("Windows"))
         {
            tab = tab.Remove(0, 35);
         }

         //Build the submenu of config tabs
         foreach (string tabText in tabs)
         {
            ToolStripMenuItem tabSub = new ToolStripMenuItem(tabText, null, new EventHandler(configButton_Click));

            if (tab == "Config")
            {
               if (this.currentConfigPanel == "")
               {
                  this.currentConfigPanel = tabText;
               }
               tab = this.currentConfigPanel;
            }
            if (tab == tabText)
            {
               tabSub.Font = new System.Drawing.Font(tabSub.Font.ToString(), tabSub.Font.SizeInPoints, FontStyle.Bold);
               this.currentConfigPanel = tabText;
            }
            this.tabMenu.Items.Add(tabSub);
         }
         
         // Launch the panel
         this.camera.SetPane(tab, (Blank)this.blank);

         // Change the buttons
         this.configButton.Image = Universal_Camera_Controller.Properties.Resources.advancedbuttondown;
         // A tab that matched no listed tab is still stored and passed to SetPane as given.
         this.currentPanel = tab;
         this.currentButton = "Config";
      }

      private void KillConfig()
      {
         this.camera.ClearPane();
         this.tabMenu.Items.Clear();
         this.configButton.Image = Universal_Camera_Controller.Properties.Resources.advancedbutton;
      }

      /// <summary>
      /// Same clear-then-launch order as statusButton_Click; it also handles each image tab item.
      /// </summary>
      private void imageButton_Click(object sender, System.EventArgs e)
      {
         KillPanels();
         
         LaunchImage(sender);
      }

      /// <summary>
      /// Same clear-then-launch order; it also handles each config tab item.
      /// </summary>
      private void configButton_Click(object sender, System.EventArgs e)
      {
         KillPanels();

         LaunchConfig(sender);
      }

      /// <summary>
      /// Opened modally by clicking the logo item on the menu bar.
      /// </summary>
      private void about_Click(object sender, EventArgs e)
      {
         About about = new About();
         about.ShowDialog();
      }

       

      /// <summary>
      /// Disposes the components container when disposing; the base class disposes the child
      /// controls.
      /// </summary>
      protected override void Dispose(bool disposing)
      {
          if (disposing && (components != null))
          {
              components.Dispose();
          }

          base.Dispose(disposing);
      }

      /// <summary>
      /// Designer-style layout: a menu bar holding only the logo item, and a status strip with the
      /// connection and port labels. A split container holds the three group buttons on its left
      /// panel and the tab menu strip on its right. The buttons start hidden and become visible
      /// only through VerifyConnection.
      /// </summary>
      private void InitializeComponent()
      {
          ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
          this.mainMenu = new System.Windows.Forms.MenuStrip();
          this.statusStrip = new System.Windows.Forms.StatusStrip();
          this.portLabel = new System.Windows.Forms.ToolStripStatusLabel();
          this.splitContainer1 = new System.Windows.Forms.SplitContainer();
          this.configButton = new System.Windows.Forms.Button();
          this.imageButton = new System.Windows.Forms.Button();
          this.statusButton = new System.Windows.Forms.Button();
          this.tabMenu = new System.Windows.Forms.MenuStrip();
          this.statusLabel = new System.Windows.Forms.ToolStripStatusLabel();
          this.logoItem = new System.Windows.Forms.ToolStripMenuItem();
          this.mainMenu.SuspendLayout();
          this.statusStrip.SuspendLayout();
          ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
          this.splitContainer1.Panel1.SuspendLayout();
          this.splitContainer1.Panel2.SuspendLayout();
          this.splitContainer1.SuspendLayout();
          this.SuspendLayout();
          // 
          // mainMenu
          // 
          this.mainMenu.AutoSize = false;
          this.mainMenu.BackColor = System.Drawing.Color.WhiteSmoke;
          this.mainMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.logoItem});
          this.mainMenu.Location = new System.Drawing.Point(0, 0);
          this.mainMenu.Name = "mainMenu";
          this.mainMenu.Size = new System.Drawing.Size(464, 36);
          this.mainMenu.TabIndex = 0;
          this.mainMenu.Text = "Main Menu";
          // 
          // statusStrip
          // 
          this.statusStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.statusLabel,
            this.portLabel});
          this.statusStrip.Location = new System.Drawing.Point(0, 477);
          this.statusStrip.Name = "statusStrip";
          this.statusStrip.Size = new System.Drawing.Size(464, 22);
          this.statusStrip.SizingGrip = false;
          this.statusStrip.TabIndex = 1;
          this.statusStrip.Text = "statusStrip";
          // 
          // portLabel
          // 
          this.portLabel.BackColor = System.Drawing.Color.Transparent;
          this.portLabel.Name = "portLabel";
          this.portLabel.Size = new System.Drawing.Size(0, 17);
          // 
          // splitContainer1
          // 
          this.splitContainer1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
          this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
          this.splitContainer1.Location = new System.Drawing.Point(0, 36);
          this.splitContainer1.Name = "splitContainer1";
          // 
          // splitContainer1.Panel1
          // 
          this.splitContainer1.Panel1.Controls.Add(this.configButton);
          this.splitContainer1.Panel1.Controls.Add(this.imageButton);
          this.splitContainer1.Panel1.Controls.Add(this.statusButton);
          // 
          // splitContainer1.Panel2
          // 
          this.splitContainer1.Panel2.Controls.Add(this.tabMenu);
          this.splitContainer1.Size = new System.Drawing.Size(464, 441);
          this.splitContainer1.SplitterDistance = 94;
          this.splitContainer1.SplitterWidth = 1;
          this.splitContainer1.TabIndex = 2;
          // 
          // configButton
          // 
          this.configButton.FlatAppearance.BorderSize = 0;
          this.configButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
          this.configButton.Image = global::Universal_Camera_Controller.Properties.Resources.advancedbutton;
          this.configButton.Location = new System.Drawing.Point(11, 139);
          this.configButton.Name = "configButton";
          this.configButton.Size = new System.Drawing.Size(66, 68);
          this.configButton.TabIndex = 4;
          this.configButton.Text = "Config";
          this.configButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
          this.configButton.UseVisualStyleBackColor = true;
          this.configButton.Visible = false;
          this.configButton.Click += new System.EventHandler(this.configButton_Click);
          // 
          // imageButton
          // 
          this.imageButton.FlatAppearance.BorderSize = 0;
          this.imageButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
          this.imageButton.Image = global::Universal_Camera_Controller.Properties.Resources.videobutton;
          this.imageButton.Location = new System.Drawing.Point(11, 73);
          this.imageButton.Name = "imageButton";
          this.imageButton.Size = new System.Drawing.Size(66, 68);
          this.imageButton.TabIndex = 1;
          this.imageButton.Text = "Image";
          this.imageButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
          this.imageButton.UseVisualStyleBackColor = true;
          this.imageButton.Visible = false;
          this.imageButton.Click += new System.EventHandler(this.imageButton_Click);
          // 
          // statusButton
          // 
          this.statusButton.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
          this.statusButton.FlatAppearance.BorderSize = 0;
          this.statusButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
          this.statusButton.Image = global::Universal_Camera_Controller.Properties.Resources.statusbutton;
          this.statusButton.Location = new System.Drawing.Point(11, 7);
          this.statusButton.Name = "statusButton";
          this.statusButton.Size = new System.Drawing.Size(66, 68);
          this.statusButton.TabIndex = 0;
          this.statusButton.Text = "Status";
          this.statusButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
          this.statusButton.UseVisualStyleBackColor = true;
          this.statusButton.Visible = false;
          this.statusButton.Click += new System.EventHandler(this.statusButton_Click);
          // 
          // tabMenu
          // 
          this.tabMenu.BackColor = System.Drawing.Color.Silver;
          this.tabMenu.BackgroundImage = global::Universal_Camera_Controller.Properties.Resources.Frame;
          this.tabMenu.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
          this.tabMenu.Location = new System.Drawing.Point(0, 0);
          this.tabMenu.Name = "tabMenu";
          this.tabMenu.Padding = new System.Windows.Forms.Padding(2, 0, 0, 0);
          this.tabMenu.Size = new System.Drawing.Size(367, 24);
          this.tabMenu.TabIndex = 0;
          this.tabMenu.Text = "menuStrip1";
          // 
          // statusLabel
          // 
          this.statusLabel.ActiveLinkColor = System.Drawing.Color.Red;
          this.statusLabel.BackColor = System.Drawing.Color.Transparent;
          this.statusLabel.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
          this.statusLabel.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
          this.statusLabel.ForeColor = System.Drawing.Color.Red;
          this.statusLabel.Image = global::Universal_Camera_Controller.Properties.Resources.ledRed;
          this.statusLabel.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
          this.statusLabel.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
          this.statusLabel.ImageTransparentColor = System.Drawing.Color.Fuchsia;
          this.statusLabel.Name = "statusLabel";
          this.statusLabel.Size = new System.Drawing.Size(117, 17);
          this.statusLabel.Text = "Not Connected";
          // 
          // logoItem
          // 
          this.logoItem.AutoSize = false;
          this.logoItem.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
          this.logoItem.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
          this.logoItem.Image = global::Universal_Camera_Controller.Properties.Resources.logosmall;
          this.logoItem.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
          this.logoItem.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
          this.logoItem.Name = "logoItem";
          this.logoItem.Padding = new System.Windows.Forms.Padding(0);
          this.logoItem.Size = new System.Drawing.Size(266, 30);
          this.logoItem.Click += new System.EventHandler(this.about_Click);
          // 
          // MainForm
          // 
          this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
          this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
          this.BackColor = System.Drawing.Color.WhiteSmoke;
          this.ClientSize = new System.Drawing.Size(464, 499);
          this.Controls.Add(this.splitContainer1);
          this.Controls.Add(this.statusStrip);
          this.Controls.Add(this.mainMenu);
          this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
          this.MainMenuStrip = this.mainMenu;
          this.MaximizeBox = false;
          this.Name = "MainForm";
          this.Text = "Universal Camera Controller";
          this.mainMenu.ResumeLayout(false);
          this.mainMenu.PerformLayout();
          this.statusStrip.ResumeLayout(false);
          this.statusStrip.PerformLayout();
          this.splitContainer1.Panel1.ResumeLayout(false);
          this.splitContainer1.Panel2.ResumeLayout(false);
          this.splitContainer1.Panel2.PerformLayout();
          ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
          this.splitContainer1.ResumeLayout(false);
          this.ResumeLayout(false);
          this.PerformLayout();

      }



   }

}
