/*
 * Polls the panel for the selected zone's state and loop state, and sends one-shot zone and
 * partition control commands. Each protocol call runs on a thread-pool task through
 * Task.Factory.StartNew and is awaited, so the UI thread stays free. Replies to the state reads
 * are taken from Conf.data and applied to SelectedZone through PieceParser. Polling is governed by
 * proto.Polling and the zone's State.Refresh flag, and is stopped by clearing them and cancelling
 * cancellToken, which cuts short the pause between reads.
 */
using System;
using System.Deployment.Application;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Fiber.Model;
using Fiber.ModelRaw;
using Microsoft.Win32;
using Xceed.Wpf.Toolkit;
using ToastNotifications;
using ToastNotifications.Lifetime;
using ToastNotifications.Messages;
using ToastNotifications.Position;
using ToastNotifications.Lifetime.Clear;
using Microsoft.Runtime.CompilerServices;

namespace Fiber.ViewModel
{
	public partial class ConfiguratorViewModel : INPC
	{

		/// <summary>
		/// Starts or stops polling of the selected zone; lostFocus true turns Refresh off, dropping
		/// the workspace if it was refreshing, so leaving the view ends polling.
		/// </summary>
		private async void SelectedZone_State(bool? lostFocus)
		{
			if (SelectedZone != null)
			{
				if (lostFocus == true)
				{
					if (SelectedZone.State.Refresh) SelectedZone.State.ZoneStateWorkspace = null;
					SelectedZone.State.Refresh = false;
				}

				// When Refresh is off, cancelling the token wakes any pending delay, so a loop
				// already running sees Polling false and exits.
				proto.Polling = SelectedZone.State.Refresh;
				if (!proto.Polling)
				{
					cancellToken?.Cancel();
					return;
				}

				// The loop runs only while SelectedZone is still this captured instance, so
				// selecting another zone ends it.
				var tempSelectedZone    = SelectedZone;
				// TitleInd must parse as a number, e.g. "3" gives 2; a non-numeric title ends the
				// method before any read.
				int? selectZone         = int.TryParse(SelectedZone.TitleInd, out var res) ? res - 1 : new Nullable<int>();

				if (selectZone == null) return;

				// Each pass reads zone state, then loop state, each followed by a half-interval
				// pause, so one pass takes about one PollingInterval plus the two request times.
				while (proto.Polling && tempSelectedZone == SelectedZone)
				{
					// While NoteAboutNotSavedChanges returns true, no request is sent and the loop
					// condition is checked again.
					if (NoteAboutNotSavedChanges(Service.Blocks.Zone)) continue; // если есть несохранённые изменения, ничего нового не читаем

					// ZoneState (again)
					if (await Task.Factory.StartNew(() => proto.RulingZone(ControlCommandZone.zcGetZoneState, (byte)SelectedZone.ZonePartIndex, (byte)SelectedZone.ZoneIndexInPart)))
					{
						// Polling may have been switched off while the request ran, in which case
						// the reply is not applied.
						if (proto.Polling)
						{
							// Conf.data holds the reply left by the RulingZone call just made.
							var zoneState = Service.Serializer.FromRaw<ZoneState>(Conf.data);
							PieceParser.ZoneState(zoneState, SelectedZone);

							// A new token source is made for each pause; a cancelled delay is
							// ignored and any other exception is logged.
							cancellToken = new CancellationTokenSource();
							try { await TaskEx.Delay((Service.Const.PollingInterval / 2), cancellToken.Token); }
							catch (Exception ex){if (!(ex is OperationCanceledException))Service.Log.Err(ex);}
							zoneState = null;
						}
					}
					else // если ответ не получен, выключаем опрос
					{
						// With no reply, polling stops; the loop-state request below still runs
						// once before the loop condition fails.
						proto.Polling = false;
						if (SelectedZone != null) SelectedZone.State.Refresh = false;
					}

					// ZoneShState (again)
					if (await Task.Factory.StartNew(() => proto.RulingZone(ControlCommandZone.zcGetLoopZoneState, (byte)SelectedZone.ZonePartIndex, (byte)SelectedZone.ZoneIndexInPart)))
					{
						// Same check as for the zone-state reply: a reply arriving after polling
						// was turned off is not applied.
						if (proto.Polling)
						{
							var zoneShState = Service.Serializer.FromRaw<ZoneShState>(Conf.data);
							PieceParser.ZoneShState(zoneShState, SelectedZone);

							cancellToken = new CancellationTokenSource();
							try { await TaskEx.Delay((Service.Const.PollingInterval / 2), cancellToken.Token); }
							catch (Exception ex) { if (!(ex is OperationCanceledException)) Service.Log.Err(ex); }
							zoneShState = null;
						}
					}
					else // если ответ не получен, выключаем опрос
					{
						proto.Polling = false;
						if (SelectedZone != null) SelectedZone.State.Refresh = false;
					}

				}

				return;
			}
		}

