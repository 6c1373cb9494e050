/*
 * Copies GSM settings between a GsmItem and the shared Configuration singleton. Get reads the SMS
 * limits, two test GPRS servers, two SIM access points and two flag bits from sms_par_pack into
 * the item. Put writes the same values back, clearing each fixed byte buffer before copying text
 * into it, and changes only the two low bits of the packed flags.
 */
using System;
using System.Text;
using Fiber.Service;
using Fiber.Model;

namespace Fiber.ControllerRaw
{
    public class GsmSync : ISync
    {
        /// <summary>
        /// Set by an as cast, so anything other than a GsmItem leaves it null and GetBlock or
        /// PutBlock throws.
        /// </summary>
        private GsmItem gsmModel;
        private Configuration Conf = Configuration.Instance();

        public GsmSync(object gsmModel)
        {
            this.gsmModel = gsmModel as GsmItem;
        }

        public void GetBlock()
        {
            Get(gsmModel);
        }

        public void PutBlock()
        {
            Put(gsmModel);
        }

        void Get(GsmItem gsm)
        {
            gsm.PolicySIM          = Conf.Gsm.policy_switching_SIM;
            gsm.NumTeleSMS         = Conf.Gsm.sms_telemetry_time;
            gsm.MaxSendSMSAlarm    = Conf.Gsm.sms_alarm_part_lim;
            gsm.MaxSendSMSEvent    = Conf.Gsm.sms_event_part_lim;
            // A test server counts as active only when its interface type is GPRS; Put writes
            // NoneInterface for an inactive one.
            gsm.ActiveTest1        = Conf.Gsm.TestGPRSServer1.inf_type == InterfaceType.GPRSInterface;
            gsm.Port1              = Conf.Gsm.TestGPRSServer1.ServerConfig.host_ip_port;
            // The domain buffers are NUL padded; trimming removes that padding.
            gsm.IP1                = Encoding.Default.GetString(Conf.Gsm.TestGPRSServer1.ServerConfig.domain_name).Trim(new char[] { '\0' });
            gsm.ActiveTest2        = Conf.Gsm.TestGPRSServer2.inf_type == InterfaceType.GPRSInterface;
            gsm.Port2              = Conf.Gsm.TestGPRSServer2.ServerConfig.host_ip_port;
            gsm.IP2                = Encoding.Default.GetString(Conf.Gsm.TestGPRSServer2.ServerConfig.domain_name).Trim(new char[] { '\0' });
            gsm.APN1               = Encoding.Default.GetString(Conf.Gsm.sim_access_point_1.apn).Trim(new char[] { '\0' });
            gsm.UserAPN1           = Encoding.Default.GetString(Conf.Gsm.sim_access_point_1.user_name).Trim(new char[] { '\0' });
            gsm.PasAPN1            = Encoding.Default.GetString(Conf.Gsm.sim_access_point_1.password).Trim(new char[] { '\0' });
            gsm.APN2               = Encoding.Default.GetString(Conf.Gsm.sim_access_point_2.apn).Trim(new char[] { '\0' });
            gsm.UserAPN2           = Encoding.Default.GetString(Conf.Gsm.sim_access_point_2.user_name).Trim(new char[] { '\0' });
            gsm.PasAPN2            = Encoding.Default.GetString(Conf.Gsm.sim_access_point_2.password).Trim(new char[] { '\0' });
            // Bit 0 of sms_par_pack feeds TeleSMS and bit 1 feeds LimitSMS, so a pack of 0b10
            // gives false and true.
            gsm.TeleSMS            = Convert.ToBoolean(Conf.Gsm.sms_par_pack & 1);
            gsm.LimitSMS           = Convert.ToBoolean((Conf.Gsm.sms_par_pack >> 1) & 1);
        }

