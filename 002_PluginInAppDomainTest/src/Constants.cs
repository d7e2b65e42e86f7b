namespace PluginInAppDomainTest
{
    /// <summary>
    /// This class contains all the constants being used in the application
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// This contains the path of the plugin folder.
        /// It is given as a path relative to the working folder of the program.
        /// </summary>
        public static string PluginPath = @"..\Plugin";

        /// <summary>
        /// The plugin search pattern
        /// It contains the pattern, which will be used to identify if the DLLs
        /// present in the plugin path should be considered a plug-in or not.
        /// In this sample, we are considering any assembly within that folder,
        /// which has a Dll extension, to be a plugin.
        /// </summary>
        public static string PluginSearchPattern = "*.dll";

        /// <summary>
        /// The key to identify the file path of the plugin within the new appdomain
        /// This is the key, which will be used to store the path of the plugin from within
        /// the new AppDomain. The same key will be used to retreive the path by the
        /// plugin callback method to load the assembly and create an instance of it.
        /// </summary>
        public static string FilePathKey = "FilePath";

        /// <summary>
        /// The key to identify if a plugin should be deleted or not.
        /// This key will be used to identify, whether or not there is a request
        /// to delete the plugin before unloading the appdomain. As the plugin
        /// starts running within the context of an application, it can request
        /// the context to delete the plugin after unloading the appdomain to free up
        /// all resources occupied by the appdomain. This is not an absolutely necessary
        /// step but can be used to optimize Hard disc space and security
        /// as you don't want to provide a mechanism from within the plugin to get access
        /// to the Appdomain. So it is your call, whether to delete the plugin from the folder
        /// after the operations are complete.
        /// </summary>
        public static string DeletePluginKey = "DeletePlugIn";
    }
}
