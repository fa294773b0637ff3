using System;
using System.Windows.Forms;

namespace Universal_Camera_Controller
{
   /// <summary>
   /// The progress dialog of the CNV jobs. The job sets its text and bar, shows it modal and
   /// disposes it when its worker ends.
   /// </summary>
   public class Progress : System.Windows.Forms.Form
   {
      public ProgressBar progressBar;
      public Button progressCancelButton;

      public Progress()
      {
         InitializeComponent();
      }

      /// <summary>
      /// The jobs end the dialog by disposing it. It is closed first, as Mono otherwise leaves its
      /// owner disabled.
      /// </summary>
      protected override void Dispose(bool disposing)
      {
         if (disposing && this.Modal)
         {
            this.Close();
         }

         base.Dispose(disposing);
      }

      private void InitializeComponent()
      {
          this.progressBar = new System.Windows.Forms.ProgressBar();
          this.progressCancelButton = new System.Windows.Forms.Button();
          this.SuspendLayout();
          // 
          // progressBar
          // 
          this.progressBar.Location = new System.Drawing.Point(12, 12);
          this.progressBar.Name = "progressBar";
          this.progressBar.Size = new System.Drawing.Size(310, 23);
          this.progressBar.TabIndex = 0;
          // 
          // progressCancelButton
          // 
          this.progressCancelButton.Location = new System.Drawing.Point(247, 41);
          this.progressCancelButton.Name = "progressCancelButton";
          this.progressCancelButton.Size = new System.Drawing.Size(75, 23);
          this.progressCancelButton.TabIndex = 1;
          this.progressCancelButton.Text = "Cancel";
          this.progressCancelButton.UseVisualStyleBackColor = true;
          // 
          // Progress
          // 
          this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
          this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
          this.ClientSize = new System.Drawing.Size(334, 76);
          this.ControlBox = false;
          this.Controls.Add(this.progressBar);
          this.Controls.Add(this.progressCancelButton);
          this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
          this.Name = "Progress";
          this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
          this.Text = "Progress";
          this.ResumeLayout(false);
      }
   }
}
