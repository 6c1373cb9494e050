/*
 * Sends expansion-module commands for the configurator: reading a module's workspace, replacing,
 * removing, registering and identifying modules, a battery test, and repeated technical-state
 * reads of the selected main module. Each operation first sends its protocol command on a
 * background task through Task.Factory.StartNew. If that send succeeds, most operations show the
 * busy frame and repeat the same call through PollingParser, then take the answer from Conf.data.
 * proto.Polling, repeatPolling and cancellToken are shared state: the loops in TestBattery and
 * ModPolling run only while proto.Polling stays true, and ModPolling cancels cancellToken to cut a
 * pending wait short.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Xml.Serialization;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Microsoft.Win32;
using Fiber.Service;
using Fiber.ModelRaw;
using Fiber.Model;
using Fiber.View;
using System.Windows.Threading;

namespace Fiber.ViewModel
{
    public partial class ConfiguratorViewModel: INPC
    {
		#region ESF: Чтение конфигурации модулей расширения

		/// <summary>
		/// Returns at once when SelectedModId is -1. Unlike ReplaceModule and RemoveModule, the id
		/// is sent without subtracting one. The first call only has to be accepted; the busy frame
		/// then appears and PollingParser repeats the read. On success, Conf.data is deserialized
		/// as ModTechnoState and shown in a ModStatus window.
		/// </summary>
		private async void ReadExpModCfg(object obj)
        {
            int nmb = SelectedModId;
            if (nmb == -1) return;

            if (!await Task.Factory.StartNew(() => proto.ModulReadWorkspace((byte)nmb)))
                return;

            BusyFrame = true;
            BusyFrameContent = "Запрос...";
            BusyFrameSmallContent = "";
            if (await PollingParser(() => proto.ModulReadWorkspace((byte)nmb)))
                new OpenWindow<ModStatus>().Replace(Serializer.FromRaw<ModTechnoState>(Conf.data));
        }

        #endregion ESF: Чтение конфигурации модулей расширения

        #region ESF: Модули расширения ДКИПУ

        /// <summary>
        /// Runs only after the user confirms the dialog. The module index is SelectedModId minus
        /// one, so an id of 3 sends 2. If the id is -1, nothing is sent.
        /// </summary>
        private async void ReplaceModule()
        {
            string msgText = "Производится замена модуля. Продолжить?";
            var dialog = new DialogMessage("Замена модуля расширения", msgText);

            if (dialog.ShowDialog() == true)
            {
                int nmb = SelectedModId;
                if (nmb == -1) return;
                nmb--;

                if(await Task.Factory.StartNew(() =>proto.CommandAddReplaceModule((byte)nmb)))
                {
                    ShowMsg("Модуль заменен!", NotifierType.Success);
                    // Assigning the property to itself goes through its setter again after the
                    // replacement.
                    ModCollectionView = ModCollectionView;
                }
            }
        }

        /// <summary>
        /// removedMod must be a ModItem, or the cast below throws InvalidCastException. This
        /// happens only after the command has already succeeded. The index is derived as in
        /// ReplaceModule.
        /// </summary>
        private async void RemoveModule(object removedMod)
        {
            string msgText = "Внимание, после удаления модуля удалятся все связанные с ним настройки в блоках Пользователи, Зоны, Выходы. Продолжить?";
            var dialog = new DialogMessage("Удаление модуля расширения", msgText);

            if (dialog.ShowDialog() == true)
            {
                int nmb = SelectedModId;
                if (nmb == -1) return;
                nmb--;

                if (await Task.Factory.StartNew(() => proto.CommandRemoveModule((byte)nmb)))
                {
                    ShowMsg("Модуль удален!", NotifierType.Success);
                    var removedItem = (ModItem)removedMod;
                    removedItem.Active = false;
                    // Setting Filter to its own value passes the view through its Filter setter
                    // again, so the item just marked inactive is filtered anew. The view then
                    // moves to the last item, which becomes SelectedMod.
                    this.ModCollectionView.Filter = this.ModCollectionView.Filter;
                    this.ModCollectionView.MoveCurrentToLast();
                    SelectedMod = (ModItem)ModCollectionView.CurrentItem;
                }
            }
        }

        /// <summary>
        /// Always sends 0 rather than a selected id. proto.Polling is set before PollingParser
        /// repeats the command. After successful registration the whole configuration is reloaded
        /// with LoadConfiguration.
        /// </summary>
        private async void NewModule()
        {
            if(await Task.Factory.StartNew(() => proto.CommandAddReplaceModule(0)))
            {
                BusyFrame = true;
                BusyFrameContent = "Регистрация модуля...";
                BusyFrameSmallContent = "";
                proto.Polling = true;

                if (await PollingParser(() => proto.CommandAddReplaceModule(0)))
                {
                    ShowMsg("Модуль добавлен!", NotifierType.Success);
                    Debug.WriteLine("*** МОДУЛЬ ДОБАВЛЕН *** ");
                    LoadConfiguration();
                }                
            }
        }
        #endregion ESF: Модули расширения ДКИПУ
        /********************************************/
        private async void TestBattery()
        {
            // ActAndParse returns whether the start command was accepted and a message. On failure
            // that message is shown and no polling starts.
            var (started, message) = await new FastStart().ActAndParse(() => proto.TechBattery(CTechnoInPowSupplyType.com_tech_start_test_accumulator));
            if (!started)
            {
                DlgMsgThreadSafe(message);
                return;
            }

            BusyFrame = true;
            BusyFrameContent = "Тест аккумулятора...";
            BusyFrameSmallContent = "";
            proto.Polling = true;

            // Each pass sends the read-test command and waits in PollingParser with repeatPolling
            // raised. The loop ends only when proto.Polling turns false, either here after a
            // failed send or parse, or from ModPolling, which also writes proto.Polling.
            while (proto.Polling)
            {
                if (await Task.Factory.StartNew(() => proto.TechBattery(CTechnoInPowSupplyType.com_tech_rd_start_test_accumulator)))
                {
                    repeatPolling = true;
                    if (!await PollingParser(() => proto.TechBattery(CTechnoInPowSupplyType.com_tech_rd_start_test_accumulator)))
                    {
                        proto.Polling = false;
                        SelectedMainMod.Tech.Refresh = false;
                    }
                    repeatPolling = false;
                }
                else
                {
                    proto.Polling = false;
                    SelectedMainMod.Tech.Refresh = false;
                }
            }
        }

        /********************************************/
        async void ModPolling(bool? lostFocus)
        {
            // With lostFocus true, refreshing stops, and a workspace already shown during a
            // refresh is cleared.
            if (SelectedMainMod == null) return;
            if (lostFocus == true)
            {
                if (SelectedMainMod.Tech.Refresh) SelectedMainMod.Tech.ModTechWorkspace = null;
                SelectedMainMod.Tech.Refresh = false;
            }

            // proto.Polling mirrors the Refresh flag. When it is false, cancelling cancellToken
            // wakes any loop waiting in TaskEx.Delay, which then sees proto.Polling false and
            // exits.
            proto.Polling = SelectedMainMod.Tech.Refresh;
            if (proto.Polling == false)
            {
                cancellToken?.Cancel();
                return;
            }

            // TitleInd is one-based, so "1" gives 0 and selects the DKIPU branch, while "3" gives
            // 2 and is sent as module byte 2. A non-numeric title returns without polling.
            int? nmb = int.TryParse(SelectedMainMod.TitleInd, out int ind) ? ind - 1 : (int?)null;
            if (!nmb.HasValue) return;

            // Each pass sends a read, repeats it through PollingParser, applies the result and
            // then waits Const.PollingInterval. Any failed send or parse clears both proto.Polling
            // and Refresh, which ends the loop.
            while (proto.Polling)
            {
                switch (nmb.Value)
                {
                    case 0:   //DKIPU
                        {
                            if (await Task.Factory.StartNew(() => proto.TechItself(CTechnoDevRdType.com_tech_rd_techno_dev)))
                            {
                                repeatPolling = true;
                                if(await PollingParser(() => proto.TechItself(CTechnoDevRdType.com_tech_rd_techno_dev)))
                                {
                                    if (proto.Polling)
                                    {
                                        // Results are applied only while proto.Polling is still
                                        // true, so an answer arriving after polling was switched
                                        // off is dropped.
                                        ModTechItself itself = Serializer.FromRaw<ModTechItself>(Conf.data);
                                        PieceParser.ModTechItself(itself, SelectedMainMod);
                                        // A fresh token source is created for every wait so that
                                        // the Cancel in the stop path reaches the current delay.
                                        cancellToken = new CancellationTokenSource();
                                        try { await TaskEx.Delay(Const.PollingInterval, cancellToken.Token); }
                                        catch (Exception e)
                                        {
                                            // Cancellation is the normal way a wait is cut short
                                            // and is ignored. Any other exception is logged, and
                                            // the loop then checks proto.Polling again.
                                            if (e is OperationCanceledException) { }
                                            else Log.Err(e);
                                        }
                                        itself = null;
                                    }                                                                       
                                }
                                else { proto.Polling = false;
                                    SelectedMainMod.Tech.Refresh = false; }                                  
                                repeatPolling = false;
                            }
                            else
                            {
                                proto.Polling = false;
                                SelectedMainMod.Tech.Refresh = false;
                            }
                            break;
                        }
                    default:   //OP16L
                        { 
                            // Modules other than the first are read with their zero-based index as
                            // the module byte, using the same send, repeat and wait cycle as the
                            // branch above.
                            if (await Task.Factory.StartNew(() => proto.TechDevices(CTechnoExctModRdType.com_tech_rd_techno_e_modul, (byte)nmb.Value)))
                            {
                                repeatPolling = true;
                                if (await PollingParser(() => proto.TechDevices(CTechnoExctModRdType.com_tech_rd_techno_e_modul, (byte)nmb.Value)))
                                {
                                    if (proto.Polling)
                                    {
                                        ModTechOP16L op16l = Serializer.FromRaw<ModTechOP16L>(Conf.data);
                                        cancellToken = new CancellationTokenSource();
                                        try { await TaskEx.Delay(Const.PollingInterval, cancellToken.Token); }
                                        catch (Exception e)
                                        {
                                            if (e is OperationCanceledException) { }
                                            else Log.Err(e);
                                        }
                                        op16l = null;
                                    }
                                }
                                else { proto.Polling = false;
                                    SelectedMainMod.Tech.Refresh = false; }
                                repeatPolling = false;
                            }
                            else
                            {
                                proto.Polling = false;
                                SelectedMainMod.Tech.Refresh = false;
                            }
                            break;
                        }
                }
            }            
        }

        /********************************************/

        private async void ModulStartIdentify(object obj)
        {
            // Requires a selected module and an id of at least 1, so id 0 is rejected here, unlike
            // in the other commands. An id of 1 sends module index 0.
            if(SelectedMod != null)
            {
                int nmb = SelectedModId;
                if (nmb < 1) return;
                nmb--;

                if (await Task.Factory.StartNew(() => proto.ModulStartIdentify((byte)nmb)))
                {
                    ShowMsg("Команда выполнена!", NotifierType.Success);
                }
            }
        }
    }
}
