/*
 * On OK, or Enter since okButton is the AcceptButton, compares the typed text with two constants,
 * writes MainForm.permissionLevel on a match, then closes.
 */
using System;
using System.Windows.Forms;

namespace Universal_Camera_Controller
{
   /// <summary>
   /// Asks for the password of advanced mode. One password gives permission level 1, the other
   /// level 2; any other text leaves the main form's level as it is.
   /// </summary>
   public class Password : System.Windows.Forms.Form
   {
      private const string Level1Password = "advanced";
      private const string Level2Password = "factory";

      private MainForm mainForm;
      private TextBox passwordTextBox;
      private Button okButton;

      public Password(MainForm mainForm)
      {
         this.mainForm = mainForm;

         InitializeComponent();
      }

      private void okButton_Click(object sender, EventArgs e)
      {
         // String == is ordinal and case-sensitive, so a capital letter or a trailing space
         // matches neither constant, and the level is not written.
         if (this.passwordTextBox.Text == Level1Password)
         {
            this.mainForm.permissionLevel = 1;
         }
         else if (this.passwordTextBox.Text == Level2Password)
         {
            this.mainForm.permissionLevel = 2;
         }

         // Closes on a wrong password too, so trying again means opening the dialog again.
         this.Close();
      }

      private void InitializeComponent()
      {
          this.passwordTextBox = new System.Windows.Forms.TextBox();
          this.okButton = new System.Windows.Forms.Button();
          this.SuspendLayout();
          // 
          // passwordTextBox
          // 
          this.passwordTextBox.Location = new System.Drawing.Point(12, 12);
          this.passwordTextBox.Name = "passwordTextBox";
          this.passwordTextBox.PasswordChar = '*';
          this.passwordTextBox.Size = new System.Drawing.Size(200, 20);
          this.passwordTextBox.TabIndex = 0;
          // 
          // okButton
          // 
          this.okButton.Location = new System.Drawing.Point(137, 38);
          this.okButton.Name = "okButton";
          this.okButton.Size = new System.Drawing.Size(75, 23);
          this.okButton.TabIndex = 1;
          this.okButton.Text = "OK";
          this.okButton.UseVisualStyleBackColor = true;
          this.okButton.Click += new System.EventHandler(this.okButton_Click);
          // 
          // Password
          // 
          this.AcceptButton = this.okButton;
          this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
          this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
          this.ClientSize = new System.Drawing.Size(224, 73);
          this.Controls.Add(this.passwordTextBox);
          this.Controls.Add(this.okButton);
          this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
          this.MaximizeBox = false;
          this.MinimizeBox = false;
          this.Name = "Password";
          this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
          this.Text = "Password";
          this.ResumeLayout(false);
          this.PerformLayout();
      }
   }
}
