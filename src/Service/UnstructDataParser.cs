/*
 * Converts between the flat image Conf.UnstructData and the separate blocks of Configuration.
 * Layout lists the block types in image order, each with its count for the current device and its
 * byte size. ConfUnstructTransform walks Layout to cut the image into slices and hand each slice
 * to Put; UnstructFromConf walks it again to fill a cleared image with the bytes from Take. Both
 * keep one running offset, so the two directions agree only while Layout is unchanged between them
 * and matches the image.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Fiber.Model;
using Fiber.ModelRaw;

namespace Fiber.Service
{
    /// <summary>
    /// The panel's unstructured configuration (the pages of Conf.UnstructData) holds every
    /// configuration block one after another, in the order of their block types and each as it
    /// goes on the wire: the parts of type t, then of type t + 1, and so on.
    /// </summary>
    public class UnstructDataParser
    {
        private readonly Configuration Conf = Configuration.Instance();

        /// <summary>Блоки образа: тип, количество и размер каждого</summary>
        public static IEnumerable<(CConfigTypeOP4M_1 type, int count, int size)> Layout()
        {
            // The output size is the marshalled OutConfig size minus IntPtr.Size, plus
            // MaxFunctOutputs OutputFunction records. IntPtr.Size is 4 in a 32-bit process and 8
            // in a 64-bit one, so this size depends on the process. For example, 40 - 4 + 8 × 4 =
            // 68.
            int outSize = Marshal.SizeOf(typeof(OutConfig)) - IntPtr.Size + Marshal.SizeOf(typeof(OutputFunction)) * CurrentDevice.MaxFunctOutputs;
            // The partition size is 24 fixed bytes, then MaxTypeON TypeArmed records, then 32 more
            // bytes.
            yield return (CConfigTypeOP4M_1.cnfg_t_part, CurrentDevice.MaxPart, 24 + Marshal.SizeOf(typeof(TypeArmed)) * CurrentDevice.MaxTypeON + 32);
            yield return (CConfigTypeOP4M_1.cnfg_t_out, CurrentDevice.MaxLocalOut, outSize);
            yield return (CConfigTypeOP4M_1.cnfg_t_zone, CurrentDevice.MaxZone, Marshal.SizeOf(typeof(ZoneConfig)));
            yield return (CConfigTypeOP4M_1.cnfg_t_loop_local, CurrentDevice.MaxLocalLoops, Marshal.SizeOf(typeof(LoopLocalConfig)) + Marshal.SizeOf(typeof(GuardSinglConf)));
            yield return (CConfigTypeOP4M_1.cnfg_t_sens_wireless, CurrentDevice.MaxWirelessSens, Marshal.SizeOf(typeof(SensWirelessConfig)));
            yield return (CConfigTypeOP4M_1.cnfg_t_exp_modul, CurrentDevice.MaxMod, Marshal.SizeOf(typeof(ModConfig)));
            yield return (CConfigTypeOP4M_1.cnfg_t_pult, CurrentDevice.MaxPult, Marshal.SizeOf(typeof(PultConfig)));
            // Blocks with a count of 1 are single fields of Configuration; Put and Take ignore the
            // index for these.
            yield return (CConfigTypeOP4M_1.cnfg_t_obj, 1, Marshal.SizeOf(typeof(ObjConfig)));
            yield return (CConfigTypeOP4M_1.cnfg_t_ethernet, 1, Marshal.SizeOf(typeof(EthernetConfig)));
            yield return (CConfigTypeOP4M_1.cnfg_t_rs485, 1, Marshal.SizeOf(typeof(RS485Config)));
            yield return (CConfigTypeOP4M_1.cnfg_t_mess_send, CurrentDevice.MaxMS, Marshal.SizeOf(typeof(MessagSenderConfig)));
            yield return (CConfigTypeOP4M_1.cnfg_t_mess_filter, CurrentDevice.MaxMS, Marshal.SizeOf(typeof(MessagSenderFilter)));
            yield return (CConfigTypeOP4M_1.cnfg_t_gsm_prof, 1, Marshal.SizeOf(typeof(GSMProfileConf)));
            yield return (CConfigTypeOP4M_1.cnfg_t_wirelesss_master, 1, Marshal.SizeOf(typeof(WrlsMasterConfig)));
            yield return (CConfigTypeOP4M_1.cnfg_t_user_prof, CurrentDevice.MaxUsers, Marshal.SizeOf(typeof(UserConfig)));
            yield return (CConfigTypeOP4M_1.cnfg_t_control_serv, 1, Marshal.SizeOf(typeof(ControlServerConfig)));
            yield return (CConfigTypeOP4M_1.cnfg_t_sntp_serv, 1, Marshal.SizeOf(typeof(SntpConfig)));
            yield return (CConfigTypeOP4M_1.cnfg_t_wifi_modul, 1, Marshal.SizeOf(typeof(WiFiConfig)));
        }

        /// <summary>Разбирает образ Conf.UnstructData по блокам Configuration</summary>
        public void ConfUnstructTransform()
        {
            // The offset grows by size for every instance of a block; for example, 2 parts of 40
            // bytes put the first output at offset 80.
            int offset = 0;
            foreach (var (type, count, size) in Layout())
            {
                for (int i = 0; i < count; i++)
                {
                    var data = new byte[size];
                    // Array.Copy throws when the image is shorter than the total size that Layout
                    // sums to.
                    Array.Copy(Conf.UnstructData, offset, data, 0, size);
                    Put(type, i, data);
                    offset += size;
                }
            }
        }

        /// <summary>Собирает образ Conf.UnstructData из блоков Configuration</summary>
        public void UnstructFromConf()
        {
            int offset = 0;
            // The image is cleared first, so bytes past the last block stay zero, and so do bytes
            // after any block that Take returns shorter than its size.
            Array.Clear(Conf.UnstructData, 0, Conf.UnstructData.Length);
            foreach (var (type, count, size) in Layout())
            {
                for (int i = 0; i < count; i++)
                {
                    // The returned array is copied whole, while the offset moves by the layout
                    // size; CopyTo throws when the array does not fit in the rest of the image.
                    Take(type, i).CopyTo(Conf.UnstructData, offset);
                    offset += size;
                }
            }
        }

        /// <summary>
        /// Parts, outputs and local loops go through Serializer helpers that take the index and
        /// store the result themselves; every other block is unmarshalled here into Conf's array
        /// slot or single field.
        /// </summary>
        private void Put(CConfigTypeOP4M_1 type, int i, byte[] data)
        {
            switch (type)
            {
                case CConfigTypeOP4M_1.cnfg_t_part: Serializer.PartFromRaw(i, data); break;
                case CConfigTypeOP4M_1.cnfg_t_out: Serializer.OutFromRaw(i, data); break;
                case CConfigTypeOP4M_1.cnfg_t_zone: Conf.Zone[i] = Serializer.FromRaw<ZoneConfig>(data); break;
                case CConfigTypeOP4M_1.cnfg_t_loop_local: Serializer.LoopFromRaw(i, data); break;
                case CConfigTypeOP4M_1.cnfg_t_sens_wireless: Conf.LoopWrls[i] = Serializer.FromRaw<SensWirelessConfig>(data); break;
                case CConfigTypeOP4M_1.cnfg_t_exp_modul: Conf.Mod[i] = Serializer.FromRaw<ModConfig>(data); break;
                case CConfigTypeOP4M_1.cnfg_t_pult: Conf.Pult[i] = Serializer.FromRaw<PultConfig>(data); break;
                case CConfigTypeOP4M_1.cnfg_t_obj: Conf.Obj = Serializer.FromRaw<ObjConfig>(data); break;
                case CConfigTypeOP4M_1.cnfg_t_ethernet: Conf.Eth = Serializer.FromRaw<EthernetConfig>(data); break;
                case CConfigTypeOP4M_1.cnfg_t_rs485: Conf.RS485 = Serializer.FromRaw<RS485Config>(data); break;
                case CConfigTypeOP4M_1.cnfg_t_mess_send: Conf.MS[i] = Serializer.FromRaw<MessagSenderConfig>(data); break;
                case CConfigTypeOP4M_1.cnfg_t_mess_filter: Conf.MesSenderFilter[i] = Serializer.FromRaw<MessagSenderFilter>(data); break;
                case CConfigTypeOP4M_1.cnfg_t_gsm_prof: Conf.Gsm = Serializer.FromRaw<GSMProfileConf>(data); break;
                case CConfigTypeOP4M_1.cnfg_t_wirelesss_master: Conf.WMConfig = Serializer.FromRaw<WrlsMasterConfig>(data); break;
                case CConfigTypeOP4M_1.cnfg_t_user_prof: Conf.User[i] = Serializer.FromRaw<UserConfig>(data); break;
                case CConfigTypeOP4M_1.cnfg_t_control_serv: Conf.ConfigServ = Serializer.FromRaw<ControlServerConfig>(data); break;
                case CConfigTypeOP4M_1.cnfg_t_sntp_serv: Conf.Sntp = Serializer.FromRaw<SntpConfig>(data); break;
                case CConfigTypeOP4M_1.cnfg_t_wifi_modul: Conf.Wifi = Serializer.FromRaw<WiFiConfig>(data); break;
            }
        }

        private byte[] Take(CConfigTypeOP4M_1 type, int i)
        {
            switch (type)
            {
                case CConfigTypeOP4M_1.cnfg_t_part: return Serializer.PartToRaw(i);
                case CConfigTypeOP4M_1.cnfg_t_out: return Serializer.OutToRaw(i);
                case CConfigTypeOP4M_1.cnfg_t_zone: return Serializer.ToRaw(Conf.Zone[i]);
                case CConfigTypeOP4M_1.cnfg_t_loop_local: return Serializer.LoopToRaw(i);
                case CConfigTypeOP4M_1.cnfg_t_sens_wireless: return Serializer.ToRaw(Conf.LoopWrls[i]);
                case CConfigTypeOP4M_1.cnfg_t_exp_modul: return Serializer.ToRaw(Conf.Mod[i]);
                case CConfigTypeOP4M_1.cnfg_t_pult: return Serializer.ToRaw(Conf.Pult[i]);
                case CConfigTypeOP4M_1.cnfg_t_obj: return Serializer.ToRaw(Conf.Obj);
                case CConfigTypeOP4M_1.cnfg_t_ethernet: return Serializer.ToRaw(Conf.Eth);
                case CConfigTypeOP4M_1.cnfg_t_rs485: return Serializer.ToRaw(Conf.RS485);
                case CConfigTypeOP4M_1.cnfg_t_mess_send: return Serializer.ToRaw(Conf.MS[i]);
                case CConfigTypeOP4M_1.cnfg_t_mess_filter: return Serializer.ToRaw(Conf.MesSenderFilter[i]);
                case CConfigTypeOP4M_1.cnfg_t_gsm_prof: return Serializer.ToRaw(Conf.Gsm);
                case CConfigTypeOP4M_1.cnfg_t_wirelesss_master: return Serializer.ToRaw(Conf.WMConfig);
                case CConfigTypeOP4M_1.cnfg_t_user_prof: return Serializer.ToRaw(Conf.User[i]);
                case CConfigTypeOP4M_1.cnfg_t_control_serv: return Serializer.ToRaw(Conf.ConfigServ);
                case CConfigTypeOP4M_1.cnfg_t_sntp_serv: return Serializer.ToRaw(Conf.Sntp);
                // The default branch covers the Wi-Fi block, which is the last type in Layout; any
                // type that is not listed above would also get the Wi-Fi bytes.
                default: return Serializer.ToRaw(Conf.Wifi);
            }
        }
    }
}
