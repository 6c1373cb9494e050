/*
 * One scanned network: its SSID, MAC, channel and signal strength, with RssiStr appending a
 * quality word to the RSSI value.
 */
namespace Fiber.Model
{
    public class WiFiNetItem:ListedItem
    {
		string wifiSsid = "";
		public string WifiSsid
		{
			get { return wifiSsid; }
			set { wifiSsid = value; OnPropertyChanged("WifiSsid"); }
		}

		string wifiMAC = "";
		public string WifiMAC
		{
			get { return wifiMAC; }
			set { wifiMAC = value; OnPropertyChanged("WifiMAC"); }
		}

		string wifiChanal;
		public string WifiChanal
		{
			get { return wifiChanal; }
			set { wifiChanal = value; OnPropertyChanged("WifiChanal"); }
		}

		int rssi;
		public int Rssi
		{
			get { return rssi; }
			set { rssi = value; OnPropertyChanged("Rssi"); OnPropertyChanged("RssiStr"); }
		}
		/// <summary>
		/// Bands use a strict greater-than. For example, -20 gives "отличный" (excellent), exactly
		/// -25 gives "хороший" (good), -60 gives "слабый" (weak), and -70 or lower gives "очень
		/// слабый" (very weak).
		/// </summary>
		public string RssiStr
		{
			get
			{
				string s = rssi.ToString();
				if (rssi > -25)
					s += " (отличный)";
				else if (rssi > -50)
					s += " (хороший)";
				else if (rssi > -70)
					s += " (слабый)";
				else
					s += " (очень слабый)";
				return s;
			}
		}
    }
}
