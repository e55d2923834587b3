/*
 * Drives the main form's device panels through clicks, combo selections and remote commands. Each
 * result is checked in three places: the panel controls, the text a TCP client receives, and the
 * integer pin levels stored in each device file. Scan prepares two devices, connects one client
 * and clicks scan, and most tests start from it. A level is a bit mask where bit n stands for port
 * n, so ticking port 3 gives 8 and ticking port 5 adds 32.
 */
using System.IO;
using System.Windows.Forms;
using CalviTec.Devices.Parallel.Control;
using Xunit;

namespace Parallel.Tests
{
    public class DeviceTests
    {
        /// <summary>Two attached devices, a connected client, and スキャン clicked.</summary>
        private static Client Scan(Harness h)
        {
            // Both device files start at 255, every one of the eight bits high.
            h.AddDevice("FT0001", 255);
            h.AddDevice("FT0002", 255);
            // J5 starts the form itself so it can read the height before the scan. Start runs here
            // only when no form is open yet.
            if (h.Form == null) h.Start();
            Client c = Client.Connect(h, h.StartServer());
            h.Find<Button>("buttonScan").PerformClick();
            // Waits for both panels and for the second device's Attach line, so callers begin with
            // the client already told about both devices.
            Assert.True(Harness.Pump(() => h.DevicePanels().Length == 2 && c.Received.Contains("FT0002")), h.Messages);
            return c;
        }

        [Fact]
        public void J5_ScanShowsEachDeviceOnceAndTellsClients()
        {
            using (Harness h = new Harness())
            {
                h.Start();
                // Height before the scan, compared below to show the form grew to hold the panels.
                int height = h.Form.Height;
                using (Client c = Scan(h))
                {
                    Assert.Equal(new[] { "Parallel:FT0001", "Parallel:FT0002" }, System.Array.ConvertAll(h.DevicePanels(), p => p.Label));
                    Assert.Equal("Parallel,Attach,FT0001\r\nParallel,Attach,FT0002\r\n", c.Received);
                    Assert.True(h.Form.Height > height);
                    // A disabled open button shows the scan opened the device.
                    Assert.False(Harness.Part<Button>(h.DevicePanel("FT0001"), "buttonOpen").Enabled);   // opened

                    h.Find<Button>("buttonScan").PerformClick();
                    // A condition that never holds makes Pump simply run the message loop for 300
                    // ms, letting the second scan settle before the panels are counted.
                    Harness.Pump(() => false, 300);
                    Assert.Equal(2, h.DevicePanels().Length);
                    // the shown devices are used again: no second opener, clients told again
                    Assert.DoesNotContain("デバイスの接続に失敗しました", h.Messages);
                    string attach = "Parallel,Attach,FT0001\r\nParallel,Attach,FT0002\r\n";
                    // After the second scan the client must have the two Attach lines exactly
                    // twice, in order.
                    Assert.True(Harness.Pump(() => c.Received == attach + attach), c.Received);
                }
            }
        }

        [Fact]
        public void J5_ScanWithoutDeviceReportsError()
        {
            using (Harness h = new Harness())
            {
                h.Start();
                h.Find<Button>("buttonScan").PerformClick();
                // With the device folder empty, the scan only logs an error and adds no panel.
                Assert.True(Harness.Pump(() => h.Messages.Contains("[エラー] デバイスが接続されていません．")), h.Messages);
                Assert.Empty(h.DevicePanels());
            }
        }

