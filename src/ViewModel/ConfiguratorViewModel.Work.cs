/*
 * Replaces, removes and clears wireless sensors on the connected wireless unit, choosing between
 * the Ladoga RK/RKI and Astra-M command paths by system type. Each operation first picks a random
 * byte and stores it in the shared rnd field, then sends the command once on a background task.
 * Only if that first send succeeds does it show the busy frame and pass the same command, with the
 * same rnd, to PollingParser, whose result decides success. Successful removals reset local sensor
 * state, and clearing all sensors then re-reads the current sheet to refresh the UI.
 */
using System;
using System.Deployment.Application;
using System.Management;
using System.Threading.Tasks;

using Xceed.Wpf.Toolkit;
using System.Windows;
using System.Windows.Controls;
using Fiber.View;
using Fiber.Model;
using Fiber.ControllerRaw;
using Fiber.Service;
using Fiber.ModelRaw;
using System.Windows.Interop;
using System.IO.Ports;
using Fiber.ViewModel;
using System.Windows.Threading;
using ToastNotifications.Messages;
using LibUsbDotNet.Main;
using Ionic.Zip;
using System.Net.NetworkInformation;

namespace Fiber.ViewModel
{
	public partial class ConfiguratorViewModel : INPC
	{
		#region 

		/// <summary>
		/// Any system type other than the three listed returns false without sending anything.
		/// </summary>
		private async Task<Boolean> ReplaceSensor(WirelessType SystemType, Int32 nmb)
		{
			switch (SystemType)
			{
				case WirelessType.LadogaRK:
					{
						Boolean result = await ReplaceSensorLadoga(nmb, WirelessType.LadogaRK);
						return result;
					}
				case WirelessType.LadogaRKI:
					{
						Boolean result = await ReplaceSensorLadoga(nmb, WirelessType.LadogaRKI);
						return result;
					}
				case WirelessType.AstraM:
					{
						Boolean result = await ReplaceSensorAstra(nmb);
						return result;
					}
				default:
					return false;
			}
		}

		private async Task<Boolean> ReplaceSensorAstra(Int32 nmb)
		{
			// Rand.Next(1, 255) yields 1 to 254, so rnd is never 0 or 255. It is kept in a field
			// so that the polling lambda sends the same value as the first send.
			rnd = (Byte)this.Rand.Next(1, 255);
			// StartNew runs the blocking protocol call on a thread-pool task, so the awaiting
			// caller's thread is not held while the command is sent.
			Boolean result = await Task.Factory.StartNew(() => { return proto.WrlsCommand(WirelessType.AstraM, 15, rnd, (Byte)nmb, 0, null); });

			if (result)
			{
				// The busy frame is raised only after the first send is accepted. A failed send
				// returns false without showing it.
				BusyFrame = true;
				BusyFrameContent = "Выполняется замена датчика...";
				BusyFrameSmallContent = "Переведите новый датчик в режим регистрации и ждите завершения операции.";
				Boolean result1 = await PollingParser(() => { return proto.WrlsCommand(WirelessType.AstraM, 15, rnd, (Byte)nmb, 0, null); });
				if (result1) return true;
				else return false;
			}
			else return false;
		}

		/// <summary>
		/// Ladoga RK and RKI share this path, and only the type passed to WrlsCommand differs.
		/// </summary>
		private async Task<Boolean> ReplaceSensorLadoga(Int32 nmb, WirelessType type)
		{
			rnd = (Byte)this.Rand.Next(1, 255);
			Boolean result = await Task.Factory.StartNew(() => { return proto.WrlsCommand(type, 15, rnd, (Byte)nmb, 0, null); });

			if (result)
			{
				BusyFrame = true;
				BusyFrameContent = "Выполняется замена датчика...";
				BusyFrameSmallContent = "Переведите новый датчик в режим регистрации и ждите завершения операции.";
				Boolean result1 = await PollingParser(() => { return proto.WrlsCommand(type, 15, rnd, (Byte)nmb, 0, null); });
				if (result1) return true;
				else return false;
			}
			else return false;
		}

		/// <summary>
		/// Removes one sensor through the Ladoga remove_sensor command. Local cleanup indexes by
		/// Conf.Header.type_param rather than by nmb.
		/// </summary>
		private async Task<Boolean> RemoveSensorLadogaManufact(Int32 nmb, WirelessType manufact)
		{
			rnd = (Byte)this.Rand.Next(1, 255);
			Boolean result = await Task.Factory.StartNew(() => { return proto.WrlsCommandLadogaRKType(manufact, CommandLadogaRK.remove_sensor, rnd, (Byte)nmb, 0, null); });

			if (result)
			{
				BusyFrame = true;
				BusyFrameContent = "Удаление датчика...";
				BusyFrameSmallContent = "Пожалуйста, дождитесь завершения операции.";
				Boolean result1 = await PollingParser(() => { return proto.WrlsCommandLadogaRKType(manufact, CommandLadogaRK.remove_sensor, rnd, (Byte)nmb, 0, null); });
				if (result1)
				{
					// The sensor is dropped from the local list and its SensID in LoopWrls is
					// zeroed only when polling reports success.
					DelSensorByID(Conf.Header.type_param);
					Conf.LoopWrls[Conf.Header.type_param].SensID = 0;
				}
				return result1;
			}
			else return false;
		}

