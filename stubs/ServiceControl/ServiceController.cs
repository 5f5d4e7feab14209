// Stand-in for System.ServiceProcess.ServiceController, which Mono leaves unimplemented. It is
// compiled into the service only when not building on Windows; inside the FaxConnectorSvc
// namespace it takes precedence over the framework type. The service asks it to pause and
// continue itself: the request goes to its host, mono-service, as SIGUSR1 (pause) or SIGUSR2
// (continue) sent to the own process, and mono-service calls OnPause or OnContinue.
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.ServiceProcess;

namespace FaxConnectorSvc
{
    public class ServiceController
    {
        private const int SIGUSR1 = 10;
        private const int SIGUSR2 = 12;

        public ServiceController(string name)
        {
            Status = ServiceControllerStatus.Running;
        }

        /// <summary>
        /// The status this controller last set; a service under mono-service starts running.
        /// </summary>
        public ServiceControllerStatus Status { get; private set; }

        public void Refresh()
        {
        }

        public void Pause()
        {
            Status = ServiceControllerStatus.Paused;
            kill(Process.GetCurrentProcess().Id, SIGUSR1);
        }

        public void Continue()
        {
            Status = ServiceControllerStatus.Running;
            kill(Process.GetCurrentProcess().Id, SIGUSR2);
        }

        [DllImport("libc")]
        private static extern int kill(int pid, int signal);
    }
}
