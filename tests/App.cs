using System;
using System.ComponentModel;
using System.Configuration;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Universal_Camera_Controller;
using Xunit;
using Settings = Universal_Camera_Controller.Properties.Settings;

namespace Tests
{
    /// <summary>
    /// Starts the forms program as a user does (its Main, on a thread of its own) and acts on its
    /// windows from the test thread, as a user would: menus, buttons and dialogs.
    /// </summary>
    class App : IDisposable
    {
        // Every start runs on one thread, kept for the whole test run: Mono's WinForms
        // synchronization context (which BackgroundWorker reports through) stays with the thread
        // that first made it, as it does in the program, where one thread runs the whole time.
        static Thread thread;
        static readonly AutoResetEvent start = new AutoResetEvent(false);
        static readonly AutoResetEvent ended = new AutoResetEvent(false);
        public MainForm Main;

        public App()
        {
            if (thread == null)
            {
                thread = new Thread(Run);
                thread.SetApartmentState(ApartmentState.STA);
                thread.IsBackground = true;
                thread.Start();
            }
            start.Set();
            // The first start in a process also loads WinForms, which takes long on a loaded machine.
            Main = (MainForm)WaitFor(f => f is MainForm && !f.IsDisposed && f.Visible, 90);
        }

        static void Run()
        {
            while (start.WaitOne())
            {
                try
                {
                    typeof(MainForm).Assembly.EntryPoint.Invoke(null, null);
                }
                finally
                {
                    ended.Set();
                }
            }
        }

        /// <summary>The settings of a first start (Mono's Settings.Reset keeps the saved ones).</summary>
        public static void ResetSettings()
        {
            foreach (SettingsProperty setting in Settings.Default.Properties)
                Settings.Default[setting.Name] = TypeDescriptor.GetConverter(setting.PropertyType).ConvertFromInvariantString((string)setting.DefaultValue);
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

        /// <summary>Whether a check box or radio button of the pane is checked.</summary>
        public bool Checked(string name)
        {
            return Do(() => Pane<ButtonBase>(name) is CheckBox ? Pane<CheckBox>(name).Checked : Pane<RadioButton>(name).Checked);
        }

        public int Value(string name)
        {
            return Do(() => Pane<TrackBar>(name).Value);
        }

        /// <summary>Opens the Status category, then the given one again.</summary>
        public void Reopen(string button)
        {
            Button("statusButton");
            Button(button);
        }

        /// <summary>Clicks a control as the user does (a check box or radio button changes first).</summary>
        public IAsyncResult UserClick(Control control, bool wait = true)
        {
            // Mono checks a radio button on PerformClick (or the mouse), not in OnClick.
            if (control is RadioButton)
                return Click(wait, ((RadioButton)control).PerformClick);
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

        /// <summary>Types text into a box and presses Enter.</summary>
        public void Enter(TextBox box, string text)
        {
            Do(() =>
            {
                box.Text = text;
                typeof(Control).GetMethod("OnKeyDown", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(box, new object[] { new KeyEventArgs(Keys.Return) });
            });
        }

        /// <summary>Waits for the file dialog with the title, then chooses the file.</summary>
        public static void ChooseFile(string title, string path)
        {
            Form dialog = WaitFor(f => f.Text == title);
            dialog.Invoke(new Action(() =>
            {
                Control[] controls = Descendants(dialog).ToArray();
                controls.OfType<ComboBox>().First(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = path;
                controls.OfType<Button>().First(b => b.Text.Replace("&", "") == "Open" || b.Text.Replace("&", "") == "Save").PerformClick();
            }));
        }

        static System.Collections.Generic.IEnumerable<Control> Descendants(Control control)
        {
            return control.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(Descendants(c)));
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

        /// <summary>Every window that Mono's X11 driver holds: Application.OpenForms lacks the file
        /// dialogs.</summary>
        static Form[] Windows()
        {
            Type hwnd = typeof(Form).Assembly.GetType("System.Windows.Forms.Hwnd");
            System.Collections.Hashtable windows = (System.Collections.Hashtable)hwnd.GetField("windows", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
            lock (windows)
                return windows.Values.Cast<object>().Select(h => Control.FromHandle((IntPtr)hwnd.GetProperty("Handle").GetValue(h)) as Form).Where(f => f != null).Distinct().ToArray();
        }

        /// <summary>Waits for the message box with the given text, answers it with the button, and
        /// waits for the click that showed it to end.</summary>
        public void AnswerMessageBox(IAsyncResult click, string text, string button = "OK")
        {
            Form box = WaitFor(f => f.GetType().Name == "MessageBoxForm" && Describe(f).Contains(text));
            box.Invoke(new Action(() => box.Controls.OfType<Button>().First(b => b.Text.Replace("&", "") == button).PerformClick()));
            Main.EndInvoke(click);
        }

        /// <summary>Waits for an open window that matches.</summary>
        public static Form WaitFor(Func<Form, bool> match, int seconds = 30)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (DateTime.Now < end)
            {
                Form form = Windows().FirstOrDefault(f => { try { return match(f); } catch (InvalidOperationException) { return false; } });
                if (form != null)
                    return form;
                Thread.Sleep(50);
            }
            throw new TimeoutException("No such window");
        }

        static string Describe(Form form)
        {
            return (string)form.Invoke(new Func<string>(() => form.Text + " " + Field<string>(form, "msgbox_text")));
        }

        public void Dispose()
        {
            if (!Main.IsDisposed)
                Main.BeginInvoke(new Action(Main.Close));
            Assert.True(ended.WaitOne(30000), "The program did not end");
        }
    }
}