		public async Task ClearAllRequest()
		{
			// Only an explicit false from the dialog stops here, so a null result carries on.
			if ((new DialogMessage("Удаление всех датчиков", "Все датчики, зарегистрированные в беспроводном блоке, будут удалены. Продолжить?").ShowDialog()) == false) return;

			// ManufactInd values outside the three handled types fall to default and do nothing.
			WirelessType SystemType = (WirelessType)Wireless.ManufactInd;
			switch (SystemType)
			{
				case WirelessType.LadogaRK:
					{
						await DellAllSensLadogaRK(WirelessType.LadogaRK);
						break;
					}
				case WirelessType.LadogaRKI:
					{
						await DellAllSensLadogaRK(WirelessType.LadogaRKI);
						break;
					}
				case WirelessType.AstraM:
					{
						await DellAllSensAstraM();
						break;
					}
				default:
					{
						break;
					}
			}
		}

		private async Task DellAllSensLadogaRK(WirelessType manufact)
		{
			Int32 brshs;
			// TitleInd must parse as a positive integer, or the method returns silently. The
			// master number is turned into (n - 1) << 5, so master 3 gives 2 × 32 = 64 in the byte
			// sent.
			if (!int.TryParse(Wireless.Master.SelectedWrlsMaster.TitleInd, out brshs) || brshs <= 0) return;

			//формирвоание переменной для выбрашивания мастера
			brshs = (brshs - 1) << 5;

			rnd = (Byte)this.Rand.Next(1, 255);
			Boolean result = await Task.Factory.StartNew(() => { return proto.WrlsCommandLadogaRKType(manufact, CommandLadogaRK.clr_memory_brshs, rnd, (Byte)brshs, 0, null); }); //отправка заспроса на очистку памяти мастера

			if (result)
			{
				BusyFrame = true;
				BusyFrameContent = "Удаление всех датчиков...";
				BusyFrameSmallContent = "Пожалуйста, дождитесь завершения операции.";
				Boolean result3 = await PollingParser(() => { return proto.WrlsCommandLadogaRKType(manufact, CommandLadogaRK.clr_memory_brshs, rnd, (Byte)brshs, 0, null); });

				if (result3)
				{
					//удаление датчиков из обработанной ардукой памяти
					ResetConfRaw resetBlock = new ResetConfRaw();
					// The raw Sens block and the sensor collection are cleared only after polling
					// confirms the erase.
					resetBlock.ResetRawBlock(Blocks.Sens);

					Wireless.WrlsSensCollection.Clear(); //очистка обработанной памяти (на случай если произойдет перезагрузка вместе с обновлением прогресса)
				}

				// The sheet is re-read whenever the first send succeeded, even if polling failed,
				// and the UI backlight refresh runs only if the read succeeds.
				Boolean result4 = await Task.Factory.StartNew(() => { return proto.ReadCurrentSheet(SelectedBlock.BlockValue, 0); });
				if (result4) ToUIbacklightSafely();
			}
		}

		/// <summary>
		/// The Astra-M variant takes no master index and sends zeros for both parameters.
		/// </summary>
		private async Task DellAllSensAstraM()
		{
			rnd = (Byte)this.Rand.Next(1, 255);
			Boolean result = await Task.Factory.StartNew(() => { return proto.WrlsCommandAstraM(CommandAstraM.remove_all_sensor, rnd, 0, 0, null); }); //отправка заспроса на очистку памяти датчиков

			if (result)
			{
				BusyFrame = true;
				BusyFrameContent = "Удаление всех датчиков...";
				BusyFrameSmallContent = "Пожалуйста, дождитесь завершения операции.";
				Boolean result1 = await PollingParser(() => { return proto.WrlsCommandAstraM(CommandAstraM.remove_all_sensor, rnd, 0, 0, null); });

				if (result1)
				{
					//удаление датчиков из обработанной ардукой памяти
					ResetConfRaw resetBlock = new ResetConfRaw();
					// As in the Ladoga path, local sensor data is wiped only on confirmed success.
					resetBlock.ResetRawBlock(Blocks.Sens);

					Wireless.WrlsSensCollection.Clear(); //очистка обработанной памяти (на случай если произойдет перезагрузка вместе с обновлением прогресса)
				}

				// The re-read uses SelectedBlock.BlockValue, so the refresh shows whichever block
				// is currently selected.
				Boolean result2 = await Task.Factory.StartNew(() => { return proto.ReadCurrentSheet(SelectedBlock.BlockValue, 0); });
				if (result2) ToUIbacklightSafely();
			}
		}

		#endregion
	}
}
