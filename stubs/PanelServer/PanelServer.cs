// A stand-in for the configuration server and the panel behind it, for tests and tries.
// It listens on 127.0.0.1 only, takes the program's handshake (PackToConfigServer), then answers
// each request as a panel would, from a store it keeps in memory: identification, the access
// session, configuration blocks and pages, the journal, control and techno states, a firmware
// update and a factory reset. Frames, CRCs and scrambling are the program's own (ControlProtoHead,
// Crc, Encrypting). On a second port it also stands for the panel's USB cable: frames as the
// program sends them over USB, with no handshake and no scrambling (see stubs/LibUsbDotNet).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using Fiber.Model;
using Fiber.ModelRaw;
using Fiber.Service;

namespace Fiber.Stubs
{
    /// <summary>
    /// One panel (code 71) behind a configuration server on 127.0.0.1, and on its USB link when a
    /// USB port is given. Every connection has its own access session and journal cursor; the store
    /// is the panel's and is shared by all of them. Installing an update and the factory reset
    /// restart the panel: every connection is dropped and both ports are closed for a moment.
    /// Block counts and sizes are those of UnstructDataParser.Layout() when the stand-in is made
    /// (under the limits in CurrentDevice then).
    /// </summary>
    public class PanelServer
    {
        public const byte DeviceCode = 71;
        public const ushort SoftVersion = 0x1203;                        // 1.2.0.3 until an update
        public const uint HardVersion = 1u << 24 | 1u << 16 | DeviceCode; // 1.71.1

        private const int HeadSize = 16;
        private const int PageSize = 1024;
        private const int RecordsInReply = 64;
        private const int MaxUpdateBlock = 1032;
        private const int TargetNameSize = 64;
        private const int RestartPause = 1000;
        // Строки охранного журнала программы: удаленное изменение настройки, вход в удаленное программирование
        private const ushort EventRemoteChange = 16;
        private const ushort EventRemoteProgramming = 37;

        private readonly uint serial, password, remoteCode, sysId;
        private TcpListener listener, usbListener;
        private int port, usbPort;
        private volatile bool stopped;
        private readonly List<TcpClient> clients = new List<TcpClient>();
        private readonly object panel = new object();

        // Блоки конфигурации по (тип, номер на линии) в порядке образа
        private readonly List<(CConfigTypeOP4M_1 type, int nmb)> order = new List<(CConfigTypeOP4M_1, int)>();
        private readonly Dictionary<(CConfigTypeOP4M_1 type, int nmb), byte[]> blocks = new Dictionary<(CConfigTypeOP4M_1, int), byte[]>();
        private readonly List<byte[]>[] journals = { new List<byte[]>(), new List<byte[]>(), new List<byte[]>() };
        private readonly Dictionary<int, PartState> parts = new Dictionary<int, PartState>();
        private readonly OutState outs = new OutState();
        private readonly ALLidentificators identity;
        private byte[] updateTarget = new byte[TargetNameSize];
        // Блоки файла обновления по номеру страницы; нулевая - заголовок файла (BskFirstPage)
        private readonly SortedDictionary<int, byte[]> updatePages = new SortedDictionary<int, byte[]>();
        private ushort softVersion = SoftVersion;

        /// <summary>State of one connection</summary>
        private class Session
        {
            public bool Open;
            public bool Changed;
            public int Log = -1;
            public int Cursor;
        }

        private struct Reply
        {
            public bool Error;
            public byte[] Data;
            public bool Restart;
        }

        /// <summary>usbPort: the port of the USB link, none when negative; 0 takes a free one, as port does</summary>
        public PanelServer(int port, uint serial, uint password, uint remoteCode = 0, uint sysId = 0, int usbPort = -1)
        {
            this.serial = serial;
            this.password = password;
            this.remoteCode = remoteCode;
            this.sysId = sysId;
            this.port = port;
            this.usbPort = usbPort;
            foreach (var (type, count, size) in UnstructDataParser.Layout())
            {
                for (int i = 0; i < count; i++)
                {
                    // Пользователи нумеруются на линии с 1
                    var key = (type, type == CConfigTypeOP4M_1.cnfg_t_user_prof ? i + 1 : i);
                    order.Add(key);
                    blocks[key] = new byte[size];
                }
            }
            identity = new ALLidentificators { code_device = DeviceCode, dev_soft_version = SoftVersion, dev_hard_version = HardVersion };
            Encoding.ASCII.GetBytes(serial.ToString()).CopyTo(identity.serial_nmb, 0);
            Encoding.ASCII.GetBytes("Panel stand-in").CopyTo(identity.symb_name_device, 0);
        }

