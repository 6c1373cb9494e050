/*
 * Moves the Ethernet settings between an EthItem view model and the shared Configuration
 * singleton. GetBlock renders the packed 32-bit addresses, the DHCP flag and the SNTP name as
 * strings, and PutBlock parses them back into the same raw fields.
 */
using System;
using System.Net;
using System.Text;
using Fiber.Model;
using Fiber.Service;

namespace Fiber.ControllerRaw
{
    public class EthSync : ISync
    {
        /// <summary>
        /// Set by an as cast in the constructor, so an argument that is not an EthItem leaves this
        /// null and both block calls then throw on first use.
        /// </summary>
        private EthItem ethModel;
        private Configuration Conf = Configuration.Instance();

        public EthSync(object ethModel)
        {
            this.ethModel = ethModel as EthItem;
        }

        public void GetBlock()
        {
            Get(ethModel);
        }

        public void PutBlock()
        {
            Put(ethModel);
        }

        void Get(EthItem eth)
        {
            // BitConverter uses machine byte order and IPAddress takes the bytes in the order
            // given, so on a little-endian host 0x0101A8C0 reads as 192.168.1.1. Put reverses this
            // with the matching pair of calls.
            eth.SelfIP    = new IPAddress(BitConverter.GetBytes(Conf.Eth.ip_addr)).ToString();
            eth.Mask      = new IPAddress(BitConverter.GetBytes(Conf.Eth.netmask)).ToString();
            eth.Gate      = new IPAddress(BitConverter.GetBytes(Conf.Eth.ip_gateway)).ToString();
            eth.Broadcast = new IPAddress(BitConverter.GetBytes(Conf.Eth.if_broadaddr)).ToString();
            eth.DNS       = new IPAddress(BitConverter.GetBytes(Conf.Eth.ip_dns)).ToString();
            eth.TFTP      = new IPAddress(BitConverter.GetBytes(Conf.Eth.ip_tftp)).ToString();

            // Only these two raw values set the flag; any other value leaves eth.DHCP as it was.
            if (Conf.Eth.dhcp_enable == 43605) eth.DHCP = true;
            if (Conf.Eth.dhcp_enable == 21930) eth.DHCP = false;

            // The buffer is zero padded, so the trailing NULs are trimmed off.
            eth.SNTP = Encoding.Default.GetString(Conf.Eth.sntp_addr_str).Trim(new char[] { '\0' });
        }

        void Put(EthItem eth)
        {

            // One bad or null address aborts the rest of the addresses, so those after it keep
            // their old raw values. Fields before it are already written; DHCP and SNTP are
            // written whatever the addresses hold.
            try
            {
                Conf.Eth.ip_addr = BitConverter.ToUInt32(IPAddress.Parse(eth.SelfIP.Trim()).GetAddressBytes(), 0);
                Conf.Eth.netmask = BitConverter.ToUInt32(IPAddress.Parse(eth.Mask.Trim()).GetAddressBytes(), 0);
                Conf.Eth.ip_gateway = BitConverter.ToUInt32(IPAddress.Parse(eth.Gate.Trim()).GetAddressBytes(), 0);
                Conf.Eth.if_broadaddr = BitConverter.ToUInt32(IPAddress.Parse(eth.Broadcast.Trim()).GetAddressBytes(), 0);
                Conf.Eth.ip_dns = BitConverter.ToUInt32(IPAddress.Parse(eth.DNS.Trim()).GetAddressBytes(), 0);
                Conf.Eth.ip_tftp = BitConverter.ToUInt32(IPAddress.Parse(eth.TFTP.Trim()).GetAddressBytes(), 0);
            }
            catch (Exception e)
            {
                Log.Err(e);
            }

            Conf.Eth.dhcp_enable = eth.DHCP ? (ushort)43605 : (ushort)21930;

            // Zeroing first stops a shorter new name from keeping the tail of the old one. A name
            // longer than the buffer makes CopyTo throw after the clear has already run.
            Array.Clear(Conf.Eth.sntp_addr_str, 0, Conf.Eth.sntp_addr_str.Length);
            Encoding.Default.GetBytes(eth.SNTP).CopyTo(Conf.Eth.sntp_addr_str, 0);
        }
    }
}
