/*
 * Keeps the configurator's in-memory model consistent with the device and with itself. It rebuilds
 * the pick lists for zone loops and free sensors, and fills in their description text. It repacks
 * the per-part impact and arming-type grids. It builds the ordered list of ISync block handlers.
 * ReadSync pads the wired-loop collection, loads every block, trims loops back to those the
 * modules declare, then rebuilds the virtual-part views and restores the user's selections.
 * CheckConfiguration gathers messages from each Verification check, and the Cmd methods pass
 * single commands to proto.
 */
using Xceed.Wpf.Toolkit;
using Fiber.ControllerRaw;
using Fiber.Service;
using Fiber.Model;
using Fiber.ModelRaw;
using Fiber.View;

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Threading;

namespace Fiber.ViewModel
{
	public partial class ConfiguratorViewModel : INPC
	{
		/// <summary>
		/// Rebuilds the choices for one zone loop from the sensors no virtual zone has claimed yet.
		/// The loop's current value is kept as the first entry, so a sensor the loop already owns
		/// stays selectable even though IsVirtualSensorBusy now reports it as busy.
		/// </summary>
		private void ZoneLoopCompose(ZoneItem currentZone, ZoneLoopItem currentZoneLoop, bool resetCurrentItem = false)
		{
			if (currentZone == null)
				return;

			if (currentZoneLoop == null)
				return;

			string oldValue = currentZoneLoop.ZoneNumLoopItem;
			// The list is cleared before the switch. Passive and unknown loop types therefore end
			// with no choices, but their old value is still written back at the end.
			currentZoneLoop.ZoneNumLoopItems.Clear();
			Verification verification = new Verification();

			switch (EnumHelper.GetItemFromDescription<TypeLoop>(currentZoneLoop.ZoneTypeLoopItem))
			{
				case TypeLoop.Local:
					currentZoneLoop.Active = true;
					if (!string.IsNullOrEmpty(oldValue))
						currentZoneLoop.ZoneNumLoopItems.Add(oldValue);
					foreach (ShItem shItem in ShCollection)
					{
						if (!shItem.Active)
							continue;
						for (int i = 0; i < shItem.NumChanals; i++)
						{
							// A result below 1 means the channel is not used by any zone, so it is
							// offered.
							int idInVirtualZone = verification.IsVirtualSensorBusy(shItem.GetKeyString(i), ZoneCollection);
							if (idInVirtualZone < 1)
								currentZoneLoop.ZoneNumLoopItems.Add(shItem.GetFullName(i));
						}
					}
					break;
				case TypeLoop.Wireless:
					currentZoneLoop.Active = true;
					if (!string.IsNullOrEmpty(oldValue))
						currentZoneLoop.ZoneNumLoopItems.Add(oldValue);

					foreach (WrlsSensItem wrlsSens in wireless.WrlsSensCollection)
					{
						if (!wrlsSens.Active)
							continue;
						for (int i = 0; i < wrlsSens.NumChanals; i++)
						{
							int idInVirtualZone = verification.IsVirtualSensorBusy(wrlsSens.GetKeyString(i), ZoneCollection);
							if (idInVirtualZone > 0)
								continue;

							// Wireless sensors are also filtered by zone type. Type 0 takes ws_arm
							// sensors by full channel name; type 1 takes fire or ws_ipr sensors by
							// TitleInd; type 2 takes ws_techno sensors by TitleInd. Any other zone
							// type offers no wireless sensors.
							switch (currentZone.ZoneTypeInd)
							{
								case 0:
									if ((SensCategory)wrlsSens.SensCategory == SensCategory.ws_arm)
									{
										currentZoneLoop.ZoneNumLoopItems.Add(wrlsSens.GetFullName(i));
									}
									break;
								case 1:
									// Двухпозиционный шлейф - это пожарные извещатели и ИПР
									if ((SensCategory)wrlsSens.SensCategory == SensCategory.ws_fire || (SensCategory)wrlsSens.SensCategory == SensCategory.ws_ipr)
										currentZoneLoop.ZoneNumLoopItems.Add(wrlsSens.TitleInd);
									break;
								case 2:
									if ((SensCategory)wrlsSens.SensCategory == SensCategory.ws_techno)
										currentZoneLoop.ZoneNumLoopItems.Add(wrlsSens.TitleInd);
									break;
							}
						}
					}
					break;
				case TypeLoop.Passiv:
					currentZoneLoop.Active = false;
					currentZoneLoop.NumChanals = 1;
					break;
				default:
					currentZoneLoop.Active = false;
					currentZoneLoop.NumChanals = 1;
					break;
			}

			// With resetCurrentItem true, the first choice is selected. That is the old value when
			// it was non-empty, otherwise the first free sensor. In every other case, including an
			// empty list, the previous value is restored unchanged.
			if (resetCurrentItem == true && currentZoneLoop.ZoneNumLoopItems.Count > 0)
			{
				currentZoneLoop.ZoneNumLoopItem = currentZoneLoop.ZoneNumLoopItems[0];
			}
			else
				currentZoneLoop.ZoneNumLoopItem = oldValue;
		}

