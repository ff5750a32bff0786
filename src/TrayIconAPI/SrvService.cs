/*
 * Controls the Windows services listed in Config.ServiceNames. The constructor builds one
 * ServiceController per name in the same order, so the indices passed to ServiceRunning match
 * Config.ServiceNames. Each status check first calls IsInstalled and then refreshes a controller
 * before reading its Status. Index 0 is handled differently: it is the service started by "net
 * start", it is skipped by ServiceRunning while the connector is connected, and ServiceStopped
 * never checks it. RunProcess runs external commands, optionally elevated and behind a progress
 * window, and pumps UI messages while it waits.
 */
using System;
using System.Diagnostics;
using System.ServiceProcess;
using System.Security.Principal;
using System.Windows.Forms;

namespace TrayIconAPI
{
    public class SrvService
    {
        private ServiceController[] m_Scs;
        private Connector m_Conn;
        /// <summary>
        /// True only while RunProcess is in its message-pumping wait loop.
        /// </summary>
        public static bool Processing;
        public SrvService(Connector conn)
        {
            try
            {
                m_Conn = conn;
                m_Scs = new ServiceController[Config.ServiceNames.Length];
                for (int i = 0; i < Config.ServiceNames.Length; i++)
                {
                    m_Scs[i] = new ServiceController(Config.ServiceNames[i]);
                }
            }
            catch
            {
                // If creating any controller throws, m_Scs is left null instead of partly filled.
                m_Scs = null;
            }
        }
        public static bool IsAdministrator()
        {
            WindowsIdentity identity = WindowsIdentity.GetCurrent();
            if (identity != null)
            {
                WindowsPrincipal principal = new WindowsPrincipal(identity);
                return principal.IsInRole(WindowsBuiltInRole.Administrator);
            }
            return false;
        }
        /// <summary>
        /// Returns the process exit code, or 1 when starting or waiting throws, so 1 also means
        /// failure.
        /// </summary>
        public static int RunProcess(string path, string arguments, bool as_admin,
                                     string wait_text, Form parent = null, bool do_events = false)
        {
            Process process = new Process();
            try
            {
                if (wait_text != null)
                    Progress.ShowProgress(wait_text, parent);
                process.StartInfo.FileName = path;
                process.StartInfo.Arguments = arguments;
                process.StartInfo.CreateNoWindow = true;
                // Shell execution is needed for the "runas" verb to request elevation.
                process.StartInfo.UseShellExecute = true;
                process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                // Elevation is requested only if the current user is not already an administrator.
                if (as_admin && !IsAdministrator()) process.StartInfo.Verb = "runas";
                process.Start();
                if (wait_text != null || do_events)
                {
                    Processing = true;
                    // Waits in 30 ms steps and processes UI messages in between, so the progress
                    // window and the form stay responsive.
                    while (!process.WaitForExit(30))
                    {
                        Application.DoEvents();
                    }
                    Processing = false;
                }
                else
                    process.WaitForExit();
                return process.ExitCode;
            }
            catch { }
            finally { if (wait_text != null) Progress.HideProgress(); process.Close(); }
            return 1;
        }
        /// <summary>
        /// Returns true only if every configured name appears among the installed services; for
        /// example, names {A, B} with only A installed gives found {true, false} and the result is
        /// false. Each controller returned by GetServices is disposed.
        /// </summary>
        public bool IsInstalled()
        {
            ServiceController[] controllers = ServiceController.GetServices();
            bool[] found = new bool[Config.ServiceNames.Length];
            foreach (ServiceController sc in controllers)
            {
                for (int j = 0; j < Config.ServiceNames.Length; j++)
                {
                    if (sc.ServiceName.Equals(Config.ServiceNames[j]))
                    {
                        found[j] = true;
                    }
                }
                sc.Dispose();
            }
            for (int k = 0; k < Config.ServiceNames.Length; k++)
            {
                if (!found[k]) return false;
            }
            return true;
        }
        /// <summary>
        /// With no indices it checks every controller, skipping index 0 while m_Conn reports a
        /// connection; with indices it checks exactly those, with no skip. StartPending counts as
        /// running, and a missing service makes the result false.
        /// </summary>
        public bool ServiceRunning(params int[] services)
        {
            if (IsInstalled())
            {
                if (services == null || services.Length == 0)
                {
                    for (int i = 0; i < m_Scs.Length; i++)
                    {
                        if (i == 0 && m_Conn.IsConnected()) continue;
                        m_Scs[i].Refresh();
                        ServiceControllerStatus scs = m_Scs[i].Status;
                        if (scs != ServiceControllerStatus.Running && scs != ServiceControllerStatus.StartPending) return false;
                    }
                }
                else
                {
                    for (int i = 0; i < services.Length; i++)
                    {
                        m_Scs[services[i]].Refresh();
                        ServiceControllerStatus scs = m_Scs[services[i]].Status;
                        if (scs != ServiceControllerStatus.Running && scs != ServiceControllerStatus.StartPending) return false;
                    }
                }
                return true;
            }
            return false;
        }
        /// <summary>
        /// Reports true when the services are not installed. Otherwise every service except index 0
        /// must be exactly Stopped.
        /// </summary>
        public bool ServiceStopped()
        {
            if (IsInstalled())
            {
                for (int i = 0; i < m_Scs.Length; i++)
                {
                    if (i == 0) continue;
                    m_Scs[i].Refresh();
                    if (m_Scs[i].Status != ServiceControllerStatus.Stopped) return false;
                }
                return true;
            }
            return true;
        }
        public void ServiceStart(Form parent)
        {
            try
            {
                // Starts only the first configured service, elevated, while showing the progress
                // text key; a nonzero exit code shows the translated failure message.
                if (RunProcess("net", "start " + Config.ServiceNames[0], true, "TRAY_STARTING_SERVICES", parent) != 0)
                    MessageBox.Show(MainForm.Translate("TRAY_START_FAILED"), Config.ApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
            catch (InvalidOperationException ex)
            {
                MessageBox.Show(ex.Message, Config.ApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }
    }
}
