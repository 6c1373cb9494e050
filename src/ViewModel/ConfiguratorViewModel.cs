/*
 * Holds the configurator window's state and the helper methods behind its commands. The work
 * covers Wi‑Fi connection polling, access and configuration-loaded gates, and two-stage
 * configuration verification. It also loads and saves .pdat settings files, shows toast
 * notifications and opens modal dialogs with the owner window blurred. Results from the device
 * protocol are turned into notifications on the UI dispatcher. Most device-facing work is
 * delegated to proto, Conf and spy. spy's Lock/Unlock and Suspend/Resume calls always come in
 * pairs around bulk changes to the configuration or the UI.
 */
using System;
using System.Windows.Threading;
using Fiber.Service;
using Fiber.View;
using System.Windows;
using System.Windows.Input;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Fiber.ControllerRaw;
using System.Windows.Controls;
using Fiber.Model;
using System.ComponentModel;
using Microsoft.Win32;
using System.Threading.Tasks;
using System.Threading;
using ToastNotifications;
using ToastNotifications.Core;
using ToastNotifications.Position;
using ToastNotifications.Messages;

namespace Fiber.ViewModel
{
    public partial class ConfiguratorViewModel : INPC
    {
        private CancellationTokenSource cancellToken;
        /// <summary>
        /// Set by OpenFirmwareUpdater and read by CloseFirmwareUpdater; it stays null until the
        /// updater has been opened once, and each later open replaces the reference.
        /// </summary>
        private Service.OpenWindow<FirmwareUpdater> fw_updater;
        private DispatcherTimer timer;
        public DateTime lastActTime;

        private Dictionary<string, UserControl> userControls;
        private Notifier notifier;
        private WrlsSensItem NoItem;

        private Command sim1Template;
        private Command sim2Template;
        private Command abort;
        private Command pultInf;
        private Command pultStat;
        private Command pultTechInf;
        private Command modAdd;
        private Command modReplace;
        private Command modRemove;
        private Command modInf;
        private Command mainModInf;
        private Command modStat;
        private Command mainmodStat;
        private Command batStat;
        private Command modStatusInf;
        private Command modIdentify;
        private Command modMainTechInf;
        private Command swithToSim1;
        private Command swithToSim2;
        private Command chanalTestFirst;
        private Command chanalTestSecond;
        private Command startWiFiConnect;
        private Command stateWiFiConnect;
        private Command correctUserSelection;
        private Command getWiFiList;
        private Command msStat;
        private Command partStat;
        private Command loopStat;
        private Command wrlsStat;
        private Command wrlsStatGroup;
        private Command ladogaArm;
        private Command partArm;
        private Command partLock;
        private Command partUnlock;
        private Command objLock;
        private Command objUnlock;
        private Command partDisarm;
        private Command partClearAlarm;
        private Command partClearFireAlarm;
        private Command partClearTechAlarm;
        private Command partClearAllAlarm;
        private Command zoneExclude;
        private Command zoneInclude;
        private Command zoneCancelAlert;
        private Command zoneStat;
        private Command outTest;
        private Command outOn;
        private Command outOff;
        private Command outAllStat;
        private Command outStat;
        private Command about;
        private Command update;
        private Command changeUser;
        private Command tieDialog;
        private Command writeSmart;
        private Command writeSmartSilent;
        private Command readAllConf;
        private Command verifyConf;
        private Command openDataBaseEditor;
        private Command cancelOperation;
        private Command extendedProperties;
        private Command wrlsCreate;
        private Command wrlsMasterVersion;
        private Command editMaster;
        private Command masterProp;
        private Command wSaveNet;
        private Command wGetNet;
        private Command wSetNet;
        private Command wApplyNet;
        private Command delAllSens;
        private Command addWrlsMaster;
        private Command delWrlsMaster;
        private Command addSens;
        private Command сhangeRetranslator;
        private Command delSens;
        private Command replaceSens;
        private Command jump;
        private Command removeSensLinks;
        private Command addSensToZone;
        private Command delSensFromZone;
        private Command addKey;
        private Command addPassword;
        private Command addUserSens;
        private Command calibrateSingle;
        private Command calculator;
        private Command threshold;
        private Command firmwareUpdate;
        private Command closeFUpdate;
        private Command openPropreties;
        private Command openJ;
        private Command addZoneVirt;
        private Command delZoneVirt;
        private Command addOutVirt;
        private Command delOutVirt;
        private Command openDialog;
        private Command saveDialog;
        private Command close;
        private Command windowClosing;
        private Command addPresetCmd;
        private Command resetPresetCmd;
        private Command delPresetCmd;