		/// <summary>
		/// Fills SensorsCollection with a row for each free channel of each active wired and
		/// wireless sensor that fits the zone's type, numbered 1, 2, 3 in the order found. Wired
		/// loops must match on ShTypeInd. For example, two active wired loops of the zone's type,
		/// with 2 free channels each, give rows numbered 1 to 4 before any wireless row.
		/// </summary>
		public void SensorsCompose(ZoneItem currentZone)
		{
			if (currentZone == null)
				return;

			SensorsCollection.Clear();
			int num = 1;

			Verification verification = new Verification();
			// Проверка для каждого активного
			foreach (ShItem shItem in ShCollection)
			{
				if (!shItem.Active)
					continue;
				for (int i = 0; i < shItem.NumChanals; i++)
				{
					int idInVirtualZone = verification.IsVirtualSensorBusy(shItem.GetKeyString(i), ZoneCollection);
					if (idInVirtualZone > 0)
						continue;
					if (shItem.ShTypeInd == currentZone.ZoneTypeInd)
					    SensorsCollection.Add(
							AddSensorItem(
								num++, "Проводной", shItem.ID, i, shItem.NumChanals,
								shItem.GetCurType() + ", " + shItem.GetCurPreType()
								)
							);
				}
			}

			foreach (WrlsSensItem wrlsSens in wireless.WrlsSensCollection)
			{
				if (!wrlsSens.Active)
					continue;
				for (int i = 0; i < wrlsSens.NumChanals; i++)
				{
					// The busy-check key for a wireless channel is built inline here rather than
					// through GetKeyString. Channel 1 of sensor "5" gives "wrls_sens5_chan1".
					string key = "wrls_sens" + wrlsSens.TitleInd + "_chan" + i;
					int idInVirtualZone = verification.IsVirtualSensorBusy(key, ZoneCollection);
					if (idInVirtualZone > 0)
						continue;

					switch (currentZone.ZoneTypeInd)
					{
						// For zone type 0, a sensor with SensCategory 0 or ws_kts qualifies.
						case 0:
							// Шлейф ОС + ШС
							if (wrlsSens.SensCategory == 0 || (SensCategory)wrlsSens.SensCategory == SensCategory.ws_kts)
								SensorsCollection.Add(AddSensorItem(num++, "Беспроводной", wrlsSens.ID, i, wrlsSens.NumChanals, wrlsSens.SensType));
							break;
						case 1:
							// Двухпозиционный шлейф - это пожарные извещатели и ИПР
							if ((SensCategory)wrlsSens.SensCategory == SensCategory.ws_fire || (SensCategory)wrlsSens.SensCategory == SensCategory.ws_ipr)
								SensorsCollection.Add(AddSensorItem(num++, "Беспроводной", wrlsSens.ID, i, wrlsSens.NumChanals, wrlsSens.SensType));
							break;
						case 2:
							// Шлейф "Технологический"
							if ((SensCategory)wrlsSens.SensCategory == SensCategory.ws_techno)
								SensorsCollection.Add(AddSensorItem(num++, "Беспроводной", wrlsSens.ID, i, wrlsSens.NumChanals, wrlsSens.SensType));
							break;
					}

				}
			}

			SensorsCollection = SensorsCollection;
		}

		/// <summary>
		/// Builds an inactive ZoneLoopItem that describes one sensor channel for the sensor list.
		/// LNum and LChan are cast to byte, so values above 255 wrap. The loop-type choices span
		/// TypeLoop.Passiv to TypeLoop.Wireless, and Type is stored as the selected loop type.
		/// </summary>
		private static ZoneLoopItem AddSensorItem(int Num, string Type, int LNum, int LChan, Byte NumChans, string Model)
		{
			ObservableCollection<String> ZoneTypeLoop = EnumHelper.StringsFromEnum<TypeLoop>(TypeLoop.Passiv, TypeLoop.Wireless);
			return new ZoneLoopItem
			{
				TitleInd = "1",
				ZoneNumLoopItems = new ObservableCollection<string>(),
				ZoneNumLoopItem = "",
				LoopNum = (byte)LNum,
				LoopChan = (byte)LChan,
				LoopNumPP = Num,
				ZoneTypeLoopItems = ZoneTypeLoop,
				ZoneTypeLoopItem = Type,
				SensModel = Model,
				NumChanals = NumChans,
				Active = false
			};
		}

