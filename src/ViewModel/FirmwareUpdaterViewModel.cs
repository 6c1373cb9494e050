/*
 * Backs the firmware update window. It reads the device's hardware and software versions and
 * checks a local .bsk file against them. It then either sends that file to the device block by
 * block or gives the device a web URL as its target, and asks the device to verify and install the
 * stored file. Each device exchange runs on a worker task through the Protocol instance, and
 * ResponseAnalyse then reads the reply held by the Configuration singleton, filling bound
 * properties as a side effect. Install and factory reset both end in a reboot, so their follow-up
 * steps hang on the Tract singleton's EventEndConnect and unhook themselves on the first call.
 */
using LibUsbDotNet.Main;
using Fiber.View;
using Fiber.Service;
using Fiber.Model;
using Fiber.ModelRaw;
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Microsoft.Win32;
using System.Xml.Serialization;
using System.Runtime.InteropServices;
using System.Text;

namespace Fiber.ViewModel
{
    /// <summary>
    /// Every bound value raises a change through INPC, and each command below is created on its
    /// first get and cached in its backing field.
    /// </summary>
    public class FirmwareUpdaterViewModel : INPC
    {
        // переменные
        Configuration Conf = Configuration.Instance();
        /// <summary>
        /// Connection singleton: the factory reset uses its CheckConnect and Connect, and the
        /// handlers that must run after a reboot are attached to its EventEndConnect.
        /// </summary>
        Tract Road = Tract.Instance();
        Authorization Auth = new Authorization();
        /// <summary>
        /// Every device request here goes through this instance. The constructor routes its
        /// Statusbar event into UpdateStatus, and its Polling and cancelAsync flags coordinate the
        /// upload, status polling and stop paths.
        /// </summary>
        Protocol proto = new Protocol();
        /// <summary>
        /// Backs ReadyToUpdate; it is set after a stored file passes the device CRC check and
        /// cleared when a new upload or web target starts.
        /// </summary>
        bool readyToUpdate = false;
        /// <summary>
        /// True only while UpdLocal is on its upload path; LoadingStatus returns at once while it
        /// is set, so status polling does not start during an upload.
        /// </summary>
        bool uploading = false;
        /// <summary>
        /// Device address passed as the first argument of every protocol call; it stays zero until
        /// something sets Module.
        /// </summary>
        byte module = 0;

        

        // команды
        private Command loadingStat;
        private Command openDialog;
        private Command stopDownload;
        private Command startUpd;
        private Command resetEeprom;
        private Command getCommonInf;
        private Command updateLocal;
        private Command updateWeb;
        /// <summary>
        /// Replaced on each polling round so LoadingStatus can cut the current wait short by
        /// cancelling it; null until the first round.
        /// </summary>
        private CancellationTokenSource cancellToken = null;

        public Command LoadingStat
        {
            get
            {
                // The command parameter is cast to bool?, so a null parameter reaches
                // LoadingStatus as null and leaves Refresh as it is.
                return loadingStat ?? (loadingStat = new Command((update) =>
                {
                    LoadingStatus((bool?)update);
                }, true));
            }
        }

        public Command OpenDialog
        {
            get
            {
                // Uses the parameterless overload; the bool result of OpenDlg is not used here.
                return openDialog ?? (openDialog = new Command(() =>
                {
                    OpenDlg();
                }, true));
            }
        }

        public Command StopDownload
        {
            get
            {
                // While proto.Polling is set this only raises a flag; otherwise the stop command
                // is sent at once, see StopDownloadFirmware.
                return stopDownload ?? (stopDownload = new Command((obj) =>
                {
                    StopDownloadFirmware();
                }, true));
            }
        }        

        public Command StartUpd
        {
            get
            {
                // Starts the install without a configuration reset afterwards; only UpdLocal
                // passes true.
                return startUpd ?? (startUpd = new Command((obj) =>
                {
                    StartUpdateFirmware();
                }, true));
            }
        }

        public Command ResetEeprom
        {
            get
            {
                // Asks for confirmation inside ResetEepromData before anything is sent.
                return resetEeprom ?? (resetEeprom = new Command((obj) =>
                {
                    ResetEepromData();
                }, true));
            }
        }

        public Command GetCommonInf
        {
            get
            {
                // Same read sequence that runs when the window opens.
                return getCommonInf ?? (getCommonInf = new Command((obj) =>
                {
                    CommonInf();
                }, true));
            }
        }

        public Command UpdateLocal
        {
            get
            {
                // Opens the file dialog first when FilePathLocal does not name an existing file.
                return updateLocal ?? (updateLocal = new Command((obj) =>
                {
                    UpdLocal();
                }, true));
            }
        }

        public Command UpdateWeb
        {
            get
            {
                // Only sets the web target; the download is then followed by the polling command.
                return updateWeb ?? (updateWeb = new Command((obj) =>
                {
                    UpdWeb();
                }, true));
            }
        }

        /// <summary>
        /// 0 selects the file source and 1 the web source; see IndSrcForGettingFrimware.
        /// </summary>
        int indSrcForGettingFrimware = 0;
        /// <summary>
        /// Starts as the file-source control to match the initial index 0.
        /// </summary>
        object firmwareWorkspace = new FromFileControl();
        /// <summary>
        /// Backs ProgressbarFile; holds a percent computed per sent block.
        /// </summary>
        int progressbarFile = 0;