        private ItemObservableCollection<ShItem> shCollection;
        private ShItem selectedSh;
        private ItemObservableCollection<ModItem> modCollection;
        private ModItem selectedMod;
        private ICollectionView modCollectionView;
        private ICollectionView pultCollectionView;
        private ICollectionView shCollectionView;
        private ICollectionView ioExtendersCollectionView;
        private ModItem selectedIOMod;
        private ModItem selectedMainMod;
        private ItemObservableCollection<OutItem> outCollection;
        private OutItem selectedOut;
        private ItemObservableCollection<MSItem> msCollection;
        private MSItem selectedMS;
        private ItemObservableCollection<PartItem> partCollection;
        private ICollectionView activePartitions;
        private ICollectionView partCollectionView;
        private PartItem selectedPart;
        private ItemObservableCollection<UserItem> userCollection;
        private UserItem selectedUser;
        private ItemObservableCollection<ZoneItem> zoneCollection;
        private ICollectionView loopCollectionView;
        private ZoneItem selectedZone;
        private ObservableCollection<string> serversStore;
        private ItemObservableCollection<ZoneLoopItem> sensorsCollection;
        private int wrlsRelayToAdd;
        private ItemObservableCollection<SortPartItem> sortPartCollection;
        private SortPartItem currentSortPart;
        private ItemObservableCollection<VirtualPartItem> virtualPartCollection;
        private VirtualPartItem currentVirtualPart;
        private ItemObservableCollection<PultItem> pultCollection;
        private PultItem selectedPult;
        private ObjItem selectedObj;
        private EthItem selectedEth;
        private Wrls wireless;
        private WiFiItem wifi;
        private RemoteItem selectedRemote;
        private OtherItem selectedOther;
        private GsmItem selectedGsm;
        private InfItem selectedInf;
        private CurrentUserAccount selectedUserAccount;
        private CurrentDevice selectedDevice;
        private ItemObservableCollection<BlockItem> blockCollection;
        private BlockItem selectedBlock;
        private bool busyFrame;
        private string busyFrameContent;
        private bool cancelAsync;
        private string nameDevice;
        private string nameCurrentChannel;
        private int indCurPart;
        private bool partFiltred;

        #region Методы

        // WiFi connection handlers
        void StartWiFiConn()
        {
            // A silent write runs first, but only when the command allows it, so the device has
            // the current settings before the connection is polled; passing false is the command's
            // own argument.
            if (WriteSmartSilent.CanExecute) WriteSmartSilent.DoExecute(false);
            ShowWifiConnectInd = Visibility.Visible;
            // The indicator is made visible before polling, so the poll result is shown against a
            // visible indicator.
            PollWiFiConnection();
            // Re-selects the network matching the configured SSID in the list that the poll may
            // have refreshed.
            ShowSelectedNet(WiFi.WifiSsid);
        }

        void StopWiFiConn()
        {
            // Hides the indicator and then polls once more, so the displayed connection state is
            // current after stopping.
            ShowWifiConnectInd = Visibility.Hidden;
            PollWiFiConnection();
        }

        void CorrectUSelection()
        {
            // Runs only when a user is selected but has no part type chosen, and then defaults the
            // choice to the first entry of PartTypeOnCollection.
            if (SelectedUser != null && SelectedUser.SelectedPartTypeOn == null)
            {
                SelectedUser.SelectedPartTypeOn = SelectedUser.PartTypeOnCollection[0];
            }
        }

        void StateWiFiConn()
        {
            PollWiFiConnection();
        }


        void ShowSelectedNet(string net)
        {
            // With no network list, the current selection is left as it is.
            if (WiFi.WifiNetList == null) return;           
            for (int i = 0; i < WiFi.WifiNetList.Count; i++)
            {
                // Picks the first network whose SSID equals net exactly; with no match,
                // SelectedWifiNet is not changed.
                if (WiFi.WifiNetList[i].WifiSsid == net)
                {
                    WiFi.SelectedWifiNet = WiFi.WifiNetList[i];
                    return;
                }
            }
        }


        void CancelAsyncOperation()
        {
            // Only raises the cancel flag on proto; ending the running operation is left to the
            // code that reads that flag.
            proto.cancelAsync = true;
        }

