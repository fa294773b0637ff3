using System;
using System.Windows.Forms;

namespace Universal_Camera_Controller
{
   static class Program
   {
      /// <summary>
      /// The start of the program: runs the main window.
      /// </summary>
      [STAThread]
      static void Main()
      {
         Application.EnableVisualStyles();
         Application.SetCompatibleTextRenderingDefault(false);
         Application.Run(new MainForm());
      }
   }
}
