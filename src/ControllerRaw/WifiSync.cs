/*
 * Copies Wi-Fi settings between a Model.WiFiItem and the Wifi section of the Configuration
 * singleton. GetBlock fills the item from the configuration, and PutBlock writes the item back.
 */
using System;

namespace Fiber.ControllerRaw
{
    public class WifiSync : ISync
    {
        Model.WiFiItem wifiModel;

        public WifiSync(object wifiModel)
        {
            // The as cast yields null for an argument that is not a WiFiItem, and GetBlock and
            // PutBlock pass that null on.
            this.wifiModel = wifiModel as Model.WiFiItem;
        }

        public void GetBlock()
        {
            Get(wifiModel);
        }

        public void PutBlock()
        {
            Put(wifiModel);
        }


        /// <summary>
        /// This is taken once, when the object is built, and both directions work on the same Wifi
        /// section through it.
        /// </summary>
        private Service.Configuration Conf = Service.Configuration.Instance();

        private void Get(Model.WiFiItem wifi)
        {
            wifi.WifiSsid = Conf.Wifi.AccessPoint;
            wifi.Password = Conf.Wifi.Password;
            // Dhcp is copied into IsStaticIP negated, in both directions; Put writes the same
            // flag back, so the pair stays consistent.
            wifi.IsStaticIP = (byte)(Conf.Wifi.Dhcp == 0 ? 1 : 0);
            wifi.IP = Conf.Wifi.IP;
            wifi.Gateway = Conf.Wifi.Gateway;
            wifi.NetMask = Conf.Wifi.Netmask;
            wifi.ModulID = Conf.Wifi.ModulID;
        }

        private void Put(Model.WiFiItem wifi)
        {
            // An error while setting a Wifi property is logged and swallowed, so properties set
            // before the failing one keep their new values.
            try
            {
                Conf.Wifi.AccessPoint = wifi.WifiSsid;
                Conf.Wifi.Password = wifi.Password;
                Conf.Wifi.Dhcp = (byte)(wifi.IsStaticIP == 0 ? 1 : 0);
                Conf.Wifi.IP = wifi.IP;
                Conf.Wifi.Gateway = wifi.Gateway;
                Conf.Wifi.Netmask = wifi.NetMask;
                Conf.Wifi.ModulID = wifi.ModulID;
            }
            catch (Exception ex)
            {
                Service.Log.Err(ex);
            }
        }


    }

}
