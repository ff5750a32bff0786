// Stands in for the Windows service manager: an installed service is a file named after it in the
// folder named by SERVICES_DIR (else "services" in the temp folder), holding its status word.
using System.ComponentModel;
using System.IO;
using System.Linq;

namespace System.ServiceProcess
{
    public enum ServiceControllerStatus
    {
        Stopped = 1,
        StartPending = 2,
        Running = 4
    }
    public class ServiceController : Component
    {
        private ServiceControllerStatus? m_Status;
        public ServiceController(string name)
        {
            ServiceName = name;
        }
        public string ServiceName { get; private set; }
        public ServiceControllerStatus Status
        {
            get
            {
                if (m_Status == null)
                    m_Status = (ServiceControllerStatus)Enum.Parse(typeof(ServiceControllerStatus), File.ReadAllText(Path.Combine(Folder(), ServiceName)));
                return m_Status.Value;
            }
        }
        public void Refresh()
        {
            m_Status = null;
        }
        public static ServiceController[] GetServices()
        {
            if (!Directory.Exists(Folder())) return new ServiceController[0];
            return Directory.GetFiles(Folder()).Select(f => new ServiceController(Path.GetFileName(f))).ToArray();
        }
        private static string Folder()
        {
            return Environment.GetEnvironmentVariable("SERVICES_DIR") ?? Path.Combine(Path.GetTempPath(), "services");
        }
    }
}