		/// <summary>
		/// Sets the user's SensModel text from the wireless sensor whose TitleInd matches the
		/// user's chosen sensor. BusySens adds its suffix, built from UserCollection. With no
		/// match, SensModel keeps its previous text. If several sensors match, the last one wins.
		/// </summary>
		private void UserSensDescription(UserItem currentUser)
		{
			if (currentUser == null)
				return;

			if (currentUser.SensIndItem == null)
			{
				currentUser.SensModel = "";
			}
			// Нет ИП - не отображаем, очищаем поле
			else if (currentUser.SensIndItem.TitleInd == "Нет")
			{
				currentUser.SensModel = "";
			}
			else
			{
				foreach (var wrlsSens in wireless.WrlsSensCollection)
				{
					if (wrlsSens.TitleInd.Equals(currentUser.SensIndItem.TitleInd))
					{
						try
						{
							currentUser.SensModel = "Датчик: " + wrlsSens.SensType
								+ new Verification().BusySens(currentUser.SensIndItem.TitleInd, UserCollection);
						}
						catch (Exception)
						{
							// If building the text throws, the field is blanked instead of the
							// error reaching the caller.
							currentUser.SensModel = "";
						}
					}
				}
			}
		}

		/// <summary>
		/// Clears the loop's SensModel, then rebuilds it from the active wired or wireless sensor
		/// whose ID equals LoopNum. It also copies that sensor's channel count. BusyShInZone adds
		/// its suffix, built from ZoneCollection.
		/// </summary>
		private void ZoneLoopDescription(ZoneLoopItem currentZoneLoop)
		{
			if (currentZoneLoop == null)
				return;

			currentZoneLoop.SensModel = "";

			switch (EnumHelper.GetItemFromDescription<TypeLoop>(currentZoneLoop.ZoneTypeLoopItem))
			{
				case TypeLoop.Local:
					foreach (var shItem in ShCollection)
					{
						if (!shItem.Active)
							continue;

						if (shItem.ID == currentZoneLoop.LoopNum)
						{
							try
							{
								currentZoneLoop.SensModel = shItem.GetCurType()
									+ ", " + shItem.GetCurPreType()
									+ new Verification().BusyShInZone(currentZoneLoop.KeyString, ZoneCollection);
								currentZoneLoop.NumChanals = shItem.NumChanals;
								// Returns on the first wired match. After an exception, NumChanals
								// falls back to 1 and the search continues with later wired loops.
								return;
							}
							catch (Exception)
							{
								currentZoneLoop.SensModel = "";
								currentZoneLoop.NumChanals = 1;
							}
						}
					}
					break;
				case TypeLoop.Wireless:
					// The wireless branch does not return on a match, so the last matching active
					// sensor decides. An exception here clears the text but leaves NumChanals as
					// it was.
					foreach (var wrlsSens in wireless.WrlsSensCollection)
					{
						if (!wrlsSens.Active)
							continue;

						if (wrlsSens.ID == currentZoneLoop.LoopNum)
						{
							try
							{
								currentZoneLoop.SensModel = wrlsSens.SensType +
									new Verification().BusyShInZone(currentZoneLoop.KeyString, ZoneCollection);
								currentZoneLoop.NumChanals = wrlsSens.NumChanals;
							}
							catch (Exception)
							{
								currentZoneLoop.SensModel = "";
							}
						}
					}
					break;
			}

		}

		// Перепаковать таблицу реле для разделов
		private void ImpactDataGridRepack()
		{
			// A part title of "3" gives index 2. A title that is not a number makes the method
			// return without changing anything.
			int? index = int.TryParse(SelectedPart.TitleInd, out int result) ? result - 1 : (int?)null;
			if (index == default(int?))
				return;

			var LoopImpactNewCollection = new ItemObservableCollection<PartDataGridImpact>();
			// Builds one row per other active part, in part order, from 0 to MaxPart-1;
			// PartCollection must hold at least MaxPart items. An existing row with the same title
			// is reused with its flags intact, and a missing one is created with both flags false.
			// For example, editing part "2" with parts 1 and 3 active gives rows "1" and "3". Rows
			// for parts that are gone are dropped.
			for (int i = 0; i < CurrentDevice.MaxPart; i++)
			{
				if (!PartCollection[i].Active)
					continue;
				// Текущий, редактируемый раздел
				if (SelectedPart.TitleInd.Equals((i + 1).ToString()))
					continue;
				bool flag = false;
				foreach (var impact in SelectedPart.LoopImpactCollection)
				{
					if (impact.Title.Equals((i + 1).ToString()))
					{
						LoopImpactNewCollection.Add(impact);
						flag = true;
						break;
					}
				}
				if (!flag)
					LoopImpactNewCollection.Add(new PartDataGridImpact
					{
						Title = (i + 1).ToString(),
						Arming = false,
						Disarming = false,
					});
			}
			SelectedPart.LoopImpactCollection = LoopImpactNewCollection;
		}

