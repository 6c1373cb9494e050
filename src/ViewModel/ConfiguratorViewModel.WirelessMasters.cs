/*
 * Polls the selected output's state from the device in a loop, and drives the creation of a
 * wireless security system and its master unit. OutLoaded starts or stops the polling. A pass not
 * skipped for unsaved changes requests the output state, turns Conf.data into an OutState, hands
 * it to PieceParser and then waits one polling interval on a cancellable token. SetWirelessClick
 * confirms with the user, initializes the wireless system with a manufacturer code, clears sensors
 * and writes sync data, then calls WrlsAddMaster, which runs the add-master routine for the chosen
 * type. These methods share proto, rnd, cancellToken and the Wireless model.
 */
#region using
using Fiber.ControllerRaw;
using Fiber.Model;
using Fiber.ModelRaw;
using Fiber.Service;
using Fiber.View;
using Fiber.View.WrlsDialog;
using LibUsbDotNet;
using LibUsbDotNet.Main;
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Xml.Serialization;

#endregion

namespace Fiber.ViewModel
{
    public partial class ConfiguratorViewModel : INPC
    {
        #region OUTPUT

        public async void OutLoaded(bool? lostFocus)
        {
            if (SelectedOut != null)
            {
                if (lostFocus == true)
                {
                    // When focus is lost, a workspace kept while refreshing is dropped and Refresh
                    // is turned off, so Polling below becomes false.
                    if (SelectedOut.State.Refresh)
                        SelectedOut.State.OutStateWorkspace = null;
                    SelectedOut.State.Refresh = false;
                }
                proto.Polling = SelectedOut.State.Refresh;
                if (!proto.Polling)
                {
                    // Cancelling ends the delay of a loop already running from an earlier call.
                    // That loop catches the OperationCanceledException, finds Polling false and
                    // leaves.
                    cancellToken?.Cancel();
                    return;
                }
                do
                {
                    // A continue in a do-while jumps straight to the while test, so this pass
                    // skips both the request and the delay.
                    if (NoteAboutNotSavedChanges(Blocks.Out))
                        continue;

                    bool success = await FastParser(() => proto.RulingOut(ControlCommandOutput.ocGetOutputState, (byte)SelectedOut.OutPartIndex, (byte)SelectedOut.OutIndexInPart));
                    if (success)
                    {
                        // Polling is checked again after the await because another call may have
                        // switched it off during the request.
                        if (proto.Polling)
                        {
                            try
                            {
                                int numberOut;
                                // Local outputs are numbered across modules: first item "3" with
                                // second index 2 gives 2 + 2 * Const.MaxOutInMod. Other outputs
                                // use the first item minus one. A non-numeric item makes int.Parse
                                // throw, and the catch below logs it.
                                if (SelectedOut.TypeOut == (int)OutType.Local)
                                    numberOut = SelectedOut.LocationSecondIndex + (int.Parse(SelectedOut.LocationFirstItem) - 1) * Const.MaxOutInMod;
                                else
                                    numberOut = int.Parse(SelectedOut.LocationFirstItem) - 1;
                                OutState OS = Serializer.FromRaw<OutState>(Conf.data);
                                PieceParser.OutState(OS, numberOut, SelectedOut);
                                // A fresh token is made each pass, so a Cancel from another call
                                // ends exactly this delay.
                                cancellToken = new CancellationTokenSource();
                                await TaskEx.Delay(Const.PollingInterval, cancellToken.Token);
                                OS = null;
                            }
                            catch (Exception e)
                            {
                                // Cancellation is the normal way out of the delay, so only other
                                // exceptions are logged.
                                if (!(e is OperationCanceledException))
                                    Log.Err(e);
                            }
                        }
                    }
                    else
                    {
                        // A failed request stops polling and clears Refresh. The null check covers
                        // the selection being cleared during the await.
                        proto.Polling = false;
                        if (SelectedOut != null)
                            SelectedOut.State.Refresh = false;
                    }
                } while (proto.Polling);
            }
        }

        #endregion OUTPUT

        #region WIRELESS_SECURITY_SYSTEMS_PART

