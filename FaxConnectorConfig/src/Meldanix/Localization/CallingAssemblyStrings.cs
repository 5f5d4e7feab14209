/*
 * Looks up localized strings in the embedded Properties resources of whichever assembly asks,
 * falling back to the key itself. Strings captures the calling assembly and passes it to
 * CallingAssemblyStrings, which builds one ResourceManager per assembly on first use, caches it,
 * and returns null on any failure so callers can substitute the key.
 */
using System;
using System.Collections;
using System.Resources;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Security;

namespace Meldanix.Localization
{
    internal class CallingAssemblyStrings
    {
        /// <summary>
        /// Maps each assembly to its ResourceManager; a null entry is cached too, so an assembly
        /// without a matching resource is scanned only once.
        /// </summary>
        private static Hashtable _resourceManagers = new Hashtable();

        private static string _endOfResourceFileName = ".Properties.Resources.resources";

        public static string GetString(string key, Assembly callingAssembly)
        {
            string str = null;

            // Any exception during lookup, such as a missing resource set, is swallowed and yields
            // null.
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
                    // Scans from the last manifest name backward, so the last matching name wins.
                    for (int i = names.Length - 1; i >= 0; i--)
                    {
                        if (names[i].EndsWith(_endOfResourceFileName))
                        {
                            // Drops the 10-character ".resources" suffix, turning
                            // "App.Properties.Resources.resources" into the base name
                            // "App.Properties.Resources".
                            string baseName = names[i].Substring(0, names[i].Length - 10);
                            resourceManager = new ResourceManager(baseName, callingAssembly);
                            break;
                        }
                    }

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

    /// <summary>
    /// The strings of the calling assembly's Properties/Resources; a key with no string comes
    /// back as it is.
    /// </summary>
    public static class Strings
    {
        public enum StringEscapeType
        {
            XML
        }

        /// <summary>
        /// NoInlining keeps this frame distinct, so GetCallingAssembly reports the assembly that
        /// called GetString rather than one further up the stack.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetString(string key)
        {
            return CallingAssemblyStrings.GetString(key, Assembly.GetCallingAssembly()) ?? key;
        }

        /// <summary>
        /// The string formatted with the arguments.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetString(string key, params object[] args)
        {
            // A format string with bad placeholders throws here, because string.Format sits
            // outside any try.
            return string.Format(CallingAssemblyStrings.GetString(key, Assembly.GetCallingAssembly()) ?? key, args);
        }

        /// <summary>
        /// The string from the given assembly, escaped for XML.
        /// </summary>
        public static string GetString(string key, Assembly assembly, StringEscapeType escapeType)
        {
            string str = CallingAssemblyStrings.GetString(key, assembly) ?? key;
            // SecurityElement.Escape replaces <, >, &, " and ' with XML entities.
            return escapeType == StringEscapeType.XML ? SecurityElement.Escape(str) : str;
        }
    }
}
