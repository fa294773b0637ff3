using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Universal_Camera_Controller;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Starts the forms program as a user does (its Main, on a thread of its own) and acts on its
    /// windows from the test thread, as a user would: menus, buttons and dialogs.
    /// </summary>
    class App : IDisposable
    {
        readonly Thread thread;
        public MainForm Main;

        public App()
        {
            thread = new Thread(() => typeof(MainForm).Assembly.EntryPoint.Invoke(null, null));
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            Main = (MainForm)WaitFor(f => f is MainForm && f.Visible);
        }

        public static T Field<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(owner);
        }

        /// <summary>Whether a menu item is set to be shown (Mono's Visible also asks its parent).</summary>
        public static bool Shown(ToolStripItem item)
        {
            return (bool)typeof(ToolStripItem).GetField("visible", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(item);
        }

        /// <summary>Runs an action on the program's UI thread and waits for it.</summary>
        public T Do<T>(Func<T> action)
        {
            return (T)Main.Invoke(action);
        }

        public void Do(Action action)
        {
            Main.Invoke(action);
        }

        /// <summary>Clicks a menu item by its path, such as "Camera", "Connect". A click that
        /// opens a modal dialog returns at once when wait is false.</summary>
        public IAsyncResult Menu(bool wait, params string[] path)
        {
            ToolStripItemCollection items = Field<MenuStrip>(Main, "mainMenu").Items;
            ToolStripMenuItem item = null;
            foreach (string text in path)
            {
                item = Do(() => items.OfType<ToolStripMenuItem>().First(i => i.Text == text));
                items = item.DropDownItems;
            }
            return Click(wait, () => item.PerformClick());
        }

        public void Menu(params string[] path)
        {
            Menu(true, path);
        }

        /// <summary>Runs a click on the UI thread; one that opens a modal dialog does not wait,
        /// and Main.EndInvoke of the result waits for the dialog to end.</summary>
        public IAsyncResult Click(bool wait, Action click)
        {
            IAsyncResult result = Main.BeginInvoke(click);
            if (wait)
                Main.EndInvoke(result);
            return result;
        }

        public IAsyncResult Button(string name, bool wait = true)
        {
            Button button = Field<Button>(Main, name);
            return Click(wait, () => button.PerformClick());
        }

        /// <summary>A control of the camera's current pane.</summary>
        public T Pane<T>(string name)
        {
            return Field<T>(Field<Camera>(Main, "camera"), name);
        }

        /// <summary>Clicks a control as the user does (a check box or radio button changes first).</summary>
        public IAsyncResult UserClick(Control control, bool wait = true)
        {
            return Click(wait, () => typeof(Control).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(control, new object[] { EventArgs.Empty }));
        }

        /// <summary>Moves a slider as the user does.</summary>
        public void Slide(TrackBar trackBar, int value)
        {
            Do(() =>
            {
                trackBar.Value = value;
                typeof(TrackBar).GetMethod("OnScroll", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(trackBar, new object[] { EventArgs.Empty });
            });
        }

        /// <summary>Clicks a tab of the tab menu.</summary>
        public void Tab(string text)
        {
            MenuStrip tabMenu = Field<MenuStrip>(Main, "tabMenu");
            Do(() => tabMenu.Items.Cast<ToolStripItem>().First(i => i.Text == text).PerformClick());
        }

        public string Status()
        {
            return Do(() => Field<ToolStripStatusLabel>(Main, "statusLabel").Text + " " + Field<ToolStripStatusLabel>(Main, "portLabel").Text);
        }

        /// <summary>Camera > Connect, and waits for the connection to be made.</summary>
        public void Connect(string port)
        {
            Menu("Camera", "Connect");
            Assert.Equal("Connected on " + port, Status());
        }

        public string LogText()
        {
            Log log = Field<Log>(Main, "log");
            return Do(() => Field<TextBox>(log, "logTextBox").Text);
        }

        /// <summary>Waits for the message box with the given text, then answers it with the button.</summary>
        public void AnswerMessageBox(string text, string button)
        {
            Form box = WaitFor(f => f.GetType().Name == "MessageBoxForm" && Describe(f).Contains(text));
            box.Invoke(new Action(() => box.Controls.OfType<Button>().First(b => b.Text.Replace("&", "") == button).PerformClick()));
        }

        /// <summary>Waits for an open window that matches.</summary>
        public static Form WaitFor(Func<Form, bool> match, int seconds = 30)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (DateTime.Now < end)
            {
                Form form = Application.OpenForms.Cast<Form>().ToArray().FirstOrDefault(match);
                if (form != null)
                    return form;
                Thread.Sleep(50);
            }
            throw new TimeoutException("No such window");
        }

        /// <summary>Waits for the message box with the given text, then closes it.</summary>
        public string CloseMessageBox(string text)
        {
            Form box = WaitFor(f => f.GetType().Name == "MessageBoxForm" && Describe(f).Contains(text));
            string shown = Describe(box);
            box.Invoke(new Action(() => box.Close()));
            return shown;
        }

        static string Describe(Form form)
        {
            return (string)form.Invoke(new Func<string>(() => form.Text + " " + Field<string>(form, "msgbox_text")));
        }

        public void Dispose()
        {
            if (!Main.IsDisposed)
                Main.BeginInvoke(new Action(Main.Close));
            thread.Join();
        }
    }
}