        private async void SetWirelessClick(int NewType)
        {
            // Except on OP4GsmV2, switching to type 2 is refused while any active module whose
            // TitleInd is not "1" has DevGateway 8. The message shown says the switch is
            // impossible while RS485 expansion modules are in use.
            if (CurrentDevice.CurDev != DeviceType.OP4GsmV2)
            {
                if (NewType == 2)
                {
                    foreach (ModItem item in modCollectionView)
                    {
                        {
                            if (item.Active && item.TitleInd != "1" && item.DevGateway == 8)
                            {
                                DialogMessage dm = new DialogMessage("Переключить беспроводную систему невозможно, пока используются модули расширения на интерфейсе RS485!");
                                dm.ShowDialog();
                                return;
                            }
                        }
                    }
                }
            }
            // Only an explicit false cancels. A null result, from a dialog closed without a
            // choice, goes on as if confirmed.
            bool? par = new DialogMessage(NewType == 0 ? "Отключение беспроводной системы" : "Создание беспроводной системы",
                                          NewType == 0 ? "Отключение беспроводной системы" : "Создание новой беспроводной системы приведет к удалению всех датчиков. Продолжить?").ShowDialog();
            if (par == false) return;
            // This starting value equals the None code, so a type outside the four cases sends
            // that code.
            ushort manufact = 22337;
            Wireless.ManufactInd = NewType;

            var type = (WirelessType)Wireless.ManufactInd;
            switch (type)
            {
                case WirelessType.None:
                    manufact = 22337;
                    break;
                case WirelessType.AstraM:
                    manufact = 36970;
                    break;
                case WirelessType.LadogaRK:
                    manufact = 19538;
                    break;
                case WirelessType.LadogaRKI:
                    manufact = 19529;
                    break;
            }

            if (await Task.Factory.StartNew(() => proto.WrlsInit(manufact)))
            {
                // A failed sheet read only skips the backlight refresh. The rest of the sequence
                // still runs.
                if (await Task.Factory.StartNew(() => proto.ReadCurrentSheet(SelectedBlock.BlockValue)))
                {
                    ToUIbacklightSafely();
                }
                Wireless.WrlsIsCreated = true;

                // The order is: turn the block off, remove sensors from users, zones and outputs,
                // write sync data, then set ManufactInd before WrlsAddMaster reads it to pick the
                // routine. The configuration is written last.
                spy.TurnOffBlock(SelectedBlock);
                new Cleaner().CleanSensors(UserCollection, ZoneCollection, OutCollection);

                WriteSync();

                Wireless.ManufactInd = NewType;

                await WrlsAddMaster();

                WriteConfiguration(false);
            }
        }

        /// <summary>
        /// Stores the manufacturer code for ManufactInd in Conf.WMConfig, using the same codes
        /// SetWirelessClick sends. None stores its code and adds no master. Any other value leaves
        /// the configuration unchanged.
        /// </summary>
        public async Task WrlsAddMaster()
        {
           switch ((WirelessType)Wireless.ManufactInd)
           {
                case WirelessType.LadogaRK:
                    Conf.WMConfig.WirelessManufacturer = 19538;
                    await AddMasterLadogaRK();
                    break;
                  case WirelessType.LadogaRKI:
                    Conf.WMConfig.WirelessManufacturer = 19529;
                    await AddMasterLadogaRKI();
                    break;
                case WirelessType.None:
                    Conf.WMConfig.WirelessManufacturer = 22337;
                    break;
                case WirelessType.AstraM:
                    Conf.WMConfig.WirelessManufacturer = 36970;
                    await AddMasterAstraM();
                    break;
            }
        }
        
