/*
 * Attaches and detaches wireless sensors to and from repeaters and deletes wireless sensors. Each
 * public entry point dispatches on Wireless.ManufactInd and asks for confirmation through a
 * dialog. It then sends one controller command on a thread-pool task. If that send succeeds, it
 * turns on the busy frame and lets PollingParser resend the same command until a result arrives.
 * The shared rnd field carries the request tag into both calls, and Wireless.SelectedWrlsSens
 * supplies the sensor whose local state is updated on success.
 */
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
    public partial class ConfiguratorViewModel: Model.INPC
    {

        public async Task<string> WrlsMoveSensToRetranslatorAsync(int sensor)
        {
            string resultMsg = "";
            // A sensor number of 0 returns an empty string at once, and only the LadogaRK branch
            // sends anything; the other types leave resultMsg empty.
            if (sensor == 0)
            {
                return "";
            }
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

        /// <summary>
        /// The sensor's SensRelay decides the direction: a positive value means detach from that
        /// repeater, otherwise the user picks a repeater to attach to. The returned string is empty
        /// on every path, so the outcome shows only in the updated SensRelay.
        /// </summary>
        public async Task<string> WrlsMoveSensToRetranslatorLadogaRK(ModelRaw.WirelessType manufact, byte sensorId)
        {
            string resultMsg = "";
            bool DeleteRetr = false;
            int SelectedRetr;

            if (Wireless.SelectedWrlsSens == null)
            {
                return "";
            }

            if (Wireless.SelectedWrlsSens.SensRelay > 0)
            {
                // The second argument is true for every type except LadogaRKI.
                DialogDisconnectRetr da = new DialogDisconnectRetr(Wireless, manufact != WirelessType.LadogaRKI, false);
                bool? dall = da.ShowDialog();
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
                // Attaching needs at least one registered repeater, so the user is told to
                // register one and the method returns without sending anything.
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


            // Rand.Next(1, 255) yields 1 to 254, since the upper bound is exclusive. The value is
            // kept in the shared rnd field so that the first send and the polling resends carry
            // the same tag.
            rnd = (byte)Rand.Next(1, 255);
            byte[] data = new byte[2];
            // The payload is two bytes, repeater number then address; for repeater 3 it is {3, 0}.
            data[0] = (byte)SelectedRetr;
            data[1] = 0; //address
            // take_td_from_router is used for detaching and transf_td_to_router for attaching. If
            // this first send fails, the method returns before the busy frame is shown.
            bool res0 = await Task.Factory.StartNew(() => proto.WrlsCommandLadogaRKType(manufact, DeleteRetr ? CommandLadogaRK.take_td_from_router : CommandLadogaRK.transf_td_to_router, rnd, sensorId, 2, data));
            if (!res0)
            {
                return resultMsg;
            }

            // The busy frame is raised here but not cleared in this method.
            BusyFrame = true;
            BusyFrameContent = DeleteRetr ? "Отсоединяем датчик от ретранслятора..." : "Прикрепление датчика к ретранслятору...";
            BusyFrameSmallContent = "Подождите завершения операции...";
            bool res = await PollingParser(() => proto.WrlsCommandLadogaRKType(manufact, DeleteRetr ? CommandLadogaRK.take_td_from_router : CommandLadogaRK.transf_td_to_router, rnd, sensorId, 2, data));
            if (res)
            {
                // After a confirmed detach, SensRelay becomes -1, which the check above treats as
                // not attached. After an attach it holds the chosen repeater, and the display text
                // is rebuilt from it.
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
                // Confirmation comes before the selection check, so the user may confirm and then
                // learn that no sensor is selected.
                bool? dall = new DialogMessage("Удаление беспроводного датчика", mess).ShowDialog();
                if (dall == true)
                {
                    if (Wireless.SelectedWrlsSens == null)
                    {
                        ShowMsg("Датчик не выбран!", NotifierType.Warning);
                        return false;
                    }
                    // TitleInd must parse as an integer, for example "12" gives 12; any other text
                    // makes the method return false without a dialog.
                    int? wrlsSensId = Int32.TryParse(Wireless.SelectedWrlsSens.TitleInd, out int sensorId)? (int?)sensorId : null;
                    if (wrlsSensId == null)
                    {
                        return false;
                    }                    
                    switch (Wireless.ManufactInd)
                    {
                        case (byte)WirelessType.LadogaRK:
                                resl = await RemoveSensorLadogaManufact((int)wrlsSensId, WirelessType.LadogaRK);
                                break;
                        case (byte)WirelessType.LadogaRKI:
                                resl = await RemoveSensorLadogaManufact((int)wrlsSensId, WirelessType.LadogaRKI);
                                break;
                        case (byte)WirelessType.AstraM:
                                resl = await DelSensAstraM((int)wrlsSensId);
                                break;                        
                    }

                    // The sensor counter is refreshed whether or not the delete succeeded.
                    UpdateNumSensCounter();

                    // Clearing users, zones and outputs runs only when the controller confirmed
                    // the delete, and the result is then written back.
                    if (cleaningAfter && resl)
                    {
                        new Cleaner().RemoveSensor(wrlsSensId.ToString(), UserCollection, ZoneCollection, OutCollection);
                        WriteConfiguration(false);
                    }
                    wrlsSensId = null;
                }

                return resl;
            }

        }


        public async Task<bool> DelSensAstraM(int nmb)
        {
                rnd =(byte) Rand.Next(1, 255);
                // nmb is cast to byte, so only its low eight bits reach the controller. A failed
                // first send returns false before the busy frame appears.
                bool res1 = await Task.Factory.StartNew(() => proto.WrlsCommandAstraM(CommandAstraM.remove_sensor, rnd, (byte)nmb, 0, null));
                if (!res1)
                    return false;
                BusyFrame = true;
                BusyFrameContent = "Удаление датчика...";
                BusyFrameSmallContent = "Пожалуйста, дождитесь завершения операции.";
                // The same command and tag are resent while polling, just as in the repeater flow.
                bool res2 = await PollingParser(() => proto.WrlsCommandAstraM(CommandAstraM.remove_sensor, rnd, (byte)nmb, 0, null));
                if (res2)
                {
                    // The local sensor is removed by Conf.Header.type_param rather than by nmb,
                    // and this method returns the poll result.
                    DelSensorByID(Conf.Header.type_param);
                    // The same Conf.LoopWrls entry indexed by type_param has its SensID set to 0.
                    Conf.LoopWrls[Conf.Header.type_param].SensID = 0;
                }
                return res2;
        }
    }
}
