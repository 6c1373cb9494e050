/*
 * Polls the status of the selected module or communication module, runs one-off
 * communication-module commands (channel test, SIM switch), and adds or removes zones in the
 * current partition. The two polling loops share proto.Polling, cancellToken and repeatPolling.
 * Each pass sends a request on a worker task and hands the same request to PollingParser. When
 * that returns true, it parses Conf.data into the selected item and then waits PollingInterval on
 * a fresh token. Zone commands keep the fixed slot list ZoneCollection and the partition's
 * VirtualZoneCollection in step, and write the zone sheet to the device only when a connection
 * exists.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Xml.Serialization;
using Fiber.Model;
using Fiber.ModelRaw;
using Fiber.Service;
using static Fiber.Model.Spy;
using Microsoft.Win32;
using ToastNotifications.Position;
using Fiber.View;
using Xceed.Wpf.Toolkit;
using Ionic.Zip;

namespace Fiber.ViewModel
{
    public partial class ConfiguratorViewModel : INPC
    {
        #region Polling
        /// <summary>
        /// Starts or stops the status loop for the selected module: the caller sets Tech.Refresh
        /// first and calls this again with Refresh false to stop; lostFocus true forces a stop and
        /// clears the workspace if it was polling.
        /// </summary>
        async void SetRefreshCommand(bool? lostFocus)
        {
            if (SelectedMod != null)
            {
                //Если мы выбрали блок Модуль -> Состояние (Tech) и он до этого вещал, то нужно его проинициализировать
                if (lostFocus == true)
                {
                    if (SelectedMod.Tech.Refresh)
                        SelectedMod.Tech.ModTechWorkspace = null;

                    SelectedMod.Tech.Refresh = false;
                }

                // proto.Polling is the loop condition, so setting it here is what lets a second
                // call end a loop started by an earlier call.
                proto.Polling = SelectedMod.Tech.Refresh;

                if (!proto.Polling)
                {
                    // Cancelling interrupts the pending delay of a running loop, which then
                    // rechecks proto.Polling and exits instead of sleeping out the full interval.
                    cancellToken?.Cancel();
                    return;
                }

                while (proto.Polling)
                {
                    // SelectedModId is 1-based and read on every pass, so a changed selection is
                    // picked up; 0 or less ends the loop, and for example id 3 becomes byte 2.
                    int nmb = SelectedModId;
                    if (nmb < 1) break;
                    nmb--;

                    //Запрос состояния блока
                    var success = await Task.Factory.StartNew(() => proto.ModulReadStatusInfo((byte)nmb));
                    // A false send result stops polling and turns Refresh off in the else branch
                    // below.
                    if (success == true)
                    {
                        // repeatPolling stays true for the span of the PollingParser await and is
                        // reset after it whatever the outcome.
                        repeatPolling = true;

                        var succ = await PollingParser(() => proto.ModulReadStatusInfo((byte)nmb));

                        if (succ == true)
                        {
                            // Polling is checked again because it can be switched off while the
                            // awaits above were pending, and then the reply is not applied.
                            if (proto.Polling)
                            {
                                PieceParser.ModulTechnoInfo(Conf.data, SelectedMod);
                                // A new token source is made per pass, so a Cancel issued for an
                                // earlier pass does not cut this delay short.
                                cancellToken = new System.Threading.CancellationTokenSource();

                                try
                                {
                                    await TaskEx.Delay(Service.Const.PollingInterval, cancellToken.Token);
                                }
                                catch (Exception ex)
                                {
                                    // Cancellation is the normal way a stop request ends the
                                    // delay, so only other exceptions are logged.
                                    if (!(ex is OperationCanceledException))
                                        Log.Err(ex);
                                }
                            }
                        }
                        else
                        {
                            // SelectedMod is null-checked because the selection may have changed
                            // during the awaits.
                            proto.Polling = false;
                            if (SelectedMod != null)
                                SelectedMod.Tech.Refresh = false;
                        }

                        repeatPolling = false;
                    }
                    else
                    {
                        proto.Polling = false;
                        if (SelectedMod != null)
                            SelectedMod.Tech.Refresh = false;
                    }
                }
            }
        }

        /// <summary>
        /// Тест выбранного канала модуля связи
        /// </summary>
        async void OnRunPollingCommand(int FirstOrTwo)
        {
            // The test is refused while spy.Storage holds any entry for the MS block, and the user
            // is asked to write the configuration first.
            if (spy.Storage.Where(a => a.block == Blocks.MS).ToArray().Length != 0)
            {
                new DialogMessage("Пожалуйста, сперва запишите конфигурацию!").ShowDialog();
                return;
            }
            proto.SetCommandIdCounter();

            // FirstOrTwo 1 picks the first channel number; any other value picks the second.
            int nmb = FirstOrTwo == 1 ? SelectedMS.FirstMSChanNum : SelectedMS.SecondMSChanNum;

            var success = await Task.Factory.StartNew(() => proto.MSSendTest((byte)nmb));
            if (success == true)
            {
                // The busy frame is shown only once the send succeeded and is not hidden in this
                // method.
                BusyFrame = true;
                BusyFrameContent = "Выполнение...";
                BusyFrameSmallContent = "";

                var succ = await PollingParser(() => proto.MSSendTest((byte)nmb));
                if (succ == true)
                {
                    // Only a true result from PollingParser shows a message; a failed send or
                    // parse shows nothing here.
                    ShowMsg("Команда выполнена", NotifierType.Success);
                }
            }
        }

        /// <summary>
        /// Переключение SIM-карты модуля связи
        /// </summary>
        async void SwitchSimCommand(byte FirstOrTwo)
        {
            // FirstOrTwo is passed to MSSwitchSIM unchanged, without a range check.
            proto.SetCommandIdCounter();

            var success = await Task.Factory.StartNew(() => proto.MSSwitchSIM(FirstOrTwo));
            if (success == true)
            {
                BusyFrame = true;
                BusyFrameContent = "Выполнение...";
                BusyFrameSmallContent = "";

                var succ = await PollingParser(() => proto.MSSwitchSIM(FirstOrTwo));
                if (succ == true)
                {
                    ShowMsg("Команда выполнена", NotifierType.Success);
                }
            }
        }

        /// <summary>
        /// Same start/stop rule as SetRefreshCommand, applied to the communication module's
        /// State.Refresh and its state workspace.
        /// </summary>
        async void PollingRefreshCommand(bool? lostFocus)
        {
            if (SelectedMS != null)
            {
                //Если мы выбрали блок Технологический модуль -> Состояние (MSState) и он до этого вещал, то нужно его проинициализировать
                if (lostFocus == true)
                {
                    if (SelectedMS.State.Refresh)
                        SelectedMS.State.MSStateWorkspace = null;

                    SelectedMS.State.Refresh = false;
                }

                proto.Polling = SelectedMS.State.Refresh;

                if (!proto.Polling)
                {
                    cancellToken?.Cancel();
                    return;
                }

                int nmb = 0;

                // TitleInd is treated as a 1-based number, so "3" becomes index 2; a title that
                // does not parse ends the command before the loop.
                int? intNmb = int.TryParse(SelectedMS.TitleInd, out nmb) ? (int?)(nmb - 1) : null;

                if (intNmb == null) return;

                // Unlike the module loop, the index is fixed for the whole loop rather than
                // re-read each pass.
                while (proto.Polling)
                {
                    //Запрос состояния блока
                    var success = await Task.Factory.StartNew(() => proto.MSReadStateAll((byte)intNmb));
                    if (success == true)
                    {
                        repeatPolling = true;

                        var succ = await PollingParser(() => proto.MSReadStateAll((byte)intNmb));
                        if (succ == true)
                        {
                            if (proto.Polling)
                            {
                                // The raw reply is deserialized as MSStateOP4M and applied to
                                // SelectedMS under the same index that was requested.
                                MSStateOP4M State = Serializer.FromRaw<MSStateOP4M>(Conf.data);
                                PieceParser.MSState(State, intNmb.Value, SelectedMS);
                                cancellToken = new System.Threading.CancellationTokenSource();

                                try
                                {
                                    await TaskEx.Delay(Service.Const.PollingInterval, cancellToken.Token);
                                }
                                catch (Exception ex)
                                {
                                    if (!(ex is OperationCanceledException))
                                        Log.Err(ex);
                                }
                            }
                        }
                        else
                        {
                            proto.Polling = false;
                            if (SelectedMS != null)
                                SelectedMS.State.Refresh = false;
                        }

                        repeatPolling = false;
                    }
                    else
                    {
                        proto.Polling = false;
                        if (SelectedMS != null)
                            SelectedMS.State.Refresh = false;
                    }
                }
            }
        }
        #endregion

        #region Zone

        /// <summary>
        /// Создание зоны
        /// </summary>
        async void AddZoneCommand()
        {
            // A return of 0 makes the command do nothing; otherwise the value is 1-based, hence
            // ZonePartIndex = zonePartIndex - 1 below.
            var zonePartIndex = CheckSelectedPartition();
            if (zonePartIndex != 0)
            {
                var newZone = 0;
                var freeSpace = 0;

                // Takes the first inactive slot only when a partition is current, then returns.
                // freeSpace counts the active slots passed before it, so reaching MaxZone means
                // every slot is in use.
                for (var i = 0; i < CurrentDevice.MaxZone; i++)
                {
                    if (ZoneCollection[i].Active) freeSpace++;
                    if (!ZoneCollection[i].Active && CurrentVirtualPart != null)
                    {
                        //Решение проблемы с добавлением зоны не в норм. порядке
                        var j = 0;
                        // j becomes the first position whose numeric title differs from j + 1, or
                        // Count if none does. With titles "1","2","4", j is 2 and the new zone
                        // goes in as "3".
                        for (j = 0; j < CurrentVirtualPart.VirtualZoneCollection.Count; j++)
                        {
                            int virtualItemInd;
                            //Узнаем зону в разделах
                            if (int.TryParse(CurrentVirtualPart.VirtualZoneCollection[j].TitleInd, out virtualItemInd))
                            {
                                //Если перешагнули, то добавляем до этой
                                if (virtualItemInd != j + 1)
                                    break;
                            }
                        }

                        var zoneItem = new ZoneItem
                        {
                            ZoneTypeItems = EnumHelper.StringsFromEnum<ZoneType>(),
                            ZonePreTypeItems = new ObservableCollection<String>(),
                            ZoneLoopCollection = new InstanceCreators(CurrentDevice.CurDev).ZoneLoopCollectionCreator(i),
                            Active = true,
                            Description = "",
                            ZonePartIndex = zonePartIndex - 1,
                            ZoneIndexInPart = j
                        };
                        // The slot keeps its existing TitleInd; only the item object is replaced.
                        zoneItem.TitleInd = ZoneCollection[i].TitleInd;
                        zoneItem.State = new ZoneStateItem() { ZoneStateGridItems = new ObservableCollection<ZoneStateGridItem>() };

                        // Remove-then-insert at the same index swaps the item in the observable
                        // collection so views bound to that slot get the new object.
                        ZoneCollection.RemoveAt(i);
                        ZoneCollection.Insert(i, zoneItem);
                        var virtualItem = new VirtualItem();
                        CurrentVirtualPart.VirtualZoneCollection.Insert(j, virtualItem);
                        // RealIndex ties the partition entry back to slot i, and every later write
                        // and removal uses that link.
                        virtualItem.RealIndex = i;
                        virtualItem.TitleInd = (j + 1).ToString();
                        CurrentVirtualPart.CurrentVirtualZone = virtualItem;

                        // Defaults are applied through SelectedZone right after the new virtual
                        // zone is made current.
                        SelectedZone.SelectedZoneLoop = SelectedZone.ZoneLoopCollection[0];
                        SelectedZone.ZoneTypeInd = 0;
                        SelectedZone.ZonePreTypeInd = 2;
                        newZone++;

                        // Offline, the zone is added locally only. When connected, a failed write
                        // still leaves the zone added.
                        if (CurrentDevice.CurCon != ConnectType.NoConnect)
                        {
                            var success = await Task.Factory.StartNew(() =>
                                proto.WriteCurrentSheet(Service.Blocks.Zone, (byte)CurrentVirtualPart.CurrentVirtualZone.RealIndex));

                            if (success)
                            {
                                //Отключаем прочие зоны
                                spy.TurnOffBlockItemFromZero(SelectedBlock, (byte)CurrentVirtualPart.CurrentVirtualZone.RealIndex);
                            }
                        }

                        OnPropertyChanged("ZonaIsSelected");
                        return;
                    }
                }

                // newZone is only raised right before returning, so reaching this point means no
                // slot was taken. Either all MaxZone slots are active, or no partition was
                // current.
                if (newZone == 0)
                {
                    string TextMsg =
                        (freeSpace == CurrentDevice.MaxZone)
                            ? "Невозможно добавить зону! У данного типа прибора может быть всего " + CurrentDevice.MaxZone + " зон"
                            : "Не удалось добавить зону!";
                    UpdateStatus(TextMsg);
                    ShowMsg(TextMsg, NotifierType.Warning);
                }

                OnPropertyChanged("ZonaIsSelected");
            }
        }

        /// <summary>
        /// Удаление зоны
        /// </summary>
        async void RemoveZoneCommand(object virtualItem)
        {
            // Arguments that are not a VirtualItem are ignored.
            var virtualZone = virtualItem as VirtualItem;
            if (virtualZone != null)
            {
                var zonePartIndex = CheckSelectedPartition();
                if (zonePartIndex != 0)
                {
                    // The slot is marked inactive before the write and restored below if the write
                    // fails.
                    ZoneCollection[virtualZone.RealIndex].Active = false;

                    // Offline, the entry is only dropped from the partition list, with no device
                    // write.
                    if (CurrentDevice.CurCon == ConnectType.NoConnect)
                    {
                        CurrentVirtualPart.VirtualZoneCollection.Remove(virtualZone);
                    }
                    else
                    {
                        // The index written is the slot of the zone being removed.
                        var success = await Task.Factory.StartNew(() =>
                            proto.WriteCurrentSheet(Service.Blocks.Zone, (byte)virtualZone.RealIndex));

                        // On failure the slot is reactivated and the partition list is left as it
                        // was.
                        if (success)
                        {
                            //Отключаем прочие зоны
                            spy.TurnOffBlockItemFromZero(SelectedBlock, (byte)virtualZone.RealIndex);
                            // The item is removed from the partition only when the write succeeded.
                            CurrentVirtualPart.VirtualZoneCollection.Remove(virtualZone);
                        }
                        else ZoneCollection[virtualZone.RealIndex].Active = true;

                        // Selection moves to the last remaining zone, or to null when the
                        // partition has none left.
                        CurrentVirtualPart.CurrentVirtualZone = CurrentVirtualPart.VirtualZoneCollection.LastOrDefault();
                        OnPropertyChanged("ZonaIsSelected");
                    }
                }
            }
        }


        #endregion
    }
}
