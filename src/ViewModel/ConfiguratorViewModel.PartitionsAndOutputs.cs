/*
 * Sends partition and output control commands to the device through proto and applies the replies
 * to the view model. It also adds or removes outputs in the current virtual partition. Each
 * command runs on a pool thread via Task.Factory.StartNew or FastParser, and its reply is decoded
 * from Conf.data right after the call that filled it. GetPartState loops until proto.Polling is
 * cleared, and keeps its wait cancellable through the cancellToken field so a later call can end
 * it. Adding an output takes the first inactive OutCollection slot and links it to a new
 * VirtualItem by RealIndex; deleting one clears Active and, when connected, writes that slot's Out
 * sheet.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Fiber.Model;
using Fiber.Model.Out;
using Fiber.ModelRaw;
using Fiber.Service;
using Fiber.View;
using Microsoft.Runtime.CompilerServices;
using Xceed.Wpf.Toolkit;

namespace Fiber.ViewModel
{
    public partial class ConfiguratorViewModel : INPC
    {
        /// <summary>
        /// Clears technical alarms of the selected partition. A SelectedPartId of -1 means no
        /// partition is chosen, so nothing is sent; otherwise the id is narrowed to byte for the
        /// command.
        /// </summary>
        public async void ClearTechAlarms()
        {
            var nmb = SelectedPartId;
            if (nmb == -1)
                return;
            // The protocol call runs on a pool thread so the UI thread is not blocked while the
            // device answers.
            if (await Task.Factory.StartNew(() => proto.RulingPart(ControlCommandPart.pcClearTechAlarms, (byte)nmb, 0)))
            {
                ShowErrorMessage();
            }
        }

        public async void ClearAllPartitionAlarms()
        {
            // Both arguments are passed as 0, so no particular partition is chosen for this
            // command.
            if (await Task.Factory.StartNew(() => proto.RulingPart(ControlCommandPart.pcClearAllPartitionAlarms, 0, 0)))
            {
                ShowErrorMessage();
            }
        }

        /// <summary>
        /// Polls the selected partition's state every Const.PollingInterval while its State.Refresh
        /// flag is on. Calling with lostFocus true turns Refresh off and drops PartStateWorkspace.
        /// Any call made while Refresh is off cancels the pending delay of a running loop, which
        /// then sees proto.Polling false and ends.
        /// </summary>
        public async void GetPartState(bool? lostFocus)
        {
            if (SelectedPart == null)
                return;

            if (lostFocus == true)
            {
                if (SelectedPart.State.Refresh)
                    SelectedPart.State.PartStateWorkspace = null;
                SelectedPart.State.Refresh = false;
            }

            // proto.Polling is the loop's stop flag, and it is shared with any loop started by an
            // earlier call.
            proto.Polling = SelectedPart.State.Refresh;
            if (!proto.Polling)
            {
                // Cancelling wakes a loop waiting in TaskEx.Delay instead of letting it sleep out
                // the interval.
                cancellToken?.Cancel();
                return;
            }

            // The partition is captured so the loop can stop as soon as the user selects another
            // one, checked at the top of each pass.
            var part = SelectedPart;
            var nmb = SelectedPartId;
            if (nmb == -1)
                return;

            // Resets the shared response error code before the first request.
            Conf.RespErrorCode.error = 0;
            while (proto.Polling)
            {
                if (part != SelectedPart)
                    break;
                // While the partition block has unsaved changes, the pass is skipped without
                // requesting state or waiting.
                if (NoteAboutNotSavedChanges(Blocks.Part))
                    continue;

                if (await FastParser(() => proto.RulingPart(ControlCommandPart.pcGetPartitionState, (byte)nmb, 0)))
                {
                    // Polling may have been turned off while the request was in flight; continuing
                    // lets the while condition end the loop without parsing the reply.
                    if (!proto.Polling)
                        continue;

                    // Conf.data holds the reply to the request just made. It is decoded into
                    // PartState and then mapped onto the selected partition and its zones.
                    var partState = Serializer.FromRaw<PartState>(Conf.data);
                    PieceParser.PartState(partState, SelectedPart, ZoneCollection);
                    // A fresh source is created each pass and stored in the field, so a later
                    // GetPartState call cancels this particular delay.
                    cancellToken = new CancellationTokenSource();
                    try
                    {
                        await TaskEx.Delay(Const.PollingInterval, cancellToken.Token);
                    }
                    catch (Exception e)
                    {
                        // Cancellation is the normal way the wait ends early, so only other
                        // exceptions are logged.
                        if (!(e is OperationCanceledException))
                            Log.Err(e);
                    }
                }
                else
                {
                    // A failed request ends polling and clears the partition's Refresh flag, so
                    // the next call sees polling off.
                    proto.Polling = false;
                    if (SelectedPart != null)
                        SelectedPart.State.Refresh = false;
                }
            }
        }

        public async void IdkOutDefaultOn()
        {
            if (SelectedOut == null)
                return;
            // The output is addressed by its partition index and its index within that partition,
            // both narrowed to byte.
            if (await Task.Factory.StartNew(() => proto.RulingOut(ControlCommandOutput.ocOnTestOutput, (byte)SelectedOut.OutPartIndex, (byte)SelectedOut.OutIndexInPart)))
            {
                ShowMsg("Команда выполнена", NotifierType.Success);
            }
        }

        public async void ShowOutStatusWindow()
        {
            // Requests the state of all outputs with zero arguments and shows the decoded OutState
            // in an OutStatus window.
            if (await Task.Factory.StartNew(() => proto.RulingOut(ControlCommandOutput.ocGetOutputState, 0, 0)))
            {
                new OpenWindow<OutStatus>().Replace(Serializer.FromRaw<OutState>(Conf.data));
            }
        }

        /// <summary>
        /// Switches the selected output on (the default) or off, then re-reads its state. The state
        /// is requested only if the switch command returned true.
        /// </summary>
        public async void GetOutStatus(bool switchOn = true)
        {
            if (SelectedOut == null)
                return;
            var com = switchOn ? ControlCommandOutput.ocOnOutput : ControlCommandOutput.ocOffOutput;
            if (await Task.Factory.StartNew(() => proto.RulingOut(com, (byte)SelectedOut.OutPartIndex, (byte)SelectedOut.OutIndexInPart)))
            {
                if (await FastParser(() => proto.RulingOut(ControlCommandOutput.ocGetOutputState, (byte)SelectedOut.OutPartIndex, (byte)SelectedOut.OutIndexInPart)))
                {
                    try
                    {
                        var index = 0;

                        // For a local output, the position in the state data comes from the
                        // 1-based module number and the slot. For example, LocationFirstItem "2"
                        // and LocationSecondIndex 3 give 3 + 1 * Const.MaxOutInMod.
                        if (SelectedOut.TypeOut == (int)OutType.Local)
                            index = SelectedOut.LocationSecondIndex + (int.Parse(SelectedOut.LocationFirstItem) - 1) * Const.MaxOutInMod;

                        // A wireless output uses LocationFirstItem minus one; any other type keeps
                        // index 0.
                        if (SelectedOut.TypeOut == (int)OutType.Wireless)
                            index = int.Parse(SelectedOut.LocationFirstItem) - 1;

                        var outStat = Serializer.FromRaw<OutState>(Conf.data);
                        PieceParser.OutState(outStat, index, SelectedOut);
                    }
                    catch (Exception e)
                    {
                        // A non-numeric LocationFirstItem makes int.Parse throw; the error is
                        // logged and reported in the status bar.
                        Log.Err(e);
                        Statusbar = "Ошибка запроса статуса выхода";
                    }
                }
            }
        }

        #region Methods

        #region ConfMethods

        public async void AddOutputItem()
        {
            // TitleInd is the 1-based partition number; a non-numeric or out-of-byte-range title
            // ends the method silently.
            if (!byte.TryParse(CurrentVirtualPart.TitleInd, out byte partNum))
                return;
            if (!PartCollection[partNum - 1].Active)
            {
                UpdateStatus("Данный раздел неактивен.");
                ShowMsg("Данный раздел неактивен", NotifierType.Information);
                return;
            }

            // Walks the device output slots up to MaxLocalOut and uses the first inactive one. If
            // all are active, nothing is added.
            for (var i = 0; i < CurrentDevice.MaxLocalOut; i++)
            {
                // найти первый неактивный выход
                if (OutCollection[i].Active) continue;

                // на всякий случай найти для него доступный индекс в разделе (локальный)
                if (CurrentVirtualPart == null) continue;
                // With titles "1","2","4", newOutIndex stops at 2, so the new output fills slot 3; with
                // no gaps it equals Count and is appended.
                var newOutIndex = 0;
                    // newOutIndex - индекс для нового VirtualItem в списке пользовательских выходов в виртуальном разделе
                for (newOutIndex = 0; newOutIndex < CurrentVirtualPart.VirtualOutCollection.Count; newOutIndex++)
                {
                    // если выход в тек разделе - имеет некорректный индекс, найти
                    if (!int.TryParse(CurrentVirtualPart.VirtualOutCollection[newOutIndex].TitleInd, out var titleNum))
                        continue;

                    // индекс корректен проверить соответствует ли он порядку расположения выхода
                    if (titleNum == newOutIndex + 1) continue;

                    // если некорректен - значит нужно избавиться от "дырки"
                    break;
                }

                // добавляет (активирует) выход в разделе.
                var newOut = new OutItem
                {
                    PresetOutItems = EnumHelper.PresetsFromEnum<PresetOutType>(),
                    FuncOutCollection = new InstanceCreators(CurrentDevice.CurDev).FunOutCollectionCreator(),
                    Active = true,
                    // 1 выход в первом разделе ~ 3 выход 2 раздела
                    OutPartIndex = partNum - 1,
                    OutIndexInPart = newOutIndex,
                    LocationFirstItems = new ObservableCollection<OutLocItem>(),
                    LocationFirstItem = "1",
                    LocationSecondItems = new ObservableCollection<string>(),
                    LocationSecondIndex = 0
                };

                // The new output keeps the title of the slot it replaces.
                newOut.TitleInd = OutCollection[i].TitleInd;
                newOut.State = new OutStateItem();

                // Slot i is replaced rather than appended, so the output's position in
                // OutCollection stays equal to the RealIndex given to its VirtualItem.
                OutCollection.RemoveAt(i);
                OutCollection.Insert(i, newOut);

                // можно создать новый VirtualItem, так как есть индекс для него + нужно указать реальный индекс (в устройстве)
                var newId = new VirtualItem();

                // Inserting at newOutIndex keeps the virtual list ordered by title.
                CurrentVirtualPart.VirtualOutCollection.Insert(newOutIndex, newId);

                // реальный индекс - тот что стет использоваться в ркоманде	
                newId.RealIndex = i;

                // дать имя
                newId.TitleInd = (newOutIndex + 1).ToString();


                // обновить CurrentVirtualOut, SelectedOut: установить данные текущего выбранного выхода, сохранить данные
                CurrentVirtualPart.CurrentVirtualOut = newId;
                // The new output starts with its first function and TypeOut 0.
                SelectedOut.SelectedFuncOut = SelectedOut.FuncOutCollection[0];
                SelectedOut.TypeOut = 0;

                // Without a connection, the output is only added locally.
                if (CurrentDevice.CurCon != ConnectType.NoConnect)
                {
                    // Only the sheet for the new slot's real index is written.
                    if (await Task.Factory.StartNew(() => proto.WriteCurrentSheet(Blocks.Out, (byte) CurrentVirtualPart.CurrentVirtualOut.RealIndex)))
                    {
                        // This runs only after the write returns true, and it uses the same index.
                        spy.TurnOffBlockItemFromZero(SelectedBlock, (byte) CurrentVirtualPart.CurrentVirtualOut.RealIndex);
                    }
                }

                OnPropertyChanged("OutIsSelected");
                // Returning here limits each call to one new output.
                return;
            }
        }

        #region ModuleMethods
        // удаляет выход из текущего раздела и записывает лист выходов в устройство
        public async void DelMod(object virtualItem)
        {
            // Any argument that is not a VirtualItem is ignored.
            if (!(virtualItem is VirtualItem currentModule)) return;
            // The partition number is 1-based, matching the PartCollection entry at partNum - 1.
            if (!byte.TryParse(currentVirtualPart.TitleInd, out byte partNum)) return;
            if (!PartCollection[partNum - 1].Active)
            {
                UpdateStatus("Данный раздел неактивен.");
                ShowMsg("Данный раздел неактивен", NotifierType.Information);
                return;
            }

            // Active is cleared before the write and restored if the write does not return true.
            OutCollection[currentModule.RealIndex].Active = false;

            if (CurrentDevice.CurCon == ConnectType.NoConnect)
            {
                // Offline, only the virtual list changes, and CurrentVirtualOut is left as it is.
                CurrentVirtualPart.VirtualOutCollection.Remove(currentModule);
            }
            else
            {
                // The written index is that of the removed output, currentModule.
                if (await Task.Factory.StartNew(() => proto.WriteCurrentSheet(Blocks.Out, (byte) currentModule.RealIndex)))
                {
                    spy.TurnOffBlockItemFromZero(SelectedBlock, (byte) currentModule.RealIndex);
                }
                else
                {
                    OutCollection[currentModule.RealIndex].Active = true;
                }

                CurrentVirtualPart.VirtualOutCollection.Remove(currentModule);

                // Selection moves to the last remaining output, or to null when the partition has
                // no outputs left.
                CurrentVirtualPart.CurrentVirtualOut = CurrentVirtualPart.VirtualOutCollection.LastOrDefault();
            }

            OnPropertyChanged("OutIsSelected");
        }        
        #endregion
        #endregion

        #endregion
    }
}