        // Конструктор
        public FirmwareUpdaterViewModel()
        {
            
            // Only OP4Gsm is limited to the GPRS interface; OP4GsmEth and every other type offer
            // Ethernet and GPRS, in that order.
            switch (CurrentDevice.CurDev)
            {
                case DeviceType.OP4Gsm:
                    IfaceItems = EnumHelper.StringsFromEnumPick<InterfaceType>(InterfaceType.GPRSInterface);
                    break;
                case DeviceType.OP4GsmEth:
                    IfaceItems = EnumHelper.StringsFromEnumPick<InterfaceType>(InterfaceType.EthernetInterface, InterfaceType.GPRSInterface);
                    break;
                default:
                    IfaceItems = EnumHelper.StringsFromEnumPick<InterfaceType>(InterfaceType.EthernetInterface, InterfaceType.GPRSInterface);
                    break;
            }
            // Selects the first offered interface: GPRS for OP4Gsm, Ethernet otherwise.
            IfaceItem = ifaceItems[0];

            // Protocol status messages go through the same filter as the local ones.
            proto.Statusbar += UpdateStatus;
        }

        /// Статус сообщений ///
        void UpdateStatus(string param)
        {
            // Three routine progress messages ("wait", "done", "command executed successfully")
            // are dropped so they do not overwrite a more useful line; any other text replaces
            // Statusbar.
            switch (param)
            {
                case "Ждите":
                    return;
                case "Выполнено":
                    return;
                case "Команда выполнена успешно: ":
                    return;
                default:
                    Statusbar = param;
                    break;
            }
        }

        /// При открытии окна ///
        public void WindowLoaded()
        {
            // Versions and stored-file data are refreshed each time the window opens.
            CommonInf();
        }

        /// Чтение версий прибора и сведений о загруженном файле ///
        async void CommonInf()
        {
            // Nothing is sent with no channel or a failed connection check, and the shown versions
            // stay as they were.
            if (CurrentDevice.CurCon == ConnectType.NoConnect) return;
            if (!proto.CheckConnect(false)) return;
            // The reads run in a fixed order: hardware version, software version, then stored-file
            // properties. ResponseAnalyse fills HardVerDev and SoftVerDev from the first two, and
            // CheckFile, OpenDlg and FilePathWeb depend on them.
            bool success1 = await Task.Factory.StartNew(() => proto.FirmwareReadCurVer(Module, CUpdateInfoType.ud_i_dev_h_vers_rd));
            // A failed exchange stops the chain, so the later values are not read.
            if (success1 == true) ResponseAnalyse();
            else return;
            bool success2 = await Task.Factory.StartNew(() => proto.FirmwareReadCurVer(Module, CUpdateInfoType.ud_i_dev_s_vers_rd));
            if (success2 == true) ResponseAnalyse();
            else return;
            bool success3 = await Task.Factory.StartNew(() => proto.FirmwareReadCurVer(Module, CUpdateInfoType.ud_i_boot_properties_rd));
            // ReadyToUpdate follows whether the properties reply decoded without error; it is left
            // unchanged when the exchange itself fails.
            if (success3 == true) ReadyToUpdate = ResponseAnalyse();
        }

