/*
 * Sends wireless-master commands for Ladoga-RK and Astra-M systems through proto to add, delete,
 * reconfigure or query a master. Most methods pick a random rnd and send the command on a
 * background task. If the device accepts it, they show the busy frame and poll with PollingParser
 * using the same command and rnd. The add, delete and Astra-M properties paths then reread the
 * current sheet to refresh the UI, while the Ladoga-RK properties path rereads the master's net
 * parameters. The lambdas read the shared rnd field when they run, so a poll matches its send only
 * while no other request reassigns rnd in between. A master's address comes from its TitleInd
 * parsed as an integer and is sent as (address - 1) << 5.
 */
using Fiber.ControllerRaw;
using Fiber.Model;
using Fiber.ModelRaw;
using Fiber.Service;
using Fiber.View;
using Fiber.View.WrlsDialog;
using Microsoft.Win32;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xceed.Wpf.Toolkit;

namespace Fiber.ViewModel
{
    public partial class ConfiguratorViewModel : INPC
    {
        /// <summary>
        /// Adds a new Ladoga-RK master. If the device accepts the parameters but polling fails, it
        /// sends remove_brshs to the same address to undo the half-finished add. After a successful
        /// add, it clears the sensor block and the wireless sensor list, rereads the sheet and
        /// selects the new master by its address.
        /// </summary>
        private async Task WrlsMasterAddLadogaRKAsync()
        {
            var param = new LadogaRKNetParametrsExt();
            var res = new Nullable<bool>(false);

            var Res = new DialogAddLadogaRK(1, 1, 3, 2, 0, true, 0, 0, false);

            res = Res.ShowDialog();
            if (res == true)
            {
                // Rand.Next excludes its upper bound, so the new network number is in 1..254.
                param.net_nmb = (byte)Rand.Next(1, 255);
                // pack1 is cleared first, then the literal goes into the low nibble and the radio
                // type into the high nibble; for example, Liter 3 and Radio 1 give 0x13.
                param.pack1 &= 0; param.pack1 |= (byte)Res.vm.Liter; param.pack1 |= (byte)(Res.vm.Radio << 4);
                // pack2 uses the same layout: TimeControl in the low nibble and Miss in the high
                // nibble.
                param.pack2 &= 0; param.pack2 |= (byte)Res.vm.TimeControl; param.pack2 |= (byte)(Res.vm.Miss << 4);
                // The timeout is stored in tens, so 60 is sent as 6.
                param.TimeOutControl = (byte)(Res.vm.TimeOut / 10); param.RestoreTime = Res.vm.RestoreTime;

                // The 1-based address becomes a multiple of 32 in the command byte: 1 gives 0, 2
                // gives 32 and 3 gives 64.
                byte brshs = (byte)((Res.vm.Adr - 1) << 5);

                rnd = (byte)Rand.Next(1, 255);
                // Serialization comes after every field is set, so data holds the final values.
                byte[] data = Serializer.ToRaw(param);
                if (await Task.Factory.StartNew(() => proto.WrlsCommandLadogaRKType((ModelRaw.WirelessType)Wireless.ManufactInd,
                    ModelRaw.CommandLadogaRK.set_net_param_brshs, rnd, brshs, (byte)data.Length, data)))
                {
                    BusyFrame = true; BusyFrameContent = "Отправка команды..."; BusyFrameSmallContent = "";
                    // The poll repeats the same command and rnd but sends no payload.
                    if (await PollingParser(() => proto.WrlsCommandLadogaRKType((ModelRaw.WirelessType)Wireless.ManufactInd,
                    ModelRaw.CommandLadogaRK.set_net_param_brshs, rnd, brshs, 0, null)))
                    {
                        // The sensor configuration is reset because the master list changed.
                        new ResetConfRaw().ResetRawBlock(Fiber.Service.Blocks.Sens);
                        Wireless.WrlsSensCollection.Clear();

                        if (await Task.Factory.StartNew(() => proto.ReadCurrentSheet(SelectedBlock.BlockValue, 0)))
                        {
                            ToUIbacklightSafely();
                            Wireless.Master.SelectedWrlsMaster = Wireless.Master.WrlsMasterCollection.Where(i => i.TitleInd == Res.vm.Adr.ToString()).FirstOrDefault();
                            Wireless.Master.SelectedWrlsMaster.TimeOutIndex = Res.vm.TimeOutControlIndex;
                            Wireless.Master.SelectedWrlsMaster.RestoreTime = Res.vm.RestoreTime;
                        }
                    }
                    else
                    {
                        // The rollback gets its own rnd, so it is not taken as a reply to the
                        // failed request.
                        rnd = (byte)Rand.Next(1, 255);
                        await Task.Factory.StartNew(() => proto.WrlsCommandLadogaRKType((ModelRaw.WirelessType)Wireless.ManufactInd,
                            ModelRaw.CommandLadogaRK.remove_brshs, rnd, brshs, 0, null));
                    }
                }
            }
        }

