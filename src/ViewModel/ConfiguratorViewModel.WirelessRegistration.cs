/*
 * Drives wireless sensor registration and network-backup commands for two radio protocol families
 * from the configurator view model. Each operation picks a fresh one-byte random token and sends a
 * command once on a background task. If that first send succeeds, it shows the busy frame and
 * awaits PollingParser with a lambda that resends the same command and token. The shared `rnd`
 * field holds the token for whichever operation ran last. A successful registration adds the
 * sensor to the wireless collections and the wireless loop config, then refreshes sensor and user
 * views.
 */
using System;
using System.Linq;
using System.Management;
using System.Threading.Tasks;
using System.Windows;
using Fiber.Model;
using Fiber.ModelRaw;
using Fiber.Service;
using Fiber.View;
using Ionic.Zip;
using LibUsbDotNet;
using LibUsbDotNet.Main;

namespace Fiber.ViewModel
{
    public partial class ConfiguratorViewModel : INPC
    {
        /// <summary>
        /// Sends save_net_config and returns at once if that first send fails. Otherwise it shows
        /// the busy frame and polls with the same command and token.
        /// </summary>
        public async void RegistratorStart()
        {
            // Random.Next excludes its upper bound, so the token is always in 1..254 and never
            // zero.
            rnd = (byte) Rand.Next(0x01, 0xFF);
            if (!await Task.Factory.StartNew(() => proto.WrlsCommandAstraM(CommandAstraM.save_net_config, rnd)))
                return;

            BusyFrame = true;
            BusyFrameContent = "Отправка команды...";
            BusyFrameSmallContent = string.Empty;
            await PollingParser(() => proto.WrlsCommandAstraM(CommandAstraM.save_net_config, rnd));
        }

        public async void RegistratorDelAll()
        {
            rnd = (byte) Rand.Next(0x01, 0xFF);
            // Only sends get_net_config once, with no busy frame and no polling; the result is
            // ignored.
            await Task.Factory.StartNew(() => proto.WrlsCommandAstraM(CommandAstraM.get_net_config, rnd));
        }

        public async void RegistratorBackupSave()
        {
            rnd = (byte) Rand.Next(0x01, 0xFF);
            // Only sends set_net_config once; nothing waits on or reacts to the result.
            await Task.Factory.StartNew(() => proto.WrlsCommandAstraM(CommandAstraM.set_net_config, rnd));
        }

        public async void RegistratorBackupLoad()
        {
            // Both confirmation dialogs must return true before anything is sent. Closing or
            // declining either one leaves the device untouched.
            if (new DialogMessage("Загрузка сохраненной сети", "Введена команда загрузки резервной копии беспроводной сети! Текущий набор датчиков в блоке управления сетью будет заменен копией, ранее сохраненной в приборе. Продолжить?").ShowDialog() == true)
                if (new DialogMessage("Загрузка сохраненной сети", "Все датчики, зарегистрированные в блоке управления, будут удалены и заменены датчиками из резервной копии. Все равно продолжить?").ShowDialog() == true)
                {
                    rnd = (byte) Rand.Next(0x01, 0xFF);
                    if (await Task.Factory.StartNew(() => proto.WrlsCommandAstraM(CommandAstraM.apply_net_config, rnd)))
                    {
                        BusyFrame = true;
                        BusyFrameContent = "Отправка команды...";
                        BusyFrameSmallContent = string.Empty;
                        await PollingParser(() => proto.WrlsCommandAstraM(CommandAstraM.apply_net_config, rnd));
                    }
                }
        }

        /// <summary>
        /// Dispatches on Wireless.ManufactInd; any value other than the three handled types leaves
        /// `s` empty. Returns the new sensor number as text, or "0" after a Ladoga repeater
        /// registration, or empty on failure.
        /// </summary>
        public async Task<string> AddMasterSens(bool IntoMaster = false, bool IntoUser = false, bool replace = false)
        {
            var s = string.Empty;
            switch ((WirelessType)Wireless.ManufactInd)
            {
                case WirelessType.LadogaRK:
                    s = await AddSensLadogaRK(WirelessType.LadogaRK, IntoMaster, IntoUser);
                    break;

                case WirelessType.LadogaRKI:
                    s = await AddSensLadogaRK(WirelessType.LadogaRKI, IntoMaster, IntoUser);
                    break;

                case WirelessType.AstraM:
                    s = await AddSensAstraM(IntoUser);
                    break;
            }

            // Unless replacing, re-reads the Sens sheet for the returned number. An empty string
            // fails byte.TryParse, so no read happens. "0" from a repeater registration reads
            // sheet 0.
            if (!replace)
            {
                byte sensNum;
                if (byte.TryParse(s, out sensNum))
                    if (await Task.Factory.StartNew(() => proto.ReadCurrentSheet(Blocks.Sens, sensNum)))
                        ToUIbacklightSafely();
            }

            return s;
        }