        /// Cостояние дисконнектов ///
        async void LoadingStatus(bool? lostFocus)
        {
            // Losing focus always turns polling off; otherwise the current Refresh value decides.
            if (lostFocus == true) Refresh = false;
            // During a local upload the polling state is left untouched.
            if (uploading) return;
            proto.Polling = Refresh;
            // Turning polling off also cancels the pending delay, so a running loop wakes up, sees
            // Polling false and exits.
            if (proto.Polling == false) { cancellToken?.Cancel(); }
            // One status query is made per PollingInterval while Polling stays true.
            while (proto.Polling == true)
            {
                // Asks the device for the boot-load state; the fields read below come from
                // Conf.frmUpdState.
                bool success = await Task.Factory.StartNew(() => proto.FirmwareControlUpdate(Module, CUpdateControlType.ud_c_get_stat_boot_load));
                if (success == true)
                {
                    // Polling is checked again because it may have been switched off while the
                    // request was on the worker task.
                    if (proto.Polling == true && ResponseAnalyse() == true)
                    {
                        // Integer percent, e.g. 512 of 2048 bytes gives 25%. When the total is
                        // zero only the raw byte count is shown, with no percent sign.
                        if (Conf.frmUpdState.bytesTotal != 0)
                            PercentGetting = (Conf.frmUpdState.bytesDownload * 100 / Conf.frmUpdState.bytesTotal).ToString() + "%";
                        else PercentGetting = (Conf.frmUpdState.bytesDownload).ToString();
                        StatusGetting = EnumHelper.Description(Conf.frmUpdState.status);
                        SoftVerStore = Aux.ParseSoftVersion(Conf.frmUpdState.softwareVersion);
                        // The name is a fixed-size byte field, so its trailing NUL padding is
                        // trimmed.
                        PathAndName = Encoding.Default.GetString(Conf.frmUpdState.filename).Trim('\0');

                        // Complete stops polling and verifies the stored file, in progress keeps
                        // polling, and any other status stops polling as an interrupted load.
                        switch (Conf.frmUpdState.status)
                        {
                            case FirmwareLoadStatus.UPDSVC_RC__DOWNLOAD_COMPLETE:
                                proto.Polling = false;
                                Refresh = false;
                                // The CRC check runs on the device; only when it passes is the
                                // properties read made and the update unlocked.
                                bool success1 = await Task.Factory.StartNew(() => proto.FirmwareControlUpdate(Module, CUpdateControlType.ud_c_boot_crc_check));
                                if (success1 == true)
                                {
                                    if (ResponseAnalyse() == true)
                                    {
                                        bool success2 = await Task.Factory.StartNew(() => proto.FirmwareReadCurVer(Module, CUpdateInfoType.ud_i_boot_properties_rd));
                                        if (success2 == true)
                                        {
                                            if (ResponseAnalyse() == true)
                                            {
                                                StatusStore = "Файл загружен. Можно обновить.";
                                            }
                                        }
                                        // Set after a passed CRC check even if the properties read
                                        // fails, so the install can still be started.
                                        ReadyToUpdate = true;
                                        UpdateStatus("Файл с ПО успешно сохранен в прибор.");
                                    }
                                    else
                                    {
                                        StatusStore = "Файл не готов к обновлению.";
                                    }
                                }
                                break;
                            case FirmwareLoadStatus.UPDSVC_RC__IN_PROGRESS:
                                StatusStore = "Файл с ПО загружается.";
                                break;
                            default:
                                StatusStore = "Файл не загружен.";
                                UpdateStatus("Загрузка файла прервана.");
                                proto.Polling = false;
                                Refresh = false;
                                break;
                        }
                        // A new source is made each round because a cancelled source cannot be
                        // reset.
                        cancellToken = new CancellationTokenSource();
                        // Cancellation is the normal way out of the wait and is not logged; other
                        // errors are logged and the loop goes on.
                        try { await TaskEx.Delay(Const.PollingInterval, cancellToken.Token); }
                        catch (Exception ex) { if (!(ex is OperationCanceledException)) Log.Err(ex); }
                    }
                }
                else { proto.Polling = false; Refresh = false; }
            }
        }

        /// Выбрать файл в ПК ///
        bool OpenDlg()
        {
            // Offers .bsk files first with an all-files fallback; only a single existing file can
            // be picked.
            OpenFileDialog dialog = new OpenFileDialog
            {
                Filter = "Файл настроек (*.bsk)|*.bsk|Все файлы (*.*)|*.*",
                CheckFileExists = true,
                Multiselect = false
            };

            try
            {
                // Opens in the subfolder named by the hardware version with dots turned to
                // underscores, e.g. 1.2 gives 1_2. While the version is unread, the base firmware
                // folder is used.
                if (HardVerDev_ != "") dialog.InitialDirectory = Aux.GetFirmwareFolder() + HardVerDev_;
                else dialog.InitialDirectory = Aux.GetFirmwareFolder();

                // Falls back to the temporary firmware folder when the chosen folder does not
                // exist.
                if (!Directory.Exists(dialog.InitialDirectory))
                {
                    dialog.InitialDirectory = Aux.GetTempFirmwareFolder();
                }
            }
            catch (Exception ex)
            {
                // Folder lookup errors are only logged; the dialog still opens with whatever
                // directory was set.
                Log.Err(ex);
            }

            // Returns true only when a file was picked, and that path becomes FilePathLocal for
            // UpdLocal.
            if (dialog.ShowDialog() == true)
            {
                UpdateStatus("Файл выбран");
                FilePathLocal = dialog.FileName;
                return true;
            }
            else
                return false;
        }

        /// сброс настроек конфигуратора ///
        async void ResetEepromData()
        {
            // The user must confirm before the command is sent, since the device restores its
            // factory configuration and reboots.
            DialogMessage dialog = new DialogMessage("Внимание", "Будет восстановлена заводская конфигурация. Прибор будет перезагружен. Продолжить?");
            if (dialog.ShowDialog() == true)
            {
                // A factory reset is refused over a remote web connection.
                if (CurrentDevice.CurCon == ConnectType.Web)
                {
                    new DialogMessage("Нельзя производить сброс настроек при удаленном подключении").ShowDialog();
                    return;
                }
                // With no live connection, the channel is switched to USB and saved as the last
                // channel. The code then connects and waits one second before sending the reset
                // command.
                if (Road.CheckConnect() == false) { CurrentDevice.CurCon = ConnectType.USB; Properties.Settings.Default.LastChannel = (int)ConnectType.USB; Properties.Settings.Default.Save(); Road.Connect(); await TaskEx.Delay(1000); }
                bool result = await Task.Factory.StartNew(() => proto.FirmwareControlUpdate(Module, CUpdateControlType.ud_c_init_dev));
                if (result == true)
                {
                    UpdateStatus("Идет процесс восстановления конфигурации...");
                    // The reboot ends the connection, so the completion message waits for
                    // EventEndConnect.
                    Road.EventEndConnect += ResetAfterClearEeprom;
                }
            }
        }
        void ResetAfterClearEeprom(bool result, string msg)
        {
            // Unsubscribes first so the handler runs once per reset; the result and msg arguments
            // are not looked at.
            Road.EventEndConnect -= ResetAfterClearEeprom;
            UpdateStatus("Восстановлена заводская конфигурация");
            new DialogMessage("Восстановлена заводская конфигурация.").ShowDialog();
        }

