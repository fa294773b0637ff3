/*
 * Shows a fixed-size dialog with the about image and a label naming the product and its version.
 */
using System;
using System.Windows.Forms;

namespace Universal_Camera_Controller
{
   /// <summary>
   /// The about box: the about image with the program's name and version.
   /// </summary>
   public class About : System.Windows.Forms.Form
   {
      private PictureBox aboutPicture;
      private Label aboutLabel;

      public About()
      {
         InitializeComponent();

         // Set only after InitializeComponent, which creates the label.
         this.aboutLabel.Text = string.Format("{0}\r\nVersion {1}", Application.ProductName, Application.ProductVersion);
      }

      private void InitializeComponent()
      {
          this.aboutPicture = new System.Windows.Forms.PictureBox();
          this.aboutLabel = new System.Windows.Forms.Label();
          this.SuspendLayout();
          // 
          // aboutPicture
          // 
          this.aboutPicture.Image = global::Universal_Camera_Controller.Properties.Resources.about;
          this.aboutPicture.Location = new System.Drawing.Point(12, 12);
          this.aboutPicture.Name = "aboutPicture";
          this.aboutPicture.Size = new System.Drawing.Size(320, 120);
          this.aboutPicture.TabStop = false;
          // 
          // aboutLabel
          // 
          this.aboutLabel.Location = new System.Drawing.Point(12, 140);
          this.aboutLabel.Name = "aboutLabel";
          this.aboutLabel.Size = new System.Drawing.Size(320, 40);
          // 
          // About
          // 
          this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
          this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
          this.ClientSize = new System.Drawing.Size(344, 190);
          this.Controls.Add(this.aboutPicture);
          this.Controls.Add(this.aboutLabel);
          this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
          this.MaximizeBox = false;
          this.MinimizeBox = false;
          this.Name = "About";
          this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
          this.Text = "About";
          this.ResumeLayout(false);
      }
   }
}