        /// <summary>Port listened on (a free one when the stand-in was made with port 0)</summary>
        public int Port => port;

        /// <summary>Port of the USB link</summary>
        public int UsbPort => usbPort;

        public void Start()
        {
            stopped = false;
            listener = Listen(ref port, false);
            if (usbPort >= 0) usbListener = Listen(ref usbPort, true);
        }

        public void Stop()
        {
            stopped = true;
            Drop();
        }

        private TcpListener Listen(ref int at, bool usb)
        {
            var l = new TcpListener(IPAddress.Loopback, at);
            l.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            l.Start();
            at = ((IPEndPoint)l.LocalEndpoint).Port;
            new Thread(() => AcceptLoop(l, usb)) { IsBackground = true }.Start();
            return l;
        }

        private void Drop()
        {
            listener?.Stop();
            usbListener?.Stop();
            lock (clients)
            {
                foreach (var client in clients)
                    client.Close();
                clients.Clear();
            }
        }

        /// <summary>The panel restarts: links drop, and it answers again after a pause</summary>
        private void Restart()
        {
            Drop();
            Thread.Sleep(RestartPause);
            if (!stopped) Start();
        }

        private void AcceptLoop(TcpListener l, bool usb)
        {
            try
            {
                while (true)
                {
                    TcpClient client = l.AcceptTcpClient();
                    lock (clients) clients.Add(client);
                    new Thread(() => Serve(client, usb)) { IsBackground = true }.Start();
                }
            }
            catch (SocketException) { }
            catch (ObjectDisposedException) { }
        }

        #region Link

        /// <summary>
        /// Through the server the handshake first (a wrong one closes the connection, a right one
        /// gets no reply); then one reply to each request. A header with a wrong CRC8 loses the
        /// framing and closes the connection; a data area with a wrong CRC16 is dropped without a
        /// reply, as by a panel. A reply that restarts the panel is sent before it restarts.
        /// </summary>
        private void Serve(TcpClient client, bool usb)
        {
            var session = new Session();
            try
            {
                NetworkStream stream = client.GetStream();
                if (!usb && !Handshake(ReadExactly(stream, Marshal.SizeOf(typeof(PackToConfigServer))))) return;
                while (true)
                {
                    byte[] raw = ReadExactly(stream, HeadSize);
                    if (raw == null || raw[HeadSize - 1] != Crc.DowCrc8(0, raw.Take(HeadSize - 1).ToArray())) return;
                    var head = Serializer.FromRaw<ControlProtoHead>(raw);
                    byte[] area = ReadExactly(stream, head.data_len);
                    if (area == null) return;
                    byte[] reply = Answer(head, area, session, usb, out bool restart);
                    if (reply != null) stream.Write(reply, 0, reply.Length);
                    if (restart) new Thread(Restart) { IsBackground = true }.Start();
                }
            }
            catch (IOException) { }
            catch (ObjectDisposedException) { }
            finally
            {
                client.Close();
                lock (clients) clients.Remove(client);
            }
        }

        private static byte[] ReadExactly(Stream stream, int count)
        {
            var buf = new byte[count];
            for (int got = 0, n; got < count; got += n)
                if ((n = stream.Read(buf, got, count - got)) == 0) return null;
            return buf;
        }

        private bool Handshake(byte[] raw)
        {
            if (raw == null) return false;
            var pack = Serializer.FromRaw<PackToConfigServer>(raw);
            return pack.CRC16 == Crc.Kcrc16ft(0, raw.Skip(2).ToArray())
                && pack.NetPackType == (ushort)ServerCommand.Handshake
                && pack.SerialDev == serial;
        }

