/*
 * Moves wireless master settings between the Configuration singleton and the Wrls view model given
 * to the constructor. GetBlock reads the raw manufacturer code from Conf.WMConfig and sets the
 * manufacturer index, the created flag and the master list to match. AstraM gets one master
 * decoded from masterBytes, and the two Ladoga codes get one item per ItemLadogaRK record marked
 * with the controller ID. PutBlock writes back only the manufacturer code, using the inverse of
 * the mapping in Get, so master records are never written here.
 */
using Fiber.Model;
using Fiber.Service;
using Fiber.ModelRaw;
using Fiber.ViewModel;

namespace Fiber.ControllerRaw
{
	public class WrlsMasterSync : ISync
    {
		/// <summary>
		/// This field is set by an as-cast, so any constructor argument that is not a Wrls leaves
		/// it null.
		/// </summary>
		private readonly Wrls wrlsCommon;
        private readonly Configuration Conf = Configuration.Instance();
		public WrlsMasterSync(object w)
		{
			wrlsCommon = w as Wrls;
		}
		public void GetBlock(){ Get(wrlsCommon); }
		public void PutBlock(){	Put(wrlsCommon); }
		/// <summary>
		/// Copies one decoded AstraM record into a list item, taking numeric indexes as ints and
		/// display texts from the record's *Txt members. Active is true only when MasterID equals
		/// Const.ID_WIRELESS_CONTRL.
		/// </summary>
		public void UpdateWrlsMasterItem(WrlsMasterItem astraM, ItemAstraM confMaster)
		{
			astraM.Active = confMaster.MasterID == Const.ID_WIRELESS_CONTRL;
			astraM.RadioInt = (int)confMaster.RadioType;
			astraM.Radio = confMaster.RadioTypeTxt;
			astraM.LiterInt = (int)confMaster.letter_frequency;
			astraM.Liter = confMaster.LiterTxt;
			astraM.TimeCtrlIndex = (int)confMaster.TimeCtrlIndex;
			astraM.TimeCtrl = confMaster.TimeCtrlTxt;
			astraM.TimeOutIndex = (int)confMaster.TimeOutIndex;
			astraM.TimeOutCtrl = confMaster.TimeOutCtrlTxt;
			astraM.RestoreTime = confMaster.TimeSensRest;
			astraM.RestoreTimeTxt = confMaster.RestoreTimeTxt;
			astraM.NumSens = confMaster.NumSensTxt;
		}
		
