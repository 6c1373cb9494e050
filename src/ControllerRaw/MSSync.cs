/*
 * Synchronises each message-sender item with its slot in the shared Configuration: description,
 * telemetry interval, protocol type, per-event filter bits and a table of interface records. Each
 * item's TitleInd minus one picks the slot in both Conf.MS and Conf.MesSenderFilter. Interface
 * rows are split out of the raw InterfaceTabl, read or rebuilt one at a time by SubGet and SubPut,
 * and joined back. Rows from the first interface collection are numbered from 0, and rows from the
 * second start at 4.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using Fiber.Model;
using Fiber.ModelRaw;
using Fiber.Service;

namespace Fiber.ControllerRaw
{
    class MSSync : ISync
    {
        /// <summary>
        /// Set by an as cast, so a collection of any other type leaves this null and both block
        /// methods throw when they enumerate it.
        /// </summary>
        private ItemObservableCollection<MSItem> msModel;
        private Configuration Conf = Configuration.Instance();

        public MSSync(object msModel)
        {
            this.msModel = msModel as ItemObservableCollection<MSItem>;
        }

        public void GetBlock()
        {
            foreach (var ms in msModel)
            {
                Get(ms);
            }
        }

        public void PutBlock()
        {
            foreach (var ms in msModel)
            {
                Put(ms);
            }
        }

        void Get(MSItem ms)
        {
            // TitleInd is one-based text: int.Parse throws on anything non-numeric, and "1"
            // selects slot 0.
            var i = int.Parse(ms.TitleInd) - 1;

            ms.Description = Encoding.Default.GetString(Conf.MS[i].MesSenderDescript).Trim(new [] { '\0' });
            ms.IntervalTelemetry = Conf.MS[i].TelemetryTimeout.ToString();
            ms.ProtocolTypeItem = EnumHelper.Description(Conf.MS[i].TypeProto);

            for (int j = 0; j < ms.MSDataGridCollection.Count; j++)
            {
                int numEvent = ms.MSDataGridCollection[j].EventId;
                // Each event is one bit across four 32-bit words, so EventId 37 gives word 1, bit
                // 5. The lo words feed FirstSection and the hi words feed SecondSection.
                int ind = numEvent / 32;
                ms.MSDataGridCollection[j].FirstSection = Convert.ToBoolean((Conf.MesSenderFilter[i].MessagFilter_lo[ind] >> (numEvent - ind * 32))&1);
                ms.MSDataGridCollection[j].SecondSection = Convert.ToBoolean((Conf.MesSenderFilter[i].MessagFilter_hi[ind] >> (numEvent - ind * 32))&1);
            }


            var itemArr = ms.InterfaceFirstMSCollection;
                    
            foreach (var itemModel in itemArr)
            {
                var j = int.Parse(itemModel.TitleInd) - 1;
                SubGet(itemModel, i, j);
            }

            itemArr = ms.InterfaceSecondMSCollection;

            foreach (var itemModel in itemArr)
            {
                // TitleInd "2" of the second collection therefore lands on row 5.
                var j = int.Parse(itemModel.TitleInd) - 1 + 4;
                SubGet(itemModel, i, j);
            }
        }

        void Put(MSItem ms)
        {
            var i = int.Parse(ms.TitleInd) - 1;

            Array.Clear(Conf.MS[i].MesSenderDescript, 0, Conf.MS[i].MesSenderDescript.Length);
            Encoding.Default.GetBytes(ms.Description).CopyTo(Conf.MS[i].MesSenderDescript, 0);
                
            UInt16 val;
            // An interval that fails to parse as UInt16 keeps the previous timeout instead of
            // overwriting it.
            if (UInt16.TryParse(ms.IntervalTelemetry, out val)) Conf.MS[i].TelemetryTimeout = val;
            Conf.MS[i].TypeProto = EnumHelper.GetItemFromDescription<ProtoType>(ms.ProtocolTypeItem);

            // Every filter word is zeroed first so that the additions below act as bit sets. The
            // loop covers four words, which is events 0 to 127.
            for (int idx=0;idx<4;idx++)
            {
                Conf.MesSenderFilter[i].MessagFilter_lo[idx] = 0;
                Conf.MesSenderFilter[i].MessagFilter_hi[idx] = 0;
            }
            
            for (int j = 0; j < ms.MSDataGridCollection.Count; j++)
            {
                int numEvent = ms.MSDataGridCollection[j].EventId;
                int ind = numEvent / 32;
                // Adds 2 to the power of the bit position when the section is ticked and 0
                // otherwise, so EventId 37 with FirstSection set adds 32 to word 1.
                Conf.MesSenderFilter[i].MessagFilter_lo[ind] += (UInt32)(Math.Pow(2,numEvent-ind*32) * Convert.ToUInt32(ms.MSDataGridCollection[j].FirstSection));
                Conf.MesSenderFilter[i].MessagFilter_hi[ind] += (UInt32)(Math.Pow(2,numEvent-ind*32) * Convert.ToUInt32(ms.MSDataGridCollection[j].SecondSection));
            }

            var itemArr = ms.InterfaceFirstMSCollection;

            foreach (var itemModel in itemArr)
            {
                var j = int.Parse(itemModel.TitleInd) - 1;
                SubPut(itemModel, i, j);
            }

            itemArr = ms.InterfaceSecondMSCollection;

            foreach (var itemModel in itemArr)
            {
                var j = int.Parse(itemModel.TitleInd) - 1 + 4;
                SubPut(itemModel, i, j);
            }
        }

        void SubGet(Object obj, int i, int j)
        {
            var msCollItem = obj as InterfaceMSItem;

            // The text fields are blanked before decoding, so a row whose type has no server or
            // phone shows empty values rather than those from a previous read.
            msCollItem.IfMSTypeItem = "";
            msCollItem.Server = "";
            msCollItem.Port = "";
            msCollItem.Phone = "";

            // The table is viewed as rows the size of NoneInfCnf, one per interface slot, and row
            // j holds this interface.
            var MassRaw = Aux.OneToTwo(Conf.MS[i].InterfaceTabl, Marshal.SizeOf(typeof(NoneInfCnf)));

            // The first byte of the row selects its record layout; zero means no interface and
            // marks the row inactive. Values other than 0, 1, 3, 4 and 6 leave the type text
            // empty.
            msCollItem.Active = MassRaw[j][0] != 0;

            switch (MassRaw[j][0])
            {
                case 0:
                    var gprsNone = Serializer.FromRaw<NoneInfCnf>(MassRaw[j]);
                    msCollItem.IfMSTypeItem = EnumHelper.Description(InterfaceType.NoneInterface, msCollItem.IfMSTypeItems);
                    break;
                case 1:
                    var gprsCfg1 = Serializer.FromRaw<IternetInfCnf>(MassRaw[j]);
                    msCollItem.IfMSTypeItem = EnumHelper.Description(InterfaceType.EthernetInterface, msCollItem.IfMSTypeItems);
                    msCollItem.Port = gprsCfg1.ServerConfig.host_ip_port.ToString();
                    msCollItem.Server = Encoding.Default.GetString(gprsCfg1.ServerConfig.domain_name).Trim(new [] { '\0' });
                    break;
                case 3:
                    var gprsCfg3 = Serializer.FromRaw<IternetInfCnf>(MassRaw[j]);
                    msCollItem.IfMSTypeItem = EnumHelper.Description(InterfaceType.GPRSInterface, msCollItem.IfMSTypeItems);
                    msCollItem.Port = gprsCfg3.ServerConfig.host_ip_port.ToString();
                    msCollItem.Server = Encoding.Default.GetString(gprsCfg3.ServerConfig.domain_name).Trim(new [] { '\0' });
                    break;
                case 6:
                    var gprsCfg6 = Serializer.FromRaw<IternetInfCnf>(MassRaw[j]);
                    msCollItem.IfMSTypeItem = EnumHelper.Description(InterfaceType.WIFIInterface, msCollItem.IfMSTypeItems);
                    msCollItem.Port = gprsCfg6.ServerConfig.host_ip_port.ToString();
                    msCollItem.Server = Encoding.Default.GetString(gprsCfg6.ServerConfig.domain_name).Trim(new [] { '\0' });
                    break;
                case 4:
                    var gsmCfg = Serializer.FromRaw<GSMInfCnf>(MassRaw[j]);
                    msCollItem.IfMSTypeItem = EnumHelper.Description(InterfaceType.SMSInterface, msCollItem.IfMSTypeItems);
                    msCollItem.Phone = Aux.ByteToStrTel(gsmCfg.PackedPhoneNumber.dig);
                    break;
            }
        }

        void SubPut(Object obj, int i, int j)
        {
            var msCollItem = obj as InterfaceMSItem;

            // The row is rebuilt from fresh records rather than patched, so any field not set
            // below comes out at its default.
            var cgsm = new GSMInfCnf();
            var cgprs = new IternetInfCnf();
            var cNoneInf = new NoneInfCnf();
            var MassRaw = new byte[CurrentDevice.MaxInterfacesMS][];
            for (int k = 0; k < CurrentDevice.MaxInterfacesMS; k++) { MassRaw[k] = new byte[Marshal.SizeOf(typeof(NoneInfCnf))]; } 

            // A port that is not a valid UInt16 is stored as 0.
            if (!UInt16.TryParse(msCollItem.Port, out cgprs.ServerConfig.host_ip_port)) cgprs.ServerConfig.host_ip_port = 0;
            Array.Clear(cgprs.ServerConfig.domain_name, 0, cgprs.ServerConfig.domain_name.Length);
            Encoding.Default.GetBytes(msCollItem.Server).CopyTo(cgprs.ServerConfig.domain_name, 0);

            // The packed phone number is taken only when text is present, and exactly seven bytes
            // of the Aux.StrToByteTel result are copied.
            if (msCollItem.Phone != string.Empty)
            {
                Array.Clear(cgsm.PackedPhoneNumber.dig, 0, cgsm.PackedPhoneNumber.dig.Length);
                Array.Copy(Aux.StrToByteTel(msCollItem.Phone), cgsm.PackedPhoneNumber.dig, 7);
            }

            // The chosen type is matched by its description text; if no description matches, row j
            // stays all zero bytes.
            if (msCollItem.IfMSTypeItem == EnumHelper.Description(InterfaceType.GPRSInterface))
            {
                cgprs.inf_type = InterfaceType.GPRSInterface;
                MassRaw[j] = Serializer.ToRaw(cgprs);
            }
            else if (msCollItem.IfMSTypeItem == EnumHelper.Description(InterfaceType.WIFIInterface))
            {
                cgprs.inf_type = InterfaceType.WIFIInterface;
                MassRaw[j] = Serializer.ToRaw(cgprs);
            }
            else if (msCollItem.IfMSTypeItem == EnumHelper.Description(InterfaceType.EthernetInterface))
            {
                cgprs.inf_type = InterfaceType.EthernetInterface;
                MassRaw[j] = Serializer.ToRaw(cgprs);
            }
            else if (msCollItem.IfMSTypeItem == EnumHelper.Description(InterfaceType.SMSInterface))
            {
                cgsm.inf_type = InterfaceType.SMSInterface;
                MassRaw[j] = Serializer.ToRaw(cgsm);
            }
            else if (msCollItem.IfMSTypeItem == EnumHelper.Description(InterfaceType.NoneInterface))
            {
                cNoneInf.inf_type = InterfaceType.NoneInterface;
                MassRaw[j] = Serializer.ToRaw(cNoneInf);
            }
                
            // Only row j was filled, and its index goes to Aux.TwoToOne together with the row size
            // to write it back into InterfaceTabl.
            Aux.TwoToOne(MassRaw, ref Conf.MS[i].InterfaceTabl, j,Marshal.SizeOf(typeof(NoneInfCnf)));
        }
    }
}