        void Put(GsmItem gsm)
        {
            // The numeric fields are narrowed to byte or UInt16 by casts, so the item values must
            // already fit those ranges.
            Conf.Gsm.policy_switching_SIM = (byte)gsm.PolicySIM;
            Conf.Gsm.sms_telemetry_time = (byte)gsm.NumTeleSMS;
            Conf.Gsm.sms_alarm_part_lim = (byte)gsm.MaxSendSMSAlarm;
            Conf.Gsm.sms_event_part_lim = (byte)gsm.MaxSendSMSEvent;

            Conf.Gsm.TestGPRSServer1.inf_type = gsm.ActiveTest1 ? InterfaceType.GPRSInterface : InterfaceType.NoneInterface;
            Conf.Gsm.TestGPRSServer1.ServerConfig.host_ip_port = (UInt16)gsm.Port1;
            // Clearing before the copy leaves the rest of the buffer zero, which is what Get trims
            // back off.
            Array.Clear(Conf.Gsm.TestGPRSServer1.ServerConfig.domain_name, 0, Conf.Gsm.TestGPRSServer1.ServerConfig.domain_name.Length);
            Encoding.Default.GetBytes(gsm.IP1).CopyTo(Conf.Gsm.TestGPRSServer1.ServerConfig.domain_name, 0);

            Conf.Gsm.TestGPRSServer2.inf_type = gsm.ActiveTest2 ? InterfaceType.GPRSInterface : InterfaceType.NoneInterface;
            Conf.Gsm.TestGPRSServer2.ServerConfig.host_ip_port = (UInt16)gsm.Port2;
            Array.Clear(Conf.Gsm.TestGPRSServer2.ServerConfig.domain_name, 0, Conf.Gsm.TestGPRSServer2.ServerConfig.domain_name.Length);
            Encoding.Default.GetBytes(gsm.IP2).CopyTo(Conf.Gsm.TestGPRSServer2.ServerConfig.domain_name, 0);

            // All six access point buffers are cleared before any of them is written. If one
            // string is too long and CopyTo throws, that buffer and every later one stay zeroed
            // and sms_par_pack is left unchanged.
            Array.Clear(Conf.Gsm.sim_access_point_1.apn, 0, Conf.Gsm.sim_access_point_1.apn.Length);
            Array.Clear(Conf.Gsm.sim_access_point_1.user_name, 0, Conf.Gsm.sim_access_point_1.user_name.Length);
            Array.Clear(Conf.Gsm.sim_access_point_1.password, 0, Conf.Gsm.sim_access_point_1.password.Length);

            Array.Clear(Conf.Gsm.sim_access_point_2.apn, 0, Conf.Gsm.sim_access_point_2.apn.Length);
            Array.Clear(Conf.Gsm.sim_access_point_2.user_name, 0, Conf.Gsm.sim_access_point_2.user_name.Length);
            Array.Clear(Conf.Gsm.sim_access_point_2.password, 0, Conf.Gsm.sim_access_point_2.password.Length);

            Encoding.Default.GetBytes(gsm.APN1).CopyTo(Conf.Gsm.sim_access_point_1.apn, 0);
            Encoding.Default.GetBytes(gsm.UserAPN1).CopyTo(Conf.Gsm.sim_access_point_1.user_name, 0);
            Encoding.Default.GetBytes(gsm.PasAPN1).CopyTo(Conf.Gsm.sim_access_point_1.password, 0);

            Encoding.Default.GetBytes(gsm.APN2).CopyTo(Conf.Gsm.sim_access_point_2.apn, 0);
            Encoding.Default.GetBytes(gsm.UserAPN2).CopyTo(Conf.Gsm.sim_access_point_2.user_name, 0);
            Encoding.Default.GetBytes(gsm.PasAPN2).CopyTo(Conf.Gsm.sim_access_point_2.password, 0);

            // Masking with 0xfffffffc clears only bits 0 and 1, so other bits already in the pack
            // survive. The two ORs then set those bits, e.g. TeleSMS true and LimitSMS false gives
            // low bits 01.
            Conf.Gsm.sms_par_pack &= 0xfffffffc;
            Conf.Gsm.sms_par_pack |= Convert.ToUInt32(gsm.TeleSMS);
            Conf.Gsm.sms_par_pack |= (Convert.ToUInt32(gsm.LimitSMS) << 1);
        }
    }
}