        /// <summary>Over USB nothing is scrambled or encrypted</summary>
        private byte[] Answer(ControlProtoHead head, byte[] area, Session session, bool usb, out bool restart)
        {
            restart = false;
            if (area.Length < 4) return null;
            var enc = new Encrypting(serial, remoteCode, sysId);
            if (!usb) enc.DescramblePacket(ref area);
            ushort crc = BitConverter.ToUInt16(area, area.Length - 2);
            if (crc != Crc.Kcrc16ft(0, area.Take(area.Length - 2).ToArray())) return null;
            byte[] payload = area.Skip(2).Take(area.Length - 4).ToArray();

            var group = (ControlGroups)(head.group_typepack & (byte)ControlGroups.all_groups);
            if (!usb && (group == ControlGroups.access_gr || group == ControlGroups.control_gr))
                enc.DecryptBlock(ref payload);
            Reply reply;
            lock (panel) reply = Execute(head, group, payload, session);
            restart = reply.Restart;
            return Frame(head, reply, usb);
        }

        /// <summary>Reply frame: the request's header with kind and length, data area scrambled but over USB</summary>
        private byte[] Frame(ControlProtoHead request, Reply reply, bool usb)
        {
            var kind = reply.Error ? CGroupTypePack.resp_err_grt : CGroupTypePack.response_grt;
            var head = new ControlProtoHead
            {
                obj_id = request.obj_id,
                serv_id = request.serv_id,
                cmd_id = request.cmd_id,
                dev_id = DeviceCode,
                group_typepack = (byte)((int)kind << 4 | request.group_typepack & (byte)ControlGroups.all_groups),
                command = request.command,
                type_param = request.type_param,
                nmb_param = request.nmb_param,
                data_len = (ushort)(2 + reply.Data.Length + 2)
            };
            byte[] raw = Serializer.ToRaw(head);
            raw[HeadSize - 1] = (byte)Crc.DowCrc8(0, raw.Take(HeadSize - 1).ToArray());

            var area = new byte[head.data_len];
            reply.Data.CopyTo(area, 2);
            BitConverter.GetBytes((ushort)Crc.Kcrc16ft(0, area.Take(area.Length - 2).ToArray())).CopyTo(area, area.Length - 2);
            if (!usb) new Encrypting(serial, remoteCode, sysId).ScramblePacket(ref area);
            return raw.Concat(area).ToArray();
        }

        private static Reply Ok(byte[] data = null) => new Reply { Data = data ?? new byte[0] };

        private static Reply Fail(ControlProtoError error, byte specifics = 0) => new Reply { Error = true, Data = new[] { (byte)error, specifics } };

        private static byte[] Zeroed<T>() => new byte[Marshal.SizeOf(typeof(T))];

        #endregion

        #region Panel

        /// <summary>Identification and access need no session; everything else does</summary>
        private Reply Execute(ControlProtoHead head, ControlGroups group, byte[] payload, Session session)
        {
            if (group == ControlGroups.identif_gr) return Identify(head);
            if (group == ControlGroups.access_gr) return Access(head, payload, session);
            if (!session.Open) return Fail(ControlProtoError.c_err_open_conf_sess);
            switch (group)
            {
                case ControlGroups.config_gr: return Config(head, payload, session);
                case ControlGroups.control_gr: return Control(head);
                case ControlGroups.log_gr: return Journal(head, payload, session);
                case ControlGroups.techno_gr: return Techno(head);
                case ControlGroups.update_gr: return Update(head, payload);
                case ControlGroups.exp_modul_gr:
                    return head.command >= 3 && head.command <= 5 ? Ok() : Fail(ControlProtoError.c_err_command);
                default: return Fail(ControlProtoError.c_err_command);
            }
        }

        /// <summary>Command 0: the panel itself; 1 and 2 (modules, keypads): none are attached</summary>
        private Reply Identify(ControlProtoHead head)
        {
            if (head.command == 1 || head.command == 2) return Fail(ControlProtoError.c_err_nmb_param);
            if (head.command != 0) return Fail(ControlProtoError.c_err_command);
            switch ((CIdentifType)head.type_param)
            {
                case CIdentifType.iden_t_all: return Ok(Serializer.ToRaw(identity));
                case CIdentifType.iden_t_code_dev: return Ok(BitConverter.GetBytes(identity.code_device));
                case CIdentifType.iden_t_symb_name: return Ok(identity.symb_name_device);
                case CIdentifType.iden_t_serial_nmb: return Ok(identity.serial_nmb);
                case CIdentifType.iden_t_hard_ver: return Ok(BitConverter.GetBytes(identity.dev_hard_version));
                case CIdentifType.iden_t_soft_ver: return Ok(BitConverter.GetBytes(identity.dev_soft_version));
                default: return Fail(ControlProtoError.c_err_type_param);
            }
        }

