/*
 * Copies the single object block between the ObjItem view model and the Conf.Obj section of the
 * shared Configuration singleton. GetBlock reads the raw fields into the model. It decodes
 * fixed-length byte buffers into text and unpacks single-bit flags from packObjConfig. PutBlock
 * does the reverse and also stamps ObjID with the object marker. Both work on the ObjItem captured
 * in the constructor, so a constructor argument of any other type leaves the field null and the
 * later calls fail on a null reference.
 */
using System;
using System.Text;
using Fiber.Model;
using Fiber.Service;

namespace Fiber.ControllerRaw
{
    public class ObjSync : ISync
    {
        private ObjItem objModel;

        //Конфигурация 
        private Configuration Conf = Configuration.Instance();

        public ObjSync(object objModel)
        {
            this.objModel = objModel as ObjItem;
        }

        public void GetBlock()
        {
            Get(objModel);
        }

        public void PutBlock()
        {
            Put(objModel);
        }

        private void Get(ObjItem obj)
        {
            obj.Adress = Conf.Obj.ObjAddr.ToString();
            // Raw text buffers are zero-padded, and Trim('\0') strips that padding, so a buffer
            // holding "AB" followed by zeros yields "AB".
            obj.Description = Encoding.Default.GetString(Conf.Obj.ObjDescriptName).Trim('\0');
            obj.Phone = Encoding.Default.GetString(Conf.Obj.ObjDescriptPhone).Trim('\0');
            obj.IdSys = Conf.Obj.ObjIdSys;
            obj.PultChangePart = Convert.ToBoolean(Conf.Obj.packObjConfig & 0x01);
            obj.DisArmedIfAC = Convert.ToBoolean(Conf.Obj.packObjConfig >> 2 & 0x01);
            obj.DisArmedIfBat = Convert.ToBoolean(Conf.Obj.packObjConfig >> 3 & 0x01);
            obj.DisArmedIfBase = Convert.ToBoolean(Conf.Obj.packObjConfig >> 4 & 0x01);
            obj.DisArmedIfTamper = Convert.ToBoolean(Conf.Obj.packObjConfig >> 5 & 0x01);
            obj.DisableKeepConnect = Convert.ToBoolean(Conf.Obj.packObjConfig >> 6 & 0x01);
            obj.DisArmed24 = Convert.ToBoolean(Conf.Obj.packObjConfig >> 8 & 0x01);
            obj.EnableDifferentSet = Convert.ToBoolean(Conf.Obj.packObjConfig >> 10 & 0x01);
        }

        private void Put(ObjItem obj)
        {
            Conf.Obj.ObjID = Const.ID_OBJECT;
            try
            {
                // Empty text stores 0. Non-numeric or out-of-range text is logged, and ObjAddr
                // keeps its previous value.
                Conf.Obj.ObjAddr = string.IsNullOrEmpty(obj.Adress) ? 0 : Convert.ToUInt32(obj.Adress);
            }
            catch (Exception e)
            {
                Log.Err(e);
            }
            // Both buffers are zeroed first so that a shorter new text leaves no tail of the old
            // one. Encoded text longer than a buffer makes CopyTo throw.
            Array.Clear(Conf.Obj.ObjDescriptName, 0, Conf.Obj.ObjDescriptName.Length);
            Array.Clear(Conf.Obj.ObjDescriptPhone, 0, Conf.Obj.ObjDescriptPhone.Length);
            Encoding.Default.GetBytes(obj.Description).CopyTo(Conf.Obj.ObjDescriptName, 0);
            Encoding.Default.GetBytes(obj.Phone).CopyTo(Conf.Obj.ObjDescriptPhone, 0);
            Conf.Obj.ObjIdSys = (ushort)obj.IdSys;

            // Clears bits 0-11 and keeps the top four bits. Bits 1, 7, 9 and 11 are not written
            // afterwards, so they end up 0. Example: with only PultChangePart and DisArmed24 set,
            // the low bits become 0x0001 | 0x0100 = 0x0101.
            Conf.Obj.packObjConfig &= 0xF000;
            Conf.Obj.packObjConfig |= (ushort)(Convert.ToInt16(obj.PultChangePart));
            Conf.Obj.packObjConfig |= (ushort)(Convert.ToInt16(obj.DisArmedIfAC) << 2);
            Conf.Obj.packObjConfig |= (ushort)(Convert.ToInt16(obj.DisArmedIfBat) << 3);
            Conf.Obj.packObjConfig |= (ushort)(Convert.ToInt16(obj.DisArmedIfBase) << 4);
            Conf.Obj.packObjConfig |= (ushort)(Convert.ToInt16(obj.DisArmedIfTamper) << 5);
            Conf.Obj.packObjConfig |= (ushort)(Convert.ToInt16(obj.DisableKeepConnect) << 6);
            Conf.Obj.packObjConfig |= (ushort)(Convert.ToInt16(obj.DisArmed24) << 8);
            Conf.Obj.packObjConfig |= (ushort)(Convert.ToInt16(obj.EnableDifferentSet) << 10);
        }
    }
}
