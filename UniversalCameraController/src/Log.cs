/*
 * Keeps a read-only, docked, scrolling text box that WriteLog adds entries to. Closing the window
 * tells MainForm through CloseLog.
 */
using System;
using System.Windows.Forms;

namespace Universal_Camera_Controller
{
   /// <summary>
   /// The log window: one line for every command sent and its result while it is open.
   /// </summary>
   public class Log : System.Windows.Forms.Form
   {
      private MainForm mainForm;
      private TextBox logTextBox;

      public Log(MainForm mainForm)
      {
         this.mainForm = mainForm;

         InitializeComponent();
      }

      public void WriteLog(string logText)
      {
         // AppendText keeps the earlier text, and the CR LF puts each entry on its own line.
         this.logTextBox.AppendText(logText + "\r\n");
      }

      private void Log_FormClosed(object sender, FormClosedEventArgs e)
      {
         this.mainForm.CloseLog();
      }

      private void InitializeComponent()
      {
          this.logTextBox = new System.Windows.Forms.TextBox();
          this.SuspendLayout();
          // 
          // logTextBox
          // 
          this.logTextBox.Dock = System.Windows.Forms.DockStyle.Fill;
          this.logTextBox.Multiline = true;
          this.logTextBox.Name = "logTextBox";
          this.logTextBox.ReadOnly = true;
          this.logTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
          this.logTextBox.TabIndex = 0;
          // 
          // Log
          // 
          this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
          this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
          this.ClientSize = new System.Drawing.Size(400, 300);
          this.Controls.Add(this.logTextBox);
          this.Name = "Log";
          this.Text = "Log";
          this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.Log_FormClosed);
          this.ResumeLayout(false);
          this.PerformLayout();
      }
   }
}