        /// <summary>Command 0 opens the session with u32 password + 4 zero bytes; 0x40 extends it</summary>
        private Reply Access(ControlProtoHead head, byte[] payload, Session session)
        {
            switch (head.command)
            {
                case 0:
                    if (payload.Length != 8) return Fail(ControlProtoError.c_err_data_len);
                    if (BitConverter.ToUInt32(payload, 0) != password) return Fail(ControlProtoError.c_err_wrong_password);
                    session.Open = true;
                    AddRecord(EventRemoteProgramming);
                    return Ok();
                case 0x40:
                    return session.Open ? Ok() : Fail(ControlProtoError.c_err_open_conf_sess);
                default:
                    return Fail(ControlProtoError.c_err_command);
            }
        }

        /// <summary>
        /// 1 reads a block (type cnfg_t_unstruct: a 1024-byte page of the image), 2 writes one,
        /// 3 type 1/2/3 reads an e-key (none is touched: time-out) / calibrates / inits the wireless
        /// system, 4 type 1/2 starts / ends a write from a file. The first write of a session goes
        /// into the journal.
        /// </summary>
        private Reply Config(ControlProtoHead head, byte[] payload, Session session)
        {
            var key = (type: (CConfigTypeOP4M_1)head.type_param, nmb: (int)head.nmb_param);
            switch (head.command)
            {
                case 1:
                    if (key.type == CConfigTypeOP4M_1.cnfg_t_unstruct)
                    {
                        // The program's image is MaxUnstructSize bytes: what the blocks leave stays zero
                        byte[] image = order.SelectMany(k => blocks[k]).ToArray();
                        Array.Resize(ref image, Math.Max(image.Length, CurrentDevice.MaxUnstructSize));
                        int offset = head.nmb_param * PageSize;
                        if (offset >= image.Length) return Fail(ControlProtoError.c_err_nmb_param);
                        return Ok(image.Skip(offset).Take(PageSize).ToArray());
                    }
                    if (!blocks.TryGetValue(key, out byte[] block)) return Fail(UnknownBlock(key.type));
                    return Ok((byte[])block.Clone());
                case 2:
                    if (!blocks.TryGetValue(key, out byte[] old)) return Fail(UnknownBlock(key.type));
                    if (payload.Length != old.Length) return Fail(ControlProtoError.c_err_data_len);
                    blocks[key] = payload;
                    if (!session.Changed) AddRecord(EventRemoteChange);
                    session.Changed = true;
                    return Ok();
                case 3:
                    switch (head.type_param)
                    {
                        case 1: return Fail(ControlProtoError.c_err_time_out);
                        case 2: return Ok();
                        case 3: return payload.Length == 2 ? Ok() : Fail(ControlProtoError.c_err_data_len);
                        default: return Fail(ControlProtoError.c_err_type_param);
                    }
                case 4:
                    return head.type_param == 1 || head.type_param == 2 ? Ok() : Fail(ControlProtoError.c_err_type_param);
                default:
                    return Fail(ControlProtoError.c_err_command);
            }
        }

        private ControlProtoError UnknownBlock(CConfigTypeOP4M_1 type)
        {
            return order.Any(k => k.type == type) ? ControlProtoError.c_err_nmb_param : ControlProtoError.c_err_type_param;
        }