        [Fact]
        public void J6_DirectionsFormTheMaskAndDeviceClosesOpensResets()
        {
            using (Harness h = new Harness())
            using (Scan(h))
            {
                Base device = h.DevicePanel("FT0001");
                Assert.Equal(0, h.Levels("FT0001"));   // every port Out, nothing ticked

                // port 3 In: no longer driven, so a tick there does not reach the pin
                Harness.Part<ComboBox>(device, "comboBoxIO3").SelectedItem = "In";
                Harness.Part<CheckBox>(device, "checkBoxIO3").Checked = true;
                Harness.Part<CheckBox>(device, "checkBoxIO4").Checked = true;
                // Only the tick on port 4 reaches a pin: 1 << 4 = 16.
                Assert.Equal(16, h.Levels("FT0001"));

                // Reset returns true on success and logs the serial number.
                Assert.True(device.Reset());
                Assert.Contains("デバイスをリセットしました:FT0001", h.Messages);

                Harness.Part<Button>(device, "buttonClose").PerformClick();
                Assert.True(Harness.Part<Button>(device, "buttonOpen").Enabled);
                Assert.False(device.Reset());   // closed: the driver refuses the handle
                // The failed reset is also written to the message box, marked as an error.
                Assert.True(Harness.Pump(() => h.Messages.Contains("[エラー] デバイスのリセットに失敗しました:FT0001")), h.Messages);

                // the polling period can't go down to 0, which the timer refuses
                NumericUpDown interval = Harness.Part<NumericUpDown>(device, "numericUpDownInterval");
                interval.Value = 1;
                interval.DownButton();
                Assert.Equal(1, interval.Value);

                // Reopening after a close must succeed without the connection-failure message.
                Harness.Part<Button>(device, "buttonOpen").PerformClick();
                Assert.True(Harness.Part<Button>(device, "buttonClose").Enabled);
                Assert.DoesNotContain("デバイスの接続に失敗しました:FT0001", h.Messages);
            }
        }

        [Fact]
        public void J7_TickingAnOutPortDrivesThePin()
        {
            using (Harness h = new Harness())
            using (Scan(h))
            {
                Harness.Part<CheckBox>(h.DevicePanel("FT0002"), "checkBoxIO3").Checked = true;
                // Port 3 on FT0002 gives 1 << 3 = 8 while FT0001 stays 0, so a tick drives only
                // its own panel's device.
                Assert.Equal(8, h.Levels("FT0002"));
                Assert.Equal(0, h.Levels("FT0001"));
            }
        }

        [Fact]
        public void J8_LowInputPinIsTickedAndSentToClients()
        {
            using (Harness h = new Harness())
            using (Client c = Scan(h))
            {
                Base device = h.DevicePanel("FT0001");
                Harness.Part<ComboBox>(device, "comboBoxIO2").SelectedItem = "In";
                // Rewriting the file as 255 & ~4 = 251 pulls pin 2 low. A low input shows as
                // ticked and is sent with the value 1.
                h.AddDevice("FT0001", 255 & ~4);

                Assert.True(Harness.Pump(() => c.Received.Contains("Parallel,In,FT0001,2,1\r\n")), c.Received);
                Assert.True(Harness.Part<CheckBox>(device, "checkBoxIO2").Checked);

                // Back at 255 the pin is high again, and the clients get the value 0 for it.
                h.AddDevice("FT0001", 255);
                Assert.True(Harness.Pump(() => c.Received.Contains("Parallel,In,FT0001,2,0\r\n")), c.Received);
            }
        }

        [Fact]
        public void J8_DeviceGoneWhilePolledIsClosed()
        {
            using (Harness h = new Harness())
            using (Scan(h))
            {
                // Removing the file while the device is polled makes the read fail. The panel then
                // closes the device, which leaves its open button enabled.
                File.Delete(Path.Combine(h.Devices, "FT0002"));
                Assert.True(Harness.Pump(() => h.Messages.Contains("[エラー] 入力に失敗しました:00")), h.Messages);
                Assert.True(Harness.Part<Button>(h.DevicePanel("FT0002"), "buttonOpen").Enabled);
            }
        }