        void ChangeUserAccount()
        {
            // When the Auth setting is off, user switching is skipped entirely.
            if (!Properties.Settings.Default.Auth) return;

            bool? result = new DialogMessage("Смена пользователя", @"Изменить текущего пользователя ?").ShowDialog();
            if (result == true)
            {
                // After the Authentication window closes, Auth is rebuilt and the displayed
                // account name is read again from Const.CurrentUserAccount.
                new OpenWindow<Authentication>().ShowDialog(false);
                Auth = new Authorization();
                SelectedUserAccount.NameAppUser = Const.CurrentUserAccount;
            }
        }

        bool CheckAccess(AccessType access)
        {
            // Gate used before restricted actions: returns true when the current account holds the
            // access type; otherwise it shows a warning toast and returns false, so callers simply
            // return.
            if (Auth.AccessItem(Const.CurrentUserAccount, access))
            {
                return true;
            }
            else
            {
                ShowMsg("Доступ ограничен. Недостаточно прав доступа.", NotifierType.Warning);
                return false;
            }
        }

        bool CheckConfLoaded()
        {
            // Gate used before actions that need a configuration: returns false with a warning
            // toast while CurrentDevice.confLoaded is false.
            if (CurrentDevice.confLoaded)
            {
                return true;
            }
            else
            {
                ShowMsg("Конфигурация прибора не загружена", NotifierType.Warning);
                return false;
            }
        }

        /// <summary>
        /// Проверить конфигурацию
        /// </summary>
        public bool VerifyConfiguration(bool manual = false)
        {
            // Stage one applies only when Extended is false: the configuration must fit the simple
            // display mode, and the user is asked whether to simplify it.
            VerificatonArg verification = new Verification().ConfigIsSimple(PartCollection, ZoneCollection, UserCollection);

            if (Extended == false && verification.result == false)
            {
                // An explanatory line is appended, so the message list is never empty here and
                // ShowBigWinDlg really shows the dialog.
                verification.messages.Add("Конфигурация не соответствует простому режиму отображения настроек.");
                bool? result = ShowBigWinDlg(verification.messages);

                if (result == true)
                {
                    // Simplification runs between spy.Lock and spy.Unlock; afterwards each changed
                    // block is marked through TurnOnBlockItem together with its info text.
                    spy.Lock();
                    // Упрощаем конфигурацию
                    List<(Blocks, string)> changed = new Verification().ConfigSimplification(PartCollection, ZoneCollection, UserCollection);
                    spy.Unlock();
                    foreach ((Blocks block, string info) in changed)
                    {
                        spy.TurnOnBlockItem(BlockCollection, block, info);
                    }
                }
                else
                {
                    // Declining the simplification ends verification with false, and the stage-two
                    // check is not run.
                    return false;
                }
            }


            (bool result, List<string> str) verification_result = CheckConfiguration();
            // Stage two runs CheckConfiguration, which returns a pass flag and a list of problem
            // descriptions.
            bool isVerificationResult = verification_result.result;
            List<string> str_list = verification_result.str;

            if (!isVerificationResult)
            {
                // On failure the user gets an error toast and a window listing every problem, and
                // the method returns false.
                ShowMsg("В параметрах конфигурации есть ошибки!", NotifierType.Error);
                ShowBigWin(str_list);
                return false; 
            }
            else
            {
                // A success toast is shown only when manual is true; SaveDlg passes false, so a
                // successful save check stays silent.
                if (manual)
                {
                    ShowMsg("Конфликтов в параметрах не обнаружено", NotifierType.Success);
                }
                return true;
            }
            
        }

        private bool? ShowBigWinDlg(List<string> msg)
        {
            // An empty list returns false, so callers treat it the same as pressing "Отмена".
            if (msg.Count == 0) return false;

            OpenWindow<BigMessage> dlg = new OpenWindow<BigMessage>();
            // Returns the dialog result: true for "Исправить" and false or null otherwise.
            return dlg.ShowDialog(msg, "Исправить", "Отмена");
        }

        private void ShowBigWin(List<string> msg)
        {
            // Nothing is shown for an empty list; otherwise the list is displayed with a single
            // "ОК" button.
            if (msg.Count == 0) return;
            OpenWindow<BigMessage> dlg = new OpenWindow<BigMessage>();
            dlg.Replace(msg, "", "ОК");
        }