        /// <summary>
        /// command = type &lt;&lt; 4 | cmd, type_param = partition, nmb_param = index in it. Partitions
        /// keep armed, arming type, locks and excluded zones (PartState); outputs are the bits of
        /// one OutState, at the board position of the output configured with that partition and index.
        /// </summary>
        private Reply Control(ControlProtoHead head)
        {
            int cmd = head.command & 0x0F, part = head.type_param, nmb = head.nmb_param;
            if (!parts.TryGetValue(part, out PartState state)) parts[part] = state = new PartState();
            switch ((ControlTypes)(head.command >> 4))
            {
                case ControlTypes.etInput:
                    switch ((ControlCommandInput)cmd)
                    {
                        case ControlCommandInput.icGetInputState:
                        case ControlCommandInput.icGetWirSensState: return Ok(Zeroed<LoopState>());
                        case ControlCommandInput.icGetGrInputState:
                        case ControlCommandInput.icGetGrWirSensState: return Fail(ControlProtoError.c_err_command);
                        default: return cmd <= (int)ControlCommandInput.icGetGrWirSensState ? Ok() : Fail(ControlProtoError.c_err_command);
                    }
                case ControlTypes.etOutput:
                    if (cmd == (int)ControlCommandOutput.ocGetOutputState) return Ok(Serializer.ToRaw(outs));
                    if (cmd == (int)ControlCommandOutput.ocPutFunctionOutput) return Ok();
                    if (cmd > (int)ControlCommandOutput.ocOffTestOutput) return Fail(ControlProtoError.c_err_command);
                    byte[] output = order.Where(k => k.type == CConfigTypeOP4M_1.cnfg_t_out).Select(k => blocks[k])
                        .FirstOrDefault(b => BitConverter.ToUInt16(b, 0) == Const.ID_OUTPUT && b[2] == part && b[3] == nmb);
                    if (output == null) return Fail(ControlProtoError.c_err_nmb_param);
                    // Бит выхода на плате: модуль × 8 + номер в модуле, у радиовыхода - адрес - 1 (как читает программа)
                    int bit = (output[5] >> 1 & 1) == 0 ? output[6] * 8 + output[7] : output[6] - 1;
                    // Включение: activate, on, test on; выключение: deactivate, off, test off
                    if (cmd == 0 || cmd == 2 || cmd == 6) outs.statuses |= 1u << bit;
                    else outs.statuses &= ~(1u << bit);
                    return Ok();
                case ControlTypes.etZone:
                    switch ((ControlCommandZone)cmd)
                    {
                        case ControlCommandZone.zcExcludeZone: state.CurrExceptZone |= 1UL << nmb; return Ok();
                        case ControlCommandZone.zcIcludeZone: state.CurrExceptZone &= ~(1UL << nmb); return Ok();
                        case ControlCommandZone.zcGetZoneState:
                            return Ok(Serializer.ToRaw(new ZoneState { pack = (byte)(state.CurrExceptZone >> nmb & 1) }));
                        case ControlCommandZone.zcGetLoopZoneState: return Ok(Zeroed<ZoneShState>());
                        case ControlCommandZone.zcGetAllZoneState: return Fail(ControlProtoError.c_err_command);
                        default: return cmd <= (int)ControlCommandZone.zcGetLoopZoneState ? Ok() : Fail(ControlProtoError.c_err_command);
                    }
                case ControlTypes.etPartition:
                    switch ((ControlCommandPart)cmd)
                    {
                        case ControlCommandPart.pcArmPartition: state.pack1 |= 1; state.CurrTypeArmed = head.nmb_param; return Ok();
                        case ControlCommandPart.pcDisarmPartition: state.pack1 &= 0xFE; return Ok();
                        case ControlCommandPart.pcLockPartition: state.lockArmed |= (byte)(1 << (nmb & 3)); return Ok();
                        case ControlCommandPart.pcUnlockPartition: state.lockArmed &= (byte)~(1 << (nmb & 3)); return Ok();
                        case ControlCommandPart.pcLockObject: state.objRef |= 1; return Ok();
                        case ControlCommandPart.pcUnlockObject: state.objRef &= 0xFFFE; return Ok();
                        case ControlCommandPart.pcGetPartitionState:
                        case ControlCommandPart.pcGetStatLockPartition:
                        case ControlCommandPart.pcGetStatLockObject: return Ok(Serializer.ToRaw(state));
                        case ControlCommandPart.pcGetPartOpenZones: return Ok(BitConverter.GetBytes(state.ShadowStatZone));
                        default: return cmd <= (int)ControlCommandPart.pcClearTechAlarms ? Ok() : Fail(ControlProtoError.c_err_command);
                    }
                default:
                    return Fail(ControlProtoError.c_err_command);
            }
        }

