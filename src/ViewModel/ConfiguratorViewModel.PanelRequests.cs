/*
 * Part of the configurator view model that turns user actions into device requests through proto.
 * The one-line wrappers pass the selected zone, output, user, virtual output or block to a
 * protocol call and return its bool success; the plain and Polling variants of a pair send the
 * same request. The async void routines run a protocol call on a worker task through
 * Task.Factory.StartNew. When that call returns true, they either show the busy frame and hand the
 * same call to PollingParser, or read Conf.data as the response. rnd is a shared request tag: the
 * Wi-Fi routines draw a new one, and the Astra-M wrappers send whatever value it holds at that
 * moment.
 */
using System;
using System.Linq;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Xceed.Wpf.Toolkit;
using ToastNotifications.Position;
using Microsoft.Win32;
using Fiber.Model;
using Fiber.ModelRaw;
using Fiber.Properties;
using Fiber.Service;
using Fiber.View;
using static Fiber.Model.Spy;

namespace Fiber.ViewModel
{
    public partial class ConfiguratorViewModel : INPC
    {
        #region Комманды

        /// <summary>
        /// Each zone command sends the selected zone's partition index and its index within that
        /// partition, both cast to byte.
        /// </summary>
        bool ReadZoneState() => proto.RulingZone(ControlCommandZone.zcGetZoneState, (byte)SelectedZone.ZonePartIndex, (byte)SelectedZone.ZoneIndexInPart);

        bool ReadLoopZoneState() => proto.RulingZone(ControlCommandZone.zcGetLoopZoneState, (byte)SelectedZone.ZonePartIndex, (byte)SelectedZone.ZoneIndexInPart);

        bool ExcludeZone() => proto.RulingZone(ControlCommandZone.zcExcludeZone, (byte)SelectedZone.ZonePartIndex, (byte)SelectedZone.ZoneIndexInPart);

        bool IncludeZone() => proto.RulingZone(ControlCommandZone.zcIcludeZone, (byte)SelectedZone.ZonePartIndex, (byte)SelectedZone.ZoneIndexInPart);

        bool CancelZoneAlert() => proto.RulingZone(ControlCommandZone.zcCancelZoneAlert, (byte)SelectedZone.ZonePartIndex, (byte)SelectedZone.ZoneIndexInPart);

        bool ClearPartitionAlarms() => proto.RulingPart(ControlCommandPart.pcClearAllPartitionAlarms, 0, 0);

        /// <summary>
        /// The sheet number is the current virtual output's RealIndex in the Out block;
        /// WriteVirtualOutPolling below sends exactly the same write.
        /// </summary>
        bool WriteVirtualOut() => proto.WriteCurrentSheet(Blocks.Out, (byte)CurrentVirtualPart.CurrentVirtualOut.RealIndex);

        bool WriteVirtualOutPolling() => proto.WriteCurrentSheet(Blocks.Out, (byte)CurrentVirtualPart.CurrentVirtualOut.RealIndex);

        bool TestOut() => proto.RulingOut(ControlCommandOutput.ocOnTestOutput, (byte)SelectedOut.OutPartIndex, (byte)SelectedOut.OutIndexInPart);

        bool ReadOutState() => proto.RulingOut(ControlCommandOutput.ocGetOutputState, (byte)SelectedOut.OutPartIndex, (byte)SelectedOut.OutIndexInPart);

        /// <summary>
        /// The Astra-M wrappers reuse the current rnd and do not draw a new one, so they carry the
        /// tag from the last Wi-Fi request or from code elsewhere.
        /// </summary>
        bool GetNetParam() => proto.WrlsCommandAstraM(CommandAstraM.get_net_param, rnd, 0, 0);

        bool GetNetParamPolling() => proto.WrlsCommandAstraM(CommandAstraM.get_net_param, rnd, 0, 0);

        bool SaveNetConfig() => proto.WrlsCommandAstraM(CommandAstraM.save_net_config, rnd, 0, 0);