        /// <summary>
        /// WrlsRelayToAdd goes as the command's extra byte. The sensor number and type are taken
        /// from Conf.RegSensResAstraM, which is read only after polling reports success.
        /// </summary>
        public async Task<string> AddSensAstraM(bool IntoUser = false)
        {
            var s = string.Empty;
            rnd = (byte)Rand.Next(0x01, 0xFF);
            if (await Task.Factory.StartNew(() => proto.WrlsCommandAstraM(CommandAstraM.register_sensor, rnd, (byte)WrlsRelayToAdd)))
            {
                BusyFrame = true;
                BusyFrameContent = "Регистрация датчика...";
                BusyFrameSmallContent = "Переведите добавляемый датчик в режим регистрации и дождитесь завершения операции.";
                // A true result means registration finished. A false result falls through to the
                // cancel path so the device leaves registration mode.
                if (await PollingParser(() => proto.WrlsCommandAstraM(CommandAstraM.register_sensor, rnd, (byte)WrlsRelayToAdd)))
                {
                    var wrls_sens = new WrlsSensItem() { Active = true, Description = "", TitleInd = Conf.RegSensResAstraM.sensor_number.ToString() };
                    Wireless.WrlsSensCollection.Add(wrls_sens);
                    Wireless.SelectedWrlsSens = wrls_sens;
                    s = wrls_sens.TitleInd;
                    // Marks the loop slot at the reported sensor number as a wireless sensor. This
                    // uses the raw number as the index.
                    Conf.LoopWrls[Conf.RegSensResAstraM.sensor_number] = new SensWirelessConfig { SensID = Const.ID_WIRELESS_SENS };
                    var sensTypeAstraM = Enum.GetValues(typeof(SensTypeAstraM)).Cast<int>().ToArray();
                    // If sensor_type matches no SensTypeAstraM value, FirstOrDefault yields 0, so
                    // the description is that of enum value 0.
                    Wireless.SelectedWrlsSens.SensType = ((SensTypeAstraM)sensTypeAstraM.Where(a => a == Conf.RegSensResAstraM.sensor_type).FirstOrDefault()).Description();
                    // Pushes the selected sensor into the raw sync layer together with the
                    // repeater collection before the sensor list is rebuilt.
                    new ControllerRaw.WrlsSensSync(Wireless.WrlsSensCollection, Wireless.RetranslatorCollection).Put(Wireless.SelectedWrlsSens);
                    string currentSensName = "";
                    if (Wireless != null)
                        currentSensName = Wireless.SelectedWrlsSens.TitleInd;
                    // Rebuilds the sensor list and passes the new sensor's title so it stays
                    // selected.
                    RebuildSensCollection(currentSensName);
                    if (IntoUser)
                    {
                        UserSensCompose(UserCollection);
                        SelectedUser.SensIndItem = Wireless.SelectedWrlsSens;
                        UserSensDescription(SelectedUser);
                        // Writes the Users sheet at zero-based index ID - 1. Only on a successful
                        // write are the two block items cleared. For example, user ID 3 writes and
                        // clears index 2.
                        if (await Task.Factory.StartNew(() => proto.WriteCurrentSheet(Blocks.Users, (byte)(SelectedUser.ID - 1))))
                        {
                            spy.TurnOffBlockItemFromZero(SelectedBlock, (byte)(SelectedUser.ID - 1));
                            spy.TurnOffBlockItemFromZero(BlockCollection[6], (byte)(SelectedUser.ID - 1));
                        }
                    }
                    else
                    {
                        // Without IntoUser, the same two block items at SelectedUser.ID - 1 are
                        // cleared without any write.
                        spy.TurnOffBlockItemFromZero(SelectedBlock, (byte)(SelectedUser.ID - 1));
                        spy.TurnOffBlockItemFromZero(BlockCollection[6], (byte)(SelectedUser.ID - 1));
                    }
                }
                else
                {
                    // A new token is drawn for the cancel command so it is not confused with the
                    // failed registration exchange.
                    rnd = (byte)Rand.Next(0x01, 0xFF);
                    if (await Task.Factory.StartNew(() => proto.WrlsCommandAstraM(CommandAstraM.cancel_registration, rnd)))
                    {
                        BusyFrame = true;
                        BusyFrameContent = "Отмена регистрации датчика...";
                        BusyFrameSmallContent = "Пожалуйста, дождитесь завершения операции.";
                        await PollingParser(() => proto.WrlsCommandAstraM(CommandAstraM.cancel_registration, rnd));
                    }
                }
            }

            return s;
        }