        /// <param name="icon">Тип сообщения: информация, предупреждение, ошибка, успешность</param>
        private void ShowMsg(string msg, NotifierType icon)
        {
            // Every message also goes to the status line, even when the type matches no toast case
            // below.
            UpdateStatus(msg);

            // Toasts close on click and do not stay open while the pointer is over them.
            MessageOptions options = new MessageOptions
            {
                FontSize = 14,
                FreezeOnMouseEnter = false,
                ShowCloseButton = false,
                NotificationClickAction = (n) =>
                {
                    n.Close();
                }
            };

            switch (icon)
            {
                case NotifierType.Information:
                    notifier.ShowInformation(msg, options);
                    break;
                case NotifierType.Warning:
                    notifier.ShowWarning(msg, options);
                    break;
                case NotifierType.Error:
                    notifier.ShowError(msg, options);
                    break;
                case NotifierType.Success:
                    notifier.ShowSuccess(msg, options);
                    break;
                // Any other type produces no toast; the status line has still been updated.
                default:
                    break;
            }
        }



        void ToUIbacklightSafely()
        {
            // ToUI runs between spy.Suspend and spy.Resume on BlockCollection.
            spy.Suspend(BlockCollection);
            ToUI();
            spy.Resume(BlockCollection);
        }



        void TieDlg(object sender)
        {
            // TieDlgActive stays true for the whole time the modal Tie dialog is open.
            TieDlgActive = true;
            Window window = sender as Window;
            // Blur is applied and removed only when the sender is a Window; other senders open the
            // dialog without blur.
            if (window != null) Service.Blur.BlurEnable(window);
            Tie tie = new Tie(false);
            tie.ShowDialog();
            if (window != null) Service.Blur.BlurDisable(window);
            TieDlgActive = false;
        }

        /// <summary>
        /// Фильтрация по номеру раздела
        /// </summary>
        /// <param name="partTitle"></param>
        private void Filtration(string partTitle)
        {
            // A null or empty title leaves the current filter unchanged, and the user selection is
            // not reset either.
            if (StringEx.IsNullOrEmpty(partTitle)) return;
            // "Все" clears the partition filter; any other title must parse as an integer
            // partition number, so "3" calls SortByPart(3).
            if (partTitle == "Все")
            {
                ReverseSortByPart();
                PartFiltred = false;
            }
            else
            {
                try
                {
                    // PartFiltred is set before SortByPart, so if parsing or sorting throws, the
                    // catch resets it to false and restores the unfiltered order.
                    PartFiltred = true;
                    SortByPart(Int32.Parse(partTitle));
                }
                catch (Exception ex)
                {
                    Log.Err(ex);
                    ReverseSortByPart();
                    PartFiltred = false;
                }
            }
            // After any filter change the first user in the collection, if there is one, becomes
            // the selection.
            if (UserCollection.Count > 0) SelectedUser = UserCollection[0];
        }

        private void ExtendedConf()
        {
            // Does nothing without a loaded configuration, and nothing when Extended is true.
            if (!CurrentDevice.confLoaded) return;

            if (!Extended)
            {
                VerificatonArg verification = new Verification().ConfigIsSimple(PartCollection, ZoneCollection, UserCollection);

                // If the configuration does not fit simple mode, the user decides; declining
                // leaves the configuration unchanged.
                if (verification.result == false)
                {
                    bool? result = ShowBigWinDlg(verification.messages);

                    if (result == true)
                    {
                        spy.Lock();
                        // Упрощаем конфигурацию
                        List<(Blocks, string)> changed = new Verification().ConfigSimplification(PartCollection, ZoneCollection, UserCollection);
                        spy.Unlock();
                        foreach ((Blocks block, string info) in changed)
                        {
                            spy.TurnOnBlockItem(BlockCollection, block, info);
                        }
                    }
                }
                else
                {
                    // A configuration that already fits simple mode is still passed through
                    // ConfigSimplification under the spy lock, but no blocks are marked
                    // afterwards.
                    spy.Lock();
                    new Verification().ConfigSimplification(PartCollection, ZoneCollection, UserCollection);
                    spy.Unlock();
                }
            }
        }

