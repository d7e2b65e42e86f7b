using System;
using PluginBase;

namespace ExamplePlugin
{
    /// <summary>
    /// A plug-in that writes one line from each member, naming the AppDomain it runs in.
    /// </summary>
    public class ExamplePlugin : IPlugin
    {
        /// <summary>
        /// Writes that the plug-in was activated.
        /// </summary>
        public void Activate()
        {
            Console.WriteLine("ExamplePlugin activated in " + AppDomain.CurrentDomain.FriendlyName);
        }

        /// <summary>
        /// Writes that the plug-in performed its action.
        /// </summary>
        public void PerformAction()
        {
            Console.WriteLine("ExamplePlugin performed its action in " + AppDomain.CurrentDomain.FriendlyName);
        }

        /// <summary>
        /// Writes that the plug-in was deactivated.
        /// </summary>
        public void Deactivate()
        {
            Console.WriteLine("ExamplePlugin deactivated in " + AppDomain.CurrentDomain.FriendlyName);
        }
    }
}