		// включить зону
		private async void ZoneIcludeInSecurityMonitoringCommand_Execute(object _)
		{
			// Partition index and position within the partition are cast to byte, so values above
			// 255 wrap, e.g. 256 becomes 0.
			if (SelectedZone != null)
				if (await Task.Factory.StartNew(
					() => proto.RulingZone(ControlCommandZone.zcIcludeZone, (byte)SelectedZone.ZonePartIndex, (byte)SelectedZone.ZoneIndexInPart)))
					ShowErrorMessage();
		}
		// исключить зону
		private async void ZoneExcludeFromSecurityMonitoringCommand_Execute(object _)
		{
			if (SelectedZone != null)
				if (await Task.Factory.StartNew(
					() => proto.RulingZone(ControlCommandZone.zcExcludeZone, (byte)SelectedZone.ZonePartIndex, (byte)SelectedZone.ZoneIndexInPart)))
					ShowErrorMessage();
		}
		// отключить звуковое оповещение о тревоге 
		private async void ZoneCancelZoneAlert_Execute(object _)
		{
			if (SelectedZone != null)
				if (await Task.Factory.StartNew(
					() => proto.RulingZone(ControlCommandZone.zcCancelZoneAlert, (byte)SelectedZone.ZonePartIndex, (byte)SelectedZone.ZoneIndexInPart)))
					ShowErrorMessage();
		}

		// взять партицию под охрану
		private async void PartArmPartition_Execute(byte typeON)
		{
			// The id is copied before the task starts, so the command targets the partition
			// selected at click time; -1 means none is selected.
			var nmb = SelectedPartId;
			
			if (nmb != -1)
				if (await Task.Factory.StartNew(
                    () => proto.RulingPart(ControlCommandPart.pcArmPartition, (byte)nmb, typeON)))
					ShowErrorMessage();
		}
		// снять партицию с охраны
		private async void PartDisarmPartition_Execute(object _)
		{
			// Disarm sends 0 as the extra byte; only arm, lock and unlock pass their typeON
			// argument.
			var nmb = SelectedPartId;

			if (nmb != -1)
				if (await Task.Factory.StartNew(
					() => proto.RulingPart(ControlCommandPart.pcDisarmPartition, (byte)nmb, 0)))
					ShowErrorMessage();
		}
		// поставить партицию на блокировку
		private async void PartLockPartition_Execute(byte typeON)
		{
			// typeON is forwarded unchanged as the third RulingPart argument.
			var nmb = SelectedPartId;

			if (nmb != -1)
				if (await Task.Factory.StartNew(
					() => proto.RulingPart(ControlCommandPart.pcLockPartition, (byte)nmb, typeON)))
					ShowErrorMessage();
		}
		// снять партицию с блокировки
		private async void PartUnLockPartition_Execute(byte typeON)
		{
			var nmb = SelectedPartId;

			if (nmb != -1)
				if (await Task.Factory.StartNew(
					() => proto.RulingPart(ControlCommandPart.pcUnlockPartition, (byte)nmb, typeON)))
					ShowErrorMessage();
		}
		// закрыть ключ-объект партиции
		private async void PartLockObject_Execute(object _)
		{
			// Object lock and unlock, like the alarm resets below, send 0 as the extra byte.
			var nmb = SelectedPartId;

			if (nmb != -1)
				if (await Task.Factory.StartNew(
					() => proto.RulingPart(ControlCommandPart.pcLockObject, (byte)nmb, 0)))
					ShowErrorMessage();
		}
		// открыть ключ-объект партиции
		private async void PartUnLockObject_Execute(object _)
		{
			var nmb = SelectedPartId;

			if (nmb != -1)
				if (await Task.Factory.StartNew(
					() => proto.RulingPart(ControlCommandPart.pcUnlockObject, (byte)nmb, 0)))
					ShowErrorMessage();
		}
		// сбросить тревоги партиции
		private async void PartClearPartitionAlarms_Execute(object _)
		{
			var nmb = SelectedPartId;

			if (nmb != -1)
				if (await Task.Factory.StartNew(
					() => proto.RulingPart(ControlCommandPart.pcClearPartitionAlarms, (byte)nmb, 0)))
					ShowErrorMessage();
		}
		// сбросить пожарные тревоги партиции
		private async void PartClearPartitionFireAlarms_Execute(object _)
		{
			var nmb = SelectedPartId;

			if (nmb != -1)
				if (await Task.Factory.StartNew(
					() => proto.RulingPart(ControlCommandPart.pcClearPartitionFireAlarms, (byte)nmb, 0)))
					ShowErrorMessage();
		}

	}
}