        /// Проверка файла на совместимость ///
        bool? CheckFile(byte[] data)
        {
            // 1032 bytes is the size decoded as the first page; shorter files are rejected with
            // null.
            if (data.Length < 1032)
            {
                new DialogMessage("Неправильная длина файла").ShowDialog();
                UpdateStatus("Неправильная длина файла");
                return null;
            }

            #region Первая страница          

            // Чтение переменных на первой странице
            BskFirstPage BskHeader;
            try
            {
                byte[] header = data.Take(1032).ToArray();

                // Only the first 1032 bytes are decoded as the header; any decoding error falls to
                // the catch and returns null.
                BskHeader = Serializer.FromRaw<BskFirstPage>(header);
                // VersionsList holds the hardware list followed by the software list, e.g. lengths
                // 2 and 3 use entries 0–1 for hardware and 2–4 for software.
                ushort[] hard = BskHeader.VersionsList.Take(BskHeader.HardListLength).ToArray();
                ushort[] soft = BskHeader.VersionsList.Skip(hard.Length).Take(BskHeader.SoftListLength).ToArray();

                // Packs the device's hardware version into one value. The low 16 bits are compared
                // with device_type, bits 24–31 with group_device, and bits 16–23 are searched in
                // the hardware list. For 0x0A030005 that is group 0x0A, list entry 0x03 and type
                // 0x0005.
                uint hardVerDev = Aux.PackHardVersion(HardVerDev);
                bool goodHard = false;
                // The file must match both device type and group before its hardware list is
                // searched at all.
                if (BskHeader.HardwareVersion.device_type == (hardVerDev & 0xFFFF) &&
                    BskHeader.HardwareVersion.group_device == ((hardVerDev >> 24) & 0xFF))
                {
                    foreach (short item in hard)
                    {
                        if (item == ((hardVerDev >> 16) & 0xFF))
                        {
                            goodHard = true;
                            break;
                        }
                    }
                }
                // A packed value of zero lets the user continue without the hardware check; any
                // other mismatch aborts with null.
                if (goodHard == false)
                {
                    if (hardVerDev == 0) // в приборе нет версии
                    {
                        DialogMessage dialog = new DialogMessage("Внимание", "Текущая аппаратная версия не считана. Невозможно проверить совместимость. Начать загрузку ?");
                        if (dialog.ShowDialog() == false) return null;
                    }
                    else
                    {
                        new DialogMessage("Несовместимая аппаратная версия").ShowDialog();
                        return null;
                    }
                }

                // крутим версии
                ushort softVerDev = Aux.PackSoftVersion(SoftVerDev);
                // Tells whether the device's current software version is in the file's software
                // list. False makes UpdLocal ask for a configuration reset after the update.
                bool goodSoft = false;
                foreach (short item in soft)
                {
                    if (item == softVerDev)
                    {
                        goodSoft = true;
                        break;
                    }
                }
                // тот же софт 
                if (BskHeader.SoftwareVersion == softVerDev)
                {
                    // A file with the device's own version can be reinstalled after confirmation
                    // and then counts as compatible; declining returns null.
                    DialogMessage dialog = new DialogMessage("Совпадение версии", "Данная версия ПО уже установлена. Продолжить?");
                    if (dialog.ShowDialog() == true) return true;
                    else return null;
                }
                return goodSoft;
            }
            catch (Exception ex)
            {
                // Any decoding or packing error is logged and aborts with null.
                Log.Err(ex);
                new DialogMessage("Ошибка проверки файла на совместимость").ShowDialog();
                return null;
            }
            #endregion
        }