        /// <summary>
        /// Removes the selected master. A parse failure or a negative address returns silently with
        /// no message.
        /// </summary>
        private async void WrlsMasterDeleteAsync(ModelRaw.WirelessType type)
        {
            if (Wireless.Master.SelectedWrlsMaster == null)
            {
                ShowMsg("БРШС не выбран!", NotifierType.Warning);
                return;
            }

            int? brshs;
            if (!int.TryParse(Wireless.Master.SelectedWrlsMaster.TitleInd, out int _brshs)) brshs = null;
            else brshs = _brshs;

            if (!brshs.HasValue || brshs < 0) return;
            // For example, address 3 gives (3 - 1) << 5 = 64.
            brshs = (brshs - 1) << 5;

            rnd = (byte)Rand.Next(1, 255);
            if (await Task.Factory.StartNew(() => proto.WrlsCommandLadogaRKType(type,
                ModelRaw.CommandLadogaRK.remove_brshs, rnd, (byte)brshs.Value, 0, null)))
            {
                // The result of the reread only decides whether the UI is refreshed. Cleanup and
                // saving still run once the device has accepted the removal.
                if (await Task.Factory.StartNew(() => proto.ReadCurrentSheet(SelectedBlock.BlockValue, 0)))
                {
                    ToUIbacklightSafely();
                }
                // Cleaner receives the shifted value, not the raw address.
                new Cleaner().RemoveBrshs(brshs.Value, UserCollection, ZoneCollection, OutCollection);
                WriteConfiguration(false);
            }
            else
            {
                // If the device rejects the removal, the local collections and the saved
                // configuration are left unchanged.
                ShowErrorMessage();
            }
        }

        /// <summary>
        /// Edits an Astra-M master. The dialog is filled from the selected master, and the radio
        /// type and literal controls are disabled, so only the timing fields can change. The
        /// dialog's vm is serialized directly as the payload.
        /// </summary>
        private async void WrlsAstraMPropertiesAsync(object obj)
        {
            var res = new Nullable<bool>(false);
            var Adpt = Wireless.Master.SelectedWrlsMaster;

            var AddAstra = new DialogAddAstraM();
            // The master stores the literal 1-based and the dialog uses it 0-based, so LiterInt 1
            // is shown as 0.
            AddAstra.vm.Liter = (byte)(Adpt.LiterInt - 1); AddAstra.vm.TimeControl = (byte)Adpt.TimeCtrlIndex;
            AddAstra.vm.TimeOutControl = (sbyte)Adpt.TimeOutIndex; AddAstra.vm.RadioType = (byte)Adpt.RadioInt;
            AddAstra.vm.RestoreTime = Adpt.RestoreTime; AddAstra.Title = "Параметры беспроводной системы Астра-М";
            AddAstra.rtype.IsEnabled = false; AddAstra.liter.IsEnabled = false;

            res = AddAstra.ShowDialog();
            if (res == true)
            {
                rnd = (byte)Rand.Next(1, 255);
                byte[] data = Serializer.ToRaw(AddAstra.vm);

                if (await Task.Factory.StartNew(() => proto.WrlsCommandAstraM(ModelRaw.CommandAstraM.set_net_parameters, rnd, 0, (byte)data.Length, data)))
                {
                    BusyFrame = true; BusyFrameContent = "Отправка команды..."; BusyFrameSmallContent = BusyFrameSmallContent = "";
                    // Unlike the Ladoga-RK polls, this poll sends the full payload again.
                    if (await PollingParser(() => proto.WrlsCommandAstraM(ModelRaw.CommandAstraM.set_net_parameters, rnd, 0, (byte)data.Length, data)))
                    {
                        if (await Task.Factory.StartNew(() => proto.ReadCurrentSheet(SelectedBlock.BlockValue, 0)))
                            ToUIbacklightSafely();
                    }
                }
            }
        }

