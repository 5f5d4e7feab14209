/*
 * Runs as a Windows service when started with no arguments, and otherwise installs or uninstalls
 * itself by passing its own assembly file to AssemblyInstaller. Main looks only at the first
 * argument, and install or uninstall failures are shown in a message box instead of being thrown.
 */
using System;
using System.Windows.Forms;
using System.Configuration.Install;
using System.Reflection;
using System.ServiceProcess;

namespace FaxConnectorSvc
{
    static class Program
    {
        /// <summary>
        /// The name of the service
        /// </summary>
        public const string SERVICENAME = "Meldanix Fax Connector Service";

        /// <summary>
        /// The name of the events log
        /// </summary>
        public const string LOGNAME = "Meldanix Fax Connector";

        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main(string[] args)
        {
            // With no arguments the process runs as a service, and any argument switches it to
            // setup mode.
            if (args.Length > 0)
            {
                // ToLower makes the match case-insensitive, so "/INSTALL" and "/Install" both
                // install. Arguments after the first are ignored.
                switch (args[0].ToLower())
                {
                    case "/install":
                    case "/i":
                    case "/register":
                    case "/service":
                        ServiceInstall();
                        break;

                    case "/uninstall":
                    case "/u":
                    case "/unregister":
                        ServiceUninstall();
                        break;
                    // An unrecognised first argument only shows the usage text, and nothing is
                    // installed or removed.
                    default:
                        MessageBox.Show("options: /install, /uninstall");
                        break;
                }
            }
            else
            {
                ServiceBase[] ServicesToRun;
                ServicesToRun = new ServiceBase[] 
                { 
                    new FaxConnectorSvc() 
                };
                // Run blocks for the life of the service and returns once it has stopped.
                ServiceBase.Run(ServicesToRun);
            }
        }

        #region Service Methods

        /// <summary>
        /// Installs the service
        /// </summary>
        private static void ServiceInstall()
        {
            try
            {
                // AssemblyInstaller runs the installer classes found in this executable. The
                // single empty command-line string passes no installer options.
                using (AssemblyInstaller installer = new AssemblyInstaller(Assembly.GetExecutingAssembly().Location, new string[] { "" }))
                {
                    installer.Install(null);
                }
            }
            catch (Exception ex)
            {
                string msg = ex.Message;
                // The inner message is appended after a blank line so that a wrapped cause is
                // shown too. Deeper inner exceptions are not included.
                if (ex.InnerException != null)
                {
                    msg += ("\n\n" + ex.InnerException.Message);
                }
                MessageBox.Show(msg);
            }
        }

        /// <summary>
        /// Uninstalls the service
        /// </summary>
        private static void ServiceUninstall()
        {
            try
            {
                using (AssemblyInstaller installer = new AssemblyInstaller(Assembly.GetExecutingAssembly().Location, new string[] { "" }))
                {
                    // Uninstall uses the same assembly path, so it removes what the installer
                    // classes in this executable registered.
                    installer.Uninstall(null);
                }
            }
            catch (Exception ex)
            {
                string msg = ex.Message;
                if (ex.InnerException != null)
                {
                    msg += ("\n\n" + ex.InnerException.Message);
                }
                MessageBox.Show(msg);
            }
        }

        #endregion
    }
}
