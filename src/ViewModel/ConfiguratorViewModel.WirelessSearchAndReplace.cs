/*
 * Runs wireless commands against the selected sensor: switching its indication, polling its state
 * in a loop, and replacing it. Each method parses the sensor's TitleInd as an integer id and stops
 * if that fails, then picks a fresh random byte rnd from 1 to 254 and runs the protocol call on a
 * background task. Polling shares proto.Polling, the sensor's State.Refresh and the cancellToken
 * field, so a later call with Refresh off cancels the pending wait and ends a loop already
 * running. A failed replacement removes the sensor from the configuration.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Fiber.Model;
using Fiber.ModelRaw;
using Fiber.View;
using Fiber.Service;

namespace Fiber.ViewModel
{
    public partial class ConfiguratorViewModel : INPC
    {

        private async void Time(byte com)
        {
            int? id;
            if (int.TryParse(Wireless.SelectedWrlsSens.TitleInd, out int ind))
                id = ind;
            else id = null;
            if (!id.HasValue) return;
            rnd = (byte)Rand.Next(1, 255);
            // The payload is two bytes, the command and a zero, and its length of 2 is sent with
            // it.
            byte[] data = new byte[] { com, 0 };
            var result = await Task.Factory.StartNew(()
                => proto.WrlsCommandLadogaRKType((WirelessType)Wireless.ManufactInd, CommandLadogaRK.l_rk_td_indication_on_off, rnd, (byte)id.Value, (byte)data.Length, data));
            if (result)
                ShowEndCommandMessage();
        }

        private async void WrlsMasterSearcherPolling(bool? lostFocus)
        {
            // On lost focus a refreshing sensor has its workspace state cleared and Refresh
            // switched off, so the check below stops polling.
            if (true == lostFocus)
            {
                if (Wireless.SelectedWrlsSens.State.Refresh)
                    Wireless.SelectedWrlsSens.State.WrlsStateWorkspace = null;
                Wireless.SelectedWrlsSens.State.Refresh = false;
            }
            // The assignment copies Refresh into proto.Polling; when it is false, cancelling the
            // pending delay wakes the running loop, which then exits because Polling is false.
            if ((proto.Polling = Wireless.SelectedWrlsSens.State.Refresh) == false)
            {
                cancellToken?.Cancel();
                return;
            }
            int? id;
            if (int.TryParse(Wireless.SelectedWrlsSens.TitleInd, out int ind))
                id = ind;
            else id = null;
            if (!id.HasValue) return;
            do
            {
                rnd = (byte)Rand.Next(1, 255);
                var result = await Task.Factory.StartNew(() => proto.WrlsCommandLadogaRKType((WirelessType)Wireless.ManufactInd, CommandLadogaRK.get_stat_sensor, rnd, (byte)id.Value, 0, null));
                if (result)
                {
                    if (proto.Polling)
                    {
                        // The reply is read from Conf.data only after the request succeeded and
                        // polling is still on.
                        WrlsSensStateLadoga state = Serializer.FromRaw<WrlsSensStateLadoga>(Conf.data);
                        PieceParser.LadogaSensState(state, Wireless.SelectedWrlsSens, Wireless.ManufactInd);
                        // A new token source each pass lets a later cancellation reach the wait
                        // that is currently pending.
                        cancellToken = new CancellationTokenSource();
                        try
                        {
                            await TaskEx.Delay(Const.PollingInterval, cancellToken.Token);
                        }
                        catch (Exception ex)
                        {
                            // Cancellation is the normal way polling stops, so only other errors
                            // are logged, and the loop goes on while Polling stays true.
                            if (!(ex is OperationCanceledException))
                                Log.Err(ex);
                        }
                    }
                }
                else
                {
                    // A failed request stops the loop and clears Refresh so the next call does not
                    // restart polling.
                    proto.Polling = false;
                    if (Wireless != null)
                        Wireless.SelectedWrlsSens.State.Refresh = false;
                }
            } while (proto.Polling);
        }

        private async void WrlsSensReplace()
        {
            bool success = false;
            string message = "Будет удален старый датчик, потом под тем же номером будет зарегистрован новый.\n Внимание! Если не будет выполнена регистрация нового датчика, старый все равно будет удален.\n Продолжаем?";
            if (true == new DialogMessage("Замена беспроводного датчика", message)
                .ShowDialog())
            {
                // The selection is checked only after the user confirms the dialog.
                if (Wireless.SelectedWrlsSens == null)
                {
                    ShowMsg("Датчик не выбран!", NotifierType.Warning);
                    return;
                }
                int? id;
                if (int.TryParse(Wireless.SelectedWrlsSens.TitleInd, out int ind))
                    id = ind;
                else id = null;
                if (!id.HasValue) return;
                success = await ReplaceSensor((WirelessType)Wireless.ManufactInd, id.Value);
                if (success)
                {
                    // The success message is sent to the UI thread and is skipped when there is no
                    // Application.
                    Application.Current?.Dispatcher.Invoke(DispatcherPriority.Background, new ThreadStart(() =>
                    {
                        ShowMsg("Замена датчика выполнена успешно!", NotifierType.Success);
                    }));
                }
                else
                {
                    // On failure the sensor's id is removed from users, zones and outputs, the
                    // configuration is written, and then the sensor itself is deleted.
                    new Cleaner().RemoveSensor(id.ToString(), UserCollection, ZoneCollection, OutCollection);
                    WriteConfiguration(false);
                    Application.Current?.Dispatcher.Invoke(DispatcherPriority.Background, new ThreadStart(() =>
                    {
                        ShowMsg("Замена датчика не удалась. Датчик удален из конфигурации!", NotifierType.Warning);
                    }));
                    DelSensorByID(id.Value);
                }
            }
        }
    }
}