        void ShowErrorMessage()
        {
            // The high nibble of group_typepack is the packet kind. For example, 0x25 >> 4 = 2.
            // Messages are shown only for an error reply.
            if (Conf.Header.group_typepack >> 4 == (int)CGroupTypePack.resp_err_grt)
            {
                // The toast is raised through the UI dispatcher at background priority, so callers
                // on other threads can use this method; with no Application.Current, nothing is
                // shown.
                System.Windows.Application.Current?.Dispatcher.Invoke(DispatcherPriority.Background, new ThreadStart
                (
                    () =>
                    {

                        StateError error = new StateError();
                        // Both the text and the toast type are derived from the same
                        // Conf.RespErrorCode.
                        ShowMsg(error.PinSpecificOrCommon(Conf.RespErrorCode), error.GetErrMsgType(Conf.RespErrorCode));
                    }
                ));
            }
        }

        /// <summary>
        /// Same reply check as ShowErrorMessage, but the toast type is chosen locally instead of
        /// being taken from StateError.
        /// </summary>
        void ShowEndCommandMessage()
        {
            // Replies whose packet kind is not the error kind produce no message at all.
            if (Conf.Header.group_typepack >> 4 == (int)CGroupTypePack.resp_err_grt)
            {
                System.Windows.Application.Current?.Dispatcher.Invoke(DispatcherPriority.Background, new ThreadStart
                (
                    () =>
                    {
                        StateError error = new StateError();
                        string errMsg = error.PinSpecificOrCommon(Conf.RespErrorCode);

                        NotifierType icon; // Variable to define the Message Type: Success, Warning, Error. 

                        // c_wait counts as success. c_err_specif_talralia counts as success only
                        // with the specific code l_rk_td_status_no_error. Everything else is a warning.
                        switch (Conf.RespErrorCode.error)
                        {
                            case (byte)ControlProtoError.c_wait:
                                icon = NotifierType.Success;
                                break;
                            case (byte)ControlProtoError.c_err_specif_talralia:
                                    if(Conf.RespErrorCode.error_specifics == (byte)TalraliaSpecif.l_rk_td_status_no_error) icon = NotifierType.Success;
                                else icon = NotifierType.Warning;
                                break;
                            default:
                                icon = NotifierType.Warning;
                                break;
                        }

                        ShowMsg(errMsg, icon);

                        // Для обновления состояния Wireless элемента
                        if (Wireless.SelectedWrlsSens != null)
                        {
                            // Setting Refresh on the selected wireless sensor's state makes it
                            // update after the command reply.
                            Wireless.SelectedWrlsSens.State.Refresh = true;
                        }
                    }
                ));
            }
        }

        /// <summary>
        /// Прерывает работу пулинга устройства
        /// </summary>
        public void PollingAbort()
        {
            // Clears the busy overlay and switches off polling on proto; it does not wait for a
            // poll in progress.
            BusyFrame = false;
            proto.Polling = false;
        }

        void OpenDlg(object sender)
        {
            Window window = sender as Window;
            if (window != null) Service.Blur.BlurEnable(window);
            // Only one .pdat or any file can be picked, it must exist, and the dialog starts in a
            // fixed folder.
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Filter = "Файл настроек (*.pdat)|*.pdat|Все файлы (*.*)|*.*";
            openFileDialog.CheckFileExists = true;
            openFileDialog.Multiselect = false;
            openFileDialog.InitialDirectory = @"c:\!";

            if (openFileDialog.ShowDialog() == true)
            {
                try
                {
                    SaveLoadFile loadfile = new SaveLoadFile();
                    // ReadSync is attached before loading, so the loader can pass the file data to
                    // the interface while LoadAllFromFile runs.
                    loadfile.GetDataToInterface += ReadSync;
                    List<Blocks> blocks = loadfile.LoadAllFromFile(openFileDialog.FileName);
                    // The blocks returned by the loader are marked first; after the success flags
                    // are set, every block is marked.
                    spy.TurnOnSomeBlocks(BlockCollection, blocks);
                    
                    ShowMsg("Загружено успешно", NotifierType.Success);
                    // confFromFile records that the loaded configuration came from a file rather
                    // than from the device.
                    CurrentDevice.confLoaded = true;
                    CurrentDevice.confFromFile = true;

                    spy.TurnOnAllBlockItems(BlockCollection);
                }
                catch (Exception)
                {
                    // Any load exception clears both flags and unmarks blocks, so later actions
                    // that call CheckConfLoaded refuse to run.
                    ShowMsg("Ошибка загрузки", NotifierType.Error);
                    spy.TurnOffSomeBlocks(BlockCollection);
                    CurrentDevice.confLoaded = false;
                    CurrentDevice.confFromFile = false;
                }
            }
            // Blur is removed after both the success and the failure path, and also when the
            // dialog is cancelled.
            if (window != null) Service.Blur.BlurDisable(window);
        }

