/*
 * Checks the data layer against byte images built the way the panel builds them. Page assembles a
 * header with its CRC8, a two-byte zero key, the payload and a CRC16, and
 * ReceivedDataParser.ParsePage must file each reply in the shared Configuration singleton or
 * refuse it. Other tests push model items through the Sync classes into Configuration and back and
 * compare the round trip, or compare the write queues that the Request helpers build.
 * Configuration, CurrentDevice and the device constants are process-wide, so each test sets what
 * it reads.
 */
using System;
using System.Linq;
using Fiber.ControllerRaw;
using Fiber.Model;
using Fiber.ModelRaw;
using Fiber.Service;
using Xunit;

namespace Fiber.Tests
{
    /// <summary>Replies built as the panel builds them, parsed into Configuration.</summary>
    public class DataLayerTests
    {
        /// <summary>
        /// This is the same singleton in every test, so anything a test leaves in it is still there
        /// for the next test.
        /// </summary>
        private readonly Configuration Conf = Configuration.Instance();

        /// <summary>
        /// xUnit builds a fresh instance for each test, so the link type and the OP4Gsm block
        /// counts are reset before every test runs.
        /// </summary>
        public DataLayerTests()
        {
            CurrentDevice.CurCon = ConnectType.USB;
            Constants.SetVal(DeviceType.OP4Gsm);
        }

        /// <summary>Header with CRC8, then open key 0, payload and CRC16.</summary>
        internal static byte[] Page(byte kind, ControlGroups group, byte command, byte type, byte nmb, byte[] payload, ushort servId = 7)
        {
            // data_len counts the two key bytes, the payload and the two CRC bytes, so a 4-byte
            // payload gives 8. The high nibble of group_typepack carries kind (0 for the requests
            // here, 1 for data replies, 2 for the error reply) and the low nibble carries the
            // group.
            var head = new ControlProtoHead
            {
                serv_id = servId,
                group_typepack = (byte)(kind << 4 | (byte)group),
                command = command,
                type_param = type,
                nmb_param = nmb,
                data_len = (ushort)(payload.Length + 4)
            };
            byte[] raw = Serializer.ToRaw(head);
            // The CRC8 of the first 15 header bytes goes into byte 15, so the serialized header
            // must be at least 16 bytes long.
            raw[15] = (byte)Crc.DowCrc8(0, raw.Take(15).ToArray());
            // Two zero bytes stand for open key 0 ahead of the payload. The CRC16 covers the key
            // and the payload, and BitConverter appends it in the machine's byte order.
            byte[] body = new byte[2].Concat(payload).ToArray();
            byte[] crc = BitConverter.GetBytes((ushort)Crc.Kcrc16ft(0, body));
            return raw.Concat(body).Concat(crc).ToArray();
        }

        /// <summary>
        /// A bare request of kind 0 with no payload, passed as ParsePage's second argument
        /// alongside each reply.
        /// </summary>
        private static byte[] Request(ControlGroups group) => Page(0, group, 1, 0, 0, new byte[0]);

        [Fact]
        public void ConfigurationRepliesGoToTheirBlocks()
        {
            var zone = new ZoneConfig { ZoneID = Const.ID_ZONE, ZonePartIndex = 2 };
            zone.ZoneDescript[0] = (byte)'Z';
            var parser = new ReceivedDataParser();

            // The zone reply carries slot 5 in nmb_param and must land in Conf.Zone[5] byte for
            // byte.
            parser.ParsePage(Page(1, ControlGroups.config_gr, 1, (byte)CConfigTypeOP4M_1.cnfg_t_zone, 5, Serializer.ToRaw(zone)), Request(ControlGroups.config_gr));
            var user = new UserConfig { UserId = Const.ID_USER, CodeAccessKeyb = 4321 };
            var pr = parser.ParsePage(Page(1, ControlGroups.config_gr, 1, (byte)CConfigTypeOP4M_1.cnfg_t_user_prof, 1, Serializer.ToRaw(user)), Request(ControlGroups.config_gr));

            Assert.True(pr.isValidHeader);
            Assert.Equal(Serializer.ToRaw(zone), Serializer.ToRaw(Conf.Zone[5]));
            // User slots are counted from 1 on the wire.
            Assert.Equal(4321u, Conf.User[0].CodeAccessKeyb);
        }