		// Перепаковать таблицу шлейфов для типов включения
		private void TypeOnDataGridRepack()
		{
			// Rebuilds the arming-type grid of the selected part from its active, non-fire zones,
			// in ZoneCollection order. Each row is titled ZoneIndexInPart+1.
			int? index = int.TryParse(SelectedPart.TitleInd, out int result) ? result - 1 : (int?)null;
			if (index == null)
				return;
			if (SelectedPart.SelectedPartTypeOn == null)
				return;

			var LoopTypeONNewCollection = new ItemObservableCollection<PartDataGridTypeON>();

			bool tempExclusion = false;
			bool tempEntryDelay = false;
			bool tempExitDelay = false;

			// Перебираем все зоны и выбираем только те, которые относятся к данному разделу
			foreach (ZoneItem zoneITem in ZoneCollection)
			{
				if (!zoneITem.Active)
					continue;
				if (zoneITem.ZonePartIndex != index)
					continue;
				if (zoneITem.ZoneTypeInd == (int)ZoneType.ZoneTypeFire)
					continue;

				// тип включения
				foreach (PartDataGridTypeON partTypeON in SelectedPart.SelectedPartTypeOn.LoopTypeONCollection)
				{
					// The flags carry over from the old row whose title number minus 1 equals the
					// zone's index within the part. A zone with ZoneIndexInPart 2 takes them from
					// row "3". Every row that does not match resets them to false, so only a break
					// on a match keeps old values.
					if (int.TryParse(partTypeON.Title, out int titleNum))
					{
						if (titleNum - 1 == zoneITem.ZoneIndexInPart)
						{
							// Вернули предыдущие параметры
							tempExclusion = partTypeON.Exclusion;
							tempEntryDelay = partTypeON.EntryDelay;
							tempExitDelay = partTypeON.ExitDelay;
							break;
						}
					}
					// В противном случае присвоили false
					tempExclusion = false;
					tempEntryDelay = false;
					tempExitDelay = false;
				}

				LoopTypeONNewCollection.Add(new PartDataGridTypeON
				{
					Title = (zoneITem.ZoneIndexInPart + 1).ToString(),
					Exclusion = tempExclusion,
					EntryDelay = tempEntryDelay,
					ExitDelay = tempExitDelay,
					EntryDelayCheckIsVisible = (zoneITem.ZonePreTypeInd < 2)
												? Visibility.Visible : Visibility.Hidden
				});

			}

			SelectedPart.SelectedPartTypeOn.LoopTypeONCollection = LoopTypeONNewCollection;
		}

		/// <summary>
		/// Each call creates new handlers over the collections as they are referenced at that
		/// moment. So if a collection property is replaced later, handlers made earlier still point
		/// at the old object. The list order is the order blocks are written and read, and ReadSync
		/// reads the InfSync handler by its position, 14.
		/// </summary>
		public List<ISync> CreateSyncList()
		{
			var SyncList = new List<ISync>
				{
						new ObjSync(SelectedObj),
						new PartSync(PartCollection),
						new ModSync(ModCollection),
						new ZoneSync(ZoneCollection),
						new GsmSync(SelectedGsm),
						new OutSync(OutCollection),
						new ShSync(ShCollection),
						new RemoteSync(SelectedRemote),
						new OtherSync(SelectedOther),
						new EthSync(SelectedEth),
						new WrlsMasterSync(wireless),
						new WrlsSensSync(wireless.WrlsSensCollection, wireless.RetranslatorCollection),
						new UserSync(UserCollection),
						new MSSync(MSCollection),
						new InfSync(SelectedInf),
						new WifiSync(WiFi),
				};
			return SyncList;
		}

		/// <summary>
		/// Writes all blocks in list order. If one throws, the remaining blocks are skipped, blocks
		/// already put stay put, and the error is logged and shown in a dialog on the UI
		/// dispatcher.
		/// </summary>
		public void WriteSync()
		{
			try
			{
				var SyncList = CreateSyncList();

				foreach (var element in SyncList)
				{
					element.PutBlock();
				}
			}
			catch (Exception ex)
			{
				Log.Err(ex);
				Application.Current?.Dispatcher.Invoke(DispatcherPriority.Background, new ThreadStart(() =>
					new DialogMessage("Критическая ошибка при записи").ShowDialog()
				));
			}
		}