        bool SaveNetConfigPolling() => proto.WrlsCommandAstraM(CommandAstraM.save_net_config, rnd, 0, 0);

        bool ApplyNetConfig() => proto.WrlsCommandAstraM(CommandAstraM.apply_net_config, rnd, 0, 0);

        bool ApplyNetConfigPolling() => proto.WrlsCommandAstraM(CommandAstraM.apply_net_config, rnd, 0, 0);

        /// <summary>
        /// WrlsRelayToAdd goes as the third argument, cast to byte; the last argument stays 0.
        /// </summary>
        bool RegisterSensor() => proto.WrlsCommandAstraM(CommandAstraM.register_sensor, rnd, (byte)WrlsRelayToAdd, 0);

        bool RegisterSensorPolling() => proto.WrlsCommandAstraM(CommandAstraM.register_sensor, rnd, (byte)WrlsRelayToAdd, 0);

        /// <summary>
        /// Compares against the sensor type stored in Conf.RegSensResAstraM, the last registration
        /// response parsed into Conf.
        /// </summary>
        bool IsRegisteredSensorType(int sensorType) => sensorType == Conf.RegSensResAstraM.sensor_type;

        /// <summary>
        /// User IDs start at 1 while sheet indexes start at 0, so user 1 is written to sheet 0.
        /// </summary>
        bool WriteSelectedUser() => proto.WriteCurrentSheet(Blocks.Users, (byte)(SelectedUser.ID - 1));

        bool CancelRegistration() => proto.WrlsCommandAstraM(CommandAstraM.cancel_registration, rnd, 0, 0);

        bool CancelRegistrationPolling() => proto.WrlsCommandAstraM(CommandAstraM.cancel_registration, rnd, 0, 0);

        bool RemoveAllSensors() => proto.WrlsCommandAstraM(CommandAstraM.remove_all_sensor, rnd, 0, 0);

        bool RemoveAllSensorsPolling() => proto.WrlsCommandAstraM(CommandAstraM.remove_all_sensor, rnd, 0, 0);

        /// <summary>
        /// Always reads sheet 0 of the selected block, unlike ReadSelectedSheet, which looks the
        /// sheet up.
        /// </summary>
        bool ReadSelectedBlock() => proto.ReadCurrentSheet(SelectedBlock.BlockValue, 0);

        void ShowReplaceSuccess()
        {
            ShowMsg("Замена датчика выполнена успешно!", NotifierType.Success);
        }

        void ShowReplaceFailure()
        {
            ShowMsg("Замена датчика не удалась. Датчик удален из конфигурации!", NotifierType.Warning);
        }

        static bool IsShBlock(StorageItem item) => item.block == Blocks.Sh;

        static bool IsMsBlock(StorageItem item) => item.block == Blocks.MS;

        static void ShowTimeoutDialog() => new DialogMessage("Истекло время ожидания").ShowDialog();

        #endregion

        #region Полинг

        #region Wi-Fi

