namespace Universal_Camera_Controller
{
   /// <summary>
   /// A camera type as MainForm drives it: its tabs, its panes hosted in a Blank, its command
   /// dialog and its connection check.
   /// </summary>
   public abstract class Camera
   {
      public abstract string TitleBar { get; set; }

      public abstract void CommandDialog();

      public abstract void OnCloseCommandDialog();

      public abstract int GetStatusTabs(string[] statusTabs);

      public abstract int GetImageTabs(string[] imageTabs);

      public abstract int GetConfigTabs(string[] configTabs);

      public abstract bool VerifyConnection();

      public abstract void SetPane(string title, Blank newForm);

      public abstract void ClearPane();
   }
}