		public void ReadSync()
		{
			try
			{
				// The part-based sort is undone before loading, and the flag is cleared.
				if (PartFiltred)
				{
					ReverseSortByPart();
					PartFiltred = false;
				}

				// Selections are remembered by ID, 0 when nothing is selected, because the sync
				// and rebuild steps below replace the items. They are matched again by ID
				// afterwards.
				int currentIDWrlsSens = 0;
				if (wireless.SelectedWrlsSens != null)
					currentIDWrlsSens = wireless.SelectedWrlsSens.ID;

				int currentIDZone = 0;
				if (SelectedZone != null)
					currentIDZone = SelectedZone.ID;

				int currentIDVirtualZone = 0;
				if (CurrentVirtualPart != null && CurrentVirtualPart.CurrentVirtualZone != null)
				{
					currentIDVirtualZone = CurrentVirtualPart.CurrentVirtualZone.ID;
				}
				SelectedZone = null;
				SelectedOut = null;

				// ComplementLoop replaces ShCollection with a padded one before CreateSyncList
				// runs. This lets ShSync get the full-length collection to fill.
				ComplementLoop();
				var Sync = CreateSyncList();

				foreach (var element in Sync)
				{
					element.GetBlock();
				}

				// Once the blocks are loaded, SeparateLoop keeps only the loops the modules
				// declare, and RestoreSelectedWrls selects the remembered sensor again.
				SeparateLoop();
				RestoreSelectedWrls(currentIDWrlsSens);

				// Each virtual part gets its zone and output lists rebuilt from the active items
				// whose part index equals its TitleInd minus 1. RealIndex is the item's TitleInd
				// minus 1, and TitleInd is its index within the part plus 1.
				foreach (var vp in VirtualPartCollection)
				{
					vp.VirtualZoneCollection.Clear();
					foreach (var zone in ZoneCollection)
					{
						if (zone.Active && zone.ZonePartIndex == int.Parse(vp.TitleInd) - 1)
						{
							ZoneCompose(zone, false);
							foreach (var zoneLoop in zone.ZoneLoopCollection)
							{
								ZoneLoopDescription(zoneLoop);
								// Passing false keeps the loop's loaded sensor selection instead
								// of jumping to the first free sensor.
								ZoneLoopCompose(zone, zoneLoop, false);    // false не сбрасывать!!!
							}
							vp.VirtualZoneCollection.Add(new VirtualItem
							{
								RealIndex = int.Parse(zone.TitleInd) - 1,
								TitleInd = (zone.ZoneIndexInPart + 1).ToString(),
								Active = true
							});
						}
					}

					vp.VirtualOutCollection.Clear();
					foreach (var output in OutCollection)
					{
						if (output.Active && output.OutPartIndex == int.Parse(vp.TitleInd) - 1)
						{
							OutCompose(output, false);
							OutDescription(output);
							vp.VirtualOutCollection.Add(new VirtualItem
							{
								RealIndex = int.Parse(output.TitleInd) - 1,
								TitleInd = (output.OutIndexInPart + 1).ToString(),
								Active = true
							});
						}
					}
				}
				RestoreCurVirtZone(currentIDVirtualZone);
				RestoreSelectedZone(currentIDZone);

				// If no loop is selected, the first loop is selected.
				if (SelectedSh == null)
					SelectedSh = ShCollection[0];
				ModCollectionView.Filter = ModFilter;

				OnPropertyChanged(nameof(SerialNum));
				// Нельзя у одного изделия выбирать скорость RS-485-2
				if (SelectedOther != null && 
					(SelectedMainMod.Description == "ОП-4-GSM-Компакт" || 
					SelectedMainMod.Description == "ОП-4-GSM-Compact"))
				{
					SelectedOther.ShowRS485 = Visibility.Collapsed;
				}

				Debug.WriteLine("*** ПЕРЕДАНО НА ОТОБРАЖЕНИЕ *** ");
				UserSensCompose(UserCollection);
				// Предупреждения
				VerifyConfiguration(manual: false);

				// Проверка обновления прошивки  
				InfSync inf = (InfSync)Sync[14];
				if (inf.NewVersion != "")
				{
					DialogMessage dm = new DialogMessage("Есть новая прошивка " + inf.NewVersion + "!",
							"Нажмите 'Да', если хотите установить ее прямо сейчас.\n Нажмите 'Нет' для отказа от установки.",
							MessageBoxButton.YesNo);
					if (dm.ShowDialog() == true)
					{
						// If the user confirms, the firmware updater opens with the new file path.
						// The update itself starts from a one-second DispatcherTimer tick.
						OpenFirmwareUpdater(0);
						var item = fw_updater.Use();
						item.vm.FilePathLocal = inf.NewFile;

						timer = new DispatcherTimer();
						timer.Tick += new EventHandler(OnTimerStartLoadFirmware);
						timer.Interval = new TimeSpan(0, 0, 1);
						timer.Start();
					}
				}
			}
			catch (Exception ex)
			{
				Log.Err(ex);
				Application.Current?.Dispatcher.Invoke(DispatcherPriority.Background, new ThreadStart(() =>
					new DialogMessage("Критическая ошибка при чтении").ShowDialog()
				));
			}
		}

		/// <summary>
		/// Runs the updater's local update once, then stops the timer so it does not fire again.
		/// </summary>
		private void OnTimerStartLoadFirmware(object sender, EventArgs e)
		{
			var item = fw_updater.Use();
			item.vm.UpdateLocal.DoExecute(0);
			timer.Stop();
		}

