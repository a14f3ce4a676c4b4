using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Net.HtmlUI;
using SybeTec.Forms;

namespace SybeTec.Tests
{
    /// <summary>
    /// Starts the program as its user does (its Main, on an STA thread) and waits for its windows and scripts.
    /// </summary>
    public sealed class AppRunner : IDisposable
    {
        readonly Thread thread;
        Control anchor;

        AppRunner(string[] args)
        {
            // a new process starts with no OAuth arguments; this one keeps the last run's
            Code.Config.Auth_Did = Code.Config.Auth_Code = string.Empty;
            Code.Config.Auth_Aid = 0;
            Code.SettingCacheManager.ResetSMSAccessToken();
            thread = new Thread(() =>
            {
                // a handle on the program's thread, to end its message loop should closing its windows not do it
                anchor = new Control();
                anchor.CreateControl();
                typeof(frmMain).Assembly.EntryPoint.Invoke(null, new object[] { args });
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start();
        }

        public static AppRunner Start(params string[] args)
        {
            return new AppRunner(args);
        }

        public static T Wait<T>(Func<T> probe, string what, int seconds = 30) where T : class
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (DateTime.Now < end)
            {
                T found = null;
                try
                {
                    found = probe();
                }
                catch (InvalidOperationException)
                {
                    // the program changed its window list meanwhile
                }
                if (found != null) return found;
                Thread.Sleep(100);
            }
            throw new TimeoutException("waited for " + what);
        }

        public T WaitForForm<T>() where T : Form
        {
            return Wait(() => Application.OpenForms.Cast<Form>().ToList().OfType<T>().FirstOrDefault(f => f.IsHandleCreated), typeof(T).Name);
        }

        /// <summary>
        /// Starts the program and logs in through the login window as its page would.
        /// </summary>
        public static AppRunner StartLoggedIn(string operatorName = "admin", string password = "123456")
        {
            AppRunner app = Start();
            frmLogin login = app.WaitForForm<frmLogin>();
            login.CallFunction("fo.Login", "[{\"AccountID\":10000,\"OperatorID\":0,\"OperatorName\":\"" + operatorName + "\",\"Password\":\"" + password + "\",\"LoginStatus\":1,\"RemeberPassword\":true,\"AutoLogin\":false}]");
            app.Main = WaitForMain();
            return app;
        }

        public frmMain Main { get; private set; }

        /// <summary>The main window once shown and loaded (its title set).</summary>
        public static frmMain WaitForMain()
        {
            return Wait(() => Application.OpenForms.Cast<Form>().ToList().OfType<frmMain>().FirstOrDefault(f => f.Visible && f.Text.Contains("|")), "the main window");
        }

        public static string WaitForScript(Formium form, string part)
        {
            return Wait(() => form.ScriptLog.FirstOrDefault(s => s.Contains(part)), "a script holding " + part);
        }

        /// <summary>
        /// Answers the open or save file dialog the program shows (Mono's own dialog window) with a path and its OK button.
        /// </summary>
        public static void AnswerFileDialog(string path)
        {
            const BindingFlags flags = BindingFlags.NonPublic | BindingFlags.Instance;
            Form dialog = Wait(() => Application.OpenForms.Cast<Form>().ToList().FirstOrDefault(f => f.Visible && f.GetType().Name == "DialogForm"), "a file dialog");
            FileDialog owner = (FileDialog)dialog.GetType().GetField("owner", flags).GetValue(dialog);
            ComboBox name = (ComboBox)typeof(FileDialog).GetField("fileNameComboBox", flags).GetValue(owner);
            Button ok = (Button)typeof(FileDialog).GetField("openSaveButton", flags).GetValue(owner);
            Thread.Sleep(2000); // the dialog lists its folder on a thread of its own, which must end before the dialog closes
            dialog.Invoke(new Action(() => { name.Text = path; ok.PerformClick(); }));
        }

        /// <summary>
        /// Runs an action on a form's thread; a form whose thread has ended (such as a tray balloon left by an earlier run)
        /// never runs it, and is left after a while.
        /// </summary>
        static void OnFormThread(Form form, Action action, int seconds = 5)
        {
            if (leftBehind.Contains(form)) return;
            try
            {
                if (!form.BeginInvoke(action).AsyncWaitHandle.WaitOne(seconds * 1000)) leftBehind.Add(form);
            }
            catch (InvalidOperationException) { }
        }

        static readonly HashSet<Form> leftBehind = new HashSet<Form>();

        public void Dispose()
        {
            foreach (frmMain main in Application.OpenForms.Cast<Form>().ToList().OfType<frmMain>())
            {
                OnFormThread(main, main.Exit, 30);
            }
            foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
            {
                OnFormThread(form, form.Close);
            }
            if (!thread.Join(5000) && anchor != null)
            {
                anchor.BeginInvoke(new Action(Application.ExitThread));
            }
            // under Mono a program's message loop sometimes outlives its closed windows; it idles and is left behind
            thread.Join(15000);
        }
    }
}
