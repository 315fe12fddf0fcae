using System;
using System.Resources;

namespace Allador.Windows.Properties
{
    /// <summary>
    /// The strings of Properties/Resources.resx.
    /// </summary>
    internal class Resources
    {
        private static ResourceManager s_ResourceManager;

        internal static ResourceManager ResourceManager
        {
            get
            {
                if (s_ResourceManager == null)
                {
                    s_ResourceManager = new ResourceManager("Allador.Windows.Properties.Resources", typeof(Resources).Assembly);
                }
                return s_ResourceManager;
            }
        }

        /// <summary>
        /// The mailto command is longer than 2080 characters.
        /// </summary>
        internal static String IDS_MAILTO_COMMAND_TOO_LONG_ERROR
        {
            get { return ResourceManager.GetString("IDS_MAILTO_COMMAND_TOO_LONG_ERROR"); }
        }
    }
}
