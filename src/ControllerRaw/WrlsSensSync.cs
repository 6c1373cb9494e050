/*
 * Syncs the wireless sensor slots in Conf.LoopWrls with a sensor list and an optional retranslator
 * list. GetBlock first rebuilds both lists from slots marked with Const.ID_WIRELESS_SENS, then
 * fills each sensor's description, fire-attention time, category, channels, relay value and type
 * text. PutBlock writes back the description, the fire-attention time and the type. The type byte
 * is read and written according to WMConfig.WirelessManufacturer, and the codes 22337 and 16723
 * leave the type untouched.
 */
using System;
using System.Text;
using Fiber.Model;
using Fiber.Service;
using Fiber.ModelRaw;

namespace Fiber.ControllerRaw
{
	public class WrlsSensSync : ISync
    {
		private readonly ItemObservableCollection<WrlsSensItem> sensors;
        private readonly Configuration Conf = Configuration.Instance();
		/// <summary>
		/// This list may be null; CreateWrlsSensCollection checks for null before each use.
		/// </summary>
		public readonly ItemObservableCollection<WrlsSensItem> retranslators;
		public WrlsSensSync(object sensors, object retranslators)
		{
			this.sensors = sensors as ItemObservableCollection<WrlsSensItem>;
			this.retranslators = retranslators as ItemObservableCollection<WrlsSensItem>;
		}
		public void GetBlock()
		{
			CreateWrlsSensCollection();
			foreach(WrlsSensItem s in sensors) { Get(s); }
		}
		public void PutBlock() { foreach(WrlsSensItem s in sensors) { Put(s); } }
		/// <summary>
		/// TitleInd holds the 0-based slot number set in CreateWrlsSensCollection. A non-numeric
		/// title makes int.Parse throw, and a negative one skips the item.
		/// </summary>
		public void Get(WrlsSensItem sens)
		{
			var i = int.Parse(sens.TitleInd);
			if (i<0) return;
			// The bytes are decoded with the system default code page, and NUL padding is trimmed
			// from both ends.
			sens.Description = Encoding.Default.GetString(Conf.LoopWrls[i].SensDescript).Trim('\0');
			sens.AttentionToFireTime = Conf.LoopWrls[i].AttentionToFireTime;
            sens.SensCategory = (byte)Conf.LoopWrls[i].Category;
		    sens.NumChanals = Conf.LoopWrls[i].NumChanals;
		    sens.SensRelay = Conf.LoopWrls[i].CategoryAndRelay;
			switch (Conf.WMConfig.WirelessManufacturer)
			{
				case 22337: break;
				case 16723: break;
				case 36970:
				    sens.SensType = ((SensTypeAstraM)Conf.LoopWrls[i].Sens[0]).Description();
					break;
				case 19538:
					// For the Ladoga codes, only the low six bits of Sens[0] hold the type, so
					// 0xC5 gives type 5. AstraM uses the whole byte.
					sens.SensType = ((SensTypeLadogaRK)(Conf.LoopWrls[i].Sens[0] & 0x3F)).Description();
					break;
				case 19529:
                    sens.SensType = ((SensTypeLadogaRK)(Conf.LoopWrls[i].Sens[0] & 0x3F)).Description();
					break;
			}
		}
		public void Put(WrlsSensItem sens)
		{
			var i = int.Parse(sens.TitleInd);
			if (i<0) return;
			Array.Clear(Conf.LoopWrls[i].SensDescript, 0, Conf.LoopWrls[i].SensDescript.Length);
			// SensDescript is zeroed first, so a shorter text leaves no old bytes behind. CopyTo
			// does not truncate, so the encoded text must fit the buffer.
			Encoding.Default.GetBytes(sens.Description).CopyTo(Conf.LoopWrls[i].SensDescript,0);
			Conf.LoopWrls[i].AttentionToFireTime = sens.AttentionToFireTime;
			switch (Conf.WMConfig.WirelessManufacturer)
			{
				case 22337:	break;
				case 16723:break;
                case 36970: Conf.LoopWrls[i].Sens[0] = (byte)sens.SensType.GetValueFromDescription<SensTypeAstraM>();
					break;
                // The top two bits of Sens[0] are kept and the type is ORed into the low six, so
                // 0xC5 with type 3 becomes 0xC3.
                case 19538: Conf.LoopWrls[i].Sens[0] &= 0xC0; Conf.LoopWrls[i].Sens[0] |= (byte)sens.SensType.GetValueFromDescription<SensTypeLadogaRK>();
					break;
				case 19529: Conf.LoopWrls[i].Sens[0] &= 0xC0; Conf.LoopWrls[i].Sens[0] |= (byte)sens.SensType.GetValueFromDescription<SensTypeLadogaRK>();
					break;
			}
		}
		
		/// <summary>
		/// Returns the type text for slot i by the same manufacturer rules as Get, or an empty
		/// string when the code matches none of them.
		/// </summary>
		public string GetSensType(int i)
		{
		    string s = "";
			switch (Conf.WMConfig.WirelessManufacturer)
			{
				case 22337:	break;
				case 16723:break;
		        case 36970:
		            s = ((SensTypeAstraM) (Conf.LoopWrls[i].Sens[0])).Description();
		            break;
		        case 19538:
                    s = ((SensTypeLadogaRK)(Conf.LoopWrls[i].Sens[0] & 0x3F)).Description();
		            break;
		        case 19529:
		            s = ((SensTypeLadogaRK) (Conf.LoopWrls[i].Sens[0] & 0x3F)).Description();
		            break;
			}
		    return s;
		}
		/// <summary>
		/// When retranslators is given, the list always starts with a "not used" placeholder item
		/// ahead of the real retranslators.
		/// </summary>
		public void CreateWrlsSensCollection() {
			sensors.Clear();
			
			if(retranslators!= null)
            {
				retranslators.Clear();
				retranslators.Add(new WrlsSensItem {TitleInd = " ", Active = true, State = new WrlsStateItem(), SensType = "Не используется", Description = "Не используется"});
			}
			for (int i=0;i<CurrentDevice.MaxWirelessSens;i++)
			{
				if (Conf.LoopWrls[i].SensID == Const.ID_WIRELESS_SENS)
				{
					// Each sensor item uses its slot index as both TitleInd and ID. The blank
					// SensType is replaced by Get only for the AstraM and Ladoga codes.
					sensors.Add(new Fiber.Model.WrlsSensItem { TitleInd = i.ToString() ,ID = i, Active = true, State = new WrlsStateItem(), SensType = "                             " });
					
					// Slots in the ws_sys category are also listed as retranslators, with
					// RecNumber = i / 32 + 1, so slot 40 gives 2. Their type text also serves as
					// their description.
					if(Conf.LoopWrls[i].Category == SensCategory.ws_sys)
					{
						if(retranslators!= null)
						{
						retranslators.Add(
							new WrlsSensItem {
								TitleInd = i.ToString(),
								ID = i,
								RecNumber = i / 32 + 1,
								Active = true,
								State = new WrlsStateItem(),
								SensType = GetSensType(i),
								Description = GetSensType(i)
							});
						}
					}
				}
			}
		}
	}
}