        /// <summary>
        /// Runs only while no polling is active. Polling is read again right after being set, so if
        /// the setter leaves it false, any pending delay is cancelled and the method stops.
        /// Otherwise WifiState starts at the start text and is refreshed after each answer.
        /// </summary>
        async void PollWiFiConnection()
        {
            //отдельный полинг
            
            if (!proto.Polling)
            {
                byte nmb = 0;
                // Rand.Next(1, 255) yields 1 to 254, so the tag is never 0 or 255.
                rnd = (byte)Rand.Next(1, 255);
                proto.Polling = true;
                if (!proto.Polling)
                {
                    if (cancellToken != null) cancellToken.Cancel();
                    return;
                }
                repeatPolling = true;

                WiFi.WifiState = "Старт";
                // cnt-- > 0 starting at 30 allows at most 30 status requests, with a
                // PollingInterval wait after each one.
                int cnt = 30;
                while (proto.Polling && cnt-- > 0)
                {
                    var rd = await Task.Factory.StartNew(() => proto.WifiCommand(CommandWifi.wifi_p_get_stat_wifi_modul, rnd, nmb));
                    if (rd)
                    {
                        // The first response byte is read as a WifiStates value, and its
                        // description text has %ssid% replaced by the current SSID.
                        var wifiState = EnumHelper.Description((WifiStates)Conf.data[0]);
                        WiFi.WifiState = wifiState.Replace("%ssid%", WiFi.WifiSsid);
                        // Connected and inactive are the only states that stop the loop early;
                        // any other state keeps polling until the count runs out or Polling is
                        // cleared.
                        if (Conf.data[0] == (byte)WifiStates.ESP_STA_CONNECT_STATE_CONNECTED)
                        {
                            // Only a connected state stores the SSID as the last used network in
                            // the settings.
                            Settings.Default.LastWifiNet = WiFi.WifiSsid;
                            break;
                        }
                        if (Conf.data[0] == (byte)WifiStates.ESP_STA_CONNECT_STATE_INACTIVE) break;
                    }

                    // A new token source on each pass lets other code cut short the current wait
                    // through cancellToken. A cancelled wait only ends the delay, and the loop
                    // then checks Polling and the count again. Any other exception is logged and
                    // the loop goes on.
                    cancellToken = new CancellationTokenSource();
                    try { await TaskEx.Delay(Const.PollingInterval, cancellToken.Token); }
                    catch (Exception ex) { if (!(ex is OperationCanceledException)) Log.Err(ex); }
                }
                // Hides the connection indicator however the loop ended, whether by a break, the
                // count or Polling being cleared.
                ShowWifiConnectInd = Visibility.Hidden;
            }
        }

        /// <summary>
        /// The first browse request starts the scan, and PollingParser repeats the same command
        /// until it reports a result. A false first request leaves the list and the busy frame
        /// untouched.
        /// </summary>
        async void LoadWiFiNetworks()
        {
            // загрузить доступные сети
            byte nmb = 0;
            rnd = (byte)Rand.Next(1, 255);

            var rd = await Task.Factory.StartNew(() => proto.WifiCommand(CommandWifi.wifi_p_rd_wifi_net_browse, rnd, nmb));
            if (rd)
            {
                BusyFrame = true;
                BusyFrameContent = "Загрузка сетей Wifi...";
                BusyFrameSmallContent = "";

                var wiFiNetList = new ItemObservableCollection<WiFiNetItem>();

                var success = await PollingParser(() => proto.WifiCommand(CommandWifi.wifi_p_rd_wifi_net_browse, rnd, nmb));
                if (success)
                {
                    byte[] n = new byte[40];
                    
                    WiFiNetInfo rawItem;
                    WiFiNetItem item;
                    // The response has the record count in byte 0 and 40-byte records from offset
                    // 2. For example, 3 networks need at least 122 bytes, and record 2 starts at
                    // offset 82. A count of 30 or more, or data that is too short, leaves the list
                    // empty.
                    int i, cnt = Conf.data[0];
                    if (cnt < 30 && Conf.data.Count() >= (2 + cnt * 40))
                    {
                        for (i = 0; i < cnt; i++)
                        {
                            Array.Copy(Conf.data, 2 + i * 40, n, 0, 40);
                            rawItem = Serializer.FromRaw<WiFiNetInfo>(n);

                            item = new WiFiNetItem();
                            PieceParser.WifiNetInfo(rawItem, item);
                            // Network IDs start at 1, in the order the records appear.
                            item.ID = i + 1;

                            wiFiNetList.Add(item);
                        }
                    }
                    n = null;
                }

                // The list is replaced even when polling failed, which shows an empty list. After
                // that the current SSID is selected and the connect command runs if it is allowed.
                WiFi.WifiNetList = wiFiNetList;
                ShowSelectedNet(WiFi.WifiSsid);
                if (StartWiFiConnect.CanExecute) StartWiFiConnect.DoExecute(false);
            }
        }
        #endregion