        /// <summary>
        /// Sends the local file to the device, has it checked and hands over to
        /// StartUpdateFirmware. It is the only caller that can request a configuration reset after
        /// the install.
        /// </summary>
        async void UpdLocal()
        {
            // Refused while proto.Polling is set, which both status polling and a running upload
            // do.
            if (proto.Polling) return;
            // With no existing file, the dialog is shown; cancelling it ends here.
            if (!File.Exists(FilePathLocal))
            {
                if (!OpenDlg()) return;
            }
            byte[] file = File.ReadAllBytes(FilePathLocal);
            bool updateResetEeprom = false;
            DialogMessage dialog;

            bool? check = CheckFile(file);
            if (check != null /*null это результат отказа пользователя*/)
            {
                // False means the hardware matches but the device's software is not in the file's
                // list. The user must accept a reset after the update, or nothing is uploaded.
                if (check == false)
                {
                    dialog = new DialogMessage("Внимание", "После обновления необходимо будет сбросить конфигурацию. Продолжить?");
                    if (dialog.ShowDialog() == true) updateResetEeprom = true;
                    else return;
                }

                UpdateStatus("Загрузка файла обновления...");
                // Polling marks the channel busy for UpdLocal, UpdWeb and the stop command;
                // uploading keeps LoadingStatus from starting.
                proto.Polling = true;
                uploading = true;
                // сделали чтобы перед загрузкой нормально отработал ответ на широковещ запросы
                bool success0 = await Task.Factory.StartNew(() => proto.FirmwareReadCurVer(Module, CUpdateInfoType.ud_i_dev_h_vers_rd));
                if (success0 == true) ResponseAnalyse();
                bool success01 = await Task.Factory.StartNew(() => proto.FirmwareReadCurVer(Module, CUpdateInfoType.ud_i_dev_s_vers_rd));
                if (success01 == true) ResponseAnalyse();

                // The shown stored-file data is cleared because it is about to be replaced.
                StatusStore = "Файл с ПО загружается.";
                SoftVerStore = "";
                PathAndName = "";
                ReadyToUpdate = false;

                // The device takes a 64-byte name field: longer names are cut, shorter ones are
                // padded with zero bytes.
                byte[] filename = new byte[64];
                byte[] nameBytes = Encoding.Default.GetBytes(Path.GetFileName(FilePathLocal));
                Array.Copy(nameBytes, filename, Math.Min(nameBytes.Length, filename.Length));
                bool cancel = false;

                // The target name is set first; if that exchange fails, no block is sent and the
                // cancel path runs.
                bool success1 = await Task.Factory.StartNew(() => proto.FirmwareSetLocalTarget(Module, filename));
                if (success1 == true)
                {
                    // Any running boot load is stopped before the first block is written.
                    bool success2 = await Task.Factory.StartNew(() => proto.FirmwareControlUpdate(Module, CUpdateControlType.ud_c_stop_boot_load));

                    ushort page = 0;
                    // The file is sent in 1032-byte blocks (1024+8), and the last block may be
                    // shorter. E.g. a 2100-byte file gives blocks at 0, 1032 and 2064, the last
                    // holding 36 bytes.
                    for (int cur = 0; cur < file.Length; cur += 1024+8)
                    {

                        // Set by StopDownloadFirmware and checked before each block, so the block
                        // in flight completes first.
                        if (proto.cancelAsync)
                        {
                            UpdateStatus("Загрузка файла прервана!");
                            cancel = true;
                            break;
                        }

                        byte[] p = file.Skip(cur).Take(1024+8).ToArray();

                        // page++ runs inside the lambda, but each block is awaited before the
                        // next, so pages go out as 0, 1, 2 in order.
                        bool success3 = await Task.Factory.StartNew(() => proto.FirmwareWriteBlock(Module, page++, p));
                        if (success3 == false)
                        {
                            UpdateStatus("Загрузка файла прервана!");
                            cancel = true;
                            break;
                        }
                        // An error reported by the device also ends the upload and takes the
                        // cancel path.
                        if (ResponseAnalyse() == false) { cancel = true; break; }
                        // Progress uses the start offset of the block just sent; for 2100 bytes it
                        // shows 0, 49 and 98.
                        ProgressbarFile = cur * 100 / file.Length;
                    }
                }
                else cancel = true;

                // On any abort the stop command is sent and the store status shows the file as not
                // loaded.
                if (cancel)
                {
                    bool success4 = await Task.Factory.StartNew(() => proto.FirmwareControlUpdate(Module, CUpdateControlType.ud_c_stop_boot_load));
                    StatusStore = "Файл не загружен.";
                }
                else
                {
                    UpdateStatus("Файл с ПО успешно загружен в конфигуратор.");
                    // Same verify order as the web download: CRC check, then properties read, then
                    // install.
                    bool success5 = await Task.Factory.StartNew(() => proto.FirmwareControlUpdate(Module, CUpdateControlType.ud_c_boot_crc_check));
                    if (success5 == true)
                    {
                        if (ResponseAnalyse() == true)
                        {
                            bool success6 = await Task.Factory.StartNew(() => proto.FirmwareReadCurVer(Module, CUpdateInfoType.ud_i_boot_properties_rd));
                            if (success6 == true)
                            {
                                if (ResponseAnalyse() == true)
                                {
                                    StatusStore = "Файл загружен. Можно обновить.";
                                    // Goes straight to the install confirmation, passing the reset
                                    // choice made after CheckFile.
                                    StartUpdateFirmware(updateResetEeprom);
                                }
                            }
                            ReadyToUpdate = true;
                            UpdateStatus("Файл с ПО успешно сохранен в прибор.");
                        }
                        else
                        {
                            StatusStore = "Файл не готов к обновлению.";
                        }
                    }
                    
                }
                // Both flags are cleared when the upload path ends, freeing the channel for
                // polling and web targets.
                proto.Polling = false;
                uploading = false;
            }
        }

