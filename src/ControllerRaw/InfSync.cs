/*
 * Reads device identity from the shared Configuration into an InfItem and looks for a firmware
 * file that suits the device. Get decodes the version fields and text, then runs CheckNewFirmware.
 * That method opens firmware.bsk under a folder named after the hardware version and sets
 * NewVersion and NewFile when the file holds newer software. Put writes back only the serial
 * number and the device name.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using Fiber.Model;
using Fiber.ModelRaw;
using Fiber.Service;

namespace Fiber.ControllerRaw
{
    public class InfSync : ISync
    {
        private InfItem infModel;
        private Configuration Conf = Configuration.Instance();
        /// <summary>
        /// Reset to empty at the start of each check. NewFile is only ever assigned, so it keeps an
        /// earlier path when a later check finds nothing newer.
        /// </summary>
        public String NewVersion;
        public String NewFile;

        public InfSync(object infModel)
        {
            this.infModel = infModel as InfItem;
        }

        public void GetBlock()
        {
            Get(infModel);
        }

        public void PutBlock()
        {
            Put(infModel);
        }

        void Get(InfItem item)
        {
            item.Software    = Aux.ParseSoftVersion(Conf.Info.dev_soft_version);
            item.Serial      = Encoding.Default.GetString(Conf.Info.serial_nmb).Trim(new [] {'\0'});
            item.NameDevice  = Encoding.Default.GetString(Conf.Info.symb_name_device).Trim(new [] { '\0' });
            item.Hardware    = Aux.ParseHardVersion(Conf.Info.dev_hard_version);
            CheckNewFirmware(item);
        }

        private bool? CheckNewFirmware(InfItem item)
        {
            NewVersion = "";
            string NameDirFirm = item.Hardware;
            // Dots become underscores, so hardware "2.5.1" is looked up as folder 2_5_1 holding
            // firmware.bsk.
            NameDirFirm = Aux.GetFirmwareFolder() + NameDirFirm.Replace('.', '_') + @"\firmware.bsk";
            
            if (!File.Exists(NameDirFirm)) return null;

            var bytes = File.ReadAllBytes(NameDirFirm);

            // Only the first 1032 bytes are deserialized into BskFirstPage; a missing or shorter
            // file gives null.
            if (bytes.Length < 1032) return null;

            var temp = bytes.Take(1032).ToArray();
            var BskPAge = Serializer.FromRaw<BskFirstPage>(temp);

            var HardVersion = BskPAge.VersionsList.Take(BskPAge.HardListLength).ToArray();

            bool HardVersionOk = false;

            var LocalHardVersion = Aux.PackHardVersion(item.Hardware);
            var FileHardVersion = Aux.PackHardVersion(BskPAge.HardwareVersion.group_device+"."+ BskPAge.HardwareVersion.device_type + "." + BskPAge.HardwareVersion.device_modification);
            var LocalSoftVersion= Aux.PackSoftVersion(item.Software);

            // The file's device_type must equal the low 16 bits of the packed local hardware and
            // its group_device must equal bits 24 to 31. One of its first HardListLength list
            // entries must also equal bits 16 to 23. For packed 0x02010005 that means type 5,
            // group 2 and a list entry of 1.
            if (BskPAge.HardwareVersion.device_type == (LocalHardVersion&0xffff) &&
                BskPAge.HardwareVersion.group_device == ((LocalHardVersion>>24)&0xff))
            {
                foreach (var verMod in HardVersion)
                {
                    var verModSigned = (short) verMod;
                    if (verModSigned == ((LocalHardVersion >> 16)&0xff))
                    {
                        HardVersionOk = true;
                        break;
                    }
                }
            }

            if (!HardVersionOk) return null;

            // Returns true only when the file's packed version is strictly greater; an equal or
            // older version gives false.
            if (BskPAge.SoftwareVersion > LocalSoftVersion)
            {
                NewVersion = item.Software;
                NewFile = NameDirFirm;
                return true;
            }
            else
            return false;
        }

        void Put(InfItem item)
        {
            Array.Clear(Conf.Info.serial_nmb, 0, Conf.Info.serial_nmb.Length);
            Array.Clear(Conf.Info.symb_name_device, 0, Conf.Info.symb_name_device.Length);
            Encoding.Default.GetBytes(item.Serial).CopyTo(Conf.Info.serial_nmb, 0);
            Encoding.Default.GetBytes(item.NameDevice).CopyTo(Conf.Info.symb_name_device, 0);
        }
    }
}