        void SaveDlg(object sender)
        {
            // Three checks come before the file dialog opens: a device must be selected, a
            // configuration must be loaded, and verification must pass, which can include the
            // simplification prompt.
            if (CurrentDevice.CurDev == Service.DeviceType.NoDevice)
            {
                ShowMsg("Не выбран прибор", NotifierType.Warning);
                return;
            }

            if (!CheckConfLoaded()) return;
            if (!VerifyConfiguration(false)) return;

            Window window = sender as Window;
            if (window != null) Service.Blur.BlurEnable(window);
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.Filter = "Файл настроек (*.pdat)|*.pdat|Все файлы (*.*)|*.*";

            if (saveFileDialog.ShowDialog() == true)
            {
                SaveLoadFile savefile = new SaveLoadFile();
                // WriteSync is attached so the saver can pull the current interface data while
                // SaveAllToFile runs; its boolean result selects the success or error toast.
                savefile.PutDataFromInterface += WriteSync;
                if(savefile.SaveAllToFile(saveFileDialog.FileName)) ShowMsg("Сохранено успешно", NotifierType.Success);
                else ShowMsg("Ошибка сохранения", NotifierType.Error);
            }
            if (window != null) Service.Blur.BlurDisable(window);
        }

        void CloseWindow(object window)
        {
            // Closes every open Configurator window, whichever one sent the command.
            foreach (Window item in Application.Current.Windows)
                if (item is Fiber.View.Configurator) item.Close();
        }

        void OpenJournals(object sender)
        {
            // Requires Journal access; the journals window opens non-modally, so the configurator
            // stays usable.
            if (!CheckAccess(Service.AccessType.Journal)) return;
        
            OpenWindow<Journals> dlg = new OpenWindow<Journals>();
            dlg.Show();
        }

        void OpenFirmwareUpdater(object sender)
        {
            // Requires Tech access; the updater opens non-modally, and its reference is kept so
            // CloseFirmwareUpdater can close it.
            if (!CheckAccess(Service.AccessType.Tech)) return;

            fw_updater =  new OpenWindow<FirmwareUpdater>();
            fw_updater.Show();
        }

        void CloseFirmwareUpdater(object sender)
        {
            // Closing before the updater was ever opened does nothing.
            if (fw_updater == null) return;
            fw_updater.Close();
        }

        void OpenWindowAbout(object sender)
        {
            Window window = sender as Window;
            if (window != null) Service.Blur.BlurEnable(window);
            OpenWindow<Fiber.View.About> dlg = new OpenWindow<Fiber.View.About>();
            dlg.ShowDialog();
            if (window != null) Service.Blur.BlurDisable(window);
        }

        void OpenWindowUpdate(object sender)
        {
            Window window = sender as Window;
            if (window != null) Service.Blur.BlurEnable(window);
            OpenWindow<Updater> dlg = new OpenWindow<Updater>();
            dlg.ShowDialog();
            if (window != null) Service.Blur.BlurDisable(window);
        }

        void OpenWindowPropreties(object sender)
        {
            Window window = sender as Window;
            if (window != null) Service.Blur.BlurEnable(window);
            OpenWindow<AppProperties> dlg = new OpenWindow<AppProperties>();
            // The properties dialog receives this view model as its argument.
            dlg.ShowDialog(this);
            if (window != null) Service.Blur.BlurDisable(window);
        }

        void OpenWindowDataBaseEditor(object sender)
        {
            Window window = sender as Window;
            if (window != null) Service.Blur.BlurEnable(window);
            OpenWindow<DataBaseEditor> dlg = new OpenWindow<DataBaseEditor>();
            dlg.ShowDialog();
            if (window != null) Service.Blur.BlurDisable(window);

            // The editor may have changed accounts, so after it closes Auth is rebuilt and the
            // displayed name is read again.
            Auth = new Authorization();
            SelectedUserAccount.NameAppUser = Const.CurrentUserAccount;
        }