        [Fact]
        public void ErrorReplyIsReportedWithItsCode()
        {
            // The error payload is the error code followed by a zero byte, and kind 2 marks the
            // page as an error reply.
            var error = new byte[] { (byte)ControlProtoError.c_err_wrong_password, 0 };

            var pr = new ReceivedDataParser().ParsePage(Page(2, ControlGroups.access_gr, 0, 0, 0, error), Request(ControlGroups.access_gr));

            Assert.True(pr.isErrorPack);
            Assert.Equal((byte)ControlProtoError.c_err_wrong_password, Conf.RespErrorCode.error);
        }

        [Fact]
        public void CorruptedHeaderOrDataIsRefused()
        {
            byte[] page = Page(1, ControlGroups.config_gr, 1, (byte)CConfigTypeOP4M_1.cnfg_t_obj, 0, Serializer.ToRaw(new ObjConfig()));
            byte[] badHead = (byte[])page.Clone();
            // Flipping a bit at index 12 breaks the CRC8 over bytes 0 to 14. Index 20 lies after
            // the header's CRC byte at 15, so only the data check can catch that change.
            badHead[12] ^= 1;
            byte[] badData = (byte[])page.Clone();
            badData[20] ^= 1;

            Assert.Throws<ArgumentException>(() => new ReceivedDataParser().ParsePage(badHead, Request(ControlGroups.config_gr)));
            Assert.Throws<ArgumentException>(() => new ReceivedDataParser().ParsePage(badData, Request(ControlGroups.config_gr)));
        }

        [Theory]
        [InlineData(ConnectType.USB)]
        [InlineData(ConnectType.Web)]
        public void ProtocolRequestIsAcceptedByTheParser(ConnectType link)
        {
            // Both link types must yield the same parsed header, and the serial number set here
            // must come back as obj_id.
            CurrentDevice.CurCon = link;
            CurrentDevice.serNmb = 123456;
            byte[] payload = { 1, 2, 3, 4 };
            byte[] request = Fiber.Tests.Request.Make(ControlGroups.config_gr, 2, (byte)CConfigTypeOP4M_1.cnfg_t_obj, 0, payload);

            new ReceivedDataParser().ParsePage(request, request);

            // 8 is the 4 payload bytes plus the two key bytes and the two CRC bytes.
            Assert.Equal(8, Conf.Header.data_len);
            Assert.Equal(123456u, Conf.Header.obj_id);
            Assert.Equal(payload, Conf.data);
            CurrentDevice.CurCon = ConnectType.USB;
        }

        [Fact]
        public void WholeBlockWritesWhatItsSheetWrites()
        {
            // For Other and Wifi, queuing the block through AddToQueue at index 0 and through
            // AddBlockToWrite must give the same type_param values in the same order.
            foreach (var block in new[] { Blocks.Other, Blocks.Wifi })
            {
                var sheet = Fiber.Tests.Request.Queued("AddToQueue", block, (byte)0).Select(h => h.type_param);
                Assert.Equal(sheet, Fiber.Tests.Request.Queued("AddBlockToWrite", block).Select(h => h.type_param));
            }
            Assert.Contains((byte)CConfigTypeOP4M_1.cnfg_t_sntp_serv, Fiber.Tests.Request.Queued("AddBlockToWrite", Blocks.Other).Select(h => h.type_param));
        }