        /// анализ ответа для обновления ///
        bool ResponseAnalyse()
        {
            // The high nibble of group_typepack selects how the reply is read: 2 leads to the
            // error-code check, 1 to decoding by group. E.g. 0x21 takes the error branch.
            if ((Conf.Header.group_typepack >> 4) == 2)
            {
                // Only no error, or the update-specific error with an ok sub-code, passes; every
                // other code returns false.
                switch ((ControlProtoError)(Conf.RespErrorCode.error))
                {
                    case ControlProtoError.c_no_error:
                        break;
                    case ControlProtoError.c_err_specif_update:
                        switch ((ErrorUpdateSpecifics)(Conf.RespErrorCode.error_specifics))
                        {
                            case ErrorUpdateSpecifics.ok:
                                break;
                            case ErrorUpdateSpecifics.incorrect_file_length:
                                return false;
                            case ErrorUpdateSpecifics.file_io_error:
                                return false;
                            default:
                                // Unlisted sub-codes put their description in the status line; the
                                // two listed ones return false without a message.
                                UpdateStatus(Fiber.Service.EnumHelper.Description((ErrorUpdateSpecifics)(Conf.RespErrorCode.error_specifics)));
                                return false;
                        }
                        break;
                    default:
                        return false;
                }
            }
            if ((Conf.Header.group_typepack >> 4) == 1)
            {
                switch ((ControlGroups)(Conf.Header.group_typepack & 0X0F))
                {
                    case ControlGroups.update_gr:
                        // The command kind is taken from command shifted right by six bits.
                        switch ((CUpdateComm)(Conf.Header.command >> 6))
                        {
                            case CUpdateComm.cmd_update_info_rd:
                                switch ((CUpdateInfoType)(Conf.Header.type_param))
                                {
                                    case CUpdateInfoType.ud_i_dev_h_vers_rd:
                                        // The first four bytes of Conf.data are read as the packed
                                        // hardware version. A short buffer or a parse error shows
                                        // a message and fails the analysis.
                                        try { HardVerDev = Aux.ParseHardVersion((BitConverter.ToUInt32(Conf.data, 0))); }
                                        catch (Exception ex) { Log.Err(ex); new DialogMessage("Ошибка чтения аппаратной версии").ShowDialog(); UpdateStatus("Ошибка чтения аппаратной версии"); return false; }
                                        break;
                                    case CUpdateInfoType.ud_i_dev_s_vers_rd:
                                        // The first two bytes of Conf.data are read as the packed
                                        // software version, with the same failure handling.
                                        try { SoftVerDev = Aux.ParseSoftVersion((BitConverter.ToUInt16(Conf.data, 0))); }
                                        catch (Exception ex) { Log.Err(ex); new DialogMessage("Ошибка чтения программной версии").ShowDialog(); UpdateStatus("Ошибка чтения программной версии"); return false; }
                                        break;
                                    case CUpdateInfoType.ud_i_boot_properties_rd:
                                        try
                                        {
                                            // The whole data buffer is decoded as the stored-file
                                            // properties, filling SoftVerStore and PathAndName.
                                            FwbskProperties p = Serializer.FromRaw<FwbskProperties>(Conf.data);
                                            SoftVerStore = Aux.ParseSoftVersion(p.swVersion);
                                            PathAndName = Encoding.Default.GetString(p.path).Trim('\0');
                                        }
                                        catch (Exception ex) { Log.Err(ex); new DialogMessage("Ошибка чтения информации о загруженном файле").ShowDialog(); UpdateStatus("Ошибка чтения информации о загруженном файле"); return false; }
                                        break;
                                }
                                break;
                            // Block-write and control replies need nothing beyond the error check
                            // above.
                            case CUpdateComm.cmd_update_block_wr:
                                break;
                            case CUpdateComm.cmd_update_control:
                                switch ((CUpdateControlType)(Conf.Header.type_param))
                                {
                                    case CUpdateControlType.ud_c_get_stat_boot_load:
                                        break;
                                    case CUpdateControlType.ud_c_boot_crc_check:
                                        break;
                                }
                                break;
                        }
                        break;
                }
            }               
            // Anything not rejected above counts as success, including groups, commands and types
            // with no case here.
            return true;
        }

        /// Запуск обновления прошивки ///
        async void StartUpdateFirmware(bool needResetEeprom = false)
        {
            // After confirmation, the CRC check is run again on the device before the install is
            // started.
            DialogMessage dialog = new DialogMessage("Обновление ПО", "Начать установку обновления в прибор?");
            if (dialog.ShowDialog() == true)
            {
                bool success1 = await Task.Factory.StartNew(() => proto.FirmwareControlUpdate(Module, CUpdateControlType.ud_c_boot_crc_check));
                if (success1 == true)
                    if (ResponseAnalyse() == true)
                    {
                        bool success2 = await Task.Factory.StartNew(() => proto.FirmwareControlUpdate(Module, CUpdateControlType.ud_c_start_update_dev));
                        if (success2 == true)
                        {
                            UpdateStatus("Идет процесс установки обновления ...");
                            new DialogMessage("Прибор будет перезагружен").ShowDialog();
                            // The device reboots, so the follow-up waits for EventEndConnect: a
                            // configuration reset when requested, otherwise the success message.
                            if (needResetEeprom) Road.EventEndConnect += ClearEepromArterReboot;
                            else Road.EventEndConnect += UpdateSuccess;
                        }
                        
                    }
                    else
                    {
                        // A failed check locks the install until ReadyToUpdate is set again.
                        StatusStore = "Файл не готов к обновлению.";
                        ReadyToUpdate = false;
                        new DialogMessage("Проверка файла завершилась неудачей!").ShowDialog();
                    }
            }
        }