        void AddPasswordTM()
        {
            bool? result = false;
            DialogGet dlg = new DialogGet("Добавление пароля", "Введите пароль (до 7 символов)", "", "");
            result = dlg.ShowDialog();

            if (result == true)
            {
                // The first four bytes of BitConverter.GetBytes(dlg.Number) go into a six-byte
                // buffer whose last two bytes stay zero.
                byte[] pass = new byte[6];
                Array.Copy(BitConverter.GetBytes(dlg.Number), 0, pass, 0, 4);
                // Overlap returns the title of a user already holding these bytes, or an empty
                // string when none does.
                string match = new KeyFind().Overlap(pass, UserCollection);
                if (!StringEx.IsNullOrEmpty(match))
                {
                    // A match on the selected user's own title is allowed, so the same password
                    // can be entered again for that user.
                    if (!match.Equals(SelectedUser.TitleInd))
                    {
                        Application.Current?.Dispatcher.Invoke(DispatcherPriority.Background, new ThreadStart
                        (
                            () =>
                            {
                                // The duplicate message is shown on the UI dispatcher, and the key
                                // is left unchanged.
                                new DialogMessage("Такой пароль уже существует у пользователя " + match + ". Выберите другой").ShowDialog();
                            }
                        ));
                        return;
                    }
                }
                byte[] rev = (byte[])pass.Clone();       // Little-Endian
                Array.Reverse(rev, 0, rev.Length);
                // On a little-endian platform, Number 0x1234 fills pass with 34 12 00 00 00 00,
                // which reverses to 00 00 00 00 12 34 and is stored as "000000001234".
                SelectedUser.Key = BitConverter.ToString(rev).Replace("-", "");
            }
        }




        void OpenThresholds()
        {
            // Uses the selected loop; with none, nothing opens, and loop types other than guard,
            // techno and fire also open nothing.
            if (selectedSh == null) return;

            switch ((LoopType)selectedSh.ShTypeInd)
            {
                case LoopType.LoopGuard:
                case LoopType.LoopTechno:
                    (List<string> names, List<string> values) = GetGuardDoubleThresholds();
                    // Guard and techno thresholds are only displayed; the dialog result is not
                    // written back.
                    new OpenWindow<Thresholds>().ShowDialog(names, values);
                    break;
                case LoopType.LoopFire:
                    (List<string> ls_names, List<string> ls_values) = GetFireThresholds();
                    Thresholds dlg = new Thresholds(ls_names, ls_values);
                    bool? result = dlg.ShowDialog();
                    if (result == true)
                    {
                        // Записываем в интерфейс
                        if (selectedSh.ThrL != dlg.ThrL) selectedSh.ThrL = dlg.ThrL;
                        if (selectedSh.ThrH != dlg.ThrH) selectedSh.ThrH = dlg.ThrH;
                    }
                    break;
            }
        }

        private (List<string>, List<string>) GetFireThresholds()
        {
            // Получаем значения порогов
            new ShSync(null).Put(SelectedSh);

            // thresh holds ThrL then ThrH, read only after the Put call on the selected loop has
            // run.
            List<string> thresh = new List<string>() { selectedSh.ThrL, selectedSh.ThrH };
            List<string> ls_names = new List<string>();
            // Each fire pre-type adds three labels against the two thresholds; a pre-type matching
            // no case returns an empty name list with the two values.
            switch ((LoopPreTypeFire)selectedSh.ShPreTypeInd)
            {
                case LoopPreTypeFire.LoopFireHeat2Th:
                    ls_names.Add("Норма");
                    ls_names.Add("Внимание");
                    ls_names.Add("Пожар");
                    break;
                case LoopPreTypeFire.LoopFireHeat1Th:
                    ls_names.Add("-");
                    ls_names.Add("Норма");
                    ls_names.Add("Внимание");
                    break;
                case LoopPreTypeFire.LoopFireSmoke1Th:
                    ls_names.Add("-");
                    ls_names.Add("Внимание");
                    ls_names.Add("Норма");
                    break;
                case LoopPreTypeFire.LoopFireSmoke2Th:
                    ls_names.Add("Пожар");
                    ls_names.Add("Внимание");
                    ls_names.Add("Норма");
                    break;
                case LoopPreTypeFire.LoopFireSmokeHeat1Th:
                    ls_names.Add("Внимание, дым");
                    ls_names.Add("Норма");
                    ls_names.Add("Внимание, огонь");
                    break;
                case LoopPreTypeFire.LoopFireManual:
                    ls_names.Add("-");
                    ls_names.Add("Пожар");
                    ls_names.Add("Норма");
                    break;
            }

            return (ls_names, thresh);
        }

        #endregion
    }
}