        private async Task AddMasterAstraM()
        {
            bool? dres = false;
            DialogAddAstraM dm = new DialogAddAstraM();
            dres = dm.ShowDialog();
            if (dres == true)
            {
                rnd = (byte)Rand.Next(1, 255);
                byte[] RawData = Serializer.ToRaw(dm.vm);
                // The dialog's view model, serialized to raw bytes, is the payload. A false first
                // send ends the method with no busy frame shown. Otherwise the same command, with
                // the same rnd, is passed to PollingParser.
                bool TaskRes = await Task.Factory.StartNew(() => proto.WrlsCommandAstraM(CommandAstraM.create_r_net, rnd, 0x00, (byte)RawData.Length, RawData));
                if (TaskRes)
                {
                    BusyFrame = true;
                    BusyFrameContent = "Создание беспроводной сети...";
                    BusyFrameSmallContent = "Пожалуйста, дождитесь завершения операции.";
                    if (await PollingParser(() => proto.WrlsCommandAstraM(CommandAstraM.create_r_net, rnd, 0x00, (byte)RawData.Length, RawData)))
                    {
                        // After success, the raw sensor block and the wireless sensor list are
                        // emptied and the sheet is read again. The first master is then selected,
                        // or null if the list is empty.
                        new ControllerRaw.ResetConfRaw().ResetRawBlock(Blocks.Sens);
                        Wireless.WrlsSensCollection.Clear();
                        if (await Task.Factory.StartNew(() => proto.ReadCurrentSheet(SelectedBlock.BlockValue)))
                        {
                            ToUIbacklightSafely();
                        }
                        Wireless.Master.SelectedWrlsMaster = Wireless.Master.WrlsMasterCollection.FirstOrDefault();
                    }
                }
            }
        }

        private async Task AddMasterLadogaRK()
        {
            byte brshs;
            DialogAddLadogaRK Res;

            LadogaRKNetParametrsExt lRKD = new LadogaRKNetParametrsExt();
            bool? dres = false;
            Res = new DialogAddLadogaRK(1, 1, 3, 5, 1, false, 0, 0, false);
            dres = Res.ShowDialog();
            if (dres == true)
            {
                lRKD.net_nmb = (byte)Rand.Next(1, 255);
                // Clearing and then OR-ing packs two values into one byte: Liter goes in the low
                // nibble and Radio in the high nibble. For example, Liter 3 and Radio 2 give 0x23.
                // A Liter above 15 would spill into Radio's bits.
                lRKD.pack1 &= 0;
                lRKD.pack1 |= (byte)Res.vm.Liter;
                lRKD.pack1 |= (byte)(Res.vm.Radio << 4);
                lRKD.pack2 &= 0;
                lRKD.pack2 |= (byte)Res.vm.TimeControl;
                lRKD.pack2 |= (byte)(Res.vm.Miss << 4);
                // Integer division truncates here: a TimeOut of 55 or 50 both store 5.
                lRKD.TimeOutControl = (byte)(Res.vm.TimeOut / 10);
                lRKD.RestoreTime = Res.vm.RestoreTime;
                // Subtraction binds tighter than the shift, so Adr 3 gives 2 << 5 = 64. The byte
                // cast keeps only the low eight bits, so Adr values 1 to 8 map to 0, 32, …, 224.
                brshs = (byte)(Res.vm.Adr - 1 << 5);

                rnd = (byte)Rand.Next(1, 255);
                byte[] data = Serializer.ToRaw(lRKD);

                bool TaskRes = await Task.Factory.StartNew(() => proto.WrlsCommandLadogaRKType(WirelessType.LadogaRK, CommandLadogaRK.add_brshs, rnd, brshs, (byte)data.Length, data));
                if (TaskRes)
                {
                    BusyFrame = true;
                    BusyFrameContent = "Отправка команды...";
                    BusyFrameSmallContent = "";
                    // The follow-up command repeats the same rnd and brshs but carries no payload:
                    // length 0 and null data.
                    if (await PollingParser(() => proto.WrlsCommandLadogaRKType(WirelessType.LadogaRK, CommandLadogaRK.add_brshs, rnd, brshs, 0x00, null)))
                    {
                        new ControllerRaw.ResetConfRaw().ResetRawBlock(Blocks.Sens);
                        Wireless.WrlsSensCollection.Clear();
                        if (await Task.Factory.StartNew(() => proto.ReadCurrentSheet(SelectedBlock.BlockValue)))
                        {
                            ToUIbacklightSafely();

                            // Looks up the new master by its address. If no match is found, none
                            // is selected and nothing more is set.
                            Wireless.Master.SelectedWrlsMaster = Wireless.Master.WrlsMasterCollection.Where(a => a.TitleInd == Res.vm.Adr.ToString()).FirstOrDefault();

                            if (Wireless.Master.SelectedWrlsMaster == null) return;
                            // The dialog's timeout index and restore time are copied onto the
                            // master found by the lookup above.
                            Wireless.Master.SelectedWrlsMaster.TimeOutIndex = Res.vm.TimeOutControlIndex;
                            Wireless.Master.SelectedWrlsMaster.RestoreTime = Res.vm.RestoreTime;
                        }
                    }
                    else
                    {
                        // When polling fails, a cancel-add command goes out with a new rnd and the
                        // same brshs. Its result is ignored.
                        rnd = (byte)Rand.Next(1, 255);
                        await Task.Factory.StartNew(() => proto.WrlsCommandLadogaRKType(WirelessType.LadogaRK, CommandLadogaRK.l_rk_cancel_add_brshs, rnd, brshs, 0x00, null));
                    }
                }
            }
        }