        /// сообщение о успешном выполнении обновления
        async void UpdateSuccess(bool result, string msg)
        {
            // Unsubscribes first so it runs once, then waits six seconds after the connection ends
            // before reporting and raising UpdateIsSuccess.
            Road.EventEndConnect -= UpdateSuccess;
            await TaskEx.Delay(6000);
            UpdateStatus("Обновление успешно завершено. Сессия закрыта.");
            new DialogMessage("Обновление успешно завершено").ShowDialog();
            if (UpdateIsSuccess != null) UpdateIsSuccess(true, "Обновление успешно завершено");
        }

        /// сообщение о успешном выполнении обновления и запуск выполнения сброса конфигурации
        async void ClearEepromArterReboot(bool result, string msg)
        {
            // After the same six-second wait it starts the factory reset, which asks the user to
            // confirm again.
            Road.EventEndConnect -= ClearEepromArterReboot;
            await TaskEx.Delay(6000);
            ResetEepromData();
        }

        async void StopDownloadFirmware()
        {
            // While proto.Polling is set, only cancelAsync is raised; the UpdLocal block loop
            // checks it.
            if (proto.Polling)
            {
                proto.cancelAsync = true;
            }
            else
            {
                bool success2 = await Task.Factory.StartNew(() => proto.FirmwareControlUpdate(Module, CUpdateControlType.ud_c_stop_boot_load));
            }
        }

        /// смена источника для обновления ///
        /// <summary>
        /// Возможные значения для первого индекса массива:
        ///    0 - Источник обновления из файла
        ///    1 - Источник обновления из web
        /// </summary>
        public int IndSrcForGettingFrimware
        {
            get { return indSrcForGettingFrimware; }
            set
            {
                // The value is stored as given; only 0 and 1 swap the workspace control, and any
                // other value keeps the current one.
                indSrcForGettingFrimware = value;
                if (value == 0) FirmwareWorkspace = new FromFileControl();
                if (value == 1) FirmwareWorkspace = new FromServerControl();
                OnPropertyChanged("IndSrcForGettingFrimware");
            }
        }

        public object FirmwareWorkspace
        {
            get { return firmwareWorkspace; }
            set
            {
                firmwareWorkspace = value;
                OnPropertyChanged("FirmwareWorkspace");
            }
        }

        async void UpdWeb()
        {
            if (proto.Polling)
            {
                return;
            }
            // The domain and path buffers of the target are zeroed below before the host and path
            // bytes are copied in.
            FirmwareWebTarget target = new FirmwareWebTarget();
            Uri url;
            // FilePathWeb must parse as an absolute URI; a relative path stops here with a
            // message.
            if (!Uri.TryCreate(FilePathWeb, UriKind.Absolute, out url))
            {
                new DialogMessage("Путь введен некорректно").ShowDialog();
                UpdateStatus("Путь введен некорректно.");
                return;
            }
            string host = url.Host;
            // Uri gives the explicit port or the scheme's default one, which is cast to ushort.
            int port = url.Port;
            string protocol = url.Scheme;
            string path = url.LocalPath;
            Array.Clear(target.server.domain_name, 0, target.server.domain_name.Length);
            Encoding.Default.GetBytes(host).CopyTo(target.server.domain_name, 0);
            target.server.host_ip_port = (ushort)port;
            Array.Clear(target.path, 0, target.path.Length);
            Encoding.Default.GetBytes(path).CopyTo(target.path, 0);
            // The selected interface text is mapped back to its InterfaceType by description.
            target.ifaceType = EnumHelper.GetItemFromDescription<InterfaceType>(IfaceItem);
            target.updateProto = ProtoType.NoneProto;
            // The scheme is compared case-insensitively with each ProtoType description. If
            // several match, the last wins; with no match NoneProto stays and the call ends.
            foreach (var item in Enum.GetValues(typeof(ProtoType)))
            {
                string itemDescription = EnumHelper.Description((ProtoType)item);
                if (String.Compare(itemDescription, protocol, true) == 0) { target.updateProto = (ProtoType)item; }
            }
            if (target.updateProto == ProtoType.NoneProto)
            {
                new DialogMessage("Неправильный протокол. (используйте http, tftp)").ShowDialog();
                UpdateStatus("Неправильный протокол. (используйте http, tftp)");
                return;
            }

            // Progress of the download is then read through LoadingStatus; the stored-file data is
            // cleared here because it will be replaced.
            await Task.Factory.StartNew(() => proto.FirmwareSetWebTarget(Module, Serializer.ToRaw(target)));
            SoftVerStore = "";
            PathAndName = "";
            ReadyToUpdate = false;
                        
        }

        /// Статус загрузки
        public string StatusStore { get { return statusStore; } set { statusStore = value; OnPropertyChanged("StatusStore"); } }

        /// Строка статуса ///
        string statusbar;

        /// Путь к файлу на ПК ///
        string filePathLocal;

