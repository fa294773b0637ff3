/*
 * Drives the main form through the App harness and checks its menus, About box, log window,
 * password-driven permission levels and saved settings. Each test opens an App in a using block,
 * so the program closes at the end. FormTest gives each test fresh settings and a StandIn. Menu
 * and Click calls made with false return an IAsyncResult instead of waiting. That lets the test
 * reach a modal dialog, and EndInvoke later waits for the click to finish.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Universal_Camera_Controller;
using Xunit;
using Settings = Universal_Camera_Controller.Properties.Settings;

namespace Tests
{
    [Collection("serial")]
    public class MainFormTests : FormTest
    {
        static bool Visible(App app, string name)
        {
            // Reads the named ToolStripItem field of the main form and reports whether App.Shown
            // counts it as shown.
            return App.Shown(App.Field<ToolStripItem>(app.Main, name));
        }

        static void EnterPassword(App app, string password)
        {
            // The click opens the modal Password dialog and would not return until it closes, so
            // it is made without waiting.
            IAsyncResult click = app.Menu(false, "View", "Advanced");
            Form dialog = App.WaitFor(f => f is Password);
            // The dialog's controls belong to the UI thread, so the text is set and OK pressed
            // through Invoke.
            dialog.Invoke(new Action(() =>
            {
                App.Field<TextBox>(dialog, "passwordTextBox").Text = password;
                App.Field<Button>(dialog, "okButton").PerformClick();
            }));
            // Waits for the menu click to return, so permissionLevel is settled before the caller
            // reads it.
            app.Main.EndInvoke(click);
        }

        [Fact]
        public void StartsWithItsMenusLogoAndNotConnected()
        {
            using (App app = new App())
            {
                string[] menus = app.Do(() => App.Field<MenuStrip>(app.Main, "mainMenu").Items.Cast<ToolStripItem>().Where(App.Shown).Select(i => i.Text).ToArray());
                // The trailing null is the logo item, which is shown but has no text.
                Assert.Equal(new[] { "File", "View", "Camera", null }, menus);
                Assert.NotNull(app.Do(() => App.Field<ToolStripMenuItem>(app.Main, "logoItem").Image));
                Assert.Equal("Not Connected", app.Do(() => App.Field<ToolStripStatusLabel>(app.Main, "statusLabel").Text));
                Assert.Equal("Universal Camera Controller", app.Do(() => app.Main.Text));
            }
        }

        [Fact]
        public void FileExitClosesTheProgram()
        {
            using (App app = new App())
            {
                app.Menu(false, "File", "Exit");
                // Exit closes the main form, so the click is not awaited; the test polls up to ten
                // seconds for the form to be disposed.
                Assert.True(System.Threading.SpinWait.SpinUntil(() => app.Main.IsDisposed, 10000));
            }
        }

        [Fact]
        public void ViewLogOpensAndClosesTheLogWindow()
        {
            using (App app = new App())
            {
                app.Menu("View", "Log");
                Assert.True(App.WaitFor(f => f is Log).Visible);

                app.Menu("View", "Log");
                // A second click closes the window: the log field goes back to null and no Log
                // stays open.
                Assert.Null(App.Field<Log>(app.Main, "log"));
                Assert.False(app.Do(() => Application.OpenForms.OfType<Log>().Any()));
            }
        }

        [Fact]
        public void AdvancedModeFollowsThePassword()
        {
            using (App app = new App())
            {
                EnterPassword(app, "wrong");
                Assert.Equal(0u, app.Main.permissionLevel);
                Assert.False(Visible(app, "tools"));

                EnterPassword(app, "advanced");
                Assert.Equal(1u, app.Main.permissionLevel);
                Assert.True(Visible(app, "tools"));
                Assert.True(Visible(app, "type"));
                // Level 1 shows the tools and type items but not command, which level 2 shows
                // below.
                Assert.False(Visible(app, "command"));

                // Choosing Advanced at level 1 drops back to level 0 with no dialog, which is why
                // this call waits.
                app.Menu("View", "Advanced");
                Assert.Equal(0u, app.Main.permissionLevel);
                Assert.False(Visible(app, "tools"));

                EnterPassword(app, "factory");
                Assert.Equal(2u, app.Main.permissionLevel);
                Assert.True(Visible(app, "command"));
            }
        }

        [Fact]
        public void TheLogoOpensTheAboutBox()
        {
            using (App app = new App())
            {
                // The logo click opens the About box modally, so the box is closed through Invoke
                // before EndInvoke.
                IAsyncResult click = app.Click(false, () => App.Field<ToolStripMenuItem>(app.Main, "logoItem").PerformClick());
                Form about = App.WaitFor(f => f is About);
                string text = (string)about.Invoke(new Func<string>(() => App.Field<Label>(about, "aboutLabel").Text));
                about.Invoke(new Action(about.Close));
                app.Main.EndInvoke(click);
                Assert.Equal("Universal Camera Controller\r\nVersion 1.96.7.0", text);
            }
        }

        [Fact]
        public void SettingsAreSavedOnCloseAndRestoredOnStart()
        {
            using (App app = new App())
            {
                EnterPassword(app, "advanced");
                app.Menu("Tools", "Connection", "Camera Link 01, CNV camera stand-in");
                app.Menu("Camera", "Type", "CNV");
                app.Menu("View", "Log");
                // The position, like the port, type, level and open log, should be saved when this
                // App is disposed.
                app.Do(() => app.Main.Location = new Point(37, 41));
            }

            // Reload rereads the saved settings, so the second App starts from what the first one
            // saved.
            Settings.Default.Reload();
            using (App app = new App())
            {
                Assert.Equal("Camera Link 01, CNV camera stand-in", App.Field<string>(app.Main, "selectedPort"));
                Assert.Equal("CNV", App.Field<string>(app.Main, "selectedCamera"));
                // The title follows the selected camera type.
                Assert.Equal("CNV Camera Controller", app.Do(() => app.Main.Text));
                Assert.Equal(1u, app.Main.permissionLevel);
                Assert.True(Visible(app, "tools"));
                Assert.NotNull(App.Field<Log>(app.Main, "log"));
                Assert.Equal(new Point(37, 41), app.Do(() => app.Main.Location));
            }
        }
    }
}
