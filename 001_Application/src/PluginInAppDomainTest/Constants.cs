/*
 * Shared strings: the plugin folder relative to the working directory, its file pattern, and
 * domain data keys.
 */
namespace PluginInAppDomainTest
{
    public static class Constants
    {
        public static string PluginPath = @"..\Plugin";
        public static string PluginSearchPattern = @"*.dll";
        public static string PluginContextKey = @"PluginContext";
        public static string FilePathKey = @"FilePath";
        public static string DeletePluginKey = "DeletePlugIn";
    }
}