		/// <summary>
		/// Looks up the remembered virtual zone by ID in the current virtual part. If none matches,
		/// the current virtual zone is left as it is. If several match, the last one is chosen.
		/// </summary>
		private void RestoreCurVirtZone(int ID)
		{
			if (CurrentVirtualPart != null)
			{
				foreach (VirtualItem vz in CurrentVirtualPart.VirtualZoneCollection)
				{
					if (vz.ID == ID)
					{
						CurrentVirtualPart.CurrentVirtualZone = vz;
					}
				}
			}
		}

		// Восстановить выбранную зону
		private void RestoreSelectedZone(int ID)
		{
			// When no zone matches the ID, for example ID 0, SelectedZone stays null from
			// ReadSync, and the fallback below selects the first zone.
			foreach (ZoneItem zi in ZoneCollection)
			{
				if (zi.ID == ID)
				{
					SelectedZone = zi;
					break;
				}
			}
			// Зона не определилась -> берем первую в списке
			if (SelectedZone == null)
				SelectedZone = ZoneCollection[0];
		}

		// Восстановить выбранный ИПР
		private void RestoreSelectedWrls(int ID)
		{
			// With no match, the wireless selection is left unchanged.
			foreach (WrlsSensItem wi in wireless.WrlsSensCollection)
			{
				if (wi.ID == ID)
				{
					wireless.SelectedWrlsSens = wi;
				}
			}
		}


		/// <summary>
		/// Дополняем коллекцию шлейфов датчиков до максимального количества локальных шлейфов
		/// </summary>
		private void ComplementLoop()
		{
			// The choice lists built here are shared by reference among all padding loops.
			ObservableCollection<string> ShType = EnumHelper.StringsFromEnum<LoopType>();
			ObservableCollection<string> ShTypeNotFire = EnumHelper.StringsFromEnum<LoopTypeNotFire>();
			ObservableCollection<string> ShPreType = EnumHelper.StringsFromEnum<LoopPreTypeDoubl>();
			ObservableCollection<string> ShMonitored = EnumHelper.StringsFromEnum<LoopDoubleScheme>();
			ObservableCollection<string> R0s = EnumHelper.StringsFromEnum(E24.R7k5, E24.R10k0);
			ObservableCollection<string> R1s = EnumHelper.StringsFromEnum(E24.R5k6, E24.R12k0);
			ObservableCollection<string> R2s = EnumHelper.StringsFromEnum(E24.R3k6, E24.R7k5);

			var ShCollectionNew = new ItemObservableCollection<ShItem>();

			// не существует резисторов
			R0s.Insert(0, "Нет");

			// Дополняем коллекцию до максимального количества локальных шлейфов
			int index = 0;
			// The handler is detached from the old collection before it is dropped. SeparateLoop
			// attaches it again to the collection that replaces it.
			ShCollection.ItemPropertyChanged -= ShCollection_ItemPropertyChanged;
			foreach (ShItem shItem in this.ShCollection)
			{
				// Loops titled "---" are left out of the new collection.
				if (shItem.TitleInd == "---")
				{
					continue;
				}
				int temp = int.Parse(shItem.TitleInd);
				// Missing titles are filled with default loops, which assumes titles arrive in
				// ascending order. Existing titles 1 and 4 with MaxLocalLoops 6 give 1, new 2 and
				// 3, 4, then new 5 and 6.
				int gap = temp - index;
				// gap - количество пропущенных шлейфов
				if (gap > 1)
				{
					for (int i = 1; i < gap; i++)
					{
						ShCollectionNew.Add(new ShItem
						{
							TitleInd = (index + i).ToString(),
							ShTypeItems = ShType,
							ShTypeInd = 0,
							ShPreTypeItems = ShPreType,
							ShPreTypeInd = 0,
							ShWorkspace = userControls["shSingle"],
							LoopSchItems = ShMonitored,
							R0Items = R0s,
							R0Item = R0s[1],
							R0Hand = 8200,
							R1Items = R1s,
							R1Item = R1s[1],
							R1Hand = 6200,
							R2Items = R2s,
							R2Hand = 3900,
							RInd = 1,
							State = new ShStateItem()
						});
					}
				}
				ShCollectionNew.Add(shItem);
				index += gap;
			}

			// Дополняем после
			for (int i = index; i < CurrentDevice.MaxLocalLoops; i++)
			{
				ShCollectionNew.Add(new ShItem
				{
					TitleInd = (i + 1).ToString(),
					ShTypeItems = ShType,
					ShTypeInd = 0,
					ShPreTypeItems = ShPreType,
					ShPreTypeInd = 0,
					ShWorkspace = userControls["shSingle"],
					LoopSchItems = ShMonitored,
					R0Items = R0s,
					R0Item = R0s[1],
					R0Hand = 8200,
					R1Items = R1s,
					R1Item = R1s[1],
					R1Hand = 6200,
					R2Items = R2s,
					R2Hand = 3900,
					RInd = 1,
					State = new ShStateItem()
				});
			}
			ShCollection = ShCollectionNew;
			return;
		}

