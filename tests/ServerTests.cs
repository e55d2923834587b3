/*
 * Checks the form's TCP server through its controls, its message box and real socket clients. The
 * cases are startup layout, line splitting and joining with chosen delimiters, the limit of ten
 * held clients, failure on a port already taken, saved settings with auto start, and printing from
 * another thread. Each test builds a Harness, starts the form and waits with Harness.Pump, because
 * server work and messages arrive asynchronously.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using CalviTec;
using Xunit;

namespace Parallel.Tests
{
    public class ServerTests
    {
        [Fact]
        public void J1_StartShowsServerMessageAndParallelPanels()
        {
            using (Harness h = new Harness())
            {
                MainForm form = h.Start();

                Assert.Equal("ParallelServer", form.Text);
                Assert.IsType<TCPServer>(h.Find<Control>("tcpServer1"));
                Assert.IsType<CalviTec.Message>(h.Find<Control>("message1"));
                Assert.IsType<CalviTec.Devices.Parallel.Control.Panel>(h.Find<Control>("panel"));
                Assert.True(h.Find<Button>("buttonScan").Visible);
            }
        }

        [Fact]
        public void J2_ServerSplitsLinesJoinsWritesAndStops()
        {
            using (Harness h = new Harness())
            {
                h.Start();
                TCPServer server = h.Find<TCPServer>("tcpServer1");
                List<string[]> read = new List<string[]>();
                // Locked because the poll below reads the same list. Events without Args are
                // skipped.
                server.AddReadHandler((s, e) => { if (e.Args != null) lock (read) read.Add(e.Args); });
                h.Find<ComboBox>("comboBoxDelimiterItem").SelectedIndex = 1;   // \t
                h.Find<ComboBox>("comboBoxDelimiterLine").SelectedIndex = 2;   // \n
                h.Find<CheckBox>("checkBoxDebug").Checked = true;
                int port = h.StartServer();
                // The start button stays disabled while the server runs.
                Assert.False(h.Find<Button>("buttonServerStart").Enabled);

                using (Client c = Client.Connect(h, port))
                {
                    Assert.True(Harness.Pump(() => h.Messages.Contains("クライアント(1)が接続しました．")), h.Messages);
                    // a line may come in pieces; each whole line is split by the item delimiter
                    c.Send("a\tb\nc\t");
                    c.Send("d\n");
                    // The two pieces make two lines: a\tb, and c\td joined from c\t and d.
                    Assert.True(Harness.Pump(() => { lock (read) return read.Count == 2; }));
                    Assert.Equal(new[] { "a", "b" }, read[0]);
                    Assert.Equal(new[] { "c", "d" }, read[1]);

                    // Writing joins the items with the tab and ends the line with \n, giving
                    // x\ty\n.
                    server.OnServerWriteEvent(this, new ServerEventArgs(new[] { "x", "y" }));
                    Assert.True(Harness.Pump(() => c.Received == "x\ty\n"), c.Received);

                    h.Find<Button>("buttonServerStop").PerformClick();
                    // Stopping must close the client's socket and log both the stop and the
                    // disconnect.
                    Assert.True(Harness.Pump(() => c.Closed && h.Messages.Contains("サーバーを停止しました．")
                                                   && h.Messages.Contains("クライアント(1)が切断しました．")), h.Messages);
                    Assert.True(h.Find<Button>("buttonServerStart").Enabled);
                }
            }
        }

        [Fact]
        public void J2_ClientPastTheTenHeldAndAllOnStopAreClosed()
        {
            using (Harness h = new Harness())
            {
                h.Start();
                int port = h.StartServer();
                TCPServer server = h.Find<TCPServer>("tcpServer1");
                List<Client> held = new List<Client>();
                try
                {
                    // Adds clients one at a time and waits for each id from 1 to 10, so the ids
                    // follow connection order.
                    for (int i = 1; i <= 10; i++)
                    {
                        held.Add(new Client(port));
                        int id = i;
                        Assert.True(Harness.Pump(() => server.GetClient(id) != null));
                    }
                    using (Client eleventh = new Client(port))
                    {
                        // The server closes the eleventh client while the tenth stays open.
                        Assert.True(Harness.Pump(() => eleventh.Closed), "the eleventh client is left open");
                        Assert.False(held[9].Closed);
                    }

                    // 停止 closes every one of the ten
                    h.Find<Button>("buttonServerStop").PerformClick();
                    Assert.True(Harness.Pump(() => held.TrueForAll(c => c.Closed)), "clients left open after stop");
                }
                finally
                {
                    // Runs even when an assertion fails, so no socket outlives the test.
                    foreach (Client c in held) c.Dispose();
                }
            }
        }

        [Fact]
        public void J2_StartOnPortInUseReportsFailure()
        {
            using (Harness h = new Harness())
            {
                h.Start();
                // Holding a listener on the port makes the server's own start fail there.
                TcpListener taken = new TcpListener(IPAddress.Loopback, Harness.FreePort());
                taken.Start();
                try
                {
                    int port = ((IPEndPoint)taken.LocalEndpoint).Port;
                    h.Find<CheckBox>("checkBoxLocalHost").Checked = true;
                    h.Find<NumericUpDown>("numericUpDownPort").Value = port;
                    h.Find<Button>("buttonServerStart").PerformClick();

                    Assert.True(Harness.Pump(() => h.Messages.Contains("[エラー] サーバーの開始に失敗しました．(IP:127.0.0.1, Port:" + port + ")")), h.Messages);
                    // After the failure the start button is usable again and the stop button is
                    // not.
                    Assert.True(h.Find<Button>("buttonServerStart").Enabled);
                    Assert.False(h.Find<Button>("buttonServerStop").Enabled);
                }
                finally
                {
                    taken.Stop();
                }
            }
        }

        [Fact]
        public void J3_ServerSettingsComeBackAndAutoStartStartsServer()
        {
            using (Harness h = new Harness())
            {
                h.Start();
                int port = Harness.FreePort();
                h.Find<NumericUpDown>("numericUpDownPort").Value = port;
                h.Find<CheckBox>("checkBoxLocalHost").Checked = true;
                h.Find<CheckBox>("checkBoxAutoStart").Checked = true;
                h.Find<ComboBox>("comboBoxDelimiterItem").SelectedIndex = 1;
                h.Find<ComboBox>("comboBoxDelimiterLine").SelectedIndex = 3;
                // Closing saves these settings, and the next Start reads them back.
                h.Close();

                h.Start();
                Assert.Equal(port, (int)h.Find<NumericUpDown>("numericUpDownPort").Value);
                Assert.True(h.Find<CheckBox>("checkBoxLocalHost").Checked);
                Assert.True(h.Find<CheckBox>("checkBoxAutoStart").Checked);
                Assert.Equal("\\t", h.Find<ComboBox>("comboBoxDelimiterItem").Text);
                Assert.Equal("\\0", h.Find<ComboBox>("comboBoxDelimiterLine").Text);

                // started at launch, on the saved port and delimiters
                Assert.False(h.Find<Button>("buttonServerStart").Enabled);
                using (Client c = Client.Connect(h, port))
                {
                    h.Find<TCPServer>("tcpServer1").OnServerWriteEvent(this, new ServerEventArgs(new[] { "x", "y" }));
                    // The trailing \0 shows the saved line delimiter is the one in use.
                    Assert.True(Harness.Pump(() => c.Received == "x\ty\0"), c.Received);
                }
            }
        }

        [Fact]
        public void J4_MessagesFromAnyThreadErrorsMarkedDebugOnlyWhenTicked()
        {
            using (Harness h = new Harness())
            {
                MainForm form = h.Start();
                // The three calls come from a thread other than the UI thread. Join followed by
                // Pump waits for their lines to reach the box.
                Thread t = new Thread(() =>
                {
                    form.PrintMessage("メッセージ{0}", 1);
                    form.PrintError("エラー{0}", 2);
                    form.PrintDebug("デバッグ{0}", 3);
                });
                t.Start();
                t.Join();
                Assert.True(Harness.Pump(() => h.Messages.Contains("[エラー] エラー2")), h.Messages);
                Assert.Contains("メッセージ1" + Environment.NewLine, h.Messages);
                // The debug line is dropped because the debug box was unticked.
                Assert.DoesNotContain("デバッグ3", h.Messages);

                h.Find<CheckBox>("checkBoxDebug").Checked = true;
                // This time the call comes from the UI thread and is shown because the box is now
                // ticked.
                form.PrintDebug("デバッグ{0}", 4);
                Assert.True(Harness.Pump(() => h.Messages.Contains("デバッグ4")), h.Messages);
            }
        }
    }
}
