// Stands in for the trading platform's launcher library (L2.GeneralFunctionLibrary.Launcher): the
// contract between the host program and a plug-in window. Only what MonkeySheet calls is here.
using System;
using System.Drawing;

namespace L2.GeneralFunctionLibrary.Launcher
{
    /// <summary>
    /// What the host reads from, or hands to, a plug-in window it loads.
    /// </summary>
    public interface IL2DotNetLauncherPlugin
    {
        string UniqueID { get; set; }

        PluginParameters PluginParam { set; }

        string DataID { get; }

        bool RestoreLocationAfterShutdown { get; }

        bool RestoreSizeAfterShutdown { get; }

        bool RepositionAllowed { get; }

        Point Location { get; }
    }

    /// <summary>
    /// A plug-in that keeps data for the host and asks the host to close it through PluginClosed.
    /// </summary>
    public interface IL2DotNetLauncherPlugin2 : IL2DotNetLauncherPlugin
    {
        string PersistantObjectData { get; }

        PluginParameters CreatePluginParams(object obj, string additionalParameters);

        void UpdateParams(object obj);

        event EventHandler PluginClosed;
    }

    /// <summary>
    /// The parameters the host keeps for a plug-in, by the plug-in's name.
    /// </summary>
    public class PluginParameters
    {
        public PluginParameters(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }
}