		/// <summary>
		/// Вычленяем только зарегистрированные шлейфы. Остальные - отключены!
		/// </summary>
		private void SeparateLoop()
		{
			ItemObservableCollection<ShItem> ShCollectionNew = new ItemObservableCollection<ShItem>();

            // i walks module slots up to MaxMod, and j counts modules that contribute loops,
            // stopping at MaxDev. Each module owns a block of MaxLoopInMod slots starting at
            // DeviceSectionIndex × MaxLoopInMod. Only its first DevNmbLoop slots are kept. For
            // example, if MaxLoopInMod is 4, section 2 with DevNmbLoop 2 keeps ShCollection[8] and
            // [9] and deactivates [10] and [11]. This indexing relies on ComplementLoop having
            // padded ShCollection.
            for (int i = 0, j = 0; i < CurrentDevice.MaxMod && j < CurrentDevice.MaxDev; i++)
            {
                if (ModCollection[i].Active && ModCollection[i].DevNmbLoop > 0 && ModCollection[i].InternalInOutsEnabled)
                {
                    for (int x = 0; x < Const.MaxLoopInMod; x++)
                    {
                        int startInd = ModCollection[i].Config.DeviceSectionIndex * Const.MaxLoopInMod;
                        if (x < ModCollection[i].DevNmbLoop)
                        {
                            /* Шлейфов может быть 4, но записано может быть только 2, например, поэтому 
                             * количество итераций цикла зависит от количества записанных шлейфов. Если шлейфов
							 * записано 2, то остальных считаем неактивными.
                             */
                            ShCollectionNew.Add(ShCollection[startInd + x]);
                            // Only the first loop of a module gets the module header name, while
                            // every kept loop gets the module name.
                            if (x == 0) ShCollectionNew[ShCollectionNew.Count - 1].ModulHeadName = ModCollection[i].TitleInd + " " + ModCollection[i].ModTypeName;
                            // Когда отображается модуль шлейфа, это для того, чтобы отображать номер модуля рядом с номером шлейфа
                            ShCollectionNew[ShCollectionNew.Count - 1].ModulName = ModCollection[i].TitleInd + " " + ModCollection[i].ModTypeName;
							// Если модуль не указан как пожарный, то запрещаем в списке типов шлейфа тип "Пожарная сигнализация".
							bool transform_mode = !ModCollection[i].Config.FireTypeIsEnable(x);
							// When the module's config does not enable the fire type for this
							// input, the loop's type list is tuned with true.
							ShCollectionNew[ShCollectionNew.Count - 1].TuneInputsTypesList(transform_mode);
                        }
                        else
                        {
                            // По факту перебора остальные шлейфы неактивны
                            if (ShCollection[startInd + x].Active)
                                ShCollection[startInd + x].Active = false;
                        }
                    }
                    j++; // inModuleIndex
                }
            }

			// Присвоили новую коллекцию
			ShCollection = ShCollectionNew;
			// A fresh default view is taken for the new collection and sorted by ID. SetShScheme
			// is then applied to each kept loop.
			ShCollectionView = CollectionViewSource.GetDefaultView(ShCollection);
			ShCollectionView.SortDescriptions.Add(new SortDescription("ID", ListSortDirection.Ascending));

			foreach (var shItem in ShCollection)
			{
				SetShScheme(shItem, indToNil: false);
			}

			// Подписать заново обработчик события
			ShCollection.ItemPropertyChanged += ShCollection_ItemPropertyChanged;
		}