		public void Get(Wrls wrls)
		{
            // Each case keys on a raw manufacturer code. A code that matches no case leaves wrls
            // and its master list unchanged.
            switch (Conf.WMConfig.WirelessManufacturer)
			{
				case 22337:
                    wrls.ManufactInd = (int)WirelessType.None;
					wrls.WrlsIsCreated = false;
					break;
				case 36970:
                    wrls.ManufactInd = (int)WirelessType.AstraM;
					wrls.WrlsIsCreated = true;
					// masterBytes is decoded as a single ItemAstraM. The list is then rebuilt with
					// exactly one item, titled "1", which also becomes the selected master.
					ItemAstraM i = Serializer.FromRaw<ItemAstraM>(Conf.WMConfig.masterBytes);
					wrlsCommon.Master.WrlsMasterCollection.Clear();
					WrlsMasterItem wrlsMasterItem = new WrlsMasterItem{TitleInd = "1"};
					UpdateWrlsMasterItem(wrlsMasterItem,i);
					wrlsCommon.Master.WrlsMasterCollection.Add(wrlsMasterItem);
					wrls.Master.SelectedWrlsMaster = wrlsMasterItem;
					break;
				case 19538:
                    wrls.ManufactInd = (int)WirelessType.LadogaRK;
					wrls.WrlsIsCreated = true;
					// masterBytes is split into ItemLadogaRK-sized records. It must hold at least
					// MaxTalraliaUALE records, or the loop below indexes past the end.
					byte[][] mas = Aux.OneToTwo(Conf.WMConfig.masterBytes, System.Runtime.InteropServices.Marshal.SizeOf(typeof(ItemLadogaRK)));
					ItemLadogaRK[] j = new ItemLadogaRK[ Const.MaxTalraliaUALE ];
					wrlsCommon.Master.WrlsMasterCollection.Clear();
					for (int m=0;m<Const.MaxTalraliaUALE; m++)
					{
						j[m] = Serializer.FromRaw<ItemLadogaRK>(mas[m]);
						// Only records whose MasterID carries the controller marker become items.
						// TitleInd is the 1-based record number, so record 0 is shown as "1".
						if (j[m].MasterID == Const.ID_WIRELESS_CONTRL)
						{
							wrlsCommon.Master.WrlsMasterCollection.Add( 
							                                     new WrlsMasterItem{
							                                    	TitleInd = (m+1).ToString(),
							                                    	Active = true
							                                   });
							
						}
					}
                    LadogaRKAddNetParametrs netPar = new LadogaRKAddNetParametrs();
                    netPar.TimeOutControl = Conf.WMConfig.TimeoutCtrl;
                    netPar.RestoreTime = Conf.WMConfig.RestoreTime;
                    // Each item's TitleInd is parsed back to a record index to pair the item with
                    // its record. All items share one netPar, built from the timeout and restore
                    // time in WMConfig, when PieceParser fills their network fields.
                    foreach (WrlsMasterItem wrlsm in wrls.Master.WrlsMasterCollection)
					{
						int i_m = int.Parse(wrlsm.TitleInd) - 1;
						wrlsm.Active = j[i_m].MasterID == Const.ID_WIRELESS_CONTRL;
						PieceParser.WrlsMasterItem(wrlsm,j[i_m].netParametrs, netPar);
					}
					break;
				case 19529:
                    wrls.ManufactInd = (int)WirelessType.LadogaRKI;
					wrls.WrlsIsCreated = true;
					// This case decodes ItemLadogaRK records in the same way as the LadogaRK case.
					byte[][] masI = Aux.OneToTwo(Conf.WMConfig.masterBytes, System.Runtime.InteropServices.Marshal.SizeOf(typeof(ItemLadogaRK)));
					ItemLadogaRK[] jI = new ItemLadogaRK[ Const.MaxTalraliaUALE ];
					wrlsCommon.Master.WrlsMasterCollection.Clear();
					for (int m=0;m<Const.MaxTalraliaUALE; m++)
					{
						jI[m] = Serializer.FromRaw<ItemLadogaRK>(masI[m]);
						if (jI[m].MasterID == Const.ID_WIRELESS_CONTRL)
						{
							wrlsCommon.Master.WrlsMasterCollection.Add( 
							                                     new WrlsMasterItem{
							                                    	TitleInd = (m+1).ToString(),
							                                    	Active = true
							                                   });
							
						}
					}
					// Of the two Ladoga cases, only this one selects a master: it picks the first
					// item, and only if at least one record matched.
					if(wrlsCommon.Master.WrlsMasterCollection.Count > 0)
						wrls.Master.SelectedWrlsMaster = wrlsCommon.Master.WrlsMasterCollection[0];
					LadogaRKAddNetParametrs netParI = new LadogaRKAddNetParametrs();
                    netParI.TimeOutControl = Conf.WMConfig.TimeoutCtrl;
                    netParI.RestoreTime = Conf.WMConfig.RestoreTime;
                    foreach (WrlsMasterItem wrlsmI in wrls.Master.WrlsMasterCollection)
					{
						int i_mI = int.Parse(wrlsmI.TitleInd) - 1;
						wrlsmI.Active = jI[i_mI].MasterID == Const.ID_WIRELESS_CONTRL;
						PieceParser.WrlsMasterItem(wrlsmI,jI[i_mI].netParametrs, netParI);
					}
					break;
			}
		}
		/// <summary>
		/// Maps the chosen WirelessType back to the code that Get reads, so LadogaRK is stored as
		/// 19538. A ManufactInd outside the four cases leaves the stored code as it was.
		/// </summary>
		private void Put(Wrls wrls)
		{
			switch ((WirelessType)(wrls.ManufactInd)) 
			{
				case WirelessType.None:
                    Conf.WMConfig.WirelessManufacturer = 22337;
					break;
				case WirelessType.AstraM:
					Conf.WMConfig.WirelessManufacturer = 36970;
					break;
				case WirelessType.LadogaRK:
					Conf.WMConfig.WirelessManufacturer = 19538;
					break;
				case WirelessType.LadogaRKI:
					Conf.WMConfig.WirelessManufacturer = 19529;
					break;
			}
		}
	}
}
