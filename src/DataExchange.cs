/*
 * Turns a raw response page from a device into state on the shared Configuration singleton.
 * ParsePage checks the 16-byte header by its CRC8 and compares it with the request header. When
 * data_len is non-zero, it strips the open key and CRC16, descrambling Web traffic first. The high
 * nibble of group_typepack marks an error pack or a normal pack; for a normal pack the group,
 * command, type_param and nmb_param pick which Configuration member the payload fills. Callers
 * read results mainly from Configuration and CurrentDevice, which every call updates.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.Linq;
using Fiber.Service;
using Fiber.Model;
using System.Diagnostics;
using Fiber.ModelRaw;

namespace Fiber
{
    /// <summary>
    /// Outcome of one ParsePage call; errorPack is set only when isErrorPack is true, and the
    /// parsed payload itself goes to Configuration instead.
    /// </summary>
    public class ParseResult
    {
        public bool isValidHeader;
        public bool isErrorPack;
        public RespErrorPack errorPack;
    }

    public class ReceivedDataParser
    {
        private readonly Configuration Conf = Configuration.Instance();
        /// <summary>
        /// Header of the last parsed page; its marshalled size also fixes how many header bytes the
        /// Prepare methods cut off, so it must stay a non-null ControlProtoHead.
        /// </summary>
        private ControlProtoHead ParsedHead = new ControlProtoHead();
       
        /// <summary>
        /// A response matches its request when serv_id agrees; all other header fields are ignored
        /// here.
        /// </summary>
        private bool HeaderComparer(ControlProtoHead request, ControlProtoHead response)
        {
            if (request.serv_id == response.serv_id)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Guards indexed writes into Configuration collections: a null collection or an index
        /// outside 0..Count-1 gives false, so the write is skipped with no error.
        /// </summary>
        private static bool IsValidIndex(ICollection items, int index)
        {
            return items != null && index >= 0 && index < items.Count;
        }

		public ParseResult ParsePage(byte[] page, byte[] req)
        {
            ParseResult pr = new ParseResult();
			// Both pages go through the CRC8 header check; a bad request or response header throws
			// ArgumentException out of ParsePage before the response header is stored.
			ControlProtoHead request = Serializer.FromRaw<ControlProtoHead>(PrepareParseHead(req));
            Conf.Header = Serializer.FromRaw<ControlProtoHead>(PrepareParseHead(page));
            pr.isValidHeader = HeaderComparer(request, Conf.Header);

            // Conf.Header and ParsedHead refer to the same object from here on, which is why the
            // update and log groups can read Conf.Header.command.
            ParsedHead = Conf.Header;
            // The device id is taken from every response, including one whose serv_id did not
            // match the request.
            CurrentDevice.devId = ParsedHead.dev_id;

            // Pre-sized to the payload length (data_len minus 2 key bytes and 2 CRC bytes) so
            // later cases see an array even with no data; e.g. data_len 3 gives Max(-1, 0) = 0
            // bytes.
            byte[] data = new byte[Math.Max(ParsedHead.data_len - 4, 0)];
            if (ParsedHead.data_len > 0)
            {
                // Replaces the pre-sized array with the checked payload, which is also kept in
                // Conf.data.
                data = PrepareParseData(page);
                Conf.data = data;
            }

            // High nibble 2 marks an error pack: its payload is decoded into Conf.RespErrorCode
            // and returned in the result as well.
            if (ParsedHead.group_typepack >> 4 == 2)
            {
                this.RespErrorPack(data);
                pr.isErrorPack = true;
                pr.errorPack = Conf.RespErrorCode;
            }

            // High nibble 1 marks a normal pack and the low nibble picks the group; e.g.
            // group_typepack 0x13 gives pack type 1 and group 3.
            if (ParsedHead.group_typepack >> 4 == 1)
            {
                switch ((ControlGroups)(ParsedHead.group_typepack & 0xf))
                {
                    #region IdentGroup
                    case ControlGroups.identif_gr:

                        // Only command 0x00 is handled; iden_t_all replaces Conf.Info as a whole,
                        // the other types patch one field of the existing Conf.Info, and
                        // ToUInt16/ToUInt32 need at least 2 or 4 payload bytes.
                        if (ParsedHead.command == 0x00) // чтение параметров или данных прибора
                        {
                            switch ((CIdentifType)ParsedHead.type_param)
                            {
                                case CIdentifType.iden_t_all:
                                    Conf.Info = Serializer.FromRaw<ALLidentificators>(data);
                                    break;
                                case CIdentifType.iden_t_code_dev:
                                    Conf.Info.code_device = BitConverter.ToUInt16(data, 0);
                                    break;
                                case CIdentifType.iden_t_symb_name:
                                    Conf.Info.symb_name_device = data;
                                    break;
                                case CIdentifType.iden_t_serial_nmb:
                                    Conf.Info.serial_nmb = data;
                                    break;
                                case CIdentifType.iden_t_hard_ver:
                                    Conf.Info.dev_hard_version = BitConverter.ToUInt32(data, 0);
                                    break;
                                case CIdentifType.iden_t_soft_ver:
                                    Conf.Info.dev_soft_version = BitConverter.ToUInt16(data, 0);
                                    break;
                            }
                        }
                        break;
                    #endregion
                    #region ConfigGroup
                    case ControlGroups.config_gr:
                        // Only command 0x01 is handled; type_param picks the config block and, for
                        // indexed blocks, nmb_param picks the slot.
                        if (ParsedHead.command == 0x01) // чтение параметров или данных прибора
                        {
                            switch ((CConfigTypeOP4M_1)ParsedHead.type_param)
                            {
                                case CConfigTypeOP4M_1.cnfg_t_unstruct: // получает неструктурированный файл конфигурации
                                    // The unstructured file arrives in 1024-byte pieces numbered
                                    // by nmb_param, e.g. piece 3 lands at offset 3072; a piece
                                    // that would run past Conf.UnstructData, or a null buffer, is
                                    // dropped.
                                    int unstructOffset = ParsedHead.nmb_param * 1024;
                                    if (Conf.UnstructData != null && unstructOffset + data.Length <= Conf.UnstructData.Length)
                                        Array.Copy(data, 0, Conf.UnstructData, unstructOffset, data.Length);
                                    break;
                                case CConfigTypeOP4M_1.cnfg_t_part: // получает всю конфигурацию разделов
                                    // Part, out and loop blocks are placed by the Serializer
                                    // helpers from nmb_param; the other indexed blocks are stored
                                    // directly below after an index check.
                                    Serializer.PartFromRaw((int)ParsedHead.nmb_param, data);
                                    break;
                                case CConfigTypeOP4M_1.cnfg_t_out: // получает всю конфигурацию выходов
                                    Serializer.OutFromRaw((int)ParsedHead.nmb_param, data);
                                    break;
                                case CConfigTypeOP4M_1.cnfg_t_zone: // получает пакет конфигурации шлейфа
                                    if (IsValidIndex(Conf.Zone, ParsedHead.nmb_param))
                                        Conf.Zone[(int)ParsedHead.nmb_param] = Serializer.FromRaw<ZoneConfig>(data);
                                    break;
                                case CConfigTypeOP4M_1.cnfg_t_loop_local: // получает всю конфигурацию зон локальных шлейфов
                                    Serializer.LoopFromRaw((int)ParsedHead.nmb_param, data);
                                    break;
                                case CConfigTypeOP4M_1.cnfg_t_sens_wireless: // получает пакет конфигурации беспроводного датчика
                                    if (IsValidIndex(Conf.LoopWrls, ParsedHead.nmb_param))
                                        Conf.LoopWrls[(int)ParsedHead.nmb_param] = Serializer.FromRaw<SensWirelessConfig>(data);
                                    break;
                                case CConfigTypeOP4M_1.cnfg_t_exp_modul: // получает пакет конфигурации расширителя
                                    if (IsValidIndex(Conf.Mod, ParsedHead.nmb_param))
                                        Conf.Mod[(int)ParsedHead.nmb_param] = Serializer.FromRaw<ModConfig>(data);
                                    if (ParsedHead.nmb_param == 6) Debug.WriteLine("*** ПОСЛЕДНИЙ МОДУЛЬ ОБНОВЛЕН *** ");
                                    break;
                                case CConfigTypeOP4M_1.cnfg_t_pult: // получает пакет конфигурации пульта
                                    if (IsValidIndex(Conf.Pult, ParsedHead.nmb_param))
                                        Conf.Pult[(int)ParsedHead.nmb_param] = Serializer.FromRaw<PultConfig>(data);
                                    break;
                                case CConfigTypeOP4M_1.cnfg_t_dev_modul: // получает пакет конфигурации внутреннего модуля
                                    break;
                                case CConfigTypeOP4M_1.cnfg_t_obj: // получает пакет конфигурации объекта
                                    Conf.Obj = Serializer.FromRaw<ObjConfig>(data);
                                    break;
                                case CConfigTypeOP4M_1.cnfg_t_ethernet: // получает пакет конфигурации Ethernet интерфейса
                                    Conf.Eth = Serializer.FromRaw<EthernetConfig>(data);
                                    break;
                                case CConfigTypeOP4M_1.cnfg_t_rs485: // получает пакет конфигурации RS-485 интерфейса
                                    Conf.RS485 = Serializer.FromRaw<RS485Config>(data);
                                    break;
                                case CConfigTypeOP4M_1.cnfg_t_mess_send: // получает пакет конфигурации канала дозвона
                                    if (IsValidIndex(Conf.MS, ParsedHead.nmb_param))
                                        Conf.MS[(int)ParsedHead.nmb_param] = Serializer.FromRaw<MessagSenderConfig>(data);
                                    break;
                                case CConfigTypeOP4M_1.cnfg_t_mess_filter: // получает пакет конфигурации фильтра канала дозвона
                                    if (IsValidIndex(Conf.MesSenderFilter, ParsedHead.nmb_param))
                                        Conf.MesSenderFilter[(int)ParsedHead.nmb_param] = Serializer.FromRaw<MessagSenderFilter>(data);
                                    break;
                                case CConfigTypeOP4M_1.cnfg_t_gsm_prof: // получает пакет конфигурации профиля GSM модуля
                                    Conf.Gsm = Serializer.FromRaw<GSMProfileConf>(data);
                                    break;
                                case CConfigTypeOP4M_1.cnfg_t_wirelesss_master: // получает пакет конфигурации профиля базовой станции
                                    Conf.WMConfig = Serializer.FromRaw<WrlsMasterConfig>(data);
                                    break;
                                case CConfigTypeOP4M_1.cnfg_t_user_prof: // получает пакет конфигурации пользователя
                                    // User slots are numbered from 1 in the header: nmb_param 1
                                    // fills User[0], and nmb_param 0 gives index -1, which
                                    // IsValidIndex rejects.
                                    if (IsValidIndex(Conf.User, ParsedHead.nmb_param - 1))
                                        Conf.User[ParsedHead.nmb_param - 1] = Serializer.FromRaw<UserConfig>(data);
                                    break;
                                case CConfigTypeOP4M_1.cnfg_t_control_serv: // получает пакет конфигурации сервера конфигурирования
                                    Conf.ConfigServ = Serializer.FromRaw<ControlServerConfig>(data);
                                    break;
                                case CConfigTypeOP4M_1.cnfg_t_sntp_serv: // получает пакет конфигурации сервера точного времени
                                    Conf.Sntp = Serializer.FromRaw<SntpConfig>(data);
                                    break;
                                case CConfigTypeOP4M_1.cnfg_t_wifi_modul: // получает AccessPoint конфигурацию wifi модуля
                                    Conf.Wifi = Serializer.FromRaw<WiFiConfig>(data);
                                    break;
                            }
                        }
                        break;
                    #endregion
                    #region wireless (radiosensor)
                    case ControlGroups.wireless_gr:
                        // For the wireless group the command byte is split: the top 3 bits give
                        // the radio system and the low 5 bits the command, e.g. 0x41 gives system
                        // 2, command 1.
                        WirelessType wrls = (WirelessType)(ParsedHead.command >> 5);
                        switch (wrls)
                        {
                            case WirelessType.AstraM:
                                switch ((CommandAstraM)(ParsedHead.command & 0x1f)) // ВЫБОР ПРОТОКОЛА AstraM
                                {
                                    case CommandAstraM.create_r_net:  // конфигурация сети
                                        break;
                                    case CommandAstraM.register_sensor:  // регистрация
                                        Conf.RegSensResAstraM = Serializer.FromRaw<RegSensResultAstraM>(data);
                                        break;
                                    case CommandAstraM.get_net_param:
                                        Conf.AstraMNetConf = Serializer.FromRaw<AstraMNetParametrs>(data);
                                        break;
                                }
                                break;
                            case WirelessType.LadogaRK:

                                switch ((CommandLadogaRK)(ParsedHead.command & 0x1f)) // ВЫБОР ПРОТОКОЛА LadogaRK
                                {
                                    case CommandLadogaRK.get_net_param_brshs:
                                        // The extended reply is split: net fields are copied into
                                        // the existing Conf.LadogaRKNetConf and the timing fields
                                        // into Conf.LadogaRKAddNetConf, so both objects must
                                        // already exist.
                                        LadogaRKNetParametrsExt comp = Serializer.FromRaw<LadogaRKNetParametrsExt>(data);

                                        Conf.LadogaRKNetConf.nmb_registered_td = comp.nmb_registered_td;
                                        Conf.LadogaRKNetConf.net_nmb = comp.net_nmb;
                                        Conf.LadogaRKNetConf.pack1  = comp.pack1;
                                        Conf.LadogaRKNetConf.pack2 = comp.pack2;
                              

                                        Conf.LadogaRKAddNetConf.TimeOutControl = comp.TimeOutControl;
                                        Conf.LadogaRKAddNetConf.RestoreTime = comp.RestoreTime;
                                        break;
                                    case CommandLadogaRK.registrat_sensor:
                                        Conf.RegSensResLadogaRK = Serializer.FromRaw<RegSensResultLadogaRK>(data);
                                        break;
                                }
                                break;
                            // LadogaRKI replies share the LadogaRK command codes and are stored in
                            // the same Configuration members.
                            case WirelessType.LadogaRKI:
                                switch ((CommandLadogaRK)(ParsedHead.command & 0x1f)) // ВЫБОР ПРОТОКОЛА LadogaRKI
                                {
                                    case CommandLadogaRK.get_net_param_brshs:
                                        LadogaRKNetParametrsExt comp = Serializer.FromRaw<LadogaRKNetParametrsExt>(data);

                                        Conf.LadogaRKNetConf.nmb_registered_td = comp.nmb_registered_td;
                                        Conf.LadogaRKNetConf.net_nmb = comp.net_nmb;
                                        Conf.LadogaRKNetConf.pack1 = comp.pack1;
                                        Conf.LadogaRKNetConf.pack2 = comp.pack2;

                                        Conf.LadogaRKAddNetConf.TimeOutControl = comp.TimeOutControl;
                                        Conf.LadogaRKAddNetConf.RestoreTime = comp.RestoreTime;
                                        break;
                                    case CommandLadogaRK.registrat_sensor:
                                        Conf.RegSensResLadogaRK = Serializer.FromRaw<RegSensResultLadogaRK>(data);
                                        break;
                                    
                                }
                                break;

                        }
                        break;
                    #endregion
                    #region control
                    case ControlGroups.control_gr: // group of control            
                        if (CurrentDevice.CurCon == ConnectType.Web) // web сервер или устройство
                        {
                        }
                        break;
                    #endregion
                    #region access
                    case ControlGroups.access_gr: // group of access             
                        switch (CurrentDevice.CurCon)
                        {
                            case ConnectType.Web:  // web сервер или устройство
                                // Encrypting is keyed from the current device's serial number,
                                // remote code and system id; DecryptBlock works on the local
                                // payload array through ref.
                                Encrypting encrypt = new Encrypting(CurrentDevice.serNmb, CurrentDevice.remoteCode, CurrentDevice.sysId);
                                // ответ пришел - расшифровываем!
                                encrypt.DecryptBlock(ref data);
                                break;
                        }
                        break;
                    #endregion
                    #region techno
                    case ControlGroups.techno_gr: // group of techno messages        
                        break;
                    #endregion
                    #region test
                    case ControlGroups.test_gr: // group of tests       
                        break;
                    #endregion
                    #region updater
                    case ControlGroups.update_gr: // группа обновления прошивки  
                        // The update group uses only the top 2 bits of command to choose the
                        // operation; type_param then selects the item.
                        switch ((CUpdateComm)(Conf.Header.command >> 6))
                        {
                            case CUpdateComm.cmd_update_info_rd: // команда чтения информации
                                switch ((CUpdateInfoType)ParsedHead.type_param)
                                {
                                    case CUpdateInfoType.ud_i_boot_properties_rd:
                                        break;
                                }
                                break;
                            case CUpdateComm.cmd_update_control: // команда управления обновления
                                switch ((CUpdateControlType)ParsedHead.type_param)
                                {
                                    case CUpdateControlType.ud_c_get_stat_boot_load:
                                        Conf.frmUpdState = Serializer.FromRaw<FirmwareUpdateStatus>(data);
                                        break;
                                }
                                break;
                        }
                        break;
                    #endregion
                    case ControlGroups.log_gr:
                        // Commands 2 and 3 both carry journal records, which are appended after
                        // the records already held.
                        if (Conf.Header.command == 2 || Conf.Header.command == 3)
                        {
                            Com_rd_XX_log(data); //Журнал
                        }
                        break;
                }
            }


            return pr;
        }

        /// <summary>
        /// Appends 16-byte journal records to Conf.JRecord from its first null slot, so repeated
        /// reads fill it in arrival order; e.g. with slots 0-2 filled and 40 bytes of data, records
        /// go to slots 3 and 4 and the last 8 bytes are ignored.
        /// </summary>
        private void Com_rd_XX_log(byte[] data) //Журнал
        {
            // If no slot is null, firstNullId ends equal to the element count and the loop below
            // writes nothing.
            int firstNullId = 0;
            foreach (FullRecordJournal itm in Conf.JRecord)
            {
                if (itm == null)
                {
                    break;
                }
                firstNullId++;
            }

            // One buffer is refilled for each record, so FromRaw sees exactly one record's 16
            // bytes at a time.
            byte[] log_byte = new byte[16];
            // Stops at the last whole record or at the end of Conf.JRecord, whichever comes first.
            for (int i = 0; i < data.Length / 16 && IsValidIndex(Conf.JRecord, firstNullId + i); i++)
            {
               
                Array.Copy(data, i * 16, log_byte, 0, 16);
                Conf.JRecord[firstNullId + i] = Serializer.FromRaw<FullRecordJournal>(log_byte);
            }
        }

        /// <summary>
        /// Returns the first Marshal.SizeOf(ControlProtoHead) bytes of page (16 with this layout)
        /// after checking that the last header byte equals DowCrc8 over the 15 before it; any
        /// failure, including a page shorter than the header, is logged and rethrown as
        /// ArgumentException.
        /// </summary>
        private byte[] PrepareParseHead(byte[] page)
        {
            try
            {
                byte crc_head = page[Marshal.SizeOf(ParsedHead) - 1];
                byte[] crch_body = page.Take(Marshal.SizeOf(ParsedHead) - 1).ToArray();
                if (crc_head != Crc.DowCrc8(0, crch_body))
                {
                    const string t = "Не совпадает контольная сумма CRC8 заголовка.";
                    throw new ArgumentException(t, "DowCrc8");
                }
                byte[] parse_head = page.Take(Marshal.SizeOf(ParsedHead)).ToArray();
                return parse_head;
            }
            catch (Exception e)
            {
                const string t = "Ошибка в заголовке пакета.";
                Log.Err(e);
                throw new ArgumentException(t, "PrepareParseHead");
            }
        }

        /// <summary>
        /// After the header come data_len bytes: a 2-byte open key, the payload and a 2-byte CRC16.
        /// The CRC16 is read from the raw page and checked with Kcrc16ft over key plus payload, and
        /// only the payload is returned; e.g. data_len 10 yields 6 payload bytes. Errors are logged
        /// and rethrown as ArgumentException.
        /// </summary>
        private byte[] PrepareParseData(byte[] page)
        {
            try
            {
                byte[] openKeyBytes = new byte[2] { page[Marshal.SizeOf(ParsedHead)], page[1 + Marshal.SizeOf(ParsedHead)] };
                // BitConverter uses machine byte order, little-endian on x86/x64, for both the key
                // and the CRC.
                ushort openKey = BitConverter.ToUInt16(openKeyBytes, 0);
                //Последние два byte-crc16 - так как размер (capasity), CRC16  привязал к концу блока данных осознано
                byte[] crcBytes = new byte[2] { page[ParsedHead.data_len - 2 + Marshal.SizeOf(ParsedHead)], page[ParsedHead.data_len - 1 + Marshal.SizeOf(ParsedHead)] };
                ushort crc = BitConverter.ToUInt16(crcBytes, 0);
                byte[] parse_data = page.Skip(Marshal.SizeOf(ParsedHead)).Take(ParsedHead.data_len).ToArray();
                // Descrambling changes parse_data in place before the CRC16 check, so the CRC is
                // compared against the descrambled bytes.
                if (CurrentDevice.CurCon == ConnectType.Web && openKey != 0) //Если данные выбраны без шифрования или через USB - дешифровку не выполняем
                {
                    Encrypting encrypt = new Encrypting(CurrentDevice.serNmb, CurrentDevice.remoteCode, CurrentDevice.sysId);
                    encrypt.DescramblePacket(ref parse_data);
                }
                
                byte[] body_data = parse_data.Take(parse_data.Length - 2).ToArray();//Обрезка CRC16 в конце data 

                if (crc != Crc.Kcrc16ft(0, body_data))
                    throw new ArgumentException("Не совпадает контольная сумма CRC16 блока данных.", "Kcrc16ft");

                byte[] data = body_data.Skip(2).Take(body_data.Length - 2).ToArray(); //Обрезка 2 byte ключа в начале
                return data;
            }
            catch (Exception e)
            {
                const string t = "Ошибка при подготовке данных в пакете.";
                Log.Err(e);
                throw new ArgumentException(t, "PrepareParseData");
            }
        }

        /// <summary>
        /// Picks the error layout by payload length: a length equal to the marshalled size of
        /// RespErrorPack or of RespRulingErrorPack decodes that type into Conf.RespErrorCode, any
        /// other length keeps the previous value, and the code and its specifics are then written
        /// to the log.
        /// </summary>
        private void RespErrorPack(byte[] data)
        {
            if (data.Length == Marshal.SizeOf(typeof(RespErrorPack)))
            {
                Conf.RespErrorCode = Serializer.FromRaw<RespErrorPack>(data);
            }
            if (data.Length == Marshal.SizeOf(typeof(RespRulingErrorPack)))
            {
                Conf.RespErrorCode = Serializer.FromRaw<RespRulingErrorPack>(data);
            }

            Log.Add("[error: " + Conf.RespErrorCode.error + ".  " + "error_specifics: " + Conf.RespErrorCode.error_specifics + "]");
        }
    }

    #region control_packets

    /// <summary>
    /// Wire header: Pack = 1 keeps the fields back to back in this order, 16 bytes in all, with
    /// head_crc last as the CRC8 of the first 15; group_typepack holds pack type in the high nibble
    /// and group in the low, and data_len counts open key, payload and CRC16.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    [Serializable]
    public class ControlProtoHead // заголовок пакета
    {
        public UInt32 obj_id;
        public UInt16 serv_id;
        public byte cmd_id;
        public byte reserv;
        public byte dev_id;
        public byte group_typepack;
        public byte command;
        public byte type_param;
        public byte nmb_param;
        public UInt16 data_len;
        public byte head_crc;
    }

    /// <summary>
    /// Describes a whole packet in wire order: header, open key, data words, CRC16.
    /// </summary>
    public class ControlProtoPack // пакет
    {
        public ControlProtoHead control_proto_head;
        public UInt16 open_key;
        public UInt16[] Data;
        public UInt16 crc;
    }


    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    [Serializable]
    public class RespErrorPack // пакет ошибки
    {
        public byte error;
        public byte error_specifics;
    }

    /// <summary>
    /// Laid out sequentially with base fields first; its marshalled size differs from
    /// RespErrorPack's, which is how RespErrorPack(byte[]) tells the two apart.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    [Serializable]
    public class RespRulingErrorPack : RespErrorPack // пакет ошибки
    {
        public UInt32 id;
        public byte error;
        public byte error_specifics;
    }
    #endregion
}
