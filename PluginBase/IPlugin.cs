namespace PluginBase
{
    /// <summary>
    /// The contract of a plug-in. The host creates the first class in a library that implements
    /// it and calls Activate, PerformAction and Deactivate, in that order, inside the library's own
    /// AppDomain.
    /// </summary>
    public interface IPlugin
    {
        /// <summary>
        /// Called first, before the action.
        /// </summary>
        void Activate();

        /// <summary>
        /// The plug-in's work.
        /// </summary>
        void PerformAction();

        /// <summary>
        /// Called last, after the action.
        /// </summary>
        void Deactivate();
    }
}
