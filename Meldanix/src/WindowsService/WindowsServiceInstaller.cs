/*
 * Registers the fax connector as an automatically started Windows service that runs as
 * LocalSystem, with its own event log and source. SERVICENAME and LOGNAME must equal the names the
 * service sets in its constructor. The process, service and event log installers are added in that
 * order. Any failure while building them is swallowed after the event log installer is disposed.
 */
using System.Linq;
using System.ComponentModel;
using System.Configuration.Install;
using System.ServiceProcess;
using System.Diagnostics;

namespace WindowsService
{
    [RunInstaller(true)]
    public class WindowsServiceInstaller : Installer
    {
        public const string SERVICENAME = "Meldanix Fax Connector Service";
        public const string LOGNAME = "Meldanix Fax Connector";
        public WindowsServiceInstaller()
        {
            EventLogInstaller eventLogInstaller = null;
            try
            {
                ServiceProcessInstaller serviceProcessInstaller = new ServiceProcessInstaller();
                ServiceInstaller serviceInstaller = new ServiceInstaller();

                // ServiceProcessInstaller configuration  
                serviceProcessInstaller.Account = ServiceAccount.LocalSystem;
                serviceProcessInstaller.Username = null;
                serviceProcessInstaller.Password = null;


                // ServiceInstaller configurations  
                serviceInstaller.DisplayName = SERVICENAME;
                serviceInstaller.StartType = ServiceStartMode.Automatic;
                serviceInstaller.Description = "Provides automatic import of faxes from a Fax server into a Meldanix Document Management System using configured rules.";
                //... must match ServiceBase.ServiceName property  
                serviceInstaller.ServiceName = SERVICENAME;
                // Removes the installers the ServiceInstaller carries by default, including its
                // Application-log event source installer, so the source is registered only under
                // the custom log below.
                serviceInstaller.Installers.Clear();
                // Event log installer  
                eventLogInstaller = new EventLogInstaller();
                eventLogInstaller.Log = LOGNAME;
                eventLogInstaller.Source = SERVICENAME;

                // Add the ServiceProcessInstaller instance to the Windows services collection of installers:  
                this.Installers.Add(serviceProcessInstaller);
                this.Installers.Add(serviceInstaller);
                this.Installers.Add(eventLogInstaller);
            }
            catch
            {
                if (eventLogInstaller != null)
                    eventLogInstaller.Dispose();
            }
        }
    }
}
