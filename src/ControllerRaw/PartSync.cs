/*
 * Synchronises every partition in a PartItem collection with the Conf.Part array, together with
 * each partition's arming types and the per-loop options of every type. The slot index comes from
 * the 1-based TitleInd. GetBlock rebuilds the partition-impact grid and the per-type loop grid
 * from scratch on every read, then fills them from bit masks. PutBlock packs the models back,
 * while an inactive partition has its slot reinitialised through ResetConfRaw.InitPart instead.
 * Several flags share packed bytes, so each put first masks off the bits it owns and then ORs in
 * the new values.
 */
using System;
using Fiber.Model;
using Fiber.Service;

namespace Fiber.ControllerRaw
{
    class PartSync : ISync
    {
        private ItemObservableCollection<PartItem> partModel;

        //Конфигурация 
        private Configuration Conf = Configuration.Instance();

        public PartSync(object partModel)
        {
            this.partModel = partModel as ItemObservableCollection<PartItem>;
        }

        public void GetBlock()
        {
            foreach (var part in partModel)
            {
                Get(part);
            }
        }

        public void PutBlock()
        {
            foreach (var part in partModel)
            {
                Put(part);
            }
        }

        private void Get(PartItem part)
        {
            int i = int.Parse(part.TitleInd) - 1;

            //Общая конфигурация
            var p = new ItemObservableCollection<PartDataGridImpact>();

            // The grid gets one row per possible partition, titled "1" to MaxPart, and replaces
            // whatever collection the item held before.
            for (int j = 0; j < CurrentDevice.MaxPart; j++)
            {
                p.Add(new PartDataGridImpact { Title = (j + 1).ToString(), Arming = false, Disarming = false });
            }
            part.LoopImpactCollection = p;
            for (int j = 0; j < CurrentDevice.MaxPart; j++)
            {
                // Bit j of each mask belongs to partition j+1. affects_lobby_part drives Disarming
                // and arms_lobby_part drives Arming, so mask 0x05 marks rows "1" and "3".
                part.LoopImpactCollection[j].Disarming =
                    Convert.ToBoolean(Conf.Part[i].PartCommConfig.affects_lobby_part >> j & 1);
                part.LoopImpactCollection[j].Arming = Convert.ToBoolean(Conf.Part[i].PartCommConfig.arms_lobby_part >> j & 1);
            }
            part.Active = Conf.Part[i].PartID == Const.ID_PARTITION;
            part.InTime = Conf.Part[i].PartDelayEntry;
            part.OutTime = Conf.Part[i].PartDelayExit;
            // CommonPart is true when either bit 0 or bit 1 is set, though Put writes only bit 0.
            part.CommonPart = Convert.ToBoolean(Conf.Part[i].pack & 0x03);
            part.AmnedPultNum = Convert.ToBoolean((Conf.Part[i].pack >> 2) & 0x01);
            // The stored type is 0-based, while the model's TypeONPart is 1-based.
            part.TypeONPart = (byte)(Conf.Part[i].PartCommConfig.type_setting_common_part + 1);
            
            part.NoArmOpenDoor = Convert.ToBoolean(Conf.Part[i].PartArmedOptions.pack & 0x01);
            // ModeVestibule is stored inverted: a cleared bit 1 reads as true.
            part.ModeVestibule = !Convert.ToBoolean(Conf.Part[i].PartArmedOptions.pack >> 1 & 0x01);
            part.SendFailureZone = Convert.ToBoolean(Conf.Part[i].PartArmedOptions.pack >> 3 & 0x01);
            part.AutoZoneBypass = Convert.ToBoolean(Conf.Part[i].PartArmedOptions.pack >> 4 & 0x01);
            part.Description = System.Text.Encoding.Default.GetString(Conf.Part[i].PartDescript).Trim('\0');
            part.PultNum = Conf.Part[i].PartObjAddr.ToString();

            var res = part.PartTypeOnCollection;
            foreach (var pto in res)
            {
                SubGet(pto, i);
            }
        }