        /// <summary>
        /// коллекция Интерфейсов
        /// </summary>
        ObservableCollection<string> ifaceItems;

        /// <summary>
        /// выбранный интерфейс
        /// </summary>
        string ifaceItem;

        /// <summary>
        /// Статус
        /// </summary>
        string statusGetting;

        /// <summary>
        /// Процент загрузки
        /// </summary>
        string percentGetting;

        /// <summary>
        /// Backs Refresh. Together with the lostFocus parameter it decides whether LoadingStatus
        /// polls, and the loop clears it when the download ends or fails.
        /// </summary>
        bool refresh;

        #region Свойства
        public bool ReadyToUpdate { get { return readyToUpdate; } set { readyToUpdate = value; OnPropertyChanged("ReadyToUpdate"); } }
        /// <summary>
        /// адресс устройства
        /// </summary>
        public byte Module { get { return module; } set { module = value; OnPropertyChanged("Module"); } }
        /// <summary>
        /// Считанная версия софта
        /// </summary>
        public string SoftVerDev { get { return softVerDev; } set { softVerDev = value; OnPropertyChanged("SoftVerDev"); } }
        /// <summary>
        /// Dots become underscores, e.g. 1.2.3 gives 1_2_3; an unread version gives an empty
        /// string.
        /// </summary>
        public string SoftVerDev_ { get { return (softVerDev != null) ? softVerDev.Replace('.', '_') : ""; } }
        /// <summary>
        /// Считанная версия hardw
        /// </summary>
        public string HardVerDev { get { return hardVerDev; } set { hardVerDev = value; OnPropertyChanged("HardVerDev"); } }
        /// <summary>
        /// Same form for the hardware version; OpenDlg and FilePathWeb use it as the subfolder
        /// name, and it is empty while the version is unread.
        /// </summary>
        public string HardVerDev_ { get { return (hardVerDev != null) ? hardVerDev.Replace('.', '_') : ""; } }
        /// <summary>
        /// Путь и имя на приборе
        /// </summary>
        public string PathAndName { get { return pathAndName; } set { pathAndName = value; OnPropertyChanged("PathAndName"); } }
        /// <summary>
        /// Версия софта файла загрузки
        /// </summary>
        public string SoftVerStore { get { return softVerStore; } set { softVerStore = value; OnPropertyChanged("SoftVerStore"); } }

        string softVerDev, hardVerDev, pathAndName, softVerStore, statusStore;

        /// <summary>
        /// строка состояния загрузки файла
        /// </summary>
        public string Statusbar
        {
            get { return statusbar; }
            set { statusbar = value; OnPropertyChanged("Statusbar"); }
        }

        /// Путь к файлу на ПК
        public string FilePathLocal
        {
            get { return filePathLocal; }
            set { filePathLocal = value; OnPropertyChanged("FilePathLocal"); }
        }

        /// <summary>
        /// progress bar длы загрузки файла
        /// </summary>
        public int ProgressbarFile { get { return progressbarFile; } set { progressbarFile = value; OnPropertyChanged("ProgressbarFile"); } }

        /// <summary>
        /// Url для загрузки ПО
        /// </summary>
        public string FilePathWeb
        {
            get
            {
                // Joins the configured base URL, the hardware subfolder and firmware.bsk, adding a
                // slash only when the base lacks one. E.g. base srv/fw and version 2.1 give
                // srv/fw/2_1/firmware.bsk. The property has no setter, so UpdWeb always uses this
                // built path.
                if (Properties.Settings.Default.FirmwareUpdateUrl.Length > 0 &&
                    Properties.Settings.Default.FirmwareUpdateUrl[Properties.Settings.Default.FirmwareUpdateUrl.Length - 1] != '/')
                    return Properties.Settings.Default.FirmwareUpdateUrl + "/" + HardVerDev_ + "/firmware.bsk";
                else
                    return Properties.Settings.Default.FirmwareUpdateUrl + HardVerDev_ + "/firmware.bsk";
            }
        }

        /// <summary>
        /// коллекция Интерфейсов
        /// </summary>
        public ObservableCollection<string> IfaceItems
        {
            get { return ifaceItems; }
            set { ifaceItems = value; OnPropertyChanged("IfaceItems"); }
        }

        /// <summary>
        /// выбранный интерфейс
        /// </summary>
        public string IfaceItem
        {
            get { return ifaceItem; }
            set { ifaceItem = value; OnPropertyChanged("IfaceItem"); }
        }

        /// <summary>
        /// Статус
        /// </summary>
        public string StatusGetting
        {
            get { return statusGetting; }
            set { statusGetting = value; OnPropertyChanged("StatusGetting"); }
        }

        /// <summary>
        /// Процент загрузки
        /// </summary>
        public string PercentGetting
        {
            get { return percentGetting; }
            set { percentGetting = value; OnPropertyChanged("PercentGetting"); }
        }

        public bool Refresh
        {
            get { return refresh; } set { refresh = value; OnPropertyChanged("Refresh"); }
        }
        #endregion

        /// <summary> при обновлении файла с обновлением конфигурации /// </summary>
        public event Action<bool, String> UpdateIsSuccess;
    }
}