        /// <summary>
        /// Edits a Ladoga-RK master. The network number, literal and radio type are kept from the
        /// selected master; only pack2, the timeout and the restore time come from the dialog. On
        /// success it rereads the master's net parameters instead of the sheet.
        /// </summary>
        private async void WrlsMasterPropertiesLadogaRKAsync(ModelRaw.WirelessType manufact)
        {
            var param = new LadogaRKNetParametrsExt();
            var res = new Nullable<bool>(false);
            var Adpt = Wireless.Master.SelectedWrlsMaster;

            var GetLadogaRK = new DialogGetLadogaRK((sbyte)Adpt.TimeOutIndex, Adpt.RestoreTime);

            res = GetLadogaRK.ShowDialog();
            if (res == true)
            {
                param.pack2 &= 0; param.pack2 |= (byte)GetLadogaRK.vm.TimeControl; param.pack2 |= (byte)(GetLadogaRK.vm.Miss << 4);
                param.net_nmb = (byte)Wireless.Master.SelectedWrlsMaster.NetInt;
                param.pack1 &= 0; param.pack1 |= (byte)Wireless.Master.SelectedWrlsMaster.LiterInt; param.pack1 |= (byte)(Wireless.Master.SelectedWrlsMaster.RadioInt << 4);
                param.TimeOutControl = (byte)(GetLadogaRK.vm.TimeOut / 10); param.RestoreTime = GetLadogaRK.vm.RestoreTime;

                // This check runs after the dialog has closed, so a title that is not a number
                // discards the user's input silently.
                if (!int.TryParse(Wireless.Master.SelectedWrlsMaster.TitleInd, out int brshs) || brshs < 0) return;

                brshs = (brshs - 1) << 5;

                rnd = (byte)Rand.Next(1, 255);
                byte[] data = Serializer.ToRaw(param);
                if (await Task.Factory.StartNew(() => proto.WrlsCommandLadogaRKType(manufact,
                    ModelRaw.CommandLadogaRK.set_net_param_brshs, rnd, (byte)brshs, (byte)data.Length, data)))
                {
                    BusyFrame = true; BusyFrameContent = "Отправка команды..."; BusyFrameSmallContent = "";
                    if (await PollingParser(() => proto.WrlsCommandLadogaRKType(manufact,
                    ModelRaw.CommandLadogaRK.set_net_param_brshs, rnd, (byte)brshs, 0, null)))
                        ReadWrlsMasterNetParamAsync();
                }
            }
        }

        private async void ReadCurrentSheetAsync()
        {
            rnd = (byte)Rand.Next(1, 255);
            // Sends get_net_param with address 0 and no payload, then polls for the answer; it
            // does not reread the sheet or refresh the UI.
            if (await Task.Factory.StartNew(() => proto.WrlsCommandAstraM(ModelRaw.CommandAstraM.get_net_param, rnd, 0, 0, null)))
            {
                BusyFrame = true; BusyFrameContent = "Отправка команды..."; BusyFrameSmallContent = BusyFrameSmallContent = "";
                await PollingParser(() => proto.WrlsCommandAstraM(ModelRaw.CommandAstraM.get_net_param, rnd, 0, 0, null));
            }
        }

        /// <summary>
        /// Queries the selected master's network parameters. The protocol type comes from
        /// Wireless.ManufactInd, not from a parameter.
        /// </summary>
        private async void ReadWrlsMasterNetParamAsync()
        {
            if (!int.TryParse(Wireless.Master.SelectedWrlsMaster.TitleInd, out int brshs) || brshs < 0) return;
            brshs = (brshs - 1) << 5;

            rnd = (byte)Rand.Next(1, 255);
            if (await Task.Factory.StartNew(() => proto.WrlsCommandLadogaRKType((ModelRaw.WirelessType)Wireless.ManufactInd,
            ModelRaw.CommandLadogaRK.get_net_param_brshs, rnd, (byte)brshs, 0, null)))
            {
                BusyFrame = true; BusyFrameContent = "Отправка команды..."; BusyFrameSmallContent = "";
                await PollingParser(() => proto.WrlsCommandLadogaRKType((ModelRaw.WirelessType)Wireless.ManufactInd,
                ModelRaw.CommandLadogaRK.get_net_param_brshs, rnd, (byte)brshs, 0, null));
            }
        }

        /// <summary>
        /// Requests the selected master's description, using the same address encoding and
        /// send-then-poll sequence as the net-parameter query.
        /// </summary>
        private async void ReadCurrentModuleDescriptionAsync(int num)
        {
            if (!int.TryParse(Wireless.Master.SelectedWrlsMaster.TitleInd, out int brshs) || brshs < 0) return;
            brshs = (brshs - 1) << 5;

            rnd = (byte)Rand.Next(1, 255);
            if (await Task.Factory.StartNew(() => proto.WrlsCommandLadogaRKType((ModelRaw.WirelessType)Wireless.ManufactInd,
            ModelRaw.CommandLadogaRK.get_descript_brshs, rnd, (byte)brshs, 0, null)))
            {
                BusyFrame = true; BusyFrameContent = "Отправка команды..."; BusyFrameSmallContent = BusyFrameSmallContent = "";
                await PollingParser(() => proto.WrlsCommandLadogaRKType((ModelRaw.WirelessType)Wireless.ManufactInd,
                ModelRaw.CommandLadogaRK.get_descript_brshs, rnd, (byte)brshs, 0, null));
            }
        }
    }
}