        private void Put(PartItem part)
        {
            int i = int.Parse(part.TitleInd) - 1;
            if (part.Active)
            {
                Conf.Part[i].PartID = Const.ID_PARTITION;
                Conf.Part[i].PartDelayEntry = (byte)part.InTime;
                Conf.Part[i].PartDelayExit = (byte)part.OutTime;
                // 0xF8 clears bits 0-2. CommonPart then goes to bit 0 and AmnedPultNum to bit 2.
                Conf.Part[i].pack &= 0xF8;
                Conf.Part[i].pack |= Convert.ToByte(part.CommonPart);
                Conf.Part[i].pack |= (byte)(Convert.ToByte(part.AmnedPultNum) << 2);

                Conf.Part[i].PartCommConfig.type_setting_common_part = (byte)(part.TypeONPart - 1);
                // Both masks are zeroed and rebuilt by adding 2^n for each checked row. With
                // distinct titles this sets bit n, so rows "1" and "3" with Disarming give 1 + 4 =
                // 5.
                Conf.Part[i].PartCommConfig.affects_lobby_part = 0;
                Conf.Part[i].PartCommConfig.arms_lobby_part = 0;
                foreach (var item in part.LoopImpactCollection)
                {
                    var n = int.Parse(item.Title) - 1;
                    Conf.Part[i].PartCommConfig.affects_lobby_part += (uint)(Math.Pow(2, n) * Convert.ToUInt32(item.Disarming));
                    Conf.Part[i].PartCommConfig.arms_lobby_part += (uint)(Math.Pow(2, n) * Convert.ToUInt32(item.Arming));

                }
                // 0xE0 clears bits 0-4. Bit 2 is not written again afterwards, so it ends up 0.
                Conf.Part[i].PartArmedOptions.pack &= 0xE0;
                Conf.Part[i].PartArmedOptions.pack |= Convert.ToByte(part.NoArmOpenDoor);
                Conf.Part[i].PartArmedOptions.pack |= (byte)(Convert.ToInt16(!part.ModeVestibule) << 1);
                Conf.Part[i].PartArmedOptions.pack |= (byte)(Convert.ToInt16(part.SendFailureZone) << 3);
                Conf.Part[i].PartArmedOptions.pack |= (byte)(Convert.ToInt16(part.AutoZoneBypass) << 4);
                Array.Clear(Conf.Part[i].PartDescript, 0, Conf.Part[i].PartDescript.Length);
                // A null description is written as an all-zero buffer.
                System.Text.Encoding.Default.GetBytes(part.Description ?? "").CopyTo(Conf.Part[i].PartDescript, 0);
                // UInt32.Parse throws for empty or non-numeric PultNum, and nothing in this method
                // catches it.
                Conf.Part[i].PartObjAddr = UInt32.Parse(part.PultNum);


                var tar = part.PartTypeOnCollection;
                foreach (var parttypeon in tar)
                {
                    SubPut(parttypeon, i);
                }
            }
            else
            {
                new ResetConfRaw().InitPart(i);
            }
        }

        private void SubGet(object obj, int i)
        {
             var ptype = obj as PartTypeOnItem;
            int tindex = int.Parse(ptype.TitleInd) - 1;
            ptype.Description = System.Text.Encoding.Default.GetString(Conf.Part[i].PartTypeArmed[tindex].TypeArmDescript).Trim('\0');
            ptype.AnalyseInternal = Convert.ToBoolean(Conf.Part[i].PartTypeArmed[tindex].PackTypeArmed & 0x01);
            ptype.ONFast = Convert.ToBoolean((Conf.Part[i].PartTypeArmed[tindex].PackTypeArmed >> 1) & 0x01);
            // Each read replaces the per-loop collection with a new one built for the current
            // device. Every loop's 1-based Title indexes type_armed_zone.
            ptype.LoopTypeONCollection = new InstanceCreators(CurrentDevice.CurDev).LoopTypeONCollectionCreator();
            foreach (var n in ptype.LoopTypeONCollection)
            {
                int loop = Convert.ToInt16(n.Title) - 1;
                // Bits 0, 1 and 2 of each loop byte hold exclusion, entry delay and exit delay.
                n.Exclusion = Convert.ToBoolean(Conf.Part[i].PartTypeArmed[tindex].type_armed_zone[loop] & 0x01);
                n.EntryDelay = Convert.ToBoolean((Conf.Part[i].PartTypeArmed[tindex].type_armed_zone[loop] >> 1) & 0x01);
                n.ExitDelay = Convert.ToBoolean((Conf.Part[i].PartTypeArmed[tindex].type_armed_zone[loop] >> 2) & 0x01);
            }
        }

        private void SubPut(object obj, int i)
        {
            var ptype = obj as PartTypeOnItem;
            int tindex = int.Parse(ptype.TitleInd) - 1;
            Array.Clear(Conf.Part[i].PartTypeArmed[tindex].TypeArmDescript, 0, Conf.Part[i].PartTypeArmed[tindex].TypeArmDescript.Length);
            System.Text.Encoding.Default.GetBytes(ptype.Description).CopyTo(Conf.Part[i].PartTypeArmed[tindex].TypeArmDescript, 0);
            // PackTypeArmed is rebuilt from zero, so any bits other than 0 and 1 are dropped.
            Conf.Part[i].PartTypeArmed[tindex].PackTypeArmed = 0;
            Conf.Part[i].PartTypeArmed[tindex].PackTypeArmed = Convert.ToByte(ptype.AnalyseInternal);
            Conf.Part[i].PartTypeArmed[tindex].PackTypeArmed |= (byte)(Convert.ToByte(ptype.ONFast) << 1);

            foreach (var n in ptype.LoopTypeONCollection)
            {
                int loop = Convert.ToInt16(n.Title) - 1;
                // Each loop byte is rebuilt from zero. With Exclusion, EntryDelay and ExitDelay
                // all true it becomes 0x07.
                Conf.Part[i].PartTypeArmed[tindex].type_armed_zone[loop] = 0;
                Conf.Part[i].PartTypeArmed[tindex].type_armed_zone[loop] = Convert.ToByte(n.Exclusion);
                Conf.Part[i].PartTypeArmed[tindex].type_armed_zone[loop] |= (byte)(Convert.ToInt16(n.EntryDelay) << 1);
                Conf.Part[i].PartTypeArmed[tindex].type_armed_zone[loop] |= (byte)(Convert.ToInt16(n.ExitDelay) << 2);
            }
        }
    }
}
