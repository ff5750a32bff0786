/*
 * Tests the tray against a throwaway folder of service status files, and tests the JSON parser and
 * the language lookup. Tests run one at a time because they share that folder, service 0's status
 * file and process-wide environment variables.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using SimpleJSON;
using TrayIconAPI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public class TrayTests
    {
        /// <summary>
        /// A new GUID each run keeps this folder apart from those of earlier runs.
        /// </summary>
        private static readonly string m_Services = Path.Combine(Path.GetTempPath(), "tray tests " + Guid.NewGuid());
        /// <summary>
        /// The quoted full path of tray.exe followed by /port; each test appends the port and the
        /// settings file.
        /// </summary>
        private static readonly string m_Tray = "\"" + Path.GetFullPath("tray.exe") + "\" /port ";
        static TrayTests()
        {
            Directory.CreateDirectory(m_Services);
            // ServiceController reads status files from SERVICES_DIR, so this must be set before
            // any test asks about a service.
            Environment.SetEnvironmentVariable("SERVICES_DIR", m_Services);
            Environment.SetEnvironmentVariable("PATH", Path.GetFullPath("../../../../stubs") + ":" + Environment.GetEnvironmentVariable("PATH"));
        }
        private static string Service0(string status = null)
        {
            string file = Path.Combine(m_Services, Config.ServiceNames[0]);
            if (status != null) File.WriteAllText(file, status);
            return File.ReadAllText(file).Trim();
        }
        [Fact]
        public void PortWritesTheSettingBetweenStopAndStart()
        {
            Service0("Stopped");
            string file = m_Services + "/my settings.ini";
            // The section and key differ in case from Guard and GuardPort, and [Other] has its own
            // GuardPort. Only the guard line may change: it becomes GuardPort=8080 and stays
            // between Name and Extra.
            File.WriteAllText(file, "[Other]\nGuardPort=1\n[guard]\nName=x\nguardPort=5\nExtra=2\n");
            Assert.Equal(0, SrvService.RunProcess("mono", m_Tray + "8080 \"" + file + "\"", false, null));
            Assert.Equal("[Other]\nGuardPort=1\n[guard]\nName=x\nGuardPort=8080\nExtra=2\n", File.ReadAllText(file));
            Assert.Equal("Running", Service0());
        }
        [Theory]
        [InlineData("8080")]
        [InlineData("abc x.ini")]
        [InlineData("70000 x.ini")]
        [InlineData("-1 x.ini")]
        [InlineData("8080 missing/x.ini")]
        public void PortRejectsBadInput(string arguments)
        {
            Service0("Stopped");
            // Each case expects 1: no settings file, a port that isn't a number, one above 65535,
            // a negative one, or a file in a missing folder. Only the missing-folder case expects
            // service 0 running afterwards.
            Assert.Equal(1, SrvService.RunProcess("mono", m_Tray + arguments, false, null));
            Assert.Equal(arguments.Contains("missing") ? "Running" : "Stopped", Service0());
        }
        [Fact]
        public void IniKeysAreAddedWhereMissing()
        {
            string file = m_Services + ".ini";
            // The file doesn't exist yet, so the first call appends [Tail] and a=1. The second
            // call matches [Tail] without case and inserts b=2 right after a=1.
            Assert.True(Config.SetIniValue(file, "Tail", "a", "1") && Config.SetIniValue(file, "tail", "b", "2"));
            Assert.Equal("[Tail]\na=1\nb=2\n", File.ReadAllText(file));
            Assert.Null(Config.GetIniValue(file, "Guard", "a"));
        }
        [Fact]
        public void ServicesNotAllInstalledAreStopped()
        {
            File.Delete(Path.Combine(m_Services, Config.ServiceNames[1]));
            SrvService service = new SrvService(new Connector());
            Assert.False(service.IsInstalled());
            Assert.False(service.ServiceRunning());
            Assert.True(service.ServiceStopped());
        }
        [Fact]
        public void ConnectionStandsForService0()
        {
            Service0("Stopped");
            File.WriteAllText(Path.Combine(m_Services, Config.ServiceNames[1]), "Running");
            Connector connector = new Connector();
            SrvService service = new SrvService(connector);
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            Assert.False(service.ServiceRunning());
            connector.Connect(port);
            // Service 0's file says Stopped, yet with the connection open ServiceRunning() is
            // expected true while ServiceRunning(0) stays false.
            Assert.True(service.ServiceRunning() && !service.ServiceRunning(0) && !service.ServiceStopped());
            listener.AcceptTcpClient().Close();
            listener.Stop();
            Thread.Sleep(200);
            Assert.False(connector.IsConnected());
            connector.Connect(port);
            // The listener has stopped, so Connect swallows the SocketException and leaves a
            // client that isn't connected.
            Assert.False(connector.IsConnected());
        }
        [Fact]
        public void ServiceStartRunsNetStart()
        {
            Service0("Stopped");
            new SrvService(new Connector()).ServiceStart(null);
            Assert.Equal("Running", Service0());
            // Expects 2 from net start nothing and 1 from a program that can't start. No form may
            // stay open afterwards, so the progress window must close again.
            Assert.Equal(2, SrvService.RunProcess("net", "start nothing", false, null));
            Assert.Equal(1, SrvService.RunProcess("no-such-program", "", false, "TRAY_STARTING_SERVICES"));
            Assert.Empty(Application.OpenForms);
        }
    }
    public class JsonTests
    {
        [Fact]
        public void ParseReadsNestedValues()
        {
            JSONNode node = JSON.Parse(" {\"a\": {\"l\": [1, [true], {}], \"s\": \"\\\"\\\\\\/\\b\\f\\n\\r\\t\\u00e9\"},\n\"n\": -1.5e3, \"z\": null} ");
            Assert.Equal("\"\\/\b\f\n\r\t\u00e9", node["a"]["s"].Value);
            Assert.Equal("-1.5e3 null", node["n"].Value + " " + node["z"].Value);
            Assert.Null(node["s"]);
        }
        [Theory]
        [InlineData("")]
        [InlineData("{\"a\":1")]
        [InlineData("\"abc")]
        [InlineData("{\"a\" 1}")]
        [InlineData("[1 2]")]
        [InlineData("[1,]")]
        [InlineData("tru")]
        [InlineData("01")]
        [InlineData("\"\\x\"")]
        [InlineData("{} x")]
        public void ParseRejectsWhatIsNotJson(string text)
        {
            // Empty text and [1,] have no value, and "abc, tru and \x match no token. {"a" 1}
            // lacks ':', and [1 2] and {"a":1 lack ',' or a closing mark. 01 and {} x leave text
            // after one value.
            Assert.Throws<FormatException>(() => JSON.Parse(text));
        }
        [Fact]
        public void LanguagesGiveTheTextOfAKey()
        {
            MainForm.LoadLanguages();
            // A key that the language lacks comes back as itself.
            Assert.Equal("Starting the services...", MainForm.Translate("TRAY_STARTING_SERVICES"));
            Assert.Equal("NO_KEY", MainForm.Translate("NO_KEY"));
        }
    }
}
