/*
 * Moves the remote-control settings for two servers, plus the remote access code, between a
 * RemoteItem and Conf.ConfigServ. Get turns each interface type into its description text and
 * decodes the zero-padded domain name. Put maps each description back to an InterfaceType,
 * rewrites the name buffer and packs the connection type into the low two bits of Pack.
 */
using System;
using System.Text;
using Fiber.Model;
using Fiber.Service;

namespace Fiber.ControllerRaw
{
    public class RemoteSync : ISync
    {
        private RemoteItem remoteModel;

        //Конфигурация 
        private Configuration Conf = Configuration.Instance();

        public RemoteSync(object remoteModel)
        {
            this.remoteModel = remoteModel as RemoteItem;
        }

        public void GetBlock()
        {
            Get(remoteModel);
        }

        public void PutBlock()
        {
            Put(remoteModel);
        }

        private void Get(RemoteItem remote)
        {
            // The interface type is shown by its description text, and Put looks up the enum value
            // by that same text.
            remote.InfType1Item = EnumHelper.Description(Conf.ConfigServ.server1.inf_type);
            remote.Port1 = Conf.ConfigServ.server1.ServerConfig.host_ip_port;
            remote.IP1 = Encoding.Default.GetString(Conf.ConfigServ.server1.ServerConfig.domain_name).Trim('\0');
            // Bits 0-1 of Pack hold the connection type, 0 to 3.
            remote.ConnectType1Ind = Conf.ConfigServ.server1.Pack & 0x03;

            remote.InfType2Item = EnumHelper.Description(Conf.ConfigServ.server2.inf_type);
            remote.Port2 = Conf.ConfigServ.server2.ServerConfig.host_ip_port;
            remote.IP2 = Encoding.Default.GetString(Conf.ConfigServ.server2.ServerConfig.domain_name).Trim('\0');
            remote.ConnectType2Ind = Conf.ConfigServ.server2.Pack & 0x03;

            remote.RemotePassword = Conf.ConfigServ.code_access_remote_config.ToString();
        }

        private void Put(RemoteItem remote)
        {
            Conf.ConfigServ.server1.inf_type = EnumHelper.GetItemFromDescription<InterfaceType>(remote.InfType1Item);
            // Only the low 16 bits of the port value are kept.
            Conf.ConfigServ.server1.ServerConfig.host_ip_port = (ushort) remote.Port1;
            // The buffer is zeroed before copying so a shorter address leaves no old bytes. Longer
            // encoded text makes CopyTo throw.
            Array.Clear(Conf.ConfigServ.server1.ServerConfig.domain_name, 0, Conf.ConfigServ.server1.ServerConfig.domain_name.Length);
            Encoding.Default.GetBytes(remote.IP1).CopyTo(Conf.ConfigServ.server1.ServerConfig.domain_name,0);
            // Only bits 0-1 are replaced; the rest of Pack is kept.
            Conf.ConfigServ.server1.Pack &= 0xFC;
            Conf.ConfigServ.server1.Pack |= Convert.ToByte(remote.ConnectType1Ind);

            Conf.ConfigServ.server2.inf_type = EnumHelper.GetItemFromDescription<InterfaceType>(remote.InfType2Item);
            Conf.ConfigServ.server2.ServerConfig.host_ip_port = (ushort)remote.Port2;
            Array.Clear(Conf.ConfigServ.server2.ServerConfig.domain_name, 0, Conf.ConfigServ.server2.ServerConfig.domain_name.Length);
            Encoding.Default.GetBytes(remote.IP2).CopyTo(Conf.ConfigServ.server2.ServerConfig.domain_name, 0);
            Conf.ConfigServ.server2.Pack &= 0xFC;
            Conf.ConfigServ.server2.Pack |= Convert.ToByte(remote.ConnectType2Ind);

            try
            {
                // Empty text stores 0. Non-numeric or overflowing text is logged, and the old code
                // stays.
                Conf.ConfigServ.code_access_remote_config = string.IsNullOrEmpty(remote.RemotePassword) ? 0 : Convert.ToUInt32(remote.RemotePassword);
            }
            catch (Exception e)
            {
                Log.Err(e);
            }
        }
    }
}