		/// <summary>
		/// Runs each Verification check in turn, each in its own try. One failing or throwing check
		/// does not stop the others. Messages from every failed check, plus the rule that the two
		/// servers may not both be "Отключен", are collected. The method returns (false, messages)
		/// when there is any message, and (true, null) otherwise, so callers get a null list on
		/// success.
		/// </summary>
		private (bool result, List<string>) CheckConfiguration()
		{
			List<string> messages = new List<string>();
			VerificatonArg args = new VerificatonArg();

			if (PartFiltred)
			{
				ReverseSortByPart();
				PartFiltred = false;
			}

			// проверили модули прибора
			try { args = new Verification().CheckMod(ModCollection); }
			catch (Exception ex)
			{
				Log.Err(ex);
				args.result = false;
				args.messages.Add("не удалось проверить модули. " + ex.Message);
			}
			if (!args.result)
				messages.AddRange(args.messages);

			// проверили беспроводную систему
			try { args = new Verification().CheckWrls(Wireless, ModCollection, PultCollection); }
			catch (Exception ex)
			{
				Log.Err(ex);
				args.result = false;
				args.messages.Add("не удалось проверить беспроводную систему. " + ex.Message);
			}
			if (!args.result)
				messages.AddRange(args.messages);

			// проверили шлейфы
			try { args = new Verification().CheckSh(ShCollection, ModCollection); }
			catch (Exception ex)
			{
				Log.Err(ex);
				args.result = false;
				args.messages.Add("не удалось проверить шлейфы. " + ex.Message);
			}
			if (!args.result)
				messages.AddRange(args.messages);

			// проверили выходы
			try { args = new Verification().CheckOut(OutCollection, PartCollection); }
			catch (Exception ex)
			{
				Log.Err(ex);
				args.result = false;
				args.messages.Add("не удалось проверить выходы. " + ex.Message);
			}
			if (!args.result)
				messages.AddRange(args.messages);

			// проверили зоны
			try { args = new Verification().CheckZone(ZoneCollection, ShCollection, wireless.WrlsSensCollection, PartCollection); }
			catch (Exception ex)
			{
				Log.Err(ex);
				args.result = false;
				args.messages.Add("не удалось проверить зоны. " + ex.Message);
			}
			if (!args.result)
				messages.AddRange(args.messages);

			// проверили пользователей
			try { args = new Verification().CheckUser(UserCollection, PartCollection); }
			catch (Exception ex)
			{
				Log.Err(ex);
				args.result = false;
				args.messages.Add("не удалось проверить пользователей. " + ex.Message);
			}
			if (!args.result)
				messages.AddRange(args.messages);

			// проверили пульты
			try { args = new Verification().CheckPult(PultCollection, PartCollection); }
			catch (Exception ex)
			{
				Log.Err(ex);
				args.result = false;
				args.messages.Add("не удалось проверить пульты. " + ex.Message);
			}
			if (!args.result)
				messages.AddRange(args.messages);

			// проверили разделы
			try { args = new Verification().CheckPart(PartCollection); }
			catch (Exception ex)
			{
				Log.Err(ex);
				args.result = false;
				args.messages.Add("не удалось проверить разделы. " + ex.Message);
			}
			if (!args.result)
				messages.AddRange(args.messages);

			// проверили, что оба сервера в других настройках не отключены
			if (SelectedOther.InfType1Item == "Отключен" &&
				SelectedOther.InfType2Item == "Отключен")
				messages.Add("Нельзя отключать оба сервера!");

			if (messages.Count > 0)
			{
				return (false, messages);
			}
			else
				return (true, null);
		}

		#region Команды
		// Команда есть только на ПК
		private int CmdReadStorageDevice()
		{
			// Command wrappers pass a single request to proto and return its result.
			return proto.ReadUnstruct();
		}

		// Команда есть только на ПК
		private bool CmdWriteStorageDevice()
		{
			return proto.WriteStorage(spy);
		}

		private void OnSuccessfulCmdWriteStorageDevice()
		{
			ShowMsg("Записана конфигурация из файла, прибор будет перезагружен!", NotifierType.Information);
		}

		// blocks - группа блоков со счетчиком (пробные вскрытия, отключения,...)
		private bool CmdReadSheet()
		{
			// Reads the block chosen in SelectedBlock at the sheet FindSheet returns.
			// CmdWriteSheet below writes the same pair.
			return proto.ReadCurrentSheet(SelectedBlock.BlockValue, FindSheet().Value);
		}

		private bool CmdWriteSheet()
		{
			return proto.WriteCurrentSheet(SelectedBlock.BlockValue, FindSheet().Value);
		}

		private bool CmdAddKey()
		{
			return proto.AddKey();
		}

		private bool CmdDelKey()
		{
			return proto.AddKey();
		}

		private bool CmdReadIdent()
		{
			return proto.ReadIdent();
		}

		private bool CmdAddModule()
		{
			return proto.CommandAddReplaceModule(0);
		}

		private bool CmdReplaceModule()
		{
			return proto.CommandAddReplaceModule(0);
		}

		// Батарея
		private bool CmdBatteryRestart()
		{
			// Restart and start send different accumulator-test commands to TechBattery.
			return proto.TechBattery(CTechnoInPowSupplyType.com_tech_start_test_accumulator);
		}

		private bool CmdBatteryStart()
		{
			return proto.TechBattery(CTechnoInPowSupplyType.com_tech_rd_start_test_accumulator);
		}

		private bool CmdBatteryStop()
		{
			return proto.TechBattery(CTechnoInPowSupplyType.com_tech_rd_start_test_accumulator);
		}

		// Технологический шлейф
		private bool CmdLoopTehnStart()
		{
			// Sends a Zone-block write for the device zone behind the current virtual zone;
			// RealIndex is cast to byte.
			return proto.WriteCurrentSheet(Blocks.Zone, (byte)CurrentVirtualPart.CurrentVirtualZone.RealIndex);
		}

		private bool CmdLoopTehnStop()
		{
			return proto.WriteCurrentSheet(Blocks.Zone, (byte)CurrentVirtualPart.CurrentVirtualZone.RealIndex);
		}
		#endregion
	}
}
