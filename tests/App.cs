using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using belmeto;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Starts belmeto's state as Program.Main does, in a fresh copy of the shipped data, and runs
    /// UI code on one message-loop thread where message boxes and dialogs are answered.
    /// </summary>
    public static class App
    {
        static Control _marshal;
        static readonly List<string> _messages = new List<string>();

        /// <summary>What the next message box answers (then OK again).</summary>
        public static DialogResult NextAnswer = DialogResult.OK;

        /// <summary>Handles the next modal form of type T (other than message boxes) when it shows.</summary>
        public static readonly Dictionary<Type, Action<Form>> Dialogs = new Dictionary<Type, Action<Form>>();

        static readonly object _startLock = new object();

        static void Start()
        {
            string dir = Path.Combine(Path.GetTempPath(), "belmeto-tests-" + Guid.NewGuid().ToString("N"));
            CopyDirectory(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data"), Path.Combine(dir, "data"));
            CopyDirectory(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "doc"), Path.Combine(dir, "doc"));
            Environment.CurrentDirectory = dir;

            var ready = new ManualResetEvent(false);
            var thread = new Thread(() =>
            {
                _marshal = new Control();
                _marshal.CreateControl();
                IntPtr handle = _marshal.Handle;
                var timer = new System.Windows.Forms.Timer { Interval = 50 };
                timer.Tick += (s, e) => AnswerModals();
                timer.Start();
                ready.Set();
                Application.Run();
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start();
            ready.WaitOne();

            Invoke(() =>
            {
                ResourceService.Instance.LoadLanguageResources();
                Global.Initialize();
            });
        }

        public static string Directory
        {
            get { Run(() => { }); return Environment.CurrentDirectory; }
        }

        /// <summary>Runs action on the UI thread and rethrows what it throws.</summary>
        public static void Run(Action action)
        {
            lock (_startLock)
            {
                if (_marshal == null)
                    Start();
            }
            Invoke(action);
        }

        static void Invoke(Action action)
        {
            Exception error = null;
            _marshal.Invoke((Action)(() =>
            {
                try { action(); }
                catch (Exception ex) { error = ex; }
            }));
            if (error != null)
                ExceptionDispatchInfo.Capture(error).Throw();
        }

        public static T Run<T>(Func<T> func)
        {
            T result = default(T);
            Run(() => { result = func(); });
            return result;
        }

        /// <summary>Texts of the message boxes closed since the last call.</summary>
        public static List<string> TakeMessages()
        {
            lock (_messages)
            {
                var taken = _messages.ToList();
                _messages.Clear();
                return taken;
            }
        }

        static FrmMain _main;

        /// <summary>The main window, created and shown once and left open (its writer timer keeps running).</summary>
        public static FrmMain Main
        {
            get
            {
                Run(() =>
                {
                    if (_main == null)
                    {
                        _main = new FrmMain();
                        _main.Show();
                    }
                });
                return _main;
            }
        }

        static IAsyncResult _opening;

        /// <summary>
        /// Posts open, a handler that shows a modal dialog, to the UI thread as a click does, with FrmMain's
        /// writer poll resting until the handler has returned (Close or Answered). The poll's tick pumps
        /// messages (DoEvents). FrmConfig and the update dialogs dispose themselves in FormClosed, which Mono
        /// raises as soon as DialogResult is set, inside their modal loop; such a loop then ends only on a
        /// WM_QUIT, and a tick that comes first takes it, so that ShowDialog never returns.
        /// </summary>
        public static void Open(Action open)
        {
            var timer = Field<System.Timers.Timer>(Main, "timer");
            // OnTimerEvent enables the timer again when it ends, so it is stopped outside a tick.
            Assert.True(WaitFor(() =>
            {
                if (new StackTrace().GetFrames().Any(f => f.GetMethod().Name == "OnTimerEvent"))
                    return false;
                bool resting = !timer.Enabled;
                timer.Enabled = false;
                return resting;
            }));
            _opening = Run(() => Main.BeginInvoke(open));
        }

        /// <summary>Opens as Open does and returns the visible form of type T that open shows.</summary>
        public static T Modal<T>(Action open) where T : Form
        {
            Open(open);
            T form = null;
            Assert.True(WaitFor(() => (form = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible)) != null));
            return form;
        }

        /// <summary>Closes the dialog with click and waits until the code after its ShowDialog has run.</summary>
        public static void Close(Form form, Action click)
        {
            Run(click);
            Answered(() => form.IsDisposed || !form.Visible);
        }

        /// <summary>Waits until the handler that Open posted has returned (and the condition holds); rethrows what it threw.</summary>
        public static void Answered(Func<bool> condition = null, int milliseconds = 5000)
        {
            Assert.True(WaitFor(() => _opening.IsCompleted && (condition == null || condition()), milliseconds));
            Run(() => Field<System.Timers.Timer>(Main, "timer").Enabled = true);
            Main.EndInvoke(_opening);
        }

        /// <summary>A private field of obj.</summary>
        public static T Field<T>(object obj, string name)
        {
            return (T)obj.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(obj);
        }

        /// <summary>Calls a private method of obj on the UI thread, as its menu or button would.</summary>
        public static object Call(object obj, string name, params object[] args)
        {
            return Run(() => obj.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(obj, args));
        }

        /// <summary>Pumps the UI thread until condition holds or the time is out.</summary>
        public static bool WaitFor(Func<bool> condition, int milliseconds = 5000)
        {
            DateTime until = DateTime.Now.AddMilliseconds(milliseconds);
            while (!Run(condition))
            {
                if (DateTime.Now > until)
                    return false;
                Thread.Sleep(50);
            }
            return true;
        }

        /// <summary>Loads an MCU as FrmMain does at start.</summary>
        public static void SelectMcu(string name)
        {
            Run(() =>
            {
                Assert.True(Global.mcu.GetMcuBaseInfo(name));
                Global.mcu.InitDatas();
            });
        }

        static void AnswerModals()
        {
            foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
            {
                if (!form.Visible || !form.Modal)
                    continue;
                if (form.GetType().FullName.Contains("MessageBox"))
                {
                    string text = form.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic)
                        .Where(f => f.FieldType == typeof(string))
                        .Select(f => (string)f.GetValue(form)).FirstOrDefault(s => !string.IsNullOrEmpty(s) && s != form.Text);
                    lock (_messages)
                        _messages.Add(text ?? form.Text);
                    form.DialogResult = NextAnswer;
                    NextAnswer = DialogResult.OK;
                    form.Close();
                }
                else if (Dialogs.TryGetValue(form.GetType(), out var handler))
                {
                    Dialogs.Remove(form.GetType());
                    handler(form);
                }
            }
        }

        static void CopyDirectory(string from, string to)
        {
            System.IO.Directory.CreateDirectory(to);
            foreach (string file in System.IO.Directory.GetFiles(from))
                File.Copy(file, Path.Combine(to, Path.GetFileName(file)), true);
            foreach (string sub in System.IO.Directory.GetDirectories(from))
                CopyDirectory(sub, Path.Combine(to, Path.GetFileName(sub)));
        }
    }
}
