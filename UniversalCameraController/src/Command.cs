using System;
using System.Windows.Forms;

namespace Universal_Camera_Controller
{
   /// <summary>
   /// The command dialog window. The camera fills it with its text box and history combo box, and
   /// is told when it closes so that it can save the history.
   /// </summary>
   public class Command : System.Windows.Forms.Form
   {
      private Camera camera;

      public Command(Camera camera)
      {
         this.camera = camera;

         InitializeComponent();
      }

      private void Command_FormClosed(object sender, FormClosedEventArgs e)
      {
         this.camera.OnCloseCommandDialog();
      }

      private void InitializeComponent()
      {
          this.SuspendLayout();
          // 
          // Command
          // 
          this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
          this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
          this.ClientSize = new System.Drawing.Size(275, 84);
          this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
          this.Name = "Command";
          this.Text = "Command Dialog";
          this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.Command_FormClosed);
          this.ResumeLayout(false);
      }
   }
}
