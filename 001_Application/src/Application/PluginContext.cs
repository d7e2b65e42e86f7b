/*
 * Serializable settings passed into a plugin's application domain and read back.
 */
using System;

namespace Application
{
    [Serializable]
    public class PluginContext
    {
        public string FilePath { get; set; }
        public bool CanDeletePlugin { get; set; }
    }
}
