/*
 * Handlers in this part of the configurator view model query and bind devices through the protocol
 * object proto and show the replies. Most follow one order: the request is sent once on a
 * thread-pool task, and only if that returns true is the busy frame shown and the same request
 * repeated through PollingParser. The reply is then deserialized from the shared Conf.data buffer
 * and handed to PieceParser or a status window. Device numbers from TitleInd or SelectedModId
 * count from one and become zero-based byte indexes. Input keeps reading a loop's input state
 * until polling is switched off, the selection changes or a read fails.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Fiber.Model;
using static Fiber.Model.Spy;
using Fiber.ModelRaw;
using Fiber.Service;
using Fiber.View;
using Microsoft;
using Microsoft.Runtime.CompilerServices;
using ToastNotifications.Messages;
using MessageBox = Fiber.View.CustomMessageBox;
using Timer = System.Timers.Timer;

namespace Fiber.ViewModel
{
    public partial class ConfiguratorViewModel : Fiber.Model.INPC
    {
        #region ACTION

        /// <summary>
        /// Присвоить адрес ведомых устройств
        /// </summary>
        private async void WriteIdent()
        {
            // The catch is needed because the method is async void, so an exception after an await
            // would not reach any caller.
            try
            {
                // -1 means no module is selected, and then no request is sent.
                if (SelectedModId == -1) return;

                // ReadIdent runs on a thread-pool task so the UI thread is not blocked, and
                // Conf.data is read only when it returns true.
                if (await Task.Factory.StartNew(() => proto.ReadIdent()))
                {
                    var temp = Serializer.FromRaw<ALLidentificators>(Conf.data);
                    PieceParser.InfoItself(temp, SelectedInf);
                }
            }
            catch (Exception ex)
            {
                Log.Err(ex);
            }
        }

        /// <summary>
        /// Проверить связь с модулем
        /// </summary>
        private async void CheckConnection()
        {
            // This is the same read as in WriteIdent, but it has no selection check and no catch,
            // so an exception here is not logged by this method.
            if (await Task.Factory.StartNew(() => proto.ReadIdent()))
            {
                var temp = Serializer.FromRaw<ALLidentificators>(Conf.data);
                PieceParser.InfoItself(temp, SelectedInf);
            }
        }

        /// <summary>
        /// Привязать устройства
        /// </summary>
        private async void TechnoDevices()
        {
            try
            {
                // The first request is a single attempt, and when it fails nothing is shown and
                // the busy frame is never raised.
                if (!await Task.Factory.StartNew(() => proto.TechDevices(CTechnoExctModRdType.com_tech_rd_stat_e_modul, 0))) return;

                BusyFrame = true;
                BusyFrameContent = "Запрос...";
                BusyFrameSmallContent = "";


                // PollingParser repeats the same request, and the ModStatus window opens only when
                // it returns true, with the state read from Conf.data at that point.
                if (!await PollingParser(() =>
                proto.TechDevices(CTechnoExctModRdType.com_tech_rd_stat_e_modul, 0))) return;

                new OpenWindow<ModStatus>().Replace(Serializer.FromRaw<ModTechnoState>(Conf.data));
            }
            catch (Exception ex)
            {
                Log.Err(ex);
            }
        }

        /// <summary>
        /// Добавить холостую запись к статкам
        /// </summary>
        private async void TechnoDevicesAddIdleItem()
        {
            try
            {
                // Unlike TechnoDevices, this first request is made directly on the calling thread
                // and not on a task.
                if (!proto.TechDevices(CTechnoExctModRdType.com_tech_rd_stat_e_modul, 0)) return;

                BusyFrame = true;
                BusyFrameContent = "Запрос...";
                BusyFrameSmallContent = "";


                if (!await PollingParser(() =>
                proto.TechDevices(CTechnoExctModRdType.com_tech_rd_stat_e_modul, 0))) return;

                // No reply data is read here, and success is only reported by the message.
                MessageBox.Show("Добавлена холостая запись со stat");
            }
            catch (Exception ex)
            {
                Log.Err(ex);
            }
        }

        /// <summary>
        /// Привязать устройства
        /// </summary>
        private async void TechnoDevicesPult()
        {
            try
            {
                int indexDevice;
                // If TitleInd is not an integer, the method ends without sending anything.
                if (!int.TryParse(SelectedPult.TitleInd, out indexDevice)) return;
                // This turns the display number into a zero-based index: TitleInd "3" gives 2,
                // which is sent as byte 2.
                --indexDevice;

                // The lambdas capture indexDevice after the decrement, so both calls send the same
                // index.
                if (!await Task.Factory.StartNew(() => proto.TechDevices(CTechnoExctModRdType.com_tech_rd_techno_l_pult, (byte)indexDevice))) return;

                BusyFrame = true;
                BusyFrameContent = "Запрос...";
                BusyFrameSmallContent = "";


                if (!await PollingParser(() =>
                proto.TechDevices(CTechnoExctModRdType.com_tech_rd_techno_l_pult, (byte)indexDevice))) return;

                // The reply is parsed as ModTechnoState, the same type used for module status, but
                // it is shown in a PultStatus window.
                new OpenWindow<PultStatus>().Replace(Serializer.FromRaw<ModTechnoState>(Conf.data));
            }
            catch (Exception ex)
            {
                Log.Err(ex);
            }
        }

        /// <summary>
        /// Привязать Ш
        /// </summary>
        private async void TechnoDevicesSh()
        {
            try
            {
                int indexDevice;
                // The index comes from SelectedPult, and the same pult request as in
                // TechnoDevicesPult is sent.
                if (!int.TryParse(SelectedPult.TitleInd, out indexDevice)) return;
                --indexDevice;

                if (!await Task.Factory.StartNew(() => proto.TechDevices(CTechnoExctModRdType.com_tech_rd_techno_l_pult, (byte)indexDevice))) return;

                BusyFrame = true;
                BusyFrameContent = "Запрос...";
                BusyFrameSmallContent = "";

                if (!await PollingParser(() =>
                    proto.TechDevices(CTechnoExctModRdType.com_tech_rd_techno_l_pult, (byte)indexDevice))) return;

                new OpenWindow<PultStatus>().Replace(Serializer.FromRaw<ModTechnoState>(Conf.data));
            }
            catch (Exception ex)
            {
                Log.Err(ex);
            }
        }

        /// <summary>
        /// Опросить идентификатор пульта
        /// </summary>
        private async void ReadPultIdent()
        {
            int indexDevice;
            if (!int.TryParse(SelectedPult.TitleInd, out indexDevice)) return;
            --indexDevice;

            // This method has no catch, unlike the binding handlers above.
            if (!await Task.Factory.StartNew(() => proto.ReadIdentPult((byte)indexDevice))) return;

            BusyFrame = true;
            BusyFrameContent = "Запрос...";
            BusyFrameSmallContent = "";

            if (!await PollingParser(() => proto.ReadIdentPult((byte)indexDevice))) return;

            var temp = Serializer.FromRaw<ALLidentificators>(Conf.data);
            // SelectedPult is read again after the awaits, so the info goes to whichever pult is
            // selected when the reply arrives.
            PieceParser.InfoPult(temp, SelectedPult.Inf);
        }

        /// <summary>
        /// Опросить идентификатор модуля
        /// </summary>
        private async void ReadModIdent()
        {
            // SelectedModId counts from one, the protocol from zero.
            int nmb = SelectedModId;
            if (nmb == -1) return;
            nmb--;
            // mod is captured before the awaits, so the reply is written into the module that was
            // selected when the request began, even if the selection changes meanwhile.
            var mod = SelectedMod;

            if (!await Task.Factory.StartNew(() => proto.ReadIdentMod((byte)nmb))) return;

            BusyFrame = true;
            BusyFrameContent = "Запрос...";
            BusyFrameSmallContent = "";

            if (!await PollingParser(() => proto.ReadIdentMod((byte)nmb))) return;

            PieceParser.InfoMod(Serializer.FromRaw<ALLidentificators>(Conf.data), mod.Inf);
        }

        /// <summary>
        /// Выполнить калибровку
        /// </summary>
        private async void Calibrate()
        {
            try
            {
                // Any Sh entry still in spy.Storage stops calibration until the configuration is
                // written, and this check runs before the selection is looked at.
                if (spy.Storage.Where(a => a.block == Blocks.Sh).ToArray().Length != 0)
                {
                    var messageBox = new DialogMessage("Пожалуйста, сперва запишите конфигурацию!");
                    messageBox.ShowDialog();
                    return;
                }
                if (SelectedSh == null) return;

                int index;
                if (!int.TryParse(SelectedSh.TitleInd, out index)) return;

                --index;

                if (!await Task.Factory.StartNew(() => proto.Calibrate((byte)index))) return;

                // After calibration succeeds, ShowErrorMessage runs first, and the backlight is
                // refreshed only if rereading the current sheet succeeds.
                ShowErrorMessage();

                if (await Task.Factory.StartNew(() => proto.ReadCurrentSheet(SelectedBlock.BlockValue, (byte)index))) ToUIbacklightSafely();
            }
            catch (Exception ex)
            {
                Log.Err(ex);
            }
        }

        /// <summary>
        /// Циклический опрос состояния входов выбранного шлейфа
        /// </summary>
        private async void Input(bool? lostFocus)
        {
            try
            {
                if (SelectedSh == null) return;

                // A lost focus switches polling off, and the workspace state is cleared only when
                // polling was on.
                if (lostFocus == true)
                {
                    if (SelectedSh.State.Refresh) SelectedSh.State.ShStateWorkspace = null;
                    SelectedSh.State.Refresh = false;
                }
                // The Refresh flag acts as the switch, and it is copied into proto.Polling, which
                // the loop checks on each pass.
                proto.Polling = SelectedSh.State.Refresh;

                if (!proto.Polling)
                {
                    // Cancelling the token stored by a running loop cuts its current delay short,
                    // so that loop sees Polling false at once instead of after the full interval.
                    if (cancellToken != null) cancellToken.Cancel();
                    return;
                }

                // polledSh remembers which loop is being polled, and the loop ends once another
                // one is selected.
                var polledSh = SelectedSh;

                int index;
                if (!int.TryParse(SelectedSh.TitleInd, out index)) return;
                --index;

                Conf.RespErrorCode.error = 0;

                while (proto.Polling)
                {
                    if (SelectedSh != polledSh) break;

                    // When NoteAboutNotSavedChanges returns true, no read is sent on this pass and
                    // the loop goes straight to its next check.
                    if (NoteAboutNotSavedChanges(Blocks.Sh)) continue;

                    if (await FastParser(() => proto.RulingInput(ControlCommandInput.icGetInputState, 0,
                        (byte) index)))
                    {
                        if (proto.Polling)
                        {
                            var state = Serializer.FromRaw<LoopState>(Conf.data);
                            PieceParser.LoopState(state, SelectedSh);
                            // Each pass stores a fresh token in the shared cancellToken field, so
                            // a later call to Input can cancel exactly this wait.
                            cancellToken = new CancellationTokenSource();
                            try
                            {
                                await TaskEx.Delay(Const.PollingInterval, cancellToken.Token);
                            }
                            catch (Exception ex)
                            {
                                // Cancellation is the normal way to end the wait early, so it is
                                // not logged.
                                if (!(ex is OperationCanceledException))
                                    Log.Err(ex);
                            }
                            state = null;
                        }
                    }
                    else
                    {
                        // A failed read stops polling and clears Refresh, so the loop ends and the
                        // UI shows polling as off.
                        proto.Polling = false;
                        if (SelectedSh != null) SelectedSh.State.Refresh = false;
                    }
                }
            }

            catch (Exception ex)
            {
                Log.Err(ex);
            }
        }

        #endregion
    }
}
