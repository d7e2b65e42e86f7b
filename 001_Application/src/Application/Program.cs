/*
 * Runs each DLL in the plugin folder inside its own application domain, then deletes it if marked
 * deletable. Main places a PluginContext in the new domain's data and runs PluginCallback there
 * through DoCallBack. It then reads the context back, unloads the domain, and only after that
 * deletes the file.
 */
using System;
using System.IO;
using System.Reflection;
using PluginInAppDomainTest;
using PluginBase;

namespace Application
{
    public class Program
    {
        /// <summary>
        /// The try encloses the whole loop, so one exception stops all remaining plugin files.
        /// </summary>
        private static void Main()
        {
            try
            {
                // Get all plugins under the Plugin folder
                string[] pluginFiles = Directory.GetFiles(Constants.PluginPath, Constants.PluginSearchPattern);

                for (int i = 0; i < pluginFiles.Length; i++)
                {
                    string pluginFile = pluginFiles[i];

                    AppDomainSetup info = new AppDomainSetup();
                    info.ApplicationBase = AppDomain.CurrentDomain.BaseDirectory;
                    AppDomain domain = AppDomain.CreateDomain(pluginFile, null, info);

                    PluginContext pluginContext = new PluginContext { FilePath = pluginFile };
                    // PluginContext is Serializable but not MarshalByRefObject, so the new domain
                    // receives its own copy rather than this object.
                    domain.SetData(Constants.PluginContextKey, pluginContext);

                    domain.DoCallBack(PluginCallback);

                    // Get the value after the plugin executed
                    pluginContext = domain.GetData(Constants.PluginContextKey) as PluginContext;

                    AppDomain.Unload(domain);

                    if (pluginContext != null && pluginContext.CanDeletePlugin)
                    {
                        // Now the plugin file is released, so we can delete the file
                        File.Delete(pluginFile);
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
        }

        private static void PluginCallback()
        {
            try
            {
                PluginContext pluginContext = AppDomain.CurrentDomain.GetData(Constants.PluginContextKey) as PluginContext;

                if (pluginContext != null)
                {
                    Assembly asm = Assembly.LoadFrom(pluginContext.FilePath);

                    // GetTypes throws if any type cannot be loaded; the catch below logs it and
                    // the plugin is skipped.
                    Type[] types = asm.GetTypes();

                    for (int i = 0; i < types.Length; i++)
                    {
                        Type type = types[i];

                        // IsClass also admits abstract classes, and CreateInstance throws for
                        // those or for types without a public parameterless constructor.
                        if (type.IsClass && typeof(IPlugin).IsAssignableFrom(type))
                        {
                            IPlugin plugin = Activator.CreateInstance(type) as IPlugin;

                            if (plugin != null)
                            {
                                plugin.Activate();

                                plugin.PerformAction();

                                plugin.Deactivate();

                                // This sets the flag on this domain's copy, which is then stored
                                // under DeletePluginKey, while Main reads PluginContextKey.
                                pluginContext.CanDeletePlugin = true;

                                AppDomain.CurrentDomain.SetData(Constants.DeletePluginKey, pluginContext);
                                // Only the first matching type in an assembly runs.
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
        }
    }
}
