// Stands in for the trading platform's application library (L2.GeneralFunctionLibrary): the
// commands that the host program hands to its plug-ins.
namespace L2.GeneralFunctionLibrary
{
    /// <summary>
    /// The host's commands: Action carries out a command, such as "L2Screen" for an epic.
    /// </summary>
    public interface IL2Commands
    {
        void Action(string command, string parameter);
    }

    public static class L2Application
    {
        /// <summary>
        /// Set by the host program; null when no host set it.
        /// </summary>
        public static IL2Commands Commands { get; set; }
    }
}
