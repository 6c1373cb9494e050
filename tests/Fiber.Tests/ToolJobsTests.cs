/*
 * Tests tool jobs without their windows: turning security-journal records into table rows and
 * filtering them, finding a newer firmware file for the panel's hardware, fetching change history
 * from an update server, and keeping the server list in order. Journal records are fed in as a
 * parsed log reply. JournalsViewModel's private GetJrn is then invoked by reflection to fill its
 * table. The firmware and history tests write real files, and the history test runs a local HTTP
 * listener; both clean up in finally blocks. The server test restores and saves the settings the
 * same way.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading.Tasks;
using Fiber.ControllerRaw;
using Fiber.Model;
using Fiber.ModelRaw;
using Fiber.Service;
using Fiber.ViewModel;
using Xunit;

namespace Fiber.Tests
{
    /// <summary>
    /// The journal, the firmware check, the program update's history and the settings, below
    /// their windows. Protocol names WPF types, so the journal's reading stops at the table that
    /// ReadEntireJournal builds with GetJrn.
    /// </summary>
    public class ToolJobsTests
    {
        /// <summary>
        /// Shared singleton, read by the parser, the journal model and InfSync.
        /// </summary>
        private readonly Configuration Conf = Configuration.Instance();

        /// <summary>A security-journal record: event, its line (0 or 1), partition and zone.</summary>
        private static byte[] Record(uint time, int events, int format, byte part, byte zone)
        {
            var record = new FullRecordJournal { timestamp = time };
            // The event goes in the low 12 bits, the line from bit 12, and the log type from bit
            // 14.
            record.LogRecord.pack = (ushort)(events | format << 12 | (int)CLogType.log_secure << 14);
            record.LogRecord.CurrentLog = Serializer.ToRaw(new SecLog { partition = part, us_zone = zone });
            return Serializer.ToRaw(record);
        }

        [Fact]
        public void JournalRecordsBecomeRowsAndTheFilterKeepsTheMatchingOnes()
        {
            // A fresh record array, so only the records parsed below become rows.
            Conf.JRecord = new FullRecordJournal[CurrentDevice.MaxJournals];
            byte[] records = Record(1600000000, 0, 0, 2, 5).Concat(Record(1600000060, 0, 1, 2, 5))
                .Concat(Record(1600000120, 3, 0, 1, 7)).ToArray();
            new ReceivedDataParser().ParsePage(
                DataLayerTests.Page(1, ControlGroups.log_gr, (byte)CLogComm.com_rd_next_log, 0, 0, records),
                DataLayerTests.Page(0, ControlGroups.log_gr, (byte)CLogComm.com_rd_next_log, 0, 0, new byte[0]));
            var journal = new JournalsViewModel();

            // GetJrn is private; it is called with 0m as its decimal argument and builds the table
            // from the records just parsed.
            typeof(JournalsViewModel).GetMethod("GetJrn", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(journal, new object[] { 0m });

            Assert.Equal(3, journal.DT.Rows.Count);
            // The newest record comes first.
            Assert.Equal("Тревога в зоне \"Охрана\", Раздел 1, Зона 7", journal.DT.Rows[0]["Signal"]);
            // Filtering on partition "2" leaves the two records of partition 2, and resetting
            // brings all three back.
            journal.Part = "2";
            journal.Filter.DoExecute(null);
            Assert.Equal(2, journal.DT.DefaultView.Count);
            Assert.All(journal.DT.DefaultView.Cast<System.Data.DataRowView>(), r => Assert.Equal(2, r["Part"]));
            journal.ResetFilter.DoExecute(null);
            Assert.Equal(3, journal.DT.DefaultView.Count);

            // A voltage fault without a trouble type (parameter 0) still gets its row.
            Conf.JRecord = new FullRecordJournal[CurrentDevice.MaxJournals];
            new ReceivedDataParser().ParsePage(
                DataLayerTests.Page(1, ControlGroups.log_gr, (byte)CLogComm.com_rd_next_log, 0, 0, Record(1600000180, 75, 0, 1, 0)),
                DataLayerTests.Page(0, ControlGroups.log_gr, (byte)CLogComm.com_rd_next_log, 0, 0, new byte[0]));
            typeof(JournalsViewModel).GetMethod("GetJrn", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(journal, new object[] { 0m });
            Assert.Equal("Авария. Модуль 1. Неправильное напряжение  Параметр-0", journal.DT.Rows[0]["Signal"]);
        }

        [Fact]
        public void NewerFirmwareForThisHardwareIsOffered()
        {
            const string hardware = "1.71.2";
            // The packed hardware version holds the device type in the low 16 bits, one byte in
            // bits 16 to 23 and the group in the top byte, as the page fields below take it apart.
            uint packed = Aux.PackHardVersion(hardware);
            Conf.Info.dev_hard_version = packed;
            Conf.Info.dev_soft_version = Aux.PackSoftVersion("1.2.0.3");
            // The firmware file lives in a folder named by the hardware version with dots turned
            // to underscores, here 1_71_2.
            string file = Aux.GetFirmwareFolder() + hardware.Replace('.', '_') + @"\firmware.bsk";
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            var page = new BskFirstPage
            {
                SoftwareVersion = Aux.PackSoftVersion("1.2.1.0"),
                HardwareVersion = new DevHardVersion { device_type = (ushort)(packed & 0xFFFF), group_device = (byte)(packed >> 24) },
                HardListLength = 1
            };
            // The list of hardware versions this firmware fits holds one entry: the middle byte of
            // the packed version.
            page.VersionsList[0] = (ushort)((packed >> 16) & 0xFF);
            var inf = new InfSync(new InfItem());
            try
            {
                File.WriteAllBytes(file, Serializer.ToRaw(page).Concat(new byte[1032]).ToArray());
                inf.GetBlock();
                Assert.Equal(file, inf.NewFile);

                // A different device type means the same file no longer fits this hardware, so no
                // new version is offered.
                page.HardwareVersion.device_type++;
                File.WriteAllBytes(file, Serializer.ToRaw(page).Concat(new byte[1032]).ToArray());
                inf.GetBlock();
                Assert.Equal("", inf.NewVersion);
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void ChangeHistoryComesFromTheUpdateServer()
        {
            // Borrows a free port from the system, then releases it for HttpListener.
            var free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            string url = "http://127.0.0.1:" + ((IPEndPoint)free.LocalEndpoint).Port + "/update/";
            free.Stop();
            var server = new HttpListener();
            server.Prefixes.Add(url);
            server.Start();
            string saved = Properties.Settings.Default.UpdateUrl;
            Properties.Settings.Default.UpdateUrl = url;
            var history = new TaskCompletionSource<string>();
            var check = new CheckVersion();
            // TrySetResult keeps the first text if the event fires again.
            check.HistoryAvailable += text => history.TrySetResult(text);
            try
            {
                check.LoadHistory();
                // LoadHistory asks for history.txt under the update URL, and the test answers as
                // the server would.
                Task<HttpListenerContext> request = server.GetContextAsync();
                Assert.True(request.Wait(5000), "no request");
                Assert.Equal("/update/history.txt", request.Result.Request.Url.AbsolutePath);
                byte[] body = System.Text.Encoding.UTF8.GetBytes("1.2.1.0: новое");
                request.Result.Response.OutputStream.Write(body, 0, body.Length);
                request.Result.Response.Close();

                Assert.True(history.Task.Wait(5000), "no history");
                Assert.Equal("1.2.1.0: новое", history.Task.Result);
            }
            finally
            {
                server.Close();
                Properties.Settings.Default.UpdateUrl = saved;
                // Clears any history.txt from the program's base folder after the run.
                File.Delete(AppDomain.CurrentDomain.BaseDirectory + "history.txt");
            }
        }

        [Fact]
        public void ClosingAWindowKeepsTheChosenServerFirstAndFiveInAll()
        {
            var settings = Properties.Settings.Default;
            StringCollection saved = settings.Servers;
            settings.Servers = new StringCollection { "chosen", "old" };
            try
            {
                // The chosen server, first in the list before saving, goes first; the rest keep
                // their order with duplicates dropped, and the list is cut to five, so a, chosen,
                // b, a, c, d, e gives chosen, a, b, c, d.
                settings.SaveServers(new[] { "a", "chosen", "b", "a", "c", "d", "e" });
                Assert.Equal(new[] { "chosen", "a", "b", "c", "d" }, settings.Servers.Cast<string>());
            }
            finally
            {
                settings.Servers = saved;
                // The restored list is saved as well, so the stored settings end with it rather
                // than with the test's list.
                settings.Save();
            }
        }
    }
}
