using System;
using System.IO;
using System.Reflection;
using System.Security.Policy;
using PluginBase;

namespace PluginInAppDomainTest
{
    /// <summary>
    /// Each library gets a fresh AppDomain, and the domain is unloaded before the next library is
    /// handled. DoCallBack runs the static PluginCallback in that domain, and the two domains share
    /// data only through SetData and GetData.
    /// </summary>
    public class Program
    {
        /// <summary>
        /// The entry point of the application
        /// </summary>
        private static void Main()
        {
            // One catch wraps the whole loop, so an error with one library, such as a failed
            // unload or delete, stops the processing of all the libraries after it. An error
            // thrown inside a plug-in is caught inside its own domain and does not reach this
            // catch.
            try
            {
                //get all the plugins,
                //based on the plug-in search pattern
                string[] pluginFiles = Directory.GetFiles(Constants.PluginPath, Constants.PluginSearchPattern);

                //for each of the found plugin Dlls
                for(int i = 0; i < pluginFiles.Length; i++)
                {
                    //get the path to the plug-in
                    string pluginPath = pluginFiles[i];

                    //Create the app domain to run the plugin in
                    //if you need privilege management, create 
                    //an evidence and pass that as a parameter to
                    //this method
                    AppDomainSetup appDomainSetup = new AppDomainSetup();

                    //This property indicates the folder,
                    //where the application contexts are kept.
                    //So only the files which are kept within the path
                    //of this folder will be accessible to the
                    //plug-ins.
                    appDomainSetup.ApplicationBase =
                        AppDomain.CurrentDomain.BaseDirectory;

                    //Give the context a friendly name based on the plug-in name.
                    AppDomain appDomain =
                        AppDomain.CreateDomain(pluginPath, null, appDomainSetup);

                    //Let the callback look who called,
                    //by passing the path of the plug-in via the appDomain.
                    appDomain.SetData(Constants.FilePathKey, pluginPath);

                    //Call this method, which will run the plugin within the new context
                    appDomain.DoCallBack(PluginCallback);

                    //Find if there was a request to deletet the plugin or not.
                    //This will let us know whether the plugin requested to delete itself
                    //from the current path or not.
                    bool shouldDeletePlugin = false;

                    //get the data from the context and check if it is not null
                    //then get its value
                    if (appDomain.GetData(Constants.DeletePluginKey) != null)
                    {
                        // The value was set in the child domain; a bool crosses the domain
                        // boundary by value, so the cast works here. A missing key reads back as
                        // null, which is why it is checked first and the default stays false.
                        shouldDeletePlugin = (bool)appDomain.GetData(Constants.DeletePluginKey);
                    }

                    //Unload the appdomain
                    AppDomain.Unload(appDomain);

                    //if the unmanaged resources are unloaded with the above call,
                    //take an additional step to delete the plugin,
                    //as no other executable code expect this utility should be
                    //deleting this plugin from this path.
                    if (shouldDeletePlugin)
                    {
                        // This runs only after Unload, because the child domain holds the library
                        // file open while it is loaded and the delete would fail before then.
                        File.Delete(pluginPath);
                    }
                }
            }
            catch(Exception ex)
            {
                //log the exception
                Console.WriteLine(ex);
            }
        }

        /// <summary>
        /// This method will be the callback method,
        /// which will be called instead of the Main
        /// </summary>
        private static void PluginCallback()
        {
            // Exceptions are caught here so that they never cross back into the default domain
            // through DoCallBack, and the loop in Main carries on with the next library.
            try
            {
                //retreive the file path of the plugin
                string pluginPath = (string)AppDomain.CurrentDomain.GetData(Constants.FilePathKey);

                // LoadFrom runs inside the child domain, so the library is tied to this domain and
                // is released when Main unloads it. GetTypes throws if any type in the library
                // cannot be loaded, and then nothing from that library runs.
                //load the assembly in this domain
                Assembly pluginAssembly = Assembly.LoadFrom(pluginPath);

                //for each of the types in the assembly,
                foreach (Type type in pluginAssembly.GetTypes())
                {
                    //check if the type is class and also if is assignable
                    //from the plugin interface.
                    //This means that it implements the plugin interface
                    //hence make this as a type to work with.
                    if (type.IsClass &&
                         typeof(IPlugin).IsAssignableFrom(type))
                    {
                        //create an instance of the class
                        //using an IPlugIn reference
                        IPlugin pluginObject = Activator.CreateInstance(type) as IPlugin;

                        //If the instance is created
                        if (pluginObject != null)
                        {
                            //Call the activate method of the plugin
                            pluginObject.Activate();
                            //Call the PerformAction Method
                            pluginObject.PerformAction();
                            //Call the deactivate method of the plugin
                            pluginObject.Deactivate();

                            //put a request within the current context,
                            //asking to delete the plugin
                            AppDomain.CurrentDomain.SetData(Constants.DeletePluginKey, true);

                            //only the first plugin found in the assembly is run
                            break;
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                //don't let the exception to propagate from this method,
                //log it instead.
                Console.WriteLine(ex);
            }
        }
    }
}
