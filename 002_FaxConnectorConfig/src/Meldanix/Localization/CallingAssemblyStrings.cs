using System;
using System.Collections;
using System.Resources;
using System.Reflection;

namespace Meldanix.Localization
{
    internal class CallingAssemblyStrings
    {
        private static Hashtable _resourceManagers = new Hashtable();

        private static string _endOfResourceFileName = ".Properties.Resources.resources";

        /// <summary>
        /// Returns null when the key, the resource file or the lookup itself fails.
        /// </summary>
        public static string GetString(string key, Assembly callingAssembly)
        {
            string str = null;

            try
            {
                ResourceManager resourceManager = getResourceManager(callingAssembly);
                if (resourceManager != null)
                {
                    str = resourceManager.GetString(key);
                }
            }
            catch
            {
            }

            return str;
        }

        private static ResourceManager getResourceManager(Assembly callingAssembly)
        {
            ResourceManager resourceManager = null;

            try
            {
                if (!_resourceManagers.ContainsKey(callingAssembly))
                {
                    string[] names = callingAssembly.GetManifestResourceNames();
                    for (int i = names.Length - 1; i >= 0; i--)
                    {
                        if (names[i].EndsWith(_endOfResourceFileName))
                        {
                            // ".resources" is 10 characters, so cutting them turns
                            // "App.Properties.Resources.resources" into
                            // "App.Properties.Resources", the base name ResourceManager expects.
                            string baseName = names[i].Substring(0, names[i].Length - 10);
                            resourceManager = new ResourceManager(baseName, callingAssembly);
                            break;
                        }
                    }

                    // A null manager is cached as well, so an assembly without a Resources file is
                    // scanned only once and its lookups return null afterwards.
                    _resourceManagers.Add(callingAssembly, resourceManager);
                }
                else
                {
                    resourceManager = _resourceManagers[callingAssembly] as ResourceManager;
                }
            }
            catch
            {
            }

            return resourceManager;
        }
    }
}
