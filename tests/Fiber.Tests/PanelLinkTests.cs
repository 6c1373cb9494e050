/*
 * Tests the whole path from a request frame to a parsed reply against a panel server run inside
 * the test on the loopback address. The link is either TCP (Web) or USB, with the USB port passed
 * in an environment variable. Each test connects through the Tract singleton and waits for its
 * EventEndConnect. On a web link it then sends the server handshake. It opens a session with the
 * panel password, exchanges requests built by Request, and checks what ReceivedDataParser stored
 * in the Configuration singleton. The constructor points the settings and CurrentDevice at the
 * local panel, and the fields keep the earlier values, which Dispose restores after closing the
 * link.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Fiber.Model;
using Fiber.ModelRaw;
using Fiber.Service;
using Fiber.Stubs;
using Xunit;

namespace Fiber.Tests
{
    /// <summary>
    /// The program's link to the panel: Tract over Client, or over USB through the LibUsbDotNet
    /// stand-in, to the panel stand-in on 127.0.0.1, the handshake, requests as Protocol builds
    /// them and replies through ReceivedDataParser.
    /// </summary>
    public class PanelLinkTests : IDisposable
    {
        /// <summary>
        /// The panel server is started with this identity, and the tests write the same values into
        /// CurrentDevice; changing one of them makes the panel refuse or the reply fail to decode.
        /// </summary>
        private const uint Serial = 70001, Password = 1234, RemoteCode = 5555;
        private const string UsbPortVariable = "USB_STANDIN_PORT";
        /// <summary>
        /// Port 0 for both listeners lets the system pick free ports, which are read back through
        /// Port and UsbPort.
        /// </summary>
        private readonly PanelServer panel = new PanelServer(0, Serial, Password, RemoteCode, usbPort: 0);
        private readonly Tract road = Tract.Instance();
        private readonly Configuration conf = Configuration.Instance();

        /// <summary>
        /// Read when the object is built, before the constructor overwrites them, so Dispose can
        /// restore the process-wide state.
        /// </summary>
        private readonly StringCollection servers = Properties.Settings.Default.Servers;
        private readonly string port = Properties.Settings.Default.Port;
        private readonly ConnectType curCon = CurrentDevice.CurCon;
        private readonly uint serNmb = CurrentDevice.serNmb, workPass = CurrentDevice.workPass, remoteCode = CurrentDevice.remoteCode;
        private readonly byte devId = CurrentDevice.devId;
        private readonly ControlProtoHead header = Configuration.Instance().Header;
        private readonly RespErrorPack error = Configuration.Instance().RespErrorCode;
        private readonly ZoneConfig zone = Configuration.Instance().Zone[1];

        public PanelLinkTests()
        {
            panel.Start();
            Properties.Settings.Default.Servers = new StringCollection { "127.0.0.1" };
            Properties.Settings.Default.Port = panel.Port.ToString();
            CurrentDevice.CurCon = ConnectType.Web;
            CurrentDevice.serNmb = Serial;
            CurrentDevice.workPass = Password;
            CurrentDevice.remoteCode = RemoteCode;
            // The USB link finds the panel's USB port through this variable; Dispose clears it.
            Environment.SetEnvironmentVariable(UsbPortVariable, panel.UsbPort.ToString());
        }

        public void Dispose()
        {
            road.Close();
            panel.Stop();
            Properties.Settings.Default.Servers = servers;
            Properties.Settings.Default.Port = port;
            CurrentDevice.CurCon = curCon;
            CurrentDevice.serNmb = serNmb;
            CurrentDevice.workPass = workPass;
            CurrentDevice.remoteCode = remoteCode;
            CurrentDevice.devId = devId;
            conf.Header = header;
            conf.RespErrorCode = error;
            conf.Zone[1] = zone;
            Environment.SetEnvironmentVariable(UsbPortVariable, null);
        }

        [Theory]
        [InlineData(ConnectType.Web)]
        [InlineData(ConnectType.USB)]
        public void ZoneWrittenToThePanelReadsBack(ConnectType link)
        {
            CurrentDevice.CurCon = link;
            ConnectAndShakeHands();
            Assert.False(Exchange(Request.OpenSession()).isErrorPack);

            // Cleared, so the check below can pass only if the read reply filled the zone again.
            conf.Zone[1] = null;
            // Command 1 reads a zone block and command 2 writes one; the last argument names zone
            // 1, which is checked at Zone[1].
            Exchange(Request.Make(ControlGroups.config_gr, 1, (byte)CConfigTypeOP4M_1.cnfg_t_zone, 1));
            // A zone the panel has not been given yet reads back with ID 0.
            Assert.Equal(0, conf.Zone[1].ZoneID);

            var written = new ZoneConfig { ZoneID = Const.ID_ZONE, ZonePartIndex = 2 };
            written.SetupLoop(0, TypeLoop.Local, 1, 0);
            Assert.False(Exchange(Request.Make(ControlGroups.config_gr, 2, (byte)CConfigTypeOP4M_1.cnfg_t_zone, 1, Serializer.ToRaw(written))).isErrorPack);
            Exchange(Request.Make(ControlGroups.config_gr, 1, (byte)CConfigTypeOP4M_1.cnfg_t_zone, 1));

            Assert.Equal(Const.ID_ZONE, conf.Zone[1].ZoneID);
            Assert.Equal(2, conf.Zone[1].ZonePartIndex);
            // Wired sensor 1 is stored as 0, and its loop still counts as used.
            Assert.True(conf.Zone[1].GetActive(0));
        }

        [Fact]
        public void ArmedPartitionReadsBackArmed()
        {
            // As Protocol.RulingPart sends them: partition command type 9, partition 1 as index 0.
            ConnectAndShakeHands();
            Assert.False(Exchange(Request.OpenSession()).isErrorPack);

            // 9 << 4 is 0x90, so the command type fills the high four bits and the partition
            // command fills the low four.
            Assert.False(Exchange(Request.Make(ControlGroups.control_gr, 9 << 4 | (byte)ControlCommandPart.pcArmPartition, 0, 1)).isErrorPack);
            Exchange(Request.Make(ControlGroups.control_gr, 9 << 4 | (byte)ControlCommandPart.pcGetPartitionState, 0, 0));

            // Bit 0 of pack1 is what PieceParser.PartState shows as armed.
            Assert.Equal(1, Serializer.FromRaw<PartState>(conf.data).pack1 & 1);
        }

        [Fact]
        public void WrongPanelPasswordIsRefused()
        {
            ConnectAndShakeHands();
            // The session request is built after this change, so it carries the wrong password
            // over a link that is still valid.
            CurrentDevice.workPass = Password + 1;

            ParseResult pr = Exchange(Request.OpenSession());

            Assert.True(pr.isErrorPack);
            // The panel's error code is stored in RespErrorCode, which Dispose restores.
            Assert.Equal((byte)ControlProtoError.c_err_wrong_password, conf.RespErrorCode.error);
        }

        [Fact]
        public void ConnectWhereNothingListensFails()
        {
            // Binding to port 0 and then stopping yields a port that was free a moment ago, so
            // connecting there finds no listener.
            var free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            Properties.Settings.Default.Port = ((IPEndPoint)free.LocalEndpoint).Port.ToString();
            free.Stop();

            // A failed connect still raises EventEndConnect, with ok false, within the five
            // seconds Connect waits.
            Assert.False(Connect().ok);
        }

        [Fact]
        public void ConnectionResultArrivesThroughTheCallersContext()
        {
            // The handler must run on a thread whose current context is this one, which
            // PostingContext sets before each posted callback.
            var context = new PostingContext();
            SynchronizationContext.SetSynchronizationContext(context);
            try
            {
                SynchronizationContext arrivedOn = null;
                Action<bool, string> handler = (ok, text) => arrivedOn = SynchronizationContext.Current;
                road.EventEndConnect += handler;
                Assert.True(Connect().ok);
                road.EventEndConnect -= handler;
                // The handler's thread saw this very context, which is set only by
                // PostingContext.Post on a pool thread.
                Assert.Same(context, arrivedOn);
            }
            finally
            {
                // The context is cleared even when an assertion fails, so later tests on this
                // thread do not post through it.
                SynchronizationContext.SetSynchronizationContext(null);
            }
        }

        [Fact]
        public void FirmwareUploadEndsWithThePanelBackOnTheFilesVersion()
        {
            const ushort newVersion = 0x1300;
            // Two pages of 1032 bytes each: the header page and one empty data page.
            var header = new BskFirstPage { NumPages = 2, PageSize = 1032, SoftwareVersion = newVersion };
            byte[][] file = { Serializer.ToRaw(header), new byte[1032] };
            ConnectAndShakeHands();
            Assert.False(Exchange(Request.OpenSession()).isErrorPack);

            // Update command types sit in the high four bits: type 4 carries a page, numbered by
            // the last argument, and type 8 carries a control from CUpdateControlType.
            Assert.False(Exchange(Request.Make(ControlGroups.update_gr, 12 << 4, 0, 0, new byte[64])).isErrorPack);
            Assert.False(Exchange(Request.Make(ControlGroups.update_gr, 4 << 4, 0, 0, file[0])).isErrorPack);
            // The CRC check fails while only page 0 of the two has arrived, and passes once page 1
            // is in.
            Assert.True(Exchange(Request.Make(ControlGroups.update_gr, 8 << 4, (byte)CUpdateControlType.ud_c_boot_crc_check, 0)).isErrorPack);
            Assert.False(Exchange(Request.Make(ControlGroups.update_gr, 4 << 4, 0, 1, file[1])).isErrorPack);
            Assert.False(Exchange(Request.Make(ControlGroups.update_gr, 8 << 4, (byte)CUpdateControlType.ud_c_boot_crc_check, 0)).isErrorPack);

            // After the start command the panel goes away and returns; the next EventEndConnect
            // with ok true marks its return, within ten seconds.
            var back = new TaskCompletionSource<bool>();
            Action<bool, string> handler = (ok, text) => back.TrySetResult(ok);
            road.EventEndConnect += handler;
            Assert.False(Exchange(Request.Make(ControlGroups.update_gr, 8 << 4, (byte)CUpdateControlType.ud_c_start_update_dev, 0)).isErrorPack);
            Assert.True(back.Task.Wait(10000) && back.Task.Result, "the panel did not come back");
            road.EventEndConnect -= handler;

            Assert.False(Exchange(Request.OpenSession()).isErrorPack);
            Exchange(Request.Make(ControlGroups.update_gr, 0, (byte)CUpdateInfoType.ud_i_dev_s_vers_rd, 0));
            // The first two bytes of the version reply hold the new software version, 0x1300, the
            // one the file's header named.
            Assert.Equal(newVersion, BitConverter.ToUInt16(conf.data, 0));
        }

        [Fact]
        public void ScrambledDataNeedsTheRightKey()
        {
            byte[] payload = { 1, 2, 3, 4 };
            byte[] frame = Request.Make(ControlGroups.identif_gr, 0, 0, 0, payload);
            // The scrambled area follows the 16-byte header; descrambled, it holds two zero bytes,
            // the payload and its CRC-16, so 8 bytes for a 4-byte payload.
            byte[] area = frame.Skip(16).ToArray();
            byte[] plain = new byte[2].Concat(payload).ToArray();

            // The key is built from the serial, the remote code and 0.
            new Encrypting(Serial, RemoteCode, 0).DescramblePacket(ref area);

            Assert.Equal(plain.Concat(BitConverter.GetBytes((ushort)Crc.Kcrc16ft(0, plain))), area);
            // The same frame is passed as both reply and request; it parses while
            // CurrentDevice.remoteCode matches the code it was scrambled with.
            new ReceivedDataParser().ParsePage(frame, frame);
            CurrentDevice.remoteCode = RemoteCode + 1;
            // With a different remote code the parser throws ArgumentException instead of
            // returning a result.
            Assert.Throws<ArgumentException>(() => new ReceivedDataParser().ParsePage(frame, frame));
        }

        private (bool ok, string text) Connect()
        {
            // TrySetResult keeps only the first report if the event fires more than once.
            var end = new TaskCompletionSource<(bool, string)>();
            Action<bool, string> handler = (ok, text) => end.TrySetResult((ok, text));
            road.EventEndConnect += handler;
            // The outcome arrives through EventEndConnect, so the task waits on that for up to
            // five seconds.
            road.Connect();
            Assert.True(end.Task.Wait(5000), "no end of connect");
            road.EventEndConnect -= handler;
            return end.Task.Result;
        }

        private void ConnectAndShakeHands()
        {
            Assert.True(Connect().ok);
            // Only a web link sends the server handshake with the serial; a USB link skips it.
            if (CurrentDevice.CurCon == ConnectType.Web)
                Assert.True(road.WriteAwait(Serializer.ToRaw(RemoteServer.CreatePack(Serial, ServerCommand.Handshake))).Result);
        }

        /// <summary>Runs what is posted on a pool thread that has this context, as a window's thread has its own</summary>
        private class PostingContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state)
            {
                // Each callback runs on a pool thread, with this context set first so code there
                // sees it as current.
                ThreadPool.QueueUserWorkItem(_ =>
                {
                    SetSynchronizationContext(this);
                    d(state);
                });
            }
        }

        /// <summary>One request and its reply, as Protocol.Communicate sends and parses them</summary>
        private ParseResult Exchange(byte[] request)
        {
            // EventStart and EventStop bracket the write and the read; the reply is polled every
            // millisecond for up to five seconds.
            road.EventStart();
            Assert.True(road.Write(request));
            for (var start = DateTime.Now; !road.DataAvailable(); Thread.Sleep(1))
                Assert.True((DateTime.Now - start).TotalSeconds < 5, "no reply");
            // The reply is parsed against the request that caused it, and a bad header fails the
            // test before the result is used.
            ParseResult pr = new ReceivedDataParser().ParsePage(road.GetData(), request);
            road.EventStop();
            Assert.True(pr.isValidHeader);
            return pr;
        }
    }

    /// <summary>
    /// Requests as Protocol.AddComm builds them, taken from its queue: Protocol's exchange names
    /// WPF types (its busy and error dialogs).
    /// </summary>
    internal static class Request
    {
        /// <summary>
        /// AddComm, CommandQueue and the methods Queued names are non-public instance members of
        /// Protocol, so they are reached by reflection.
        /// </summary>
        private const BindingFlags Flags = BindingFlags.Instance | BindingFlags.NonPublic;

        public static byte[] Make(ControlGroups group, byte command, byte type, byte nmb, byte[] payload = null)
        {
            // A null payload becomes an empty array, and the caller's array is copied rather than
            // handed to AddComm.
            payload = (byte[])(payload ?? new byte[0]).Clone();
            // The payload length goes in as a ushort, and Single fails unless the call queued
            // exactly one frame.
            return Frames("AddComm", 0u, (byte)0, group, command, type, nmb, (ushort)payload.Length, payload).Single();
        }

        /// <summary>The headers of the requests a Protocol method queues</summary>
        public static ControlProtoHead[] Queued(string method, params object[] args)
        {
            return Frames(method, args).Select(Serializer.FromRaw<ControlProtoHead>).ToArray();
        }

        private static byte[][] Frames(string method, params object[] args)
        {
            var proto = new Protocol();
            // A fresh Protocol for each call, so its queue holds only the frames this call added.
            typeof(Protocol).GetMethod(method, Flags).Invoke(proto, args);
            return ((Queue)typeof(Protocol).GetField("CommandQueue", Flags).GetValue(proto)).Cast<byte[]>().ToArray();
        }

        /// <summary>As Protocol.AccessOpenSession: u32 password and 4 zero bytes</summary>
        public static byte[] OpenSession()
        {
            // The password widened to ulong gives 8 little-endian bytes; for example, 1234 becomes
            // D2 04 00 00 00 00 00 00.
            return Make(ControlGroups.access_gr, 0, 0, 0, BitConverter.GetBytes((ulong)CurrentDevice.workPass));
        }
    }
}
