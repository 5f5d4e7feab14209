/*
 * Keeps the service configuration as one raw string, loaded once from config.xml in the entry
 * assembly's directory. The static constructor sets Loaded and leaves the string null when the
 * file is missing or unreadable. Callers replace the string through Configuration and then call
 * Save, so the file changes only on an explicit save.
 */
using System;
using System.IO;
using System.Reflection;

namespace FaxConnectorSvc
{
    static class LocalConfiguration
    {
        #region Static Fields

        static string configPath;
        static string _configString;

        #endregion

        #region Static Constructor

        static LocalConfiguration()
        {
            string assemblyPath = Assembly.GetEntryAssembly().Location;
            configPath = String.Format("{0}\\config.xml", Path.GetDirectoryName(assemblyPath));
            
            _configString = null;
            if(File.Exists(configPath) == true)
            {
                try
                {
                    using (TextReader rdr = new StreamReader(configPath))
                    {
                        _configString = rdr.ReadToEnd();
                        Loaded = true;

                        rdr.Close();
                    }
                }
                catch
                {
                    Loaded = false;
                }

            }
            else
            {
                Loaded = false;
            }
        }

        #endregion

        #region Public Properties

        public static bool Loaded { get; private set; }

        public static string Configuration
        {
            get
            {
                return _configString;
            }
            set
            {
                _configString = value;
            }
        }
        #endregion

        #region Public Methods

        public static void Save()
        {
            // FileMode.Create creates the file or truncates an existing one, so a shorter
            // configuration leaves no old bytes behind.
            using(FileStream fs = new FileStream(configPath,FileMode.Create, FileAccess.Write))
            {
                using (StreamWriter wtr = new StreamWriter(fs))
                {
                    wtr.Write(_configString);
                    wtr.Close();
                }
            }
        }

        #endregion
    }
}