        [Fact]
        public void J9_RemoteCommandsDriveSetDetachAndRescan()
        {
            using (Harness h = new Harness())
            using (Client c = Scan(h))
            {
                // Out with a serial number sets port 3 on that device only, giving 8.
                c.Send("Parallel,Out,FT0001,3,1\r\n");
                Assert.True(Harness.Pump(() => h.Levels("FT0001") == 8));

                // With 0 in place of a serial number, port 5 goes high on both devices: FT0001
                // becomes 8 + 32 = 40 and FT0002 becomes 0 + 32 = 32.
                c.Send("Parallel,Out,0,5,1\r\n");   // every device
                Assert.True(Harness.Pump(() => h.Levels("FT0001") == 40 && h.Levels("FT0002") == 32));

                // Set with the value 0 switches port 5 of FT0002 to In.
                c.Send("Parallel,Set,FT0002,5,0\r\n");
                ComboBox io5 = Harness.Part<ComboBox>(h.DevicePanel("FT0002"), "comboBoxIO5");
                Assert.True(Harness.Pump(() => (string)io5.SelectedItem == "In"));

                // Dettach disables only the named device's panel, while FT0001 stays enabled.
                c.Send("Parallel,Dettach,FT0002\r\n");
                Assert.True(Harness.Pump(() => !h.DevicePanel("FT0002").GetEnabled()));
                Assert.True(h.DevicePanel("FT0001").GetEnabled());

                h.AddDevice("FT0003", 255);
                // Attach with 0 rescans and picks up FT0003, which was written just before. The
                // client then gets the Attach line for it.
                c.Send("Parallel,Attach,0\r\n");
                Assert.True(Harness.Pump(() => h.DevicePanels().Length == 3 && c.Received.Contains("Parallel,Attach,FT0003\r\n")), h.Messages);
                c.Send("Parallel,Out,FT0003,1,1\r\n");   // the client is still served, the new device too
                Assert.True(Harness.Pump(() => h.Levels("FT0003") == 2), h.Messages);
            }
        }

        [Fact]
        public void J10_DetachButtonDisablesAndEnablesThePanel()
        {
            using (Harness h = new Harness())
            using (Client c = Scan(h))
            {
                Base device = h.DevicePanel("FT0001");
                Button x = Harness.Part<Button>(device, "buttonDettach");

                // The button toggles. The first press disables the panel, shows ^ and sends
                // Dettach; the second press enables it again and sends Attach.
                x.PerformClick();
                Assert.False(device.GetEnabled());
                Assert.Equal("^", x.Text);
                Assert.True(Harness.Pump(() => c.Received.EndsWith("Parallel,Dettach,FT0001\r\n")), c.Received);

                x.PerformClick();
                Assert.True(device.GetEnabled());
                Assert.True(Harness.Pump(() => c.Received.EndsWith("Parallel,Attach,FT0001\r\n")), c.Received);
            }
        }

        [Fact]
        public void J11_PanelAndDeviceSettingsComeBackWithAutoScan()
        {
            using (Harness h = new Harness())
            {
                // Scans only to create the panels; the client is closed at once.
                Scan(h).Dispose();
                h.Find<CheckBox>("checkBoxAutoScan").Checked = true;
                Base device = h.DevicePanel("FT0001");
                Harness.Part<ComboBox>(device, "comboBoxIO2").SelectedItem = "In";
                Harness.Part<CheckBox>(device, "checkBoxIO3").Checked = true;
                // Settings changed after the scan are saved when the window closes.
                h.Close();
                // Writes the file back to 255 so the restart begins from all pins high.
                h.AddDevice("FT0001", 255);

                h.Start();   // scans at start
                Assert.True(h.Find<CheckBox>("checkBoxAutoScan").Checked);
                device = h.DevicePanel("FT0001");
                Assert.Equal("In", Harness.Part<ComboBox>(device, "comboBoxIO2").SelectedItem);
                Assert.Equal("Out", Harness.Part<ComboBox>(device, "comboBoxIO3").SelectedItem);
                Assert.True(Harness.Part<CheckBox>(device, "checkBoxIO3").Checked);
                Assert.Equal(4 | 8, h.Levels("FT0001"));   // pin 2 as set from outside, port 3 driven
            }
        }
    }
}
