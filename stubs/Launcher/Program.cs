// Stands in for the trading desktop that loads MonkeySheet as a plug-in. It does the host's part
// and no more: creates the plug-in named on the command line, hands it the host's commands, and
// disposes it when it asks to be closed.
using System;
using System.Windows.Forms;
using L2.GeneralFunctionLibrary;
using L2.GeneralFunctionLibrary.Launcher;
using MonkeySheet;

namespace Launcher
{
    internal static class Program
    {
        [STAThread]
        private static int Main(string[] args)
        {
            var name = args.Length > 0 ? args[0] : "QV2";
            Form plugin;
            if (name == "QV2")
                plugin = new NewForm();
            else if (name == "Quote View")
#pragma warning disable 618 // the older window is still offered
                plugin = new MonkeyForm();
#pragma warning restore 618
            else
            {
                Console.Error.WriteLine("usage: Launcher.exe [QV2|\"Quote View\"]");
                return 2;
            }

            L2Application.Commands = new HostCommands();
            ((IL2DotNetLauncherPlugin2)plugin).PluginClosed += (sender, e) =>
                plugin.BeginInvoke((MethodInvoker)(() =>
                {
                    plugin.Dispose();
                    Application.Exit();
                }));

            Application.Run(plugin);
            return 0;
        }
    }

    /// <summary>
    /// Carries out an action by writing it to standard output: "L2Screen EPIC" stands for opening
    /// that screen.
    /// </summary>
    internal class HostCommands : IL2Commands
    {
        public void Action(string command, string parameter)
        {
            Console.WriteLine("{0} {1}", command, parameter);
        }
    }
}
