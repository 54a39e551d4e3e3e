using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using L2.Business;
using L2.GeneralFunctionLibrary;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MonkeySheet.Tests
{
    /// <summary>
    /// The platform's data for the tests: a folder of their own, with the instruments loaded
    /// once; and the few ways in that a person's clicks would take.
    /// </summary>
    internal static class Platform
    {
        public static readonly string Folder = Path.Combine(Path.GetTempPath(), "monkeysheet-tests-" + Guid.NewGuid().ToString("N"));

        static Platform()
        {
            Application.SetUnhandledExceptionMode(UnhandledExceptionMode.ThrowException);
            Directory.CreateDirectory(Folder);
            File.WriteAllLines(Path.Combine(Folder, "instruments.txt"), new[] { "GBPUSD,FX,4", "USDJPY,FX,2", "UK100,IDX,1", "BRENT,CMD,2,BRENT.OTC" });
            Environment.SetEnvironmentVariable("L2_DATA", Folder);
            var loaded = new ManualResetEvent(false);
            InstrumentDefinitionService.Instance.OnDownloadComplete += () => loaded.Set();
            loaded.WaitOne(10000);
        }

        public static readonly List<string> Commands = new List<string>();

        /// <summary>
        /// Starts each test with this stored layout (none when null) and these prices, no options,
        /// and the host's commands recorded.
        /// </summary>
        public static void Reset(string layout, params string[] prices)
        {
            foreach (var name in new[] { "layout.txt", "options.txt" })
                File.Delete(Path.Combine(Folder, name));
            if (layout != null)
                File.WriteAllText(Path.Combine(Folder, "layout.txt"), "CDT^13/12/2026 18:00^CU^desk^" + layout);
            Prices(prices);
            Commands.Clear();
            L2Application.Commands = new Recorder();
        }

        /// <summary>
        /// Written, as the feed's stand-in reads it, so that either may have it open meanwhile.
        /// </summary>
        public static void Prices(params string[] lines)
        {
            using (var writer = new StreamWriter(new FileStream(Path.Combine(Folder, "prices.txt"), FileMode.Create, FileAccess.Write, FileShare.ReadWrite)))
            {
                foreach (var line in lines)
                    writer.WriteLine(line);
            }
        }

        public static string Stored(string name)
        {
            var path = Path.Combine(Folder, name);
            return File.Exists(path) ? File.ReadAllText(path) : string.Empty;
        }

        public static string Ti(int x, int y)
        {
            return string.Format("Ty^Ti^X#{0}#Y#{1}#Bg#-340667#^", x, y);
        }

        public static string Te(int x, int y, string text)
        {
            return string.Format("Ty^Te^X#{0}#Y#{1}#Bg#-2302756#Tx#{2}#Ju#MiddleLeft^", x, y, text);
        }

        public static string P(int x, int y, string epic)
        {
            return string.Format("Ty^P^X#{0}#Y#{1}#Bg#-32#Ep#{2}#Fi#2^", x, y, epic);
        }

        /// <summary>
        /// Pumps the window messages until the condition holds, for five seconds at most.
        /// </summary>
        public static bool WaitFor(Func<bool> condition)
        {
            for (var until = DateTime.Now.AddSeconds(5); DateTime.Now < until; Thread.Sleep(20))
            {
                Application.DoEvents();
                if (condition())
                    return true;
            }

            return false;
        }

        public static void Pump(int milliseconds)
        {
            var until = DateTime.Now.AddMilliseconds(milliseconds);
            WaitFor(() => DateTime.Now > until);
        }

        public static T Get<T>(object owner, string field)
        {
            for (var type = owner.GetType(); type != null; type = type.BaseType)
            {
                var info = type.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic);
                if (info != null)
                    return (T)info.GetValue(owner);
            }

            throw new MissingFieldException(owner.GetType().Name, field);
        }

        public static void Call(object owner, string method, params object[] args)
        {
            owner.GetType().GetMethods(BindingFlags.Instance | BindingFlags.NonPublic)
                .First(info => info.Name == method && info.GetParameters().Length == args.Length).Invoke(owner, args);
        }

        /// <summary>
        /// Shows the dialog as the program does, modally, and does the person's part once it is up.
        /// </summary>
        public static void WhenShown(Form dialog, Action act)
        {
            var timer = new System.Windows.Forms.Timer { Interval = 50 };
            timer.Tick += (sender, e) =>
            {
                if (!dialog.Visible)
                    return;

                timer.Dispose();
                act();
            };
            timer.Start();
        }

        /// <summary>
        /// Closes the next message box with this caption once it is up, as a person's OK would.
        /// </summary>
        public static void WhenAsked(string caption)
        {
            var timer = new System.Windows.Forms.Timer { Interval = 50 };
            timer.Tick += (sender, e) =>
            {
                var box = Application.OpenForms.Cast<Form>().FirstOrDefault(form => form.Text == caption);
                if (box == null)
                    return;

                timer.Dispose();
                box.Close();
            };
            timer.Start();
        }

        /// <summary>
        /// Clicks a button the way a mouse click ends: through its OnClick.
        /// </summary>
        public static void Click(Control button)
        {
            Call(button, "OnClick", EventArgs.Empty);
        }

        private class Recorder : IL2Commands
        {
            public void Action(string command, string parameter)
            {
                Commands.Add(command + " " + parameter);
            }
        }
    }
}