        /// <summary>
        /// Needs the selected master's TitleInd to parse as a positive integer; otherwise nothing
        /// is sent and an empty string comes back.
        /// </summary>
        public async Task<string> AddSensLadogaRK(WirelessType manufact, bool IntoMaster = false, bool IntoUser = false)
        {
            var s = string.Empty;
            rnd = (byte)Rand.Next(0x01, 0xFF);
            var brshs = 0;
            if (int.TryParse(Wireless.Master.SelectedWrlsMaster.TitleInd, out brshs))
                if (brshs > 0)
                {
                    // Turns the 1-based master number into a base offset in steps of 32. For
                    // example, master "3" gives (3 - 1) * 32 = 64, sent as the command's extra
                    // byte.
                    brshs = (brshs - 1) * 32;
                    rnd = (byte)Rand.Next(0x01, 0xFF);
                    if (await Task.Factory.StartNew(() => proto.WrlsCommandLadogaRKType(manufact, CommandLadogaRK.registrat_sensor, rnd, (byte)brshs)))
                    {
                        BusyFrame = true;
                        // IntoMaster only changes the busy-frame wording and the early return
                        // below. The command sent is the same.
                        BusyFrameContent = IntoMaster ?
                                                        "Подключение нового датчика к ретранслятору..." :
                                                        "Регистрация датчика...";
                        BusyFrameSmallContent = "Переведите добавляемый датчик в режим регистрации и дождитесь завершения операции.";
                        if (await PollingParser(() => proto.WrlsCommandLadogaRKType(manufact, CommandLadogaRK.registrat_sensor, rnd, (byte)brshs)))
                        {
                            // Attaching a sensor to a repeater stops here and returns "0". No
                            // sensor item, loop config or user change is made.
                            if (IntoMaster)
                                return "0";

                            var wrls_sens = new WrlsSensItem() { Active = true, Description = "", TitleInd = Conf.RegSensResLadogaRK.sensor_number.ToString() };
                            Wireless.WrlsSensCollection.Add(wrls_sens);
                            Wireless.SelectedWrlsSens = wrls_sens;
                            s = wrls_sens.TitleInd;
                            Conf.LoopWrls[Conf.RegSensResLadogaRK.sensor_number] = new SensWirelessConfig { SensID = Const.ID_WIRELESS_SENS };
                            var sensTypeLadogaRK = Enum.GetValues(typeof(SensTypeLadogaRK)).Cast<int>().ToArray();
                            // An unmatched sensor_type falls back to SensTypeLadogaRK value 0, as
                            // in the AstraM path.
                            Wireless.SelectedWrlsSens.SensType = ((SensTypeLadogaRK)sensTypeLadogaRK.Where(a => a == Conf.RegSensResLadogaRK.sensor_type).FirstOrDefault()).Description();
                            new ControllerRaw.WrlsSensSync(Wireless.WrlsSensCollection, Wireless.RetranslatorCollection).Put(Wireless.SelectedWrlsSens);
                            string currentSensName = "";
                            if (Wireless != null)
                                currentSensName = Wireless.SelectedWrlsSens.TitleInd;
                            RebuildSensCollection(currentSensName);

                            if (IntoUser)
                            {
                                UserSensCompose(UserCollection);
                                SelectedUser.SensIndItem = Wireless.SelectedWrlsSens;
                                UserSensDescription(SelectedUser);
                                // The Users sheet index here comes from parsing
                                // SelectedUser.TitleInd minus one, while the block items below are
                                // cleared at SelectedUser.ID - 1.
                                if (await Task.Factory.StartNew(() => proto.WriteCurrentSheet(Blocks.Users, (byte)(int.Parse(SelectedUser.TitleInd) - 1))))
                                {
                                    spy.TurnOffBlockItemFromZero(SelectedBlock, (byte)(SelectedUser.ID - 1));
                                    spy.TurnOffBlockItemFromZero(BlockCollection[6], (byte)(SelectedUser.ID - 1));
                                }
                            }
                            else
                            {
                                spy.TurnOffBlockItemFromZero(SelectedBlock, (byte)(SelectedUser.ID - 1));
                                spy.TurnOffBlockItemFromZero(BlockCollection[6], (byte)(SelectedUser.ID - 1));
                            }
                        }
                        else
                        {
                            rnd = (byte)Rand.Next(0x01, 0xFF);
                            // The cancel command is sent without the master offset byte that
                            // registration used.
                            if (await Task.Factory.StartNew(() => proto.WrlsCommandLadogaRKType(manufact, CommandLadogaRK.cancel_registrat_sensor, rnd)))
                            {
                                BusyFrame = true;
                                BusyFrameContent = IntoMaster ?
                                                        "Отмена подключения нового датчика к ретранслятору..." :
                                                        "Отмена регистрации датчика...";
                                BusyFrameSmallContent = "Пожалуйста, дождитесь завершения операции.";
                                await PollingParser(() => proto.WrlsCommandLadogaRKType(manufact, CommandLadogaRK.cancel_registrat_sensor, rnd));
                            }
                        }
                    }
                }

            // Reached with an empty string when the master number is invalid, the first send fails
            // or registration is cancelled.
            return s;
        }
    }
}