        /// <summary>
        /// type_param = CLogType. Open replies the u16 count, next up to 64 records from the cursor,
        /// offset (u16) puts the cursor that many records before the end, time zone one sbyte in
        /// quarter hours.
        /// </summary>
        private Reply Journal(ControlProtoHead head, byte[] payload, Session session)
        {
            var command = (CLogComm)head.command;
            if (command == CLogComm.com_get_time_zone)
                return Ok(new[] { (byte)(sbyte)(TimeZoneInfo.Local.GetUtcOffset(DateTime.Now).TotalMinutes / 15) });
            if (head.type_param >= journals.Length) return Fail(ControlProtoError.c_err_type_param);
            List<byte[]> journal = journals[head.type_param];
            bool opened = session.Log == head.type_param;
            switch (command)
            {
                case CLogComm.com_rd_log_open:
                    session.Log = head.type_param;
                    session.Cursor = 0;
                    return Ok(BitConverter.GetBytes((ushort)journal.Count));
                case CLogComm.com_rd_log_closed:
                    session.Log = -1;
                    return Ok();
                case CLogComm.com_rd_next_log:
                    if (!opened) return Fail(ControlProtoError.c_err_executing);
                    byte[] records = journal.Skip(session.Cursor).Take(RecordsInReply).SelectMany(r => r).ToArray();
                    session.Cursor += records.Length / Marshal.SizeOf(typeof(FullRecordJournal));
                    return Ok(records);
                case CLogComm.com_rd_offset_log:
                    if (!opened) return Fail(ControlProtoError.c_err_executing);
                    if (payload.Length != 2) return Fail(ControlProtoError.c_err_data_len);
                    session.Cursor = Math.Max(0, journal.Count - BitConverter.ToUInt16(payload, 0));
                    return Ok();
                case CLogComm.com_remove_log:
                    journal.Clear();
                    return Ok();
                default:
                    return Fail(ControlProtoError.c_err_command);
            }
        }

        /// <summary>Record of the secure journal: now (UTC), the event line, no parameters</summary>
        private void AddRecord(ushort events)
        {
            var record = new FullRecordJournal { timestamp = (uint)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds };
            record.LogRecord.pack = events;
            journals[(int)CLogType.log_secure].Add(Serializer.ToRaw(record));
        }

        /// <summary>Zeroed states of their size; the module parameters have no records</summary>
        private Reply Techno(ControlProtoHead head)
        {
            switch ((CTechnoComm)head.command)
            {
                case CTechnoComm.com_rd_techno_dev:
                    switch ((CTechnoDevRdType)head.type_param)
                    {
                        case CTechnoDevRdType.com_tech_rd_techno_dev: return Ok(Zeroed<ModTechItself>());
                        case CTechnoDevRdType.com_tech_rd_stat_dev: return Ok(Zeroed<ModTechnoState>());
                        default: return Fail(ControlProtoError.c_err_type_param);
                    }
                case CTechnoComm.com_rd_techno_exct_mod:
                    switch ((CTechnoExctModRdType)head.type_param)
                    {
                        case CTechnoExctModRdType.com_tech_rd_stat_e_modul:
                        case CTechnoExctModRdType.com_tech_rd_stat_l_pult: return Ok(Zeroed<ModTechnoState>());
                        case CTechnoExctModRdType.com_tech_rd_techno_param_modul: return Ok(new byte[2]);
                        default: return Fail(ControlProtoError.c_err_type_param);
                    }
                case CTechnoComm.com_communicator_control:
                    if (head.type_param == (byte)CTechnoCommunCntrlType.com_tech_rd_all_connect_stat) return Ok(Zeroed<MSStateOP4M>());
                    return head.type_param <= (byte)CTechnoCommunCntrlType.com_tech_sim_set ? Ok() : Fail(ControlProtoError.c_err_type_param);
                case CTechnoComm.com_internal_pow_supply:
                    return head.type_param <= (byte)CTechnoInPowSupplyType.com_tech_rd_start_test_accumulator ? Ok() : Fail(ControlProtoError.c_err_type_param);
                default:
                    return Fail(ControlProtoError.c_err_command);
            }
        }