        /// <summary>
        /// Same steps as AddMasterLadogaRK. The difference is that every command names LadogaRKI,
        /// and the busy frame shows network-creation text.
        /// </summary>
        private async Task AddMasterLadogaRKI()
        {
            byte brshs;
            DialogAddLadogaRK Res;

            LadogaRKNetParametrsExt lRKD = new LadogaRKNetParametrsExt();
            bool? dres = false;
            Res = new DialogAddLadogaRK(1, 1, 3, 5, 1, false, 0, 0, false);
            dres = Res.ShowDialog();
            if (dres == true)
            {
                rnd = (byte)Rand.Next(1, 255);
                lRKD.net_nmb = (byte)Rand.Next(1, 255);
                lRKD.pack1 &= 0;
                lRKD.pack1 |= (byte)Res.vm.Liter;
                lRKD.pack1 |= (byte)(Res.vm.Radio << 4);
                lRKD.pack2 &= 0;
                lRKD.pack2 |= (byte)Res.vm.TimeControl;
                lRKD.pack2 |= (byte)(Res.vm.Miss << 4);
                lRKD.TimeOutControl = (byte)(Res.vm.TimeOut / 10);
                lRKD.RestoreTime = Res.vm.RestoreTime;
                brshs = (byte)(Res.vm.Adr - 1 << 5);

                rnd = (byte)Rand.Next(1, 255);
                byte[] data = Serializer.ToRaw(lRKD);

                bool TaskRes = await Task.Factory.StartNew(() => proto.WrlsCommandLadogaRKType(WirelessType.LadogaRKI, CommandLadogaRK.add_brshs, rnd, brshs, (byte)data.Length, data));
                if (TaskRes)
                {
                    BusyFrame = true;
                    BusyFrameContent = "Создание беспроводной сети...";
                    BusyFrameSmallContent = "Пожалуйста, дождитесь завершения операции.";
                    if (await PollingParser(() => proto.WrlsCommandLadogaRKType(WirelessType.LadogaRKI, CommandLadogaRK.add_brshs, rnd, brshs, 0x00, null)))
                    {
                        new ControllerRaw.ResetConfRaw().ResetRawBlock(Blocks.Sens);
                        Wireless.WrlsSensCollection.Clear();
                        if (await Task.Factory.StartNew(() => proto.ReadCurrentSheet(SelectedBlock.BlockValue)))
                        {
                            ToUIbacklightSafely();
                            // The new master is found by comparing TitleInd with the dialog's
                            // address. With no match, the method returns without setting its
                            // timeout or restore time.
                            Wireless.Master.SelectedWrlsMaster = Wireless.Master.WrlsMasterCollection.Where(a => a.TitleInd == Res.vm.Adr.ToString()).FirstOrDefault();

                            if (Wireless.Master.SelectedWrlsMaster == null) return;
                            Wireless.Master.SelectedWrlsMaster.TimeOutIndex = Res.vm.TimeOutControlIndex;
                            Wireless.Master.SelectedWrlsMaster.RestoreTime = Res.vm.RestoreTime;
                        }
                    }
                    else
                    {
                        rnd = (byte)Rand.Next(1, 255);
                        // Like the LadogaRK branch, a failed poll sends cancel-add with a fresh
                        // rnd and the same brshs, and ignores the result.
                        await Task.Factory.StartNew(() => proto.WrlsCommandLadogaRKType(WirelessType.LadogaRKI, CommandLadogaRK.l_rk_cancel_add_brshs, rnd, brshs, 0x00, null));
                    }
                }
            }
        }
        #endregion WIRELESS_SECURITY_SYSTEMS_PART
    }
}
