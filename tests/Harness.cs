/*
 * Test support that runs MainForm on the test thread and inspects it by control name. Harness
 * gives each test a fresh temporary working folder with a devices subfolder, where each device is
 * a file holding its pin levels as an integer. It also runs the message loop while polling
 * conditions. Client is a TCP peer of the form's server that collects received text on a
 * background thread. A test creates a Harness, calls Start and, as needed, StartServer and
 * Client.Connect, then disposes both.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using CalviTec;
using Xunit;

namespace Parallel.Tests
{
    /// <summary>
    /// Starts MainForm as Program does, in a folder of its own, with a device folder for the stand-in driver.
    /// </summary>
    public class Harness : IDisposable
    {
        /// <summary>
        /// A GUID-based name keeps test runs from sharing files.
        /// </summary>
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "parallel-test-" + Guid.NewGuid().ToString("N"));
        public readonly string Devices;
        public MainForm Form;

        // TCPServer keeps its settings beside the program, not in the working folder
        static readonly string ServerSetting = Application.StartupPath + @"\setting\setting_server.txt";

        public Harness()
        {
            Devices = Path.Combine(Folder, "devices");
            Directory.CreateDirectory(Devices);
            // Relative paths now resolve inside this test's own folder.
            Environment.CurrentDirectory = Folder;
            // Points FTD2XX_DEVICES at the folder whose files AddDevice writes, which are the
            // devices the tests expect a scan to find.
            Environment.SetEnvironmentVariable("FTD2XX_DEVICES", Devices);
            // The server setting file lies outside Folder and is not removed with it. Deleting it
            // keeps each test from seeing settings saved by an earlier one.
            File.Delete(ServerSetting);
        }

        public MainForm Start()
        {
            Form = new MainForm();
            Form.Show();
            // Runs the message loop until the form reports it is visible, so the test continues
            // against a shown window.
            Pump(() => Form.Visible);
            return Form;
        }

        /// <summary>Closes the window as its user does; its parts save their settings.</summary>
        public void Close()
        {
            Form.Close();
            Form.Dispose();
            // Lets messages queued by the closing run before the reference is dropped.
            Application.DoEvents();
            Form = null;
        }

        public T Find<T>(string name) where T : Control
        {
            return Part<T>(Form, name);
        }

        public string Messages
        {
            get { return Find<TextBox>("textBoxMessage").Text; }
        }

        /// <summary>
        /// Checks done between rounds of DoEvents, with a 10 ms sleep each round, and returns false
        /// once the deadline passes (5000 ms by default). After success, one more DoEvents runs
        /// whatever the last step queued.
        /// </summary>
        public static bool Pump(Func<bool> done, int milliseconds = 5000)
        {
            DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
            while (!done())
            {
                if (DateTime.Now > end) return false;
                Application.DoEvents();
                Thread.Sleep(10);
            }
            Application.DoEvents();
            return true;
        }

        public static int FreePort()
        {
            // Port 0 lets the system pick a free port, which is read back and then released for
            // the caller to use.
            TcpListener l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        /// <summary>Ticks "localhostで利用", sets the port and clicks 開始.</summary>
        public int StartServer()
        {
            int port = FreePort();
            Find<CheckBox>("checkBoxLocalHost").Checked = true;
            Find<NumericUpDown>("numericUpDownPort").Value = port;
            Find<Button>("buttonServerStart").PerformClick();
            Assert.True(Pump(() => Messages.Contains("サーバーを開始しました．(IP:127.0.0.1, Port:" + port + ")")), Messages);
            return port;
        }

        public void AddDevice(string serial, int levels)
        {
            // The level is stored as decimal text; for example, 251 is 255 with bit 2 cleared.
            File.WriteAllText(Path.Combine(Devices, serial), levels.ToString());
        }

        public int Levels(string serial)
        {
            return int.Parse(File.ReadAllText(Path.Combine(Devices, serial)));
        }

        public CalviTec.Devices.Parallel.Control.Base[] DevicePanels()
        {
            // Only children of the control named panel that are device panels count; other
            // controls are ignored.
            return Find<Control>("panel").Controls.OfType<CalviTec.Devices.Parallel.Control.Base>().ToArray();
        }

        public CalviTec.Devices.Parallel.Control.Base DevicePanel(string serial)
        {
            // Single throws if no panel or more than one panel shows the serial number, so each
            // call also checks that the device appears exactly once.
            return DevicePanels().Single(p => p.SerialNumber == serial);
        }

        public static T Part<T>(Control panel, string name) where T : Control
        {
            // Searches nested children too. Indexing [0] throws when no control has the name.
            return (T)panel.Controls.Find(name, true)[0];
        }

        public void Dispose()
        {
            if (Form != null) Close();
            File.Delete(ServerSetting);
            // Moves the working folder elsewhere first so Folder is no longer current when it is
            // deleted. An IOException during the delete is ignored.
            Environment.CurrentDirectory = Path.GetTempPath();
            try { Directory.Delete(Folder, true); } catch (IOException) { }
        }
    }

    /// <summary>A TCP client of the server, collecting all it receives.</summary>
    public class Client : IDisposable
    {
        private readonly TcpClient tcp;
        private readonly StringBuilder received = new StringBuilder();
        public volatile bool Closed;

        public Client(int port)
        {
            tcp = new TcpClient("127.0.0.1", port);
            // A background thread does not keep the test process alive once the tests end.
            new Thread(Read) { IsBackground = true }.Start();
        }

        private void Read()
        {
            byte[] buff = new byte[1024];
            try
            {
                int len;
                // The loop ends when Read returns 0 or throws. Either way Closed is then set,
                // which the tests poll to see the server drop this client.
                while ((len = tcp.GetStream().Read(buff, 0, buff.Length)) > 0)
                    lock (received) received.Append(Encoding.ASCII.GetString(buff, 0, len));
            }
            catch (Exception) { }
            Closed = true;
        }

        public string Received
        {
            // Locked with the reader thread so a partly appended chunk is never returned.
            get { lock (received) return received.ToString(); }
        }

        public void Send(string text)
        {
            // ASCII is used both ways, so only ASCII text round-trips unchanged.
            byte[] b = Encoding.ASCII.GetBytes(text);
            tcp.GetStream().Write(b, 0, b.Length);
        }

        /// <summary>Waits until the server has given this client its id.</summary>
        public static Client Connect(Harness h, int port)
        {
            // The wait on GetClient(1) only fits a client that is the first one the server
            // accepted since it started.
            TCPServer server = h.Find<TCPServer>("tcpServer1");
            Client c = new Client(port);
            Assert.True(Harness.Pump(() => server.GetClient(1) != null));
            return c;
        }

        public void Dispose()
        {
            tcp.Close();
        }
    }
}