        /// <summary>
        /// command = sub &lt;&lt; 4 | module, sub 0/4/8/12 read as command &gt;&gt; 6: info, block write,
        /// control, local target. Blocks are kept by page (type_param high byte, nmb_param low);
        /// the file announces its size in its first page (NumPages × PageSize). The check and the
        /// install refuse a file that is not whole; the install restarts the panel with the file's
        /// software version. The factory reset restarts it with its store as it started.
        /// </summary>
        private Reply Update(ControlProtoHead head, byte[] payload)
        {
            if ((head.command >> 4) % 4 != 0) return Fail(ControlProtoError.c_err_command);
            int received = updatePages.Values.Sum(p => p.Length);
            BskFirstPage file = updatePages.TryGetValue(0, out byte[] first) && first.Length == MaxUpdateBlock ? Serializer.FromRaw<BskFirstPage>(first) : null;
            bool whole = file != null && received == file.NumPages * file.PageSize;
            switch ((CUpdateComm)(head.command >> 6))
            {
                case CUpdateComm.cmd_update_info_rd:
                    switch ((CUpdateInfoType)head.type_param)
                    {
                        case CUpdateInfoType.ud_i_dev_s_vers_rd: return Ok(BitConverter.GetBytes(softVersion));
                        case CUpdateInfoType.ud_i_dev_h_vers_rd: return Ok(BitConverter.GetBytes(HardVersion));
                        case CUpdateInfoType.ud_i_boot_properties_rd:
                            return Ok(Serializer.ToRaw(new FwbskProperties { size = (uint)received, swVersion = file?.SoftwareVersion ?? 0, path = updateTarget }));
                        default: return Fail(ControlProtoError.c_err_type_param);
                    }
                case CUpdateComm.cmd_update_block_wr:
                    if (payload.Length == 0 || payload.Length > MaxUpdateBlock) return Fail(ControlProtoError.c_err_data_len);
                    updatePages[head.type_param << 8 | head.nmb_param] = payload;
                    return Ok();
                case CUpdateComm.cmd_update_control:
                    switch ((CUpdateControlType)head.type_param)
                    {
                        case CUpdateControlType.ud_c_get_stat_boot_load:
                            return Ok(Serializer.ToRaw(new FirmwareUpdateStatus
                            {
                                bytesDownload = (uint)received,
                                bytesTotal = file == null ? 0 : (uint)(file.NumPages * file.PageSize),
                                softwareVersion = file?.SoftwareVersion ?? 0,
                                filename = updateTarget.Concat(new byte[128 - TargetNameSize]).ToArray(),
                                status = whole ? FirmwareLoadStatus.UPDSVC_RC__DOWNLOAD_COMPLETE
                                    : received > 0 ? FirmwareLoadStatus.UPDSVC_RC__IN_PROGRESS : FirmwareLoadStatus.UPDSVC_RC__COMMON_ERR
                            }));
                        case CUpdateControlType.ud_c_boot_crc_check:
                        case CUpdateControlType.ud_c_start_update_dev:
                            if (!whole) return Fail(ControlProtoError.c_err_specif_update, (byte)ErrorUpdateSpecifics.incorrect_file_length);
                            if ((CUpdateControlType)head.type_param == CUpdateControlType.ud_c_boot_crc_check) return Ok();
                            identity.dev_soft_version = softVersion = file.SoftwareVersion;
                            return new Reply { Data = new byte[0], Restart = true };
                        case CUpdateControlType.ud_c_init_dev:
                            FactoryStore();
                            return new Reply { Data = new byte[0], Restart = true };
                        case CUpdateControlType.ud_c_start_boot_load:
                        case CUpdateControlType.ud_c_stop_boot_load:
                        case CUpdateControlType.up_c_get_config_boot_load: return Ok();
                        default: return Fail(ControlProtoError.c_err_type_param);
                    }
                case CUpdateComm.cmd_update_target_local:
                    if (payload.Length != TargetNameSize) return Fail(ControlProtoError.c_err_data_len);
                    updateTarget = payload;
                    updatePages.Clear();
                    return Ok();
                default:
                    return Fail(ControlProtoError.c_err_command);
            }
        }

        /// <summary>The store as the panel leaves the factory: every block zero</summary>
        private void FactoryStore()
        {
            foreach (var key in order)
                blocks[key] = new byte[blocks[key].Length];
        }

        #endregion
    }
}
