/*
 * Supplies the configurator view model's bindable commands and page properties, plus the
 * background routines that judge device responses. Commands are created lazily and pass work to
 * handlers in the same class. FastParser and PollingParser run a caller-supplied send function on
 * a task and then read the packet header, error code and data held in Conf. PollingParser keeps
 * looping while BusyFrame or repeatPolling is set, resending on in-progress codes and ending
 * through DisableAndReturn, which clears both flags. SortByPart swaps the user and panel
 * collections for per-partition copies, keeping the full sets in saveUserColl and savePultColl
 * until ReverseSortByPart puts them back. FindSheet turns the active block's selection into a
 * zero-based page index, and the remaining properties raise change notifications for the sheet and
 * module pages.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using Fiber.Model;
using Fiber.ModelRaw;
using System.Threading;
using System.Threading.Tasks;
using Fiber.View;
using MessageBox = System.Windows.MessageBox;
using System.Windows;
using System.Windows.Threading;
using Fiber.Service;

namespace Fiber.ViewModel
{
    public partial class ConfiguratorViewModel : INPC
    {
        #region public commands
        /// <summary>
        /// Each command is built on first read and cached in its backing field with the
        /// null-coalescing assignment, so every binding that reads the property gets the same
        /// Command instance.
        /// </summary>
        public Command OpenPropreties { get { return openPropreties ?? (openPropreties = new Command(OpenWindowPropreties, true)); } }
        public Command OpenJ { get { return openJ ?? (openJ = new Command(OpenJournals, true)); } }

        /// <summary>
        /// The lambda ignores the command parameter because AddZoneCommand takes none; AddOutVirt,
        /// WindowClosing, AddPresetCmd and ResetPresetCmd follow the same pattern, while
        /// DelPresetCmd below forwards its parameter.
        /// </summary>
        public Command AddZoneVirt { get { return addZoneVirt ?? (addZoneVirt = new Command(obj => AddZoneCommand(), true)); } }
        public Command DelZoneVirt { get { return delZoneVirt ?? (delZoneVirt = new Command(RemoveZoneCommand, true)); } }

        public Command AddOutVirt { get { return addOutVirt ?? (addOutVirt = new Command(obj => AddOutputItem(), true)); } }
        public Command DelOutVirt { get { return delOutVirt ?? (delOutVirt = new Command(DelMod, true)); } }

        public Command OpenDialog { get { return openDialog ?? (openDialog = new Command(OpenDlg, true)); } }
        public Command SaveDialog { get { return saveDialog ?? (saveDialog = new Command(SaveDlg, true)); } }

        public Command Close { get { return close ?? (close = new Command(CloseWindow, true)); } }

        public Command WindowClosing { get { return windowClosing ?? (windowClosing = new Command(obj => OnWindowClosing(), true)); } }

        public Command AddPresetCmd { get { return addPresetCmd ?? (addPresetCmd = new Command(item => AddPresetCmdEx(), true)); } }
        public Command ResetPresetCmd { get { return resetPresetCmd ?? (resetPresetCmd = new Command(item => ResetPresetCmdEx(), true)); } }
        /// <summary>
        /// The bound item is passed through unchanged, so DelPresetCmdEx receives whatever
        /// CommandParameter the view supplies, which may be null.
        /// </summary>
        public Command DelPresetCmd { get { return delPresetCmd ?? (delPresetCmd = new Command(item => DelPresetCmdEx(item), true)); } }

        #endregion

        #region Methods


        /// <summary>
        /// Runs func once on a task started by Task.Factory.StartNew and returns right after it,
        /// with no polling. The result is true only when func reports success and the header in
        /// Conf is a plain response of the control group.
        /// </summary>
        public Task<bool> FastParser(Func<bool> func)
        {
            return Task.Factory.StartNew(() =>
            {
                if (!func.Invoke()) return false;
                // group_typepack packs two four-bit fields: the upper nibble is the packet type
                // and the lower nibble is the group. For 0x23, the shift gives type 2 and the mask
                // gives group 3.
                if ((Conf.Header.group_typepack >> 4) == (byte)CGroupTypePack.response_grt)
                {
                    if ((ControlGroups)(Conf.Header.group_typepack & 0xF) == ControlGroups.control_gr) return true;
                }
                return false;
            });
        }

        /// <summary>
        /// Single exit point for PollingParser. It reports the outcome to the user, then clears
        /// BusyFrame and repeatPolling, which ends the polling loop. It returns result unchanged so
        /// callers can write return DisableAndReturn(...).
        /// </summary>
        private bool DisableAndReturn(bool result, bool showErrorMsg = true)
        {
            if (!result)
            {
                // The error message appears only while BusyFrame is still set and the caller has
                // not suppressed it. A failure reported after the flag is already cleared stays
                // silent.
                if (BusyFrame && showErrorMsg) ShowErrorMessage();
            }
            else UpdateStatus("Выполнено");
            // Clearing both flags here, after the message decision, matters because the BusyFrame
            // test above must see the value from before this call.
            BusyFrame = false;
            repeatPolling = false;
            return result;
        }

        /// <summary>
        /// Sends with func, then polls the shared Conf until a response decides the outcome.
        /// Error-type packets carrying an in-progress code cause func to be called again to resend.
        /// Terminal codes return through DisableAndReturn, and data-type packets are parsed and
        /// stored into the model. The loop stops on success, failure, timeout, or when both flags
        /// become false outside it.
        /// </summary>
        public Task<bool> PollingParser(Func<bool> func)
        {
            return Task.Factory.StartNew(() =>
            {
                // If the first send fails, nothing is polled and the generic error message is
                // shown, provided BusyFrame is set.
                if (!func.Invoke()) return DisableAndReturn(false);
                // The timeout counts from this first send and is not reset by later resends, so a
                // long run of in-progress replies still ends at PollingTimeout.
                var start = DateTime.Now;
                while (BusyFrame || repeatPolling)
                {
                    Thread.Sleep(Service.Const.PollingInterval);
                    // With a 10-second PollingTimeout, the check fires on the first pass that
                    // wakes at least 10 s after start. The real wait can therefore exceed the
                    // setting by up to one PollingInterval.
                    if ((DateTime.Now - start).TotalSeconds >= Properties.Settings.Default.PollingTimeout)
                    {
                        UpdateStatus("Истекло время ожидания.");
                        // Dispatcher.Invoke blocks this background thread until ShowTimeoutDialog
                        // has run on the UI thread. If there is no current Application, the
                        // null-conditional skips the dialog.
                        Application.Current?.Dispatcher.Invoke(DispatcherPriority.Background, new ThreadStart(ShowTimeoutDialog));
                        // showErrorMsg is false because the timeout dialog has already informed
                        // the user, so the generic error message would only duplicate it.
                        return DisableAndReturn(false, false);
                    }
                    // Header fields are read afresh on every pass, so each iteration judges
                    // whatever packet Conf holds after the sleep.
                    switch ((CGroupTypePack)(Conf.Header.group_typepack >> 4))
                    {
                        // Error-type packets carry progress as well as failure. In each group
                        // below, a wait-style code means resend and keep polling, while other
                        // codes end the call.
                        case CGroupTypePack.resp_err_grt:
                            switch ((ControlGroups)(Conf.Header.group_typepack & 0xF))
                            {
                                case ControlGroups.config_gr:
                                    // Only an e-key read under com_config_obj is judged here.
                                    // Every other config command breaks out undecided, so polling
                                    // simply continues.
                                    switch ((CConfigComm)Conf.Header.command)
                                    {
                                        case CConfigComm.com_config_obj:
                                            switch ((CConfigObjTypeOP4M_1)(Conf.Header.type_param))
                                            {
                                                case CConfigObjTypeOP4M_1.cnfg_obj_rd_ekey:
                                                    switch ((ControlProtoError)Conf.RespErrorCode.error)
                                                    {
                                                        // A device-side time-out while reading the key
                                                        // triggers a resend. Break then falls through to the
                                                        // next sleep rather than ending the call.
                                                        case ControlProtoError.c_err_time_out: if (!func.Invoke()) return DisableAndReturn(false); break;
                                                        default: return DisableAndReturn(false);
                                                    }
                                                    break;

                                                // Other object types decide nothing, so the loop
                                                // runs on until a later packet, a flag change or the
                                                // timeout ends it.
                                                default: break;
                                            }
                                            break;
                                    }
                                    break;
                                // For the two identification reads, c_wait_comm means the device
                                // is still busy and the request is resent. Any other error code
                                // fails.
                                case ControlGroups.identif_gr:
                                    switch ((CIdentifComm)(Conf.Header.command))
                                    {
                                        case CIdentifComm.com_rd_ident_expension_mod:
                                        case CIdentifComm.com_rd_ident_local_pult:
                                            switch ((ControlProtoError)Conf.RespErrorCode.error)
                                            {
                                                case ControlProtoError.c_wait_comm: if (!func.Invoke()) return DisableAndReturn(false); break;
                                                default: return DisableAndReturn(false);
                                            }
                                            break;
                                    }
                                    break;
                                case ControlGroups.wireless_gr:
                                    // The command byte is split into a three-bit wireless type and
                                    // a five-bit command. For 0x45, the shift gives type 2 and the
                                    // mask gives command 5.
                                    switch ((WirelessType)(Conf.Header.command >> 5))
                                    {
                                        case WirelessType.AstraM:
                                            switch ((CommandAstraM)(Conf.Header.command & 0x1F))
                                            {
                                                case CommandAstraM.create_r_net:
                                                case CommandAstraM.set_net_parameters:
                                                case CommandAstraM.register_sensor:
                                                case CommandAstraM.remove_sensor:
                                                case CommandAstraM.remove_all_sensor:
                                                case CommandAstraM.get_net_param:
                                                case CommandAstraM.save_net_config:
                                                case CommandAstraM.apply_net_config:
                                                case CommandAstraM.cancel_registration:
                                                case CommandAstraM.command_replace_sensor:
                                                    // For AstraM commands, only the AstraM-specific
                                                    // error is inspected. Its specifics decide between
                                                    // resending, success and failure, while any other
                                                    // error code leaves the loop polling.
                                                    switch ((ControlProtoError)Conf.RespErrorCode.error)
                                                    {
                                                        case ControlProtoError.c_err_specif_astra_m:
                                                            switch ((AstraMSpecif)Conf.RespErrorCode.error_specifics)
                                                            {
                                                                // Both the "new" and "execute" statuses mean the
                                                                // operation is not finished, so the request is sent
                                                                // again.
                                                                case AstraMSpecif.a_m_op_status_new: if (!func.Invoke()) return DisableAndReturn(false); break;
                                                                case AstraMSpecif.a_m_op_status_done: return DisableAndReturn(true);
                                                                case AstraMSpecif.a_m_op_status_execute: if (!func.Invoke()) return DisableAndReturn(false); break;
                                                                default: return DisableAndReturn(false);
                                                            }
                                                            break;
                                                    }
                                                    break;
                                            }
                                            break;
                                        case WirelessType.LadogaRK:
                                            // LadogaRK and LadogaRKI below share the
                                            // CommandLadogaRK command set and are handled
                                            // identically.
                                            switch ((CommandLadogaRK)(Conf.Header.command & 0x1F))
                                            {
                                                case CommandLadogaRK.registrat_sensor:
                                                case CommandLadogaRK.add_brshs:
                                                case CommandLadogaRK.cancel_registrat_sensor:
                                                case CommandLadogaRK.set_net_param_brshs:
                                                case CommandLadogaRK.transf_td_to_router:
                                                case CommandLadogaRK.remove_sensor:
                                                case CommandLadogaRK.clr_memory_brshs:
                                                case CommandLadogaRK.get_net_param_brshs:
                                                case CommandLadogaRK.command_replace_sensor:
                                                    switch ((ControlProtoError)Conf.RespErrorCode.error)
                                                    {
                                                        case ControlProtoError.c_err_specif_talralia:
                                                            switch ((TalraliaSpecif)Conf.RespErrorCode.error_specifics)
                                                            {
                                                                // An accepted-command status means work is pending
                                                                // and is resent, no_error completes the call, and
                                                                // any other specific fails.
                                                                case TalraliaSpecif.l_rk_td_status_err_cmd_accept: if (!func.Invoke()) return DisableAndReturn(false); break;
                                                                case TalraliaSpecif.l_rk_td_status_no_error: return DisableAndReturn(true);
                                                                default: return DisableAndReturn(false);
                                                            }
                                                            break;

                                                    }
                                                    break;
                                            }
                                            break;
                                        case WirelessType.LadogaRKI:
                                            // Same rules as the LadogaRK branch above, applied to
                                            // the LadogaRKI wireless type.
                                            switch ((CommandLadogaRK)(Conf.Header.command & 0x1F))
                                            {
                                                case CommandLadogaRK.registrat_sensor:
                                                case CommandLadogaRK.add_brshs:
                                                case CommandLadogaRK.cancel_registrat_sensor:
                                                case CommandLadogaRK.set_net_param_brshs:
                                                case CommandLadogaRK.transf_td_to_router:
                                                case CommandLadogaRK.remove_sensor:
                                                case CommandLadogaRK.clr_memory_brshs:
                                                case CommandLadogaRK.get_net_param_brshs:
                                                case CommandLadogaRK.command_replace_sensor:
                                                    switch ((ControlProtoError)Conf.RespErrorCode.error)
                                                    {
                                                        case ControlProtoError.c_err_specif_talralia:
                                                            switch ((TalraliaSpecif)Conf.RespErrorCode.error_specifics)
                                                            {
                                                                case TalraliaSpecif.l_rk_td_status_err_cmd_accept: if (!func.Invoke()) return DisableAndReturn(false); break;
                                                                case TalraliaSpecif.l_rk_td_status_no_error: return DisableAndReturn(true);
                                                                default: return DisableAndReturn(false);
                                                            }
                                                            break;

                                                    }
                                                    break;
                                            }
                                            break;

                                    }
                                    break;
                                // Only identification, removal and registration of expansion
                                // modules are judged. Other commands in this group keep the loop
                                // polling.
                                case ControlGroups.exp_modul_gr:
                                    switch ((CExtModComm)Conf.Header.command)
                                    {
                                        case CExtModComm.exp_p_get_identif_modul:
                                        case CExtModComm.exp_p_remove_modul:
                                        case CExtModComm.exp_p_registrat_modul:
                                            // Repeats the outer switch so that exp_p_get_identif_modul,
                                            // which reaches here, falls to the default and fails,
                                            // while registration and removal are evaluated.
                                            switch ((CExtModComm)Conf.Header.command)
                                            {
                                                case CExtModComm.exp_p_registrat_modul:
                                                case CExtModComm.exp_p_remove_modul:
                                                    // For registration and removal, the module-specific
                                                    // error decides through its specifics, a program
                                                    // wait code resends, and c_no_error succeeds.
                                                    switch ((ControlProtoError)Conf.RespErrorCode.error)
                                                    {
                                                        case ControlProtoError.c_err_specif_exp_modul:
                                                            switch ((ErrorExpModulSpecifics)Conf.RespErrorCode.error_specifics)
                                                            {
                                                                // Only em_error_none and em_complete count as
                                                                // success. Every other specific, including the run
                                                                // and wait states listed next, returns false at
                                                                // once.
                                                                case ErrorExpModulSpecifics.em_error_none://выполнили
                                                                case ErrorExpModulSpecifics.em_complete:
                                                                    return DisableAndReturn(true);
                                                                case ErrorExpModulSpecifics.em_run_comm://модуль выполняет команду (OVERLAY_IK)
                                                                case ErrorExpModulSpecifics.em_wait_comm://модуль готовит выполнения команды (OVERLAY_IK)
                                                                case ErrorExpModulSpecifics.em_error_modul_connect://ошибка связи с модулем
                                                                case ErrorExpModulSpecifics.em_error_modul_active://модуль не активирован
                                                                case ErrorExpModulSpecifics.em_error_index://ошибка индекса модуля
                                                                case ErrorExpModulSpecifics.em_error_type://тип модуля не совпадает
                                                                case ErrorExpModulSpecifics.em_error_duplicat://дубликат по индексу
                                                                case ErrorExpModulSpecifics.em_error_modul://общая ошибка
                                                                    return DisableAndReturn(false);
                                                                default: return DisableAndReturn(false);
                                                            }

                                                        // Both wait codes resend the request and keep
                                                        // polling.
                                                        case ControlProtoError.c_wait_comm://программа готовит выполния команды или выполняет команду
                                                        case ControlProtoError.c_wait:
                                                            Debug.WriteLine("*** Запускаем повторно *** ");
                                                            if (!func.Invoke()) return DisableAndReturn(false);
                                                            break;
                                                        case ControlProtoError.c_no_error:
                                                            Debug.WriteLine("*** Выполнили успешно *** ");
                                                            return DisableAndReturn(true);
                                                        default: return DisableAndReturn(false);
                                                    }
                                                    break;
                                                default: return DisableAndReturn(false);
                                            }
                                            break;
                                    }
                                    break;

                                // For technology reads, each command is narrowed by type_param.
                                // Types not listed break out undecided and polling continues.
                                case ControlGroups.techno_gr:
                                    Debug.WriteLine("*** код ошибки в ответе технологической информации *** ");
                                    switch ((CTechnoComm)Conf.Header.command)
                                    {
                                        case CTechnoComm.com_internal_pow_supply:
                                            Debug.WriteLine("*** питание *** ");
                                            switch ((CTechnoInPowSupplyType)(Conf.Header.type_param))
                                            {
                                                // In the battery-test read, both wait codes and a
                                                // busy test specific resend. Every other test
                                                // specific returns false, C_TEST_NO_ERROR included.
                                                case CTechnoInPowSupplyType.com_tech_rd_start_test_accumulator:
                                                    Debug.WriteLine("*** ответ на команду чтения теста акб *** " + Conf.RespErrorCode.error.ToString());
                                                    switch ((ControlProtoError)Conf.RespErrorCode.error)
                                                    {
                                                        case ControlProtoError.c_wait: if (!func.Invoke()) return DisableAndReturn(false); break;
                                                        case ControlProtoError.c_wait_comm: if (!func.Invoke()) return DisableAndReturn(false); break;
                                                        case ControlProtoError.c_err_specif_test:
                                                            Debug.WriteLine("*** c_err_specif_test *** " + Conf.RespErrorCode.error_specifics.ToString());
                                                            switch ((ErrorTestSpecifics)Conf.RespErrorCode.error_specifics)
                                                            {
                                                                case ErrorTestSpecifics.C_TEST_ERROR_BUSY: if (!func.Invoke()) return DisableAndReturn(false); break;
                                                                case ErrorTestSpecifics.C_TEST_NO_ERROR: return DisableAndReturn(false);
                                                                default: return DisableAndReturn(false);
                                                            }
                                                            break;
                                                        default: return DisableAndReturn(false);
                                                    }
                                                    break;

                                                default: break;
                                            }
                                            break;


                                        case CTechnoComm.com_rd_techno_dev:
                                            Debug.WriteLine("*** прибор *** ");
                                            switch ((CTechnoDevRdType)(Conf.Header.type_param))
                                            {
                                                // The device technology read continues only on
                                                // c_wait_comm; any other error code ends the call
                                                // with false.
                                                case CTechnoDevRdType.com_tech_rd_techno_dev:
                                                    switch ((ControlProtoError)Conf.RespErrorCode.error)
                                                    {
                                                        case ControlProtoError.c_wait_comm: if (!func.Invoke()) return DisableAndReturn(false); break;
                                                        default: return DisableAndReturn(false);
                                                    }
                                                    break;
                                                default: break;
                                            }
                                            break;

                                        case CTechnoComm.com_rd_techno_exct_mod:
                                            Debug.WriteLine("*** модуль расширения *** ");
                                            switch ((CTechnoExctModRdType)(Conf.Header.type_param))
                                            {
                                                // These five expansion-module and local-panel reads
                                                // share one rule: resend on c_wait_comm, fail on
                                                // anything else.
                                                case CTechnoExctModRdType.com_tech_rd_techno_e_modul:
                                                case CTechnoExctModRdType.com_tech_rd_stat_e_modul:
                                                case CTechnoExctModRdType.com_tech_rd_techno_l_pult:
                                                case CTechnoExctModRdType.com_tech_rd_stat_l_pult:
                                                case CTechnoExctModRdType.com_tech_rd_techno_param_modul:
                                                    switch ((ControlProtoError)Conf.RespErrorCode.error)
                                                    {
                                                        case ControlProtoError.c_wait_comm: if (!func.Invoke()) return DisableAndReturn(false); break;
                                                        default: return DisableAndReturn(false);
                                                    }
                                                    break;
                                            }
                                            break;

                                        case CTechnoComm.com_communicator_control:
                                            Debug.WriteLine("*** коммуникатор *** ");
                                            switch ((CTechnoCommunCntrlType)(Conf.Header.type_param))
                                            {
                                                // For communicator control, c_no_error and the
                                                // technology specific send_ok succeed, and
                                                // c_wait_comm or techno_wait resend.
                                                case CTechnoCommunCntrlType.com_tech_rd_all_connect_stat:
                                                case CTechnoCommunCntrlType.com_tech_send_test_inf_connect:
                                                case CTechnoCommunCntrlType.com_tech_sim_switch:
                                                case CTechnoCommunCntrlType.com_tech_sim_set:
                                                    switch ((ControlProtoError)Conf.RespErrorCode.error)
                                                    {
                                                        case ControlProtoError.c_wait_comm: if (!func.Invoke()) return DisableAndReturn(false); break;
                                                        // A test-specific error breaks without resending, so
                                                        // the loop keeps waiting on the earlier request
                                                        // until another packet or the timeout.
                                                        case ControlProtoError.c_err_specif_test: break;
                                                        case ControlProtoError.c_err_specif_techno:
                                                            switch ((ErrorTechnoSpecifics)Conf.RespErrorCode.error_specifics)
                                                            {
                                                                case ErrorTechnoSpecifics.send_ok: return DisableAndReturn(true);
                                                                case ErrorTechnoSpecifics.techno_wait: if (!func.Invoke()) return DisableAndReturn(false); break;
                                                                default: return DisableAndReturn(false);
                                                            }
                                                            break;
                                                        case ControlProtoError.c_no_error: return DisableAndReturn(true);
                                                        default: return DisableAndReturn(false);
                                                    }
                                                    break;

                                            }
                                            break;

                                    }
                                    break;
                                // For the Wi-Fi network browse and module status reads, only the
                                // Wi-Fi specific error is accepted. Any other error code fails at
                                // once.
                                case ControlGroups.wifi_modul_gr:
                                    switch ((Fiber.ModelRaw.CommandWifi)Conf.Header.command)
                                    {
                                        case Fiber.ModelRaw.CommandWifi.wifi_p_rd_wifi_net_browse:
                                        case Fiber.ModelRaw.CommandWifi.wifi_p_get_stat_wifi_modul:
                                            switch ((ControlProtoError)Conf.RespErrorCode.error)
                                            {
                                                case ControlProtoError.c_err_specif_wifi:
                                                    Debug.WriteLine("Ошибка wifi: " + Conf.RespErrorCode.error_specifics.ToString());
                                                    switch ((WifiSpecifics)Conf.RespErrorCode.error_specifics)
                                                    {
                                                        // wifi_m_no_error returns false. Only
                                                        // wifi_m_browse_complete returns true, and
                                                        // wifi_m_browse_run resends.
                                                        case WifiSpecifics.wifi_m_no_error: return DisableAndReturn(false);
                                                        case WifiSpecifics.wifi_m_browse_run:
                                                            if (!func.Invoke()) return DisableAndReturn(false); break;
                                                        case WifiSpecifics.wifi_m_browse_complete: return DisableAndReturn(true);
                                                        case WifiSpecifics.wifi_m_unknown_error_occurred:
                                                        default: return DisableAndReturn(false);
                                                    }
                                                    break;
                                                default: return DisableAndReturn(false);
                                            }
                                            break;

                                    }
                                    break;
                                // Error packets in the control and log groups decide nothing, so
                                // polling continues.
                                case ControlGroups.control_gr:
                                    break;
                                case ControlGroups.log_gr:
                                    break;
                            }
                            break;
                        // Data-type packets: the group nibble selects a parser that writes the
                        // payload into the model and then finishes with success.
                        case CGroupTypePack.response_grt:
                            Debug.WriteLine("*** Ответ от прибора  гр:" + (Conf.Header.group_typepack & 0xF).ToString() + " тип:" + Conf.Header.type_param.ToString());
                            // Any exception while parsing is logged and rethrown as an
                            // ArgumentException. That faults the returned task, so an awaiting
                            // caller sees an exception rather than a false result.
                            try
                            {
                                switch ((ControlGroups)(Conf.Header.group_typepack & 0xF))
                                {
                                    case ControlGroups.config_gr:
                                        // Here the object type alone selects the parser; the
                                        // command byte is not checked, unlike the error branch.
                                        switch ((CConfigObjTypeOP4M_1)(Conf.Header.type_param))
                                        {
                                            case CConfigObjTypeOP4M_1.cnfg_obj_rd_ekey:
                                                byte[] key;
                                                // Overlap is given the received key bytes and the
                                                // user list. Its result is compared with
                                                // SelectedUser.TitleInd below, where an empty result
                                                // means no other holder was reported.
                                                var t = new
                                                {
                                                    match = new KeyFind().Overlap(Conf.data, UserCollection)
                                                };
                                                switch ((CConfigObjTypeOP4M_1)(Conf.Header.type_param))
                                                {
                                                    case CConfigObjTypeOP4M_1.cnfg_obj_rd_ekey:
                                                        // A key already held by another user is rejected:
                                                        // the dialog names that user and the call fails. A
                                                        // match on the selected user itself is allowed
                                                        // through. Dispatcher.Invoke blocks until the dialog
                                                        // closes.
                                                        if (!t.match.IsNullOrEmpty()) if (!t.match.Equals(SelectedUser.TitleInd)) { Application.Current?.Dispatcher.Invoke(DispatcherPriority.Background, new ThreadStart(delegate { new DialogMessage($"Ключ был присвоен пользователю {t.match}.").ShowDialog(); })); return DisableAndReturn(false); }
                                                        // The payload is cloned so that reversing it does
                                                        // not change Conf.data. For bytes {0x01, 0xA2,
                                                        // 0x3C}, the reversed copy gives "3C-A2-01", which
                                                        // becomes "3CA201" once the dashes are removed.
                                                        key = (byte[])Conf.data.Clone();
                                                        Array.Reverse(key, 0, key.Length);
                                                        SelectedUser.Key = BitConverter.ToString(key).Replace("-", "");
                                                        return DisableAndReturn(true);
                                                    default: break;
                                                }
                                                break;
                                            default: break;
                                        }
                                        break;
                                    case ControlGroups.wireless_gr:
                                        switch ((WirelessType)(Conf.Header.command >> 5))
                                        {
                                            case WirelessType.AstraM:
                                                switch ((CommandAstraM)(Conf.Header.command & 0x1F))
                                                {
                                                    // A data reply to sensor registration is enough to
                                                    // finish; its payload is not read.
                                                    case CommandAstraM.register_sensor:
                                                        return DisableAndReturn(true); // фильтр на отвеченные команды
                                                    // The network settings parsed into
                                                    // Conf.AstraMNetConf are copied field by field onto
                                                    // the selected wireless master. This runs on the
                                                    // polling task's thread, not the UI thread.
                                                    case CommandAstraM.get_net_param:
                                                        Wireless.Master.SelectedWrlsMaster.Radio = Conf.AstraMNetConf.RadioTypeTxt;
                                                        Wireless.Master.SelectedWrlsMaster.Liter = Conf.AstraMNetConf.LiterTxt;
                                                        Wireless.Master.SelectedWrlsMaster.TimeCtrl = Conf.AstraMNetConf.TimeCtrlTxt;
                                                        Wireless.Master.SelectedWrlsMaster.TimeOutCtrl = Conf.AstraMNetConf.TimeOutCtrlTxt;
                                                        Wireless.Master.SelectedWrlsMaster.NumSens = Conf.AstraMNetConf.NumSensTxt;
                                                        Wireless.Master.SelectedWrlsMaster.RestoreTime = Conf.AstraMNetConf.restore_time;
                                                        Wireless.Master.SelectedWrlsMaster.RestoreTimeTxt = Conf.AstraMNetConf.RestoreTimeTxt;
                                                        return DisableAndReturn(true); // фильтр на отвеченные команды
                                                    default:
                                                        break;
                                                }
                                                break;
                                            case WirelessType.LadogaRK:
                                                switch ((CommandLadogaRK)(Conf.Header.command & 0x1F))
                                                {
                                                    case CommandLadogaRK.registrat_sensor:
                                                        return DisableAndReturn(true); // фильтр на отвеченные команды
                                                    case CommandLadogaRK.get_descript_brshs:
                                                        // The first two payload bytes give sv and the bytes
                                                        // from offset 2 give hv, both read in machine byte
                                                        // order. On a little-endian machine, {0x05, 0x01,
                                                        // 0x02, 0x00} yields sv 261 and hv 2. A payload
                                                        // shorter than four bytes throws and is rethrown by
                                                        // the catch below.
                                                        var t = new
                                                        {
                                                            sv = BitConverter.ToUInt16(Conf.data.Take(2).ToArray(), 0).ToString(),
                                                            hv = BitConverter.ToUInt16(Conf.data.Skip(2).ToArray(), 0).ToString()
                                                        };
                                                        // The version dialog is shown synchronously on the
                                                        // UI thread, so the task waits until the user closes
                                                        // it before returning true.
                                                        Application.Current?.Dispatcher.Invoke(DispatcherPriority.Background,
                                                            new ThreadStart(delegate
                                                            {
                                                                new DialogMessage($"sv: {t.sv} hv: {t.hv}").ShowDialog();
                                                            }));
                                                        return DisableAndReturn(true); // фильтр на отвеченные команды
                                                    case CommandLadogaRK.get_net_param_brshs:
                                                        // Parsing of the two LadogaRK network-configuration
                                                        // structures is delegated to PieceParser, which
                                                        // fills the selected master.
                                                        var i = Wireless.Master.SelectedWrlsMaster;
                                                        PieceParser.WrlsMasterItem(i, Conf.LadogaRKNetConf, Conf.LadogaRKAddNetConf);
                                                        return DisableAndReturn(true); // фильтр на отвеченные команды
                                                    default:
                                                        break;
                                                }
                                                break;
                                            case WirelessType.LadogaRKI:
                                                // Same data handling as the LadogaRK branch above,
                                                // applied to the LadogaRKI wireless type.
                                                switch ((CommandLadogaRK)(Conf.Header.command & 0x1F))
                                                {
                                                    case CommandLadogaRK.registrat_sensor:
                                                        return DisableAndReturn(true); // фильтр на отвеченные команды
                                                    case CommandLadogaRK.get_descript_brshs:
                                                        var t = new
                                                        {
                                                            sv = BitConverter.ToUInt16(Conf.data.Take(2).ToArray(), 0).ToString(),
                                                            hv = BitConverter.ToUInt16(Conf.data.Skip(2).ToArray(), 0).ToString()
                                                        };
                                                        Application.Current?.Dispatcher.Invoke(DispatcherPriority.Background,
                                                            new ThreadStart(delegate
                                                            {
                                                                new DialogMessage($"sv: {t.sv} hv: {t.hv}").ShowDialog();
                                                            }));
                                                        return DisableAndReturn(true); // фильтр на отвеченные команды
                                                    case CommandLadogaRK.get_net_param_brshs:
                                                        var i = Wireless.Master.SelectedWrlsMaster;
                                                        PieceParser.WrlsMasterItem(i, Conf.LadogaRKNetConf, Conf.LadogaRKAddNetConf);
                                                        return DisableAndReturn(true); // фильтр на отвеченные команды
                                                    default:
                                                        break;
                                                }
                                                break;
                                        }
                                        break;
                                    // Any data reply in these four groups counts as success
                                    // without its command or payload being inspected. Other groups
                                    // break and keep polling.
                                    case ControlGroups.control_gr: return DisableAndReturn(true);
                                    case ControlGroups.techno_gr: return DisableAndReturn(true);
                                    case ControlGroups.identif_gr: return DisableAndReturn(true);
                                    case ControlGroups.wifi_modul_gr: return DisableAndReturn(true);
                                    default: break;
                                }
                            }
                            catch (Exception ex)
                            {
                                Log.Err(ex);
                                throw new ArgumentException("Ошибка в ответе", "PollingParser");
                            }
                            break;
                    }
                }
                // Reached only when both flags become false while no case returned, so that
                // outcome is reported as failure.
                return DisableAndReturn(false);
            });
        }

        /// <summary>
        /// Filters users and control panels to partition Num, where Num is 1-based and indexes
        /// VirtualPartCollection at Num - 1. Num 3 selects element 2, and Num 0 would be out of
        /// range.
        /// </summary>
        private void SortByPart(int Num)
        {
            // The first call stores the full collections; later calls restore them first. Each
            // filter therefore starts from the full set rather than from an earlier filtered one.
            if (saveUserColl == null) saveUserColl = UserCollection;
            else UserCollection = saveUserColl;
            if (savePultColl == null) savePultColl = PultCollection;
            else PultCollection = savePultColl;
            var u = new ItemObservableCollection<UserItem>();
            var p = new ItemObservableCollection<PultItem>();
            // The current partition is switched before filtering, so it is already set when the
            // filtered collections are assigned.
            CurrentVirtualPart = VirtualPartCollection[Num - 1];
            foreach (var i in PultCollection)
            {
                if (i.PultPart == Num) p.Add(i);
            }
            foreach (var i in UserCollection)
            {
                // A user is kept when the partition is their own or when they have rights to it.
                // Users from other partitions with access therefore also appear.
                if (i.Part == Num || i.HasRigthsToPartition(Num))
                {
                    u.Add(i);
                }
            }
            // New collection instances replace the old ones, so bindings see fresh lists rather
            // than in-place removals.
            UserCollection = u;
            PultCollection = p;
        }

        /// <summary>
        /// Restores the full collections saved by SortByPart and clears the saved references, so
        /// the next SortByPart stores afresh. A second call in a row does nothing, because both
        /// fields are already null.
        /// </summary>
        private void ReverseSortByPart()
        {
            if (saveUserColl != null) UserCollection = saveUserColl;
            saveUserColl = null;
            if (savePultColl != null) PultCollection = savePultColl;
            savePultColl = null;
        }

   
        /// <summary>
        /// page 
        /// </summary>
        public byte? FindSheet()
        {
            // Maps the active block's selection to a zero-based page index. Most blocks parse the
            // 1-based TitleInd and subtract one, so "5" gives 4, while zones and outputs use
            // RealIndex directly. Blocks not listed give 0.
            int? num = null;
            try
            {
                switch (SelectedBlock.BlockValue)
                {
                    case Service.Blocks.Mod:
                        num = int.Parse(SelectedMod.TitleInd) - 1;
                        break;
                    case Service.Blocks.Zone:
                        num = CurrentVirtualPart.CurrentVirtualZone.RealIndex;
                        break;
                    case Service.Blocks.Sh:
                        num = int.Parse(SelectedSh.TitleInd) - 1;
                        break;
                    case Service.Blocks.Users:
                        num = int.Parse(SelectedUser.TitleInd) - 1;
                        break;
                    case Service.Blocks.Pult:
                        num = int.Parse(SelectedPult.TitleInd) - 1;
                        break;
                    case Service.Blocks.Out:
                        num = CurrentVirtualPart.CurrentVirtualOut.RealIndex;
                        break;
                    case Service.Blocks.Part:
                        num = int.Parse(SelectedPart.TitleInd) - 1;
                        break;
                    case Service.Blocks.MS:
                        num = int.Parse(SelectedMS.TitleInd) - 1;
                        break;
                    case Service.Blocks.Sens:
                        num = int.Parse(wireless.SelectedWrlsSens.TitleInd) - 1;
                        break;
                    // Any exception in the switch, such as a missing selection or a TitleInd that
                    // is not a number, leads to the dialog and a null result.
                    default: num = 0; break;
                }
            }
            catch (Exception)
            {
                // The dialog asks the user to select a page, and the null return tells the caller
                // that no index is available.
                new DialogMessage("Выберите страницу.").ShowDialog();
                return null;
            }
            // The explicit conversion from int? to byte? keeps only the low eight bits in an
            // unchecked context, so an index of 256 would become 0 rather than throw.
            return (byte?)num;
        }
        #endregion

        #region Свойства

        #region ShPage
        public ItemObservableCollection<ShItem> ShCollection
        {
            get => shCollection;
            set
            {
                // Replacing the collection raises a notification so bound lists rebind to the new
                // instance.
                shCollection = value;
                OnPropertyChanged("ShCollection");
            }
        }
        public ShItem SelectedSh
        {
            get => selectedSh;
            set
            {
                // Refresh is switched off on the previously selected sheet before it is replaced,
                // so only the current selection keeps that state set.
                if (selectedSh != null)
                {
                    selectedSh.State.Refresh = false;
                }
                selectedSh = value;
                if (selectedSh != null)
                {
                    // A sheet titled "---" is treated as a placeholder and stored as no selection.
                    if (selectedSh.TitleInd.Equals("---")) selectedSh = null;
                }
                OnPropertyChanged("SelectedSh");
                // SelectedSheetInvVisible depends on selectedSh, so it is re-raised with every
                // change of selection.
                OnPropertyChanged("SelectedSheetInvVisible");
                // The location is computed from ZoneCollection only for a real selection, after
                // the change notifications have been raised.
                if (selectedSh != null) selectedSh.Locate=new Finder().StaffInZone(ZoneCollection, selectedSh);
            }
        }
        /// <summary>
        /// Visible when nothing is selected or when the selection is the "---" placeholder,
        /// otherwise Hidden. Hidden keeps the element's layout space, unlike Collapsed.
        /// </summary>
        public Visibility SelectedSheetInvVisible
        {
            get
            {
                if (selectedSh != null)
                {
                    if (selectedSh.TitleInd.Equals("---")) return Visibility.Visible;
                    else return Visibility.Hidden;
                }
                else return Visibility.Visible;
            }
        }
        /// <summary>
        /// Holds the visibility of the Wi-Fi connection indicator and notifies bindings whenever it
        /// is set.
        /// </summary>
        public Visibility ShowWifiConnectInd
        {
            get
            {
                return showWifiConnectInd;
            }
            set
            {
                showWifiConnectInd = value;
                OnPropertyChanged("ShowWifiConnectInd");
            }
        }
        /// <summary>
        /// Returns the location stored on the selected sheet, or an empty string when nothing is
        /// selected.
        /// </summary>
        public string SelectedSheetLocation
        {
            get
            {
                if (selectedSh != null)
                {
                    return selectedSh.Locate;
                }
                else return "";
            }
        }
        #endregion

        #region ModPage
        public ItemObservableCollection<ModItem> ModCollection
        {
            get => modCollection;
            set
            {
                // Assigning a new list raises a change notification so bound controls pick up the
                // new instance.
                modCollection = value;
                OnPropertyChanged("ModCollection");
            }
        }
        public ModItem SelectedMod
        {
            get => selectedMod;
            set
            {
                // DelButEnabled depends on the selected module, so it is re-raised together with
                // SelectedMod.
                selectedMod = value;
                OnPropertyChanged("SelectedMod");
                OnPropertyChanged("DelButEnabled");
            }
        }
        /// <summary>
        /// The selected module's title as an integer, or -1 when nothing is selected or TitleInd
        /// does not parse. "3" gives 3, and "A" gives -1.
        /// </summary>
        public int SelectedModId
        {
            get
            {
                var a = -1;
                if (SelectedMod != null)
                {
                    if (int.TryParse(SelectedMod.TitleInd, out var res))
                    {
                        a = res;
                    }
                }
                return a;
            }
        }
        /// <summary>
        /// Deletion is disabled for modules whose description marks them as compact, in Russian or
        /// English, and for a missing or unparsable id. Otherwise only ids above 1 allow it: id 1
        /// gives false and id 2 gives true.
        /// </summary>
        public bool DelButEnabled
        {
            get
            {
                if (SelectedMod!=null)
                    if (SelectedMod.Description.Contains("Компакт") || SelectedMod.Description.Contains("Compact")) return false;
                if (SelectedModId == -1) return false;
                return SelectedModId > 1;
            }
        }

        #endregion

        /// <summary>
        /// View over the module list for sorting or filtering in the UI. Replacing it raises a
        /// notification so bindings follow the new view.
        /// </summary>
        public ICollectionView ModCollectionView
        {
            get => modCollectionView;
            set
            {
                modCollectionView = value;
                OnPropertyChanged("ModCollectionView");
            }
        }

        #endregion
    }
}
