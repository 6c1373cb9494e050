/*
 * Moves the RS-485 mode, two SNTP server entries, the time zone and the summer-time flag between
 * an OtherItem and the shared Configuration. Interface types travel as description text through
 * EnumHelper, and each server's connection type lives in the low two bits of its Pack byte.
 */
using System;
using System.Text;
using Fiber.Model;
using Fiber.Service;

namespace Fiber.ControllerRaw
{
    public class OtherSync : ISync
    {
        private OtherItem otherModel;
        private Configuration Conf = Configuration.Instance();

        public OtherSync(object otherModel)
        {
            this.otherModel = otherModel as OtherItem;
        }

        public void GetBlock()
        {
            Get(otherModel);
        }

        public void PutBlock()
        {
            Put(otherModel);
        }

        void Get(OtherItem other)
        {
            other.Rs485TypeInd = Convert.ToInt32(Conf.RS485.mode_rs_485);

            other.InfType1Item   = EnumHelper.Description(Conf.Sntp.server1.inf_type);
            other.Port1          = Conf.Sntp.server1.ServerConfig.host_ip_port;
            other.IP1            = Encoding.Default.GetString(Conf.Sntp.server1.ServerConfig.domain_name).Trim(new char[] { '\0' });
            other.ConnectType1Ind = Conf.Sntp.server1.Pack & 3;

            other.InfType2Item = EnumHelper.Description(Conf.Sntp.server2.inf_type);
            other.Port2 = Conf.Sntp.server2.ServerConfig.host_ip_port;
            other.IP2 = Encoding.Default.GetString(Conf.Sntp.server2.ServerConfig.domain_name).Trim(new char[] { '\0' });
            other.ConnectType2Ind = Conf.Sntp.server2.Pack & 3;

            // The raw zone is four times the displayed value, so 22 reads as 5.5 and -18 reads as
            // -4.5.
            other.TimeZone = ((decimal)Conf.Sntp.ObjTimeZone)/4;
            // Any positive raw value counts as on and zero or a negative value reads as off; Put
            // writes back only 1 or 0.
            other.SummerTime = Conf.Sntp.SummerTime > 0 ? true : false;
        }

        void Put(OtherItem other)
        {
            Conf.RS485.mode_rs_485 = (ModeRs485)(byte)other.Rs485TypeInd;

            Conf.Sntp.server1.inf_type = EnumHelper.GetItemFromDescription<InterfaceType>(other.InfType1Item);
            Conf.Sntp.server1.ServerConfig.host_ip_port = (UInt16)other.Port1;
            Array.Clear(Conf.Sntp.server1.ServerConfig.domain_name, 0, Conf.Sntp.server1.ServerConfig.domain_name.Length);
            Encoding.Default.GetBytes(other.IP1).CopyTo(Conf.Sntp.server1.ServerConfig.domain_name, 0);
            // Masking with 252 clears only bits 0 and 1. A ConnectType index of 2 then gives low
            // bits 10 while the upper six bits are kept. An index above 3 would set those upper
            // bits too.
            Conf.Sntp.server1.Pack &= 252;
            Conf.Sntp.server1.Pack |= Convert.ToByte(other.ConnectType1Ind);

            Conf.Sntp.server2.inf_type = EnumHelper.GetItemFromDescription<InterfaceType>(other.InfType2Item);
            Conf.Sntp.server2.ServerConfig.host_ip_port = (UInt16)other.Port2;
            Array.Clear(Conf.Sntp.server2.ServerConfig.domain_name, 0, Conf.Sntp.server2.ServerConfig.domain_name.Length);
            Encoding.Default.GetBytes(other.IP2).CopyTo(Conf.Sntp.server2.ServerConfig.domain_name, 0);
            Conf.Sntp.server2.Pack &= 252;
            Conf.Sntp.server2.Pack |= Convert.ToByte(other.ConnectType2Ind);

            // Multiplying by 4 reverses Get, e.g. 5.75 becomes 23. The explicit decimal-to-sbyte
            // cast drops any fraction and throws OverflowException outside -128 to 127.
            Conf.Sntp.ObjTimeZone = (sbyte)(other.TimeZone*4);
            Conf.Sntp.SummerTime = other.SummerTime ? (sbyte)1 : (sbyte)0;
        }
    }
}
