using System;
using System.Windows.Forms;

namespace Universal_Camera_Controller
{
   /// <summary>
   /// The host of the camera panes, under MainForm's tab menu. The cameras add their group boxes
   /// to it and reach the main form through it.
   /// </summary>
   public class Blank : System.Windows.Forms.Form
   {
      private MainForm mainForm;

      public Blank(MainForm mainForm)
      {
         this.mainForm = mainForm;

         InitializeComponent();
      }

      public uint permissionLevel
      {
         get { return this.mainForm.permissionLevel; }
      }

      public void UpdateLog(string logText)
      {
         if (!OnWorkerThread(new Action<string>(UpdateLog), logText))
            this.mainForm.UpdateLog(logText);
      }

      public void ChangeConnectionIndicator(int state)
      {
         if (!OnWorkerThread(new Action<int>(ChangeConnectionIndicator), state))
            this.mainForm.ChangeConnectionIndicator(state);
      }

      public void LostConnection()
      {
         if (!OnWorkerThread(new Action(LostConnection)))
            this.mainForm.Disconnect();
      }

      /// <summary>
      /// The CNV jobs call in from their worker threads; the call is then handed to the window's
      /// own thread, and true returned.
      /// </summary>
      private bool OnWorkerThread(Delegate method, params object[] args)
      {
         if (!this.InvokeRequired)
            return false;

         this.BeginInvoke(method, args);
         return true;
      }

      private void InitializeComponent()
      {
          this.SuspendLayout();
          // 
          // Blank
          // 
          this.AutoScroll = true;
          this.BackColor = System.Drawing.Color.WhiteSmoke;
          this.ClientSize = new System.Drawing.Size(367, 415);
          this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
          this.Name = "Blank";
          this.ShowInTaskbar = false;
          this.Text = "Blank";
          this.ResumeLayout(false);
      }
   }
}