        [Fact]
        public void UserBlockGoesThroughItsModelAndBack()
        {
            var users = new InstanceCreators(DeviceType.OP4Gsm).UserCollectionCreator(new WrlsSensItem { TitleInd = "Нет" });
            var raw = new UserConfig
            {
                UserId = Const.ID_USER,
                pack1 = 0x0405,
                CodeAccessKeyb = 1234,
                LoginAccessPartInt = 0b0101,
                TypeCodeAccessKey = LevelAccess.Installer,
                TypeCodeAccessDall = LevelAccess.Room2
            };
            raw.CodeAccessDallas[0] = 0x5A;
            System.Text.Encoding.Default.GetBytes("Иванов").CopyTo(raw.UserDescript, 0);
            Conf.User[2] = raw;
            byte[] before = Serializer.ToRaw(raw);

            // GetBlock copies Conf.User into the collection, and slot 2 must come out active.
            new UserSync(users).GetBlock();
            Assert.True(users[2].Active);
            // Clearing the slot before PutBlock shows that every byte, including pack1, the Dallas
            // key and the name, is rebuilt from the model alone.
            Conf.User[2] = new UserConfig();
            new UserSync(users).PutBlock();

            Assert.Equal(before, Serializer.ToRaw(Conf.User[2]));
            // An exclusion that is unticked is saved cleared.
            Conf.User[2].pack1 |= 1 << 12;
            users[2].Except = false;
            new UserSync(users).PutBlock();
            Assert.Equal(0, Conf.User[2].pack1 & 1 << 12);
        }

        [Fact]
        public void EthernetBlockOnDhcpKeepsDhcpAndSntpWithAnAddressLeftEmpty()
        {
            var eth = new EthItem { SelfIP = "192.168.1.10", Mask = "", DHCP = true, SNTP = "pool.ntp.org" };
            // Conf.Eth is reset so nothing left by an earlier test fills the fields. The empty
            // Mask must not stop the address, the DHCP flag and the SNTP name from being stored
            // and read back.
            Conf.Eth = new EthernetConfig();
            new EthSync(eth).PutBlock();
            var back = new EthItem();

            new EthSync(back).GetBlock();

            Assert.Equal(new object[] { "192.168.1.10", true, "pool.ntp.org" }, new object[] { back.SelfIP, back.DHCP, back.SNTP });
        }

        [Fact]
        public void TechnoLoopWithResistorsReadsBackAsWritten()
        {
            var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            // Culture is forced to en-US so the dot in "4.7" parses as a decimal point. It is
            // restored in finally because the setting stays on the thread after the test.
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("en-US");
            try
            {
                var loop = new ShItem { TitleInd = "3", Active = true, ShTypeInd = (int)LoopType.LoopTechno, ShPreTypeInd = 1 };
                loop.R0HandInd = "4.7 кОм";
                loop.R1HandInd = "2.2 кОм";
                new ShSync(new ItemObservableCollection<ShItem> { loop }).PutBlock();
                var back = new ShItem { TitleInd = "3" };

                new ShSync(new ItemObservableCollection<ShItem> { back }).GetBlock();

                // The written texts come back as 4700 and 2200, the number scaled by a thousand.
                Assert.Equal(new[] { 4700, 2200 }, new[] { back.R0Hand, back.R1Hand });
            }
            finally
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void KeypadIdentificationIsShownInTheKeypadsInf()
        {
            var ident = new ALLidentificators { dev_soft_version = 0x1203, dev_hard_version = 0x01470002 };
            System.Text.Encoding.ASCII.GetBytes("Keypad").CopyTo(ident.symb_name_device, 0);
            System.Text.Encoding.ASCII.GetBytes("4711").CopyTo(ident.serial_nmb, 0);
            // ParsePage leaves the identification payload in Conf.data, and FromRaw turns it back
            // into the struct that InfoPult reads.
            new ReceivedDataParser().ParsePage(Page(1, ControlGroups.identif_gr, 2, 0, 1, Serializer.ToRaw(ident)), Request(ControlGroups.identif_gr));
            var keypad = new PultItem { Inf = new InfItem() };

            Fiber.ViewModel.PieceParser.InfoPult(Serializer.FromRaw<ALLidentificators>(Conf.data), keypad.Inf);

            var inf = keypad.Inf;
            Assert.Equal(new[] { "Keypad", "4711", "1.2.0.3", "1.2.71" }, new[] { inf.NameDevice, inf.Serial, inf.Software, inf.Hardware });
        }
    }
}
