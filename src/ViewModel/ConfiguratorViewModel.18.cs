using Fiber.ModelRaw;
using Fiber.Service;
using Fiber.View;
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace Fiber.ViewModel
{
    public class ConfiguratorViewModel: Model.INPC
    {
        public async Task<string> WrlsLadogaRKRegisterSensAsync(ModelRaw.WirelessType manufact, bool IntoMaster = false, bool IntoUser = false)
        {
            string resultMsg = "";                
            int relay = 0;
            int brshs;
            if (IntoMaster)
            {
                // The master's 1-based index goes into the bits above the low five, with relay 0,
                // so index 3 gives (3-1)<<5 = 64; a non-numeric or zero index gives up with an
                // empty result.
                if (Int32.TryParse(Wireless.Master.SelectedWrlsMaster.TitleInd, out brshs) && brshs > 0)
                    brshs = ((brshs - 1) << 5) ;
                else return "";
            }
            else 
            {
                int num = 1;
                DialogAdd da = new DialogAdd(Wireless, manufact != WirelessType.LadogaRKI, true);
                bool? dall = da.ShowDialog();
                if (dall == true)
                {
                    num = da.Number;
                    relay = da.RetrNumber;
                }
                else return "";
                // Packs the dialog's number above bit 5 and the repeater number into the low five
                // bits, so number 2 with repeater 3 gives 32 + 3 = 35; repeater numbers above 31
                // are cut to their low five bits.
                brshs = ((num - 1) << 5) + (relay & 0x1F) ;
                da = null;
            }


            // A fresh request tag in 1..254 is drawn before each command, since the poll and the
            // reply are matched against rnd.
            rnd = (byte)Rand.Next(1, 255);
            // The send runs off the UI thread; if it fails, the busy frame is never shown and an
            // empty string comes back.
            bool res0 = await Task.Factory.StartNew(() => proto.WrlsRegisterLadogaRK(manufact, brshs, rnd));
            if (!res0)
            {                    
                return resultMsg;
            }

            BusyFrame = true;
            BusyFrameContent = "Регистрация датчика...";
            BusyFrameSmallContent = "Переведите добавляемый датчик в режим регистрации и ждите завершения операции.";
            // Waits until the parser has stored a registration reply; a false result means no
            // sensor answered and falls through to the cancel request.
            bool res = await PollingParser(() => spy.dc.RegisterSensItem != null);
            if (res)                    
            {
                var item = new Model.WrlsSensItem() { Active = true, Description = "", TitleInd = Conf.RegSensResLadogaRK.sensor_addr.ToString() };
                Wireless.WrlsSensCollection.Add(item);
                Wireless.SelectedWrlsSens = item;
                Wireless.SelectedWrlsSens.SensRelay = relay;
                Wireless.DisplayCurRetranslator = Wireless.GetDisplayCurRetranslator();
                resultMsg = item.TitleInd;
                // The returned address indexes LoopWrls, so an address at or beyond the device
                // limit adds the list item but returns empty without writing config or syncing.
                if (Conf.RegSensResLadogaRK.sensor_addr < Model.CurrentDevice.MaxWirelessSens)
                {
                    Conf.LoopWrls[Conf.RegSensResLadogaRK.sensor_addr] = new SensWirelessConfig()
                    {
                        SensID = Service.Const.ID_WIRELESS_SENS
                    };
                    int[] arr = Enum.GetValues(typeof(SensTypeLadogaRK)).Cast<int>().ToArray();
                    // When sens_type matches no enum value, FirstOrDefault yields 0 and the
                    // description of value 0 is shown.
                    Wireless.SelectedWrlsSens.SensType = EnumHelper.Description((SensTypeLadogaRK)arr.Where(t => t == Conf.RegSensResLadogaRK.sens_type).FirstOrDefault());
                    new ControllerRaw.WrlsSensSync().Put(Wireless.SelectedWrlsSens);
                }
                else return "";

                // The selected title is read before the rebuild so the same sensor can be
                // reselected afterwards.
                string currSens = "";
                if (Wireless != null) currSens = Wireless.SelectedWrlsSens.TitleInd;
                RebuildSensCollection(currSens);

                if (IntoUser)
                {
                    UserSensCompose(UserCollection);
                    SelectedUser.SensIndItem = Wireless.SelectedWrlsSens;
                    UserSensDescription(SelectedUser);
                    // The user index is 1-based in TitleInd and 0-based on the controller, so user
                    // "1" is sent as 0; the block item is cleared only if the access command
                    // succeeds.
                    if (await Task.Factory.StartNew(() => spy.dc.TurnOffAccess(SelectedBlock, (byte)(Int32.Parse(SelectedUser.TitleInd) - 1), 2)))
                        spy.TurnOffBlockItemFromZero(SelectedBlock, (byte)(Int32.Parse(SelectedUser.TitleInd) - 1));
                }
            }
            else
            {
                rnd = (byte)Rand.Next(1, 255);
                // An empty payload with a new tag asks the controller to stop registration mode,
                // and the poll then waits for the pending registration reply to clear.
                bool cancel = await Task.Factory.StartNew(() => proto.WrlsRegisterLadogaRK(manufact, new byte[] { }, rnd));
                if (cancel)
                {
                    BusyFrame = true;
                    BusyFrameContent = "Отмена регистрации датчика...";
                    BusyFrameSmallContent = "Пожалуйста, дождитесь завершения операции.";
                    await PollingParser(() => spy.dc.RegisterSensItem == null);
                }
            }
            return resultMsg;
        }

        public async Task<string> WrlsMoveSensToRetranslatorAsync(int sensor)
        {
            string resultMsg = "";
            // Sensor 0 is treated as no sensor and nothing is sent.
            if (sensor == 0)
            {
                return "";
            }
            // Only LadogaRK sensors can be moved here; the other systems return an empty string
            // with nothing sent.
            switch (Wireless.ManufactInd)
            {
                case (byte)WirelessType.LadogaRK:
                    resultMsg = await WrlsMoveSensToRetranslatorLadogaRK(ModelRaw.WirelessType.LadogaRK, (byte)sensor);
                break;
                case (byte)WirelessType.LadogaRKI:
                    break;
                case (byte)WirelessType.AstraM: break;
            }
            return resultMsg;
        }

        public async Task<string> WrlsMoveSensToRetranslatorLadogaRK(ModelRaw.WirelessType manufact, byte sensorId)
        {
            string resultMsg = "";
            bool DeleteRetr = false;
            int SelectedRetr;

            if (Wireless.SelectedWrlsSens == null)
            {
                return "";
            }

            // A positive SensRelay means the sensor already has a repeater, so the only offered
            // action is detaching from that one.
            if (Wireless.SelectedWrlsSens.SensRelay > 0)
            {
                DialogDisconnectRetr da = new DialogDisconnectRetr(Wireless, manufact != WirelessType.LadogaRKI, false);
                bool? dall = da.ShowDialog();
                // Only an explicit false cancels; a null dialog result continues as if confirmed.
                if (dall == false)
                {
                    return "";
                }
                else
                {
                    SelectedRetr = Wireless.SelectedWrlsSens.SensRelay;
                    DeleteRetr = true;
                }
                da = null;
            }
            else
            {
                // Attaching needs at least one repeater on the selected receiver, otherwise there
                // is nothing to choose.
                if (Wireless.RetranslatorsOfSelectedReceiverOnlyV.IsEmpty)
                {
                    new DialogMessage("Пожалуйста, сперва зарегистрируйте ретранслятор(ы)").ShowDialog();
                    return "";
                }
                DialogReplace da = new DialogReplace(Wireless, manufact != WirelessType.LadogaRKI, false);
                bool? dall = da.ShowDialog();
                if (dall == false)
                {
                    return "";
                }
                else SelectedRetr = (byte)da.RetrNumber;
                DeleteRetr = false;
                da = null;
            }


            rnd = (byte)Rand.Next(1, 255);
            // Payload is two bytes: the repeater number, then a zero address byte.
            byte[] data = new byte[2];
            data[0] = (byte)SelectedRetr;
            data[1] = 0; //address
            bool res0 = await Task.Factory.StartNew(() => proto.WrlsCommandLadogaRKType(manufact, DeleteRetr ? CommandLadogaRK.disconnect_to_repeater : CommandLadogaRK.connect_to_repeater, rnd, sensorId, 2, data));
            if (!res0)
            {
                return resultMsg;
            }

            BusyFrame = true;
            BusyFrameContent = DeleteRetr ? "Отсоединяем датчик от ретранслятора..." : "Прикрепление датчика к ретранслятору...";
            BusyFrameSmallContent = "Подождите завершения операции...";
            // The poll resends the same command with the same rnd and data until it reports
            // success, so the controller sees the same request each time.
            bool res = await PollingParser(() => proto.WrlsCommandLadogaRKType(manufact, DeleteRetr ? CommandLadogaRK.disconnect_to_repeater : CommandLadogaRK.connect_to_repeater, rnd, sensorId, 2, data));
            if (res)
            {
                // After detaching, SensRelay becomes -1, not 0, marking the sensor as having no
                // repeater.
                Wireless.SelectedWrlsSens.SensRelay = DeleteRetr ? -1 : SelectedRetr;
                Wireless.DisplayCurRetranslator = Wireless.GetDisplayCurRetranslator();
            }

            return resultMsg;
        }

        public async Task<bool> WrlsDelSensorAsync(ModelRaw.WirelessType manufact, bool cleaningAfter)
        {
            {
                bool resl = false;
                string mess = cleaningAfter ? "Внимание, после удаления датчика, удалятся все связанные с ним настройки в блоках Пользователи, Зоны, Выходы. Продолжить?" : "При замене датчика сначала удаляется старый, потом заново регистрируется новый";
                bool? dall = new DialogMessage("Удаление беспроводного датчика", mess).ShowDialog();
                if (dall == true)
                {
                    if (Wireless.SelectedWrlsSens == null)
                    {
                        ShowMsg("Датчик не выбран!", NotifierType.Warning);
                        return false;
                    }
                    // A sensor title that is not a number cannot be sent to the controller, so
                    // deletion stops with false.
                    int? wrlsSensId = Int32.TryParse(Wireless.SelectedWrlsSens.TitleInd, out int sensorId)? (int?)sensorId : null;
                    if (wrlsSensId == null)
                    {
                        return false;
                    }                    
                    switch (Wireless.ManufactInd)
                    {
                        case (byte)WirelessType.LadogaRK:
                                resl = await DelSensLadogaRK((int)wrlsSensId, WirelessType.LadogaRK);
                                break;
                        case (byte)WirelessType.LadogaRKI:
                                resl = await DelSensLadogaRK((int)wrlsSensId, WirelessType.LadogaRKI);
                                break;
                        case (byte)WirelessType.AstraM:
                                resl = await DelSensAstraM((int)wrlsSensId);
                                break;                        
                    }

                    // The counter is refreshed even when the delete failed or the system type
                    // matched no case.
                    UpdateNumSensCounter();

                    // Clearing users, zones and outputs runs regardless of whether the controller
                    // confirmed the delete, and the result is then written back.
                    if (cleaningAfter)
                    {
                        new Cleaner().RemoveSensor(wrlsSensId.ToString(), UserCollection, ZoneCollection, OutCollection);
                        WriteSmartConfguration(false);
                    }
                    wrlsSensId = null;
                }

                return resl;
            }

        }

        public async Task<bool> DelSensLadogaRK(int nmb, ModelRaw.WirelessType SystemType)
        {
                rnd =(byte) Rand.Next(1, 255);
                bool res0 = await Task.Factory.StartNew(() => proto.WrlsCommandLadogaRKType(SystemType, CommandLadogaRK.delete_sens, rnd, (byte)nmb, 2, new byte[] {0 }));
                if (!res0)
                    return false;

                BusyFrame = true;
                BusyFrameContent = "Удаление датчика ...";
                BusyFrameSmallContent = "Пожалуйста, дождитесь удаления датчика.";
                // Any reply other than "no" ends the poll, so the result shows only that the
                // controller answered.
                bool res = await PollingParser(() => spy.dc.CommandResult != CommandLadogaRK.no);
                
                return res;
        }

        public async Task<bool> DelSensAstraM(int nmb)
        {
                rnd =(byte) Rand.Next(1, 255);
                bool res1 = await Task.Factory.StartNew(() => proto.WrlsCommandAstraM(CommandAstraM.remove_sensor, rnd, (byte)nmb, 0, null));
                if (!res1)
                    return false;
                BusyFrame = true;
                BusyFrameContent = "Удаление датчика...";
                BusyFrameSmallContent = "Пожалуйста, дождитесь завершения операции.";
                bool res2 = await PollingParser(() => proto.WrlsCommandAstraM(CommandAstraM.remove_sensor, rnd, (byte)nmb, 0, null));
                if (res2)
                {
                    // The local sensor is removed by Conf.Header.type_param rather than by nmb,
                    // and this method returns true even when the poll fails.
                    DelSensorByID(Conf.Header.type_param);
                    Conf.LoopWrls[Conf.Header.type_param].SensID = 0;
                }
                return true;
        }
    }
}
