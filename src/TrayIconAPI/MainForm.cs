using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using SimpleJSON;

namespace TrayIconAPI
{
    /// <summary>
    /// The hidden form behind the tray icon, which shows the state of the services and starts them.
    /// </summary>
    public class MainForm : Form
    {
        private static JSONNode m_Language;
        private Connector m_Conn = new Connector();
        private SrvService m_Service;
        private NotifyIcon m_Icon = new NotifyIcon();
        private MenuItem m_Start;
        private Timer m_Timer = new Timer { Interval = 2000 };
        public MainForm()
        {
            m_Service = new SrvService(m_Conn);
            m_Start = new MenuItem(Translate("TRAY_START_SERVICES"), delegate { m_Service.ServiceStart(this); });
            MenuItem exit = new MenuItem(Translate("TRAY_EXIT"), delegate
            {
                m_Icon.Visible = false;
                Application.Exit();
            });
            m_Icon.ContextMenu = new ContextMenu(new MenuItem[] { m_Start, exit });
            m_Icon.Icon = SystemIcons.Application;
            m_Icon.Visible = true;
            m_Timer.Tick += delegate { UpdateState(); };
            m_Timer.Start();
            UpdateState();
        }
        /// <summary>
        /// Hides the form once shown, which Mono's timers wait for: only the tray icon shows.
        /// </summary>
        protected override void SetVisibleCore(bool value)
        {
            base.SetVisibleCore(value);
            if (value) Hide();
        }
        private void UpdateState()
        {
            if (SrvService.Processing) return;
            int port;
            if (!m_Conn.IsConnected() && int.TryParse(Config.GetIniValue(Config.SettingsFile, "Guard", "GuardPort"), out port))
                m_Conn.Connect(port);
            bool installed = m_Service.IsInstalled();
            bool running = m_Service.ServiceRunning();
            string state = running ? "TRAY_RUNNING" : !installed ? "TRAY_NOT_INSTALLED" : m_Service.ServiceStopped() ? "TRAY_STOPPED" : "TRAY_PARTLY_RUNNING";
            m_Icon.Text = Config.ApplicationName + ": " + Translate(state);
            m_Start.Enabled = installed && !running;
        }
        /// <summary>
        /// Keeps the language of the user's UI culture from languages.json beside the program, else
        /// English.
        /// </summary>
        public static void LoadLanguages()
        {
            JSONNode all = JSON.Parse(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "languages.json")));
            m_Language = all[CultureInfo.CurrentUICulture.TwoLetterISOLanguageName] ?? all["en"];
        }
        /// <summary>
        /// The text of key in the loaded language, or the key itself where the language lacks it.
        /// </summary>
        public static string Translate(string key)
        {
            JSONNode text = m_Language == null ? null : m_Language[key];
            return text == null ? key : text.Value;
        }
    }
}
