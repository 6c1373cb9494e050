/*
 * Holds the Wi-Fi settings edited in the view: credentials, address settings, current connection
 * status texts, and the list of scanned networks with the chosen one. Picking a network copies its
 * SSID into WifiSsid. The static-address flag drives the visibility of the address fields. Whether
 * Wi-Fi is used is derived from the stored module ID.
 */
using Fiber.Service;
using System.Windows;

namespace Fiber.Model
{
    public class WiFiItem:INPC
    {
        string password = "0000";
        public string Password
		{
			get { return password; }
			set { password = value; OnPropertyChanged("Password"); }
		}

		string iP;
		public string IP
		{
			get { return iP; }
			set { iP = value; OnPropertyChanged("IP"); }
		}

		string gateway;
		public string Gateway
		{
			get { return gateway; }
			set { gateway = value; OnPropertyChanged("Gateway"); }
		}

		string netmask;
		public string NetMask
		{
			get { return netmask; }
			set { netmask = value; OnPropertyChanged("NetMask"); }
		}

		string wifiSsid = "";
		public string WifiSsid
		{
			get { return wifiSsid; }
			set { wifiSsid = value; OnPropertyChanged("WifiSsid"); }
		}

		string wifiLevel = "0";
		public string WifiLevel
		{
			get { return wifiLevel; }
			set { wifiLevel = value; OnPropertyChanged("WifiLevel"); }
		}

		string wifiState = "Отключено";
		public string WifiState
		{
			get { return wifiState; }
			set { wifiState = value; OnPropertyChanged("WifiState"); }
		}

		ItemObservableCollection<WiFiNetItem> wifiNets;
		public ItemObservableCollection<WiFiNetItem> WifiNetList
		{
			get { return wifiNets; }
			set { wifiNets = value; OnPropertyChanged("WifiNetList"); }
		}

		WiFiNetItem selectedWifiNet;
		public WiFiNetItem SelectedWifiNet
		{
			get { return selectedWifiNet; }
			set 
			{ 
				// A null selection leaves WifiSsid as it was. The equality check skips a second
				// notification when the SSID already matches.
				selectedWifiNet = value; OnPropertyChanged("SelectedWifiNet");
				if (selectedWifiNet != null)
				{
					if (WifiSsid != selectedWifiNet.WifiSsid)
						WifiSsid = selectedWifiNet.WifiSsid;
				}
			}
		}

		byte isStaticIP = 0;
		public byte IsStaticIP
		{
			get { return isStaticIP; }
			// Also notifies ShowIPControls, which is computed from this byte. Any nonzero value,
			// not only 1, makes the address controls Visible.
			set { isStaticIP = value; OnPropertyChanged("IsStaticIP"); OnPropertyChanged("ShowIPControls"); }
		}

        /// <summary>
        /// UseWiFi is true for any nonzero ModulID. Setting UseWiFi to true writes 0xB103 back and
        /// setting it to false writes 0, so any other nonzero ID is replaced. Example: ModulID
        /// 0x0001 reads as UseWiFi true. ModulID's setter raises no notification.
        /// </summary>
        ushort modulID = (ushort)0xB103;
		public bool UseWiFi
		{
			get
			{
				return modulID > 0;
			}
            set
            {
				if (value)
					modulID = (ushort)0xB103;
				else
					modulID = (ushort)0x0000;
				OnPropertyChanged("UseWiFi");
            }
		}

		public ushort ModulID {
			get => modulID;
			set
			{
				modulID = value;
			}
		}

		public Visibility ShowIPControls
		{
			get
			{
				if (isStaticIP > 0)
					return Visibility.Visible;
				return Visibility.Collapsed;
			}
		}
	}
}