        async void LoadConfiguration()
        {
            // загрузка конфигурации из block
            switch (await Task.Factory.StartNew(() => proto.ReadUnstruct()))
            {
                case 1:
                    try
                    {
                        // Parsing must come before ToUI, and the loaded flags are set only after
                        // both succeed. A parse error clears confLoaded and returns before the
                        // blocks are turned off.
                        var config = new UnstructDataParser();
                        config.ConfUnstructTransform();
                        ToUI();
                        Fiber.Model.CurrentDevice.confLoaded = true;
                        Fiber.Model.CurrentDevice.confFromFile = false;
                    }
                    catch (Exception e)
                    {
                        Fiber.Model.CurrentDevice.confLoaded = false;
                        Log.Err(e);
                        ShowMsg("Ошибка в принятых данных", NotifierType.Error);
                        return;
                    }
                    spy.TurnOffSomeBlocks(BlockCollection);
                    break;
                case -1:
                    if (TieDialog.CanExecute) TieDialog.DoExecute(false);
                    break;
            }
        }

        async void WriteConfiguration(bool askPermission)
        {
            // The loaded and verification checks run first. With askPermission false the dialog is
            // skipped; a false or null dialog result cancels the write.
            if(CheckConfLoaded() && VerifyConfiguration(false))
            {
                //проверки успешны
                bool? confirm = true;
                if (askPermission) confirm = new DialogMessage("Запись изменений", "Сохранение изменений в прибор. Продолжить?")?.ShowDialog();
                if (confirm == true)
                    if (await Task.Factory.StartNew(() => proto.WriteStorage(spy)))
                    {
                        spy.TurnOffSomeBlocks(BlockCollection);
                        // The reboot notice is shown only for a configuration taken from a file,
                        // and it is marshalled to the UI dispatcher because this code may resume
                        // off the UI thread. The flag is cleared after any successful write.
                        if (Fiber.Model.CurrentDevice.confFromFile)
                        {
                            Application.Current?.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background, (ThreadStart)delegate {
                                ShowMsg("Записана конфигурация из файла, прибор будет перезагружен!", NotifierType.Information);
                            });
                        }
                        Fiber.Model.CurrentDevice.confFromFile = false;
                    }
            }
        }

        async void ReadSelectedSheet()
        {
            // FindSheet is called again inside the worker task, so the sheet it finds there is the
            // one that is read.
            if (!FindSheet().HasValue) return;

            // The UI is refreshed only when the read succeeded.
            if(await Task.Factory.StartNew(() => proto.ReadCurrentSheet(SelectedBlock.BlockValue, FindSheet().Value)))
                ToUIbacklightSafely();
        }

        async void WriteSelectedSheet()
        {
            if (!FindSheet().HasValue) return;
            // The write result is ignored, and no UI refresh follows.
            await Task.Factory.StartNew(() => proto.WriteCurrentSheet(SelectedBlock.BlockValue, FindSheet().Value));
        }

        async void AddNewKey()
        {
            // Same request-then-poll pattern as the Wi-Fi browse, while the busy frame waits for a
            // key to be presented.
            var rd = await Task.Factory.StartNew(() => proto.AddKey());
            if (rd)
            {
                BusyFrame = true;
                BusyFrameContent = "Ожидание нового ключа...";
                BusyFrameSmallContent = "";
                await PollingParser(() => proto.AddKey());
            }
        }


        /// <summary>
        /// nmb must hold a value: calling .Value on a null nmb throws InvalidOperationException
        /// when the worker task runs.
        /// </summary>
        async void ReadPultState(int? nmb)
        {
            var rd = await Task.Factory.StartNew(() => proto.TechDevices(CTechnoExctModRdType.com_tech_rd_stat_l_pult, (byte)nmb.Value));
            if (rd)
            {
                BusyFrame = true;
                BusyFrameContent = "Загрузка данных...";
                BusyFrameSmallContent = "";

                await PollingParser(() => proto.TechDevices(CTechnoExctModRdType.com_tech_rd_stat_l_pult, (byte)nmb.Value));
            }
        }

        #endregion
    }
}
