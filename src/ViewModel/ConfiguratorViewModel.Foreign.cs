// Members of ConfiguratorViewModel written against an interface this program does not have
// (a COM port protocol, ConfigStructure, Fiber.Controller, ...), moved here unchanged. Their
// jobs are done by the members that run on Protocol and Configuration; this file is left out of
// the build (see README).
namespace Fiber.ViewModel
{
    public partial class ConfiguratorViewModel
    {
        // from ConfiguratorViewModel.PresetsAndMasters.cs
        /// <summary>
        /// добавить мастер устройство
        /// </summary>
        private async Task WrlsAddMaster()
        {
            // The cast value of ManufactInd picks the handler; any other type, None included, adds
            // nothing and the task completes at once. Wireless must not be null here.
            switch ((Fiber.ModelRaw.WirelessType)Wireless.ManufactInd)
            { // получить общие настройки группы мастеров выбранной системы
                case Fiber.ModelRaw.WirelessType.AstraM: // ------------------- АСТРА--М -------------------
                    await AddMasterAstraM();
                    break;
                case Fiber.ModelRaw.WirelessType.LadogaRK:
                    await AddMasterLadogaRK();
                    break;
                case Fiber.ModelRaw.WirelessType.LadogaRKI:
                    await AddMasterLadogaRKI();
                    break;
            }
            
        }
        // from ConfiguratorViewModel.PresetsAndMasters.cs
        private async Task AddMasterAstraM() // ------------------- АСТРА--М -------------------
        {
            // Polling is switched off before any guard, so even an early return leaves the zone
            // polling loop in SelectZoneCommand stopped after its current pass.
            proto.Polling = false;
            int setRetranslatorVariant = 0;
            // Processing doubles as a re-entry guard: a second call while an exchange is still
            // waiting returns here.
            if (SelectedSh == null || Wireless == null || SelectedSh.State.Processing) return;

            // A true result from NoteAboutNotSavedChanges aborts before any dialog is shown.
            if (NoteAboutNotSavedChanges(Fiber.Service.Blocks.Wireless)) return;

            //вызвать диалог проверки нужны ли сразу параметры
            DialogRough dialog = new DialogRough(SelectedSh.ID);
            // setRetranslatorVariant becomes 1 only when the dialog returns true; after the device
            // search it decides whether CreateRetranslator is called.
            if (dialog.ShowDialog() == true)
                setRetranslatorVariant = 1;
            {
                // Check_Default is compared with true, so a null value counts as not checked.
                if (dialog.Check_Default == true)
                {
                    // Resets the selected master unit, if one is selected, to defaults before it
                    // is read below. This happens whatever the dialog's result.
                    Wireless.Master.SelectedWrlsMaster?.Default();
                }
            }

            // From here on Processing stays true until the finally below, which also runs for the
            // early return when no master is selected.
            SelectedSh.State.Processing = true;
            SelectedSh.State.ProcessingDescr = "WAIT";
        
            try
            { //попытка добавления с ожиданием ответа от прибора
                // The selected master is captured before the await so it can be compared with the
                // selection after the search.
                Fiber.Model.WrlsMasterItem wrlsMaster = Wireless.Master.SelectedWrlsMaster;
                if (wrlsMaster == null)
                {
                    new Fiber.View.DialogMessage("Не выбран мастер-блок", "Чтобы добавить датчик, необходимо выбрать мастер-блок.").ShowDialog();
                    return;
                }
                // The await gives control back to the UI, where the user may change the panel, the
                // radio system or the selected master.
                WrlsMasterSettings wrlsDevices = await proto.WrlsMasterSearchEx(SelectedSh.ID);

                // If the panel, the radio system or the selected master changed during the search,
                // the method stops without creating a retranslator.
                if (SelectedSh == null || Wireless == null || wrlsMaster != Wireless.Master.SelectedWrlsMaster) return;

                if (setRetranslatorVariant == 1)
                { //создать один выбранный ретранслятор                    
                    Wireless.CreateRetranslator();
                }
            }
            finally
            {
                // Clears the busy state for every path out of the try.
                SelectedSh.State.Processing = false;
                SelectedSh.State.ProcessingDescr = "";
            }
        }
        // from ConfiguratorViewModel.PresetsAndMasters.cs
        private async Task AddMasterLadogaRK() // ------------------- Ладога-РК -------------------
        {
            proto.Polling = false;
            int setRetranslatorVariant = 0;
            if (SelectedSh == null || Wireless == null || SelectedSh.State.Processing) return;

            if (NoteAboutNotSavedChanges(Fiber.Service.Blocks.Wireless)) return;

            //вызвать диалог проверки нужны ли сразу параметры
            DialogRough dialog = new DialogRough(SelectedSh.ID, true);
            // Unlike the AstraM and LadogaRKI variants, the dialog gets a second argument of true
            // and its Check_Default is not read, so the selected master is never reset to defaults
            // here.
            if (dialog.ShowDialog() == true)
                setRetranslatorVariant = 1;

            SelectedSh.State.Processing = true;
            SelectedSh.State.ProcessingDescr = "WAIT";

            try
            { //попытка добавления с ожиданием ответа от прибора
                Fiber.Model.WrlsMasterItem wrlsMaster = Wireless.Master.SelectedWrlsMaster;

                if (wrlsMaster == null)
                {
                    new Fiber.View.DialogMessage("Не выбран мастер-блок", "Чтобы добавить датчик, необходимо выбрать мастер-блок.").ShowDialog();
                    return;
                }
                WrlsMasterSettings wrlsDevices = await proto.WrlsMasterSearchEx(SelectedSh.ID);

                // Same staleness check as in AddMasterAstraM: any change of panel, system or
                // selected master during the search ends the method.
                if (SelectedSh == null || Wireless == null  || wrlsMaster != Wireless.Master.SelectedWrlsMaster) return;

                if (setRetranslatorVariant == 1)
                { //создать один выбранный ретранслятор                    
                    Wireless.CreateRetranslator();
                }
            }
            finally
            {
                SelectedSh.State.Processing = false;
                SelectedSh.State.ProcessingDescr = "";
            }
        }
        // from ConfiguratorViewModel.PresetsAndMasters.cs
        private async Task AddMasterLadogaRKI() // ------------------- Ладога-РКИ -------------------
        {
            proto.Polling = false;
            int setRetranslatorVariant = 0;
            if (SelectedSh == null || Wireless == null || SelectedSh.State.Processing) return;

            if (NoteAboutNotSavedChanges(Fiber.Service.Blocks.Wireless)) return;

            //вызвать диалог проверки нужны ли сразу параметры
            DialogRough dialog = new DialogRough(SelectedSh.ID);
            if (dialog.ShowDialog() == true)
                setRetranslatorVariant = 1;
            // The reset runs whenever Check_Default is true, whatever ShowDialog returned.
            if (dialog.Check_Default == true)
                Wireless.Master.SelectedWrlsMaster?.Default();

            SelectedSh.State.Processing = true;
            SelectedSh.State.ProcessingDescr = "WAIT";

            try
            { //попытка добавления с ожиданием ответа от прибора
                Fiber.Model.WrlsMasterItem wrlsMaster = Wireless.Master.SelectedWrlsMaster;
                if (wrlsMaster == null)
                {
                    new Fiber.View.DialogMessage("Не выбран мастер-блок", "Чтобы добавить датчик, необходимо выбрать мастер-блок.").ShowDialog();
                    return;
                }
                WrlsMasterSettings wrlsDevices = await proto.WrlsMasterSearchEx(SelectedSh.ID);

                if (SelectedSh == null || Wireless == null || wrlsMaster != Wireless.Master.SelectedWrlsMaster) return;

                if (setRetranslatorVariant == 1)
                { //создать один выбранный ретранслятор                    
                    Wireless.CreateRetranslator();
                }
            }
            finally
            {
                SelectedSh.State.Processing = false;
                SelectedSh.State.ProcessingDescr = "";
            }
        }
        // from ConfiguratorViewModel.PresetsAndMasters.cs
        /// <summary>
        /// добавить датчик АСТРА--М
        /// </summary>
        private async Task<string> AddSensAstraM(bool IntoUser = false)
        {
            proto.Polling = false;
            // Returns text rather than throwing: diagnostic strings for missing objects, user
            // messages for device outcomes, "Ok" on success and the empty string after an
            // InvalidOperationException.
            if (Wireless == null || Wireless.Master == null) return "AddSensAstraM -> Wireless == null || Wireless.Master == null";
            Fiber.Model.WrlsMasterItem wrlsMaster = Wireless.Master.SelectedWrlsMaster;
            Fiber.Model.WrlsSensItem wrlsSens = Wireless.SelectedWrlsSens;
            if (wrlsMaster == null) return "AddSensAstraM -> wrlsMaster == null";
            if (wrlsSens == null) return "AddSensAstraM -> wrlsSens == null";

            try
            {
                #region Проверка переполнения
                //проверка на переполнение памяти прибора
                if (Wireless.WrlsSensCollection.Count == Wireless.NumSens&&!IntoUser)
                {
                    // When the collection is exactly full and the sensor is not being added for a
                    // user, WrlsDelSens(false) runs first; its false result (no selected sensor,
                    // declined confirmation or a caught error) aborts with this text.
                    if (await WrlsDelSens(false) == false) return "WrlsDelSens(false) == false";//удалить несуществующий элемент

                    // The count is checked again: unchanged means nothing was removed and memory
                    // is full; smaller, e.g. NumSens 16 with Count going from 16 to 15, means a
                    // sensor was removed, which is reported, and nothing is added in either case.
                    if (Wireless.WrlsSensCollection.Count == Wireless.NumSens)
                    {
                        new Fiber.View.DialogMessage("Сообщение", "Запрошенная операция невозможна ввиду переполнения памяти контрольной панели или мастер-блока!").ShowDialog();
                        return "Запрошенная операция невозможна ввиду переполнения памяти контрольной панели или мастер-блока!";
                    }
                    else
                    {
                        new Fiber.View.DialogMessage("Сообщение", "Датчика не было в блоке, удаляем из памяти").ShowDialog();
                        return "Датчика не было в блоке, удаляем из памяти";
                    }
                }
                #endregion
                //ищем устройство на беспроводном канале создание №№1		--------------------------------------
                var type = Fiber.ModelRaw.WirelessType.AstraM;

                // The device is searched as AstraM, then LadogaRK, then LadogaRKI; the first
                // non-null hit wins and the later searches are skipped.
                Fiber.Controller.WrlsSens wrlsDevice = Wireless.Master.Controller.Finds(type, wrlsSens.Id, wrlsMaster.Id);


                if (wrlsDevice == null)
                {
                    type = Fiber.ModelRaw.WirelessType.LadogaRK;
                    wrlsDevice = Wireless.Master.Controller.Finds(type, wrlsSens.Id, wrlsMaster.Id);
                }

                if (wrlsDevice == null)
                {
                    type = Fiber.ModelRaw.WirelessType.LadogaRKI;
                    wrlsDevice = Wireless.Master.Controller.Finds(type, wrlsSens.Id, wrlsMaster.Id);
                }


                // Reached only when all three searches missed.
                if (wrlsDevice == null)
                {
                    return "По данному номеру устройство не найдено. Или мастер-блок под этим номером в локальной сети отсутствует";
                }
                // For a user add the duplicate checks against the sensor collection and the
                // configuration are skipped.
                if (!IntoUser && Wireless.FindWrlsSensCollection(wrlsSens.Id) != null)
                {
                    return "Датчик с таким ID добавлен в мастер-блок, но не сохранён в настройках. Прочитайте информацию по идентификации";
                }


                //проверка есть ли устройство в таком конфиге		--------------------------------------
                if (!IntoUser && FindSensor(wrlsDevice.Id) != -1)//найти устройство с таким же ID в конфигурации
                    return "Датчик с таким ID существует в конфигурации";

                //записать информацию в вновь созданный объект		--------------------------------------
                wrlsSens.LocationInfo = wrlsDevice.LocationInfo;
                wrlsSens.SensorType = wrlsDevice.SensorType;

                // Copies the retranslator found on the device and ties the sensor to the selected
                // master's Id; Loop takes the device's Line.
                wrlsSens.Retranslator = wrlsDevice.Retranslator;
                wrlsSens.MasterID = wrlsMaster.Id;
                wrlsSens.LocationInfo = wrlsDevice.LocationInfo;
                wrlsSens.SensorType = wrlsDevice.SensorType;
                wrlsSens.Loop = wrlsDevice.Line;

                // The success path closes through proto.Port, while the catch below uses
                // proto.ClosePort.
                proto.Port.Close();//закрыть порт

                // For a user add NumSens is left as it was.
                if (!IntoUser) SelectedSh.NumSens = Wireless.WrlsSensCollection.Count;
                Fiber.Model.WrlsSensItem WrlsS = wrlsSens;
                // The collection is rebuilt around this sensor's TitleInd before its State goes
                // back to 0.
                RebuildSensCollection(WrlsS.TitleInd);
                WrlsS.State = 0;

                return "Ok";

            }//try
            catch (System.InvalidOperationException)
            {
                // Only InvalidOperationException is caught; any other exception reaches the
                // awaiting caller.
                proto.ClosePort();
                
                return "";
            }
        }
        // from ConfiguratorViewModel.PresetsAndMasters.cs
        /// <summary>
        /// добавить датчик Ладога-РК(И)
        /// </summary>
        private async Task<string> AddSensLadogaRK(Fiber.ModelRaw.WirelessType manufact, bool IntoMaster = true, bool IntoUser = false)
        {
            proto.Polling = false;
            if (Wireless == null || Wireless.Master == null) return "AddSensLadogaRK -> Wireless == null || Wireless.Master == null";

            Fiber.Model.WrlsMasterItem wrlsMaster = Wireless.Master.SelectedWrlsMaster;
            Fiber.Model.WrlsSensItem wrlsSens = Wireless.SelectedWrlsSens;

            if (wrlsMaster == null) return "AddSensLadogaRK -> wrlsMaster == null";
            if (wrlsSens == null) return "AddSensLadogaRK -> wrlsSens == null";

            // IdRadioLineInd must be a valid index into RadioLineCollection; this read happens
            // before the try, so a bad index is not caught below.
            int revisionNumber = Wireless.RadioLineCollection[Wireless.IdRadioLineInd].RevisionNumber;

            try
            {
                // Проверка переполнения датчиков
                if (Wireless.WrlsSensCollection.Count > Wireless.NumSens)
                {
                    // Unlike AddSensAstraM the test is strictly greater: with NumSens 32, a count
                    // of 32 still goes on to the search and only 33 stops here.
                    new Fiber.View.DialogMessage("Сообщение", "Запрошенная операция не может быть выполнена из-за переполнения памяти контрольной панели или мастер блока.").ShowDialog();

                    return "WrlsSens Collection переполнен";
                }

                
                Fiber.Controller.WrlsSens wrlsDevice;
                // IntoMaster defaults to true, which skips the duplicate check; both branches then
                // search with the given manufact only.
                if (!IntoMaster)
                {
                    if (Wireless.FindWrlsSensCollection(wrlsSens.Id) != null)
                    {
                        return "Датчик с таким ID добавлен в мастер-блок, но не сохранён в настройках. Прочитайте информацию по идентификации";
                    }
                    wrlsDevice = Wireless.Master.Controller.Finds(manufact, wrlsSens.Id, wrlsMaster.Id);
                }
                else
                {
                    wrlsDevice = Wireless.Master.Controller.Finds(manufact, wrlsSens.Id, wrlsMaster.Id);
                }

                if (wrlsDevice == null)
                {
                    return "По данному номеру устройство не найдено. Или мастер-блок под этим номером в локальной сети отсутствует";
                }
                
                // Line, sector, sub-sector point, location, sensor type and retranslator all come
                // from the device record; MasterID from the selected master.
                wrlsSens.Line = wrlsDevice.Line;
                wrlsSens.Sector = wrlsDevice.Sector;
                wrlsSens.SubSectorPoint = wrlsDevice.SubSectorPoint;

                wrlsSens.LocationInfo = wrlsDevice.LocationInfo;
                wrlsSens.SensorType = wrlsDevice.SensorType;

                wrlsSens.Retranslator = wrlsDevice.Retranslator;
                wrlsSens.MasterID = wrlsMaster.Id;

                proto.Port.Close();//закрыть порт
            }//try
            catch (System.InvalidOperationException)
            {
                proto.ClosePort();
                
                return "";
            }
            // Reached only when the try completed without an InvalidOperationException.
            return "Ok";

        }
        // from ConfiguratorViewModel.PresetsAndMasters.cs
        /// <summary>
        /// перенести датчик на другой ретранслятор Ладога-РК(И)
        /// </summary>
        private async Task<string> WrlsMoveSensToRetranslatorLadogaRK(Fiber.ModelRaw.WirelessType manufact, byte sensorId)
        {
            proto.Polling = false;

            // The device is looked up by system type and sensor id; with no match the user is told
            // and nothing is sent.
            Fiber.ModelRaw.WirelessDevice device = Wireless.FindDevice(manufact, sensorId);
            if (device == null)
            {
                new Fiber.View.DialogMessage("Операция замены невозможна").ShowDialog();
                return "Операция замены невозможна";
            }

            // The master here comes from Wireless.SelectedWrlsMaster, not from Wireless.Master as
            // in the add methods.
            Fiber.Model.WrlsMasterItem wrlsMaster = Wireless.SelectedWrlsMaster;
            if (wrlsMaster == null)
            {
                new Fiber.View.DialogMessage("Не выбран мастер-блок", "Чтобы заменить датчик, необходимо выбрать мастер-блок.").ShowDialog();
                return "Не выбран мастер-блок";
            }
            // The move is sent only when the selected master is the one the sensor belongs to.
            if (wrlsMaster.Id != device.MasterId)
            {
                new Fiber.View.DialogMessage("Выбранный мастер-блок и мастер-блок этого датчика не совпадают", "Чтобы заменить датчик, выбранный мастер-блок и мастер-блок датчика должны совпадать.").ShowDialog();
                return "Выбранный мастер-блок и мастер-блок этого датчика не совпадают";
            }

            try
            {
                var response = await proto.WrlsMoveSensToRetranslatorLadogaRK(SelectedSh.ID, manufact, sensorId);
                // Success needs a non-null response with both move and sensRem set.
                if (response == null || !response.move || !response.sensRem) return "Операция замены невозможна";
                // WrlsMoveSensToRetranslator compares the result with this exact literal, so the
                // two strings must stay identical.
                return "Ок";
                
            }//try
            catch (System.InvalidOperationException)
            {
                proto.ClosePort();
                
                return "";
            }

        }
        // from ConfiguratorViewModel.PresetsAndMasters.cs
        /// <summary>
        /// удалить датчик АСТРА--М
        /// </summary>
        private async Task<bool> DelSensAstraM(int nmb)
        {
            proto.Polling = false;
            bool state;
            // TakeSens2 runs with false first and, only if that fails, again with true; the last
            // call's result is returned.
            state = await proto.TakeSens2(false, nmb);
            if (!state)
                state = await proto.TakeSens2(true, nmb);

            return state;
        }
        // from ConfiguratorViewModel.PresetsAndMasters.cs
        /// <summary>
        /// очистить ячейку от старого номера
        /// </summary>
        private async Task<bool> ReplaceSensor(Fiber.ModelRaw.WirelessType SystemType, int nmb)
        {
            proto.Polling = false;
            // Unknown system types return false without touching the device.
            switch (SystemType)
            {
                case Fiber.ModelRaw.WirelessType.AstraM: return await ReplaceSensorAstra(nmb);
                case Fiber.ModelRaw.WirelessType.LadogaRK:
                    return await ReplaceSensorLadoga(nmb, Fiber.ModelRaw.WirelessType.LadogaRK);
                case Fiber.ModelRaw.WirelessType.LadogaRKI:
                    return await ReplaceSensorLadoga(nmb, Fiber.ModelRaw.WirelessType.LadogaRKI);
                default: return false;
            }
        }
        // from ConfiguratorViewModel.PresetsAndMasters.cs
        /// Заменить датчик в ячейке (АСТРА-М)
        private async Task<bool> ReplaceSensorAstra(int nmb)
        {
            proto.Polling = false;
            if (SelectedSh == null || Wireless == null) return false;
            // With Processing already set, this awaits a completed false task and carries on; it
            // does not return.
            if (SelectedSh.State.Processing) await Task.FromResult(false);
            if (NoteAboutNotSavedChanges(Fiber.Service.Blocks.Wireless)) return false;
            var DialogMessage = new Fiber.View.DialogMessage("Удаление записи", "Действительно удалить?");
            // Only an explicit false stops here; a dialog closed with a null result goes on to the
            // delete.
            if (DialogMessage.ShowDialog() == false) return false;

            SelectedSh.State.Processing = true;
            SelectedSh.State.ProcessingDescr = "WAIT";

            // Only the true form of TakeSens2 is used here, unlike DelSensAstraM, which tries
            // false first.
            bool state = await proto.TakeSens2(true, nmb);

            if (state == true)
            {
                new Fiber.View.DialogMessage("Сообщение", "Успешно выполнено!").ShowDialog();
            }

            // When the panel or the radio system went away during the await, Processing is not
            // cleared, but the device's result is still returned.
            if (SelectedSh == null || Wireless == null) return state;

            // Reached only while both the panel and the radio system are still present.
            SelectedSh.State.Processing = false;
            SelectedSh.State.ProcessingDescr = "";

            return state;
        }
        // from ConfiguratorViewModel.PresetsAndMasters.cs
        /// Заменить датчик в ячейке (Ладога-РК(И))
        private async Task<bool> ReplaceSensorLadoga(int nmb, Fiber.ModelRaw.WirelessType type)
        {
            proto.Polling = false;
            if (SelectedSh == null || Wireless == null) return false;
            if (SelectedSh.State.Processing) await Task.FromResult(false);
            if (NoteAboutNotSavedChanges(Fiber.Service.Blocks.Wireless)) return false;
            var DialogMessage = new Fiber.View.DialogMessage("Удаление записи", "Действительно удалить?");
            if (DialogMessage.ShowDialog() == false) return false;

            SelectedSh.State.Processing = true;
            SelectedSh.State.ProcessingDescr = "WAIT";

            // Delegates the device command to DelSensLadogaRK and shows a success message only
            // when it returns true.
            bool state = await DelSensLadogaRK(nmb, type);

            if (state == true)
            {
                new Fiber.View.DialogMessage("Сообщение", "Датчик успешно выключен!").ShowDialog();
            }

            if (SelectedSh == null || Wireless == null) return state;

            SelectedSh.State.Processing = false;
            SelectedSh.State.ProcessingDescr = "";

            return state;
        }
        // from ConfiguratorViewModel.PresetsAndMasters.cs
        /// <summary>
        /// удалить датчик Ладога-РК(И)
        /// </summary>
        private async Task<bool> DelSensLadogaRK(int nmb, Fiber.ModelRaw.WirelessType manufact)
        {
            bool state = false;
            proto.Polling = false;
            try
            {
                // Needs Wireless.Master.SelectedWrlsMaster; a null there throws inside the try and
                // is reported as a master that does not answer. The Id is cast to byte, so only
                // its low eight bits are sent: Id 300 becomes 44.
                state = await proto.WrlsWirelessClear(nmb, (byte)Wireless.Master.SelectedWrlsMaster.Id);
            }
            catch
            {
                // The bare catch takes every exception, closes the port and reports the master as
                // silent.
                proto.ClosePort();
                new Fiber.View.DialogMessage("Сообщение", "Выбранный мастер-блок не отвечает").ShowDialog();
                return false;
            }

            if (!state) return false;
            return true;
        }
        // from ConfiguratorViewModel.PresetsAndMasters.cs
        /// <summary>
        /// очистить устройства беспроводной связи АСТРА--М
        /// </summary>
        private async Task DellAllSensAstraM()
        {
            proto.Polling = false;
            int countErr = 0;// количество ошибок при очистке памяти датчиков
            // The loop runs NumSens + 1 times, each TakeSens awaited in turn: with NumSens 8 there
            // are nine calls.
            for (int i = 0; i < SelectedSh.NumSens + 1; i++)
            {
                bool state = await proto.TakeSens();
            }

            // With countErr at 0 the completed message shows whenever NumSens is above 0; with
            // NumSens 0 the test 0 < 0 fails and the error message shows.
            if (countErr < SelectedSh.NumSens)
                new Fiber.View.DialogMessage("Сообщение", "Операция исполнена до конца! Ошибок - " + countErr).ShowDialog();
            else
                new Fiber.View.DialogMessage("Сообщение", "В процессе произошла ошибка! Ошибок - " + countErr).ShowDialog();
            return;
        }
        // from ConfiguratorViewModel.PresetsAndMasters.cs
        /// <summary>
        /// очистить устройства беспроводной связи Ладога-РК(И)
        /// </summary>
        private async Task DellAllSensLadogaRK(Fiber.ModelRaw.WirelessType manufact)
        {
            bool state = false;
            proto.Polling = false;
            try
            {
                // Sends a clear with number zero and a third argument of true for the selected
                // master, whose Id is again cut to a byte.
                state = await proto.WrlsWirelessClear(0x0000, (byte)Wireless.Master.SelectedWrlsMaster.Id, true);
            }
            catch
            {
                proto.ClosePort();
                new Fiber.View.DialogMessage("Сообщение", "Выбранный мастер-блок не отвечает").ShowDialog();
                return;
            }

            // Only the boolean from the master is reported; a caught exception has already
            // returned with its own message.
            if (!state)
                new Fiber.View.DialogMessage("Сообщение", "В процессе произошла ошибка").ShowDialog();
            else
                new Fiber.View.DialogMessage("Сообщение", "Операция исполнена до конца").ShowDialog();
            return;
        }
        // from ConfiguratorViewModel.cs
        /// <summary>
        /// async void: callers cannot await this. The UI indicators are set after the device
        /// exchange finishes, not when the method returns.
        /// </summary>
        async void GetWiFiState()
        {
            // The device exchange runs on a thread-pool thread; the indicator and SSID lines below
            // run after it finishes.
            await Task.Run(() =>
            {
                // Для обновления списка избранных
                WiFi.Favourite = new List<Net>(Fiber.Properties.Settings.Default.Net);
                // A failed OpenPort returns only from the lambda; the code after the await still
                // runs on whatever Conf already holds.
                if (proto.OpenPort(DeviceType.Wink, ChannelType.COM) == false) return;
                proto.GetConfig(ConfigEditType.edit, ConfigType.SETWLAN);
                // Half a second separates the WLAN request from the info request.
                Thread.Sleep(500);
                proto.GetConfig(ConfigEditType.edit, ConfigType.SETINFO);
                proto.ClosePort();
            });
            // The connect indicator is made visible only for WLS02 and is never hidden here.
            if (Conf.Header.p_struct_type == (int)ConfigStruct.WLS02)
            {
                ShowWifiConnectInd = Visibility.Visible;
            }
            ShowSelectedNet(WiFi.WifiSsid);
        }
        // from ConfiguratorViewModel.cs
        async void GetWiFiListCmd()
        {
            StateInf().CleanupWithoutIndication();
            // p_result is reset before the request, so the check below sees only this exchange's
            // outcome.
            Conf.Header.p_result = Result.NONE;
            await Task.Run(() =>
            {
                if (proto.OpenPort(DeviceType.Wink, ChannelType.COM) == false) return;
                proto.GetConfig(ConfigEditType.editwithcurrentstate, ConfigType.SCANLIST);
                lastActTime = DateTime.Now;
                // Получить номер устройства
                ReadSync();
                proto.ClosePort();
                // Формируем список ссетей
                if (Conf.Header.p_result == Result.LENGTH_INQUIRY && Conf.Header.p_length_req == Lengths.ScanListLength)
                {
                    // The list is taken only for a LENGTH_INQUIRY result whose requested length
                    // equals ScanListLength; otherwise WifiList keeps its previous content.
                    WiFi.WifiList = Conf.WifiItem.WifiList;
                }
            });
        }
        // from ConfiguratorViewModel.cs
        async void ReadAllConfig()
        {
            ManualReset.CfgInfoClean(); // Очистка индикаторов
            Conf.Header.p_result = Result.NONE;

            // The three Block flags stay set during the reads and are cleared after the STATE
            // block; an exception in between leaves them set.
            MSItem.Block = true;
            Arm1_2.Block = true;
            Rs485.Block = true;

            // MS, ARM1_2 and RS485 are read only when the object is not OBJ_BLOCK, each awaited in
            // turn so they never overlap.
            if (Conf.Header.p_confobj != object_type.OBJ_BLOCK)
            {
                await Task.Run(() => ConfigStructure.GetParamItem(ConfigStruct.MS));
                await Task.Run(() => ConfigStructure.GetParamItem(ConfigStruct.ARM1_2));
                await Task.Run(() => ConfigStructure.GetParamItem(ConfigStruct.RS485));
            }

            if (Wireless.SelectedWrlsMaster != null)
                await Task.Run(() => Wireless.SelectedWrlsMaster.State.GetTimeLast.Get());
            await Task.Run(() => BlockInf.GetParamItem(Blocks.STATE));
            MSItem.Block = false;
            Arm1_2.Block = false;
            Rs485.Block = false;

            if (Wireless.SelectedWrlsMaster != null)
            {
                // The full master state is read only when the flag state_ti is exactly 1.
                if (Wireless.SelectedWrlsMaster.State.GetStateFlg.state_ti == 1)
                {
                    await Task.Run(() => Wireless.SelectedWrlsMaster.State.Get());
                }
            }
            ShowEndCommandMessage();
        }
        // from ConfiguratorViewModel.cs
        /// <summary>
        /// Записать конфигурацию умным образом
        /// </summary>
        /// <param name="askPermission">Спросить перед записью (true), или записать без вопросов (false)</param>
        async void WriteSmartConfguration(bool askPermission = true)
        {
            // Passing false skips the question; otherwise only an explicit true from the dialog
            // lets the write go on.
            if (askPermission)
            {
            bool? result = new DialogMessage("Запись конфигурации в прибор", @"Перед записью конфигурации в прибор убедитесь, что подключённый прибор соответствует отображаемой конфигурации. Записать сейчас?").ShowDialog();
                if (result != true)
                {
                    return;
                }
            }

            // Проверяем конфигурацию
            if (!VerifyConfiguration(false)) return;

            
            ManualReset.CfgWarnClean(); // Очищаем индикаторы

            // These values are taken before the write so that Compare after it can report what
            // changed.
            ManualReset.GetConf();      // Запоминаем значения для ручного сброса

            // Добавляем в список потоков;
            Streams.Add(Streams.CurrTitle());


            // The device path and a cleared result are set before any block is written.
            Conf.Header.path = CurrentDevice.Path;
            Conf.Header.p_result = Result.NONE;

            // Запись параметров пользователя в память
            await Task.Run(() => CurrentUserAccount.SaveToFile());
            // Initialize runs on a background thread and is awaited, so the conversions below see
            // the initialized Conf.
            await Task.Run(() => Conf.Initialize());

            // Journals and the relay mask are built from the UI collections before any sheet is
            // read.
            Conf.ConvertAndCreateJournals(PartCollection, EthCollection, RemoteCollection);
            Conf.OutItem.GetRelaysMask(OutCollection);
            
            // LIS equipment uses its own sheet structure; every other equipment uses ConfBrige.
            if (CurrentDevice.DeviceEquipment == Equipment.LIS)
            {
                Conf.SheetStructN(SheetStruct.Lis_smart_conf);
            }
            else
            {
                Conf.SheetStructN(SheetStruct.ConfBrige);
            }

            // Conf.Sh.CNum is itself the loop counter, from 1 to p_num_element inclusive: with 4
            // elements sheets 1 to 4 are read, each awaited, with a 10 ms pause on the calling
            // thread.
            for (Conf.Sh.CNum = 1; Conf.Sh.CNum <= Conf.Header.p_num_element; Conf.Sh.CNum++)
            {
                await Task.Run(() => ConfigStructure.GetParamItem(ConfigStruct.SH));
                Thread.Sleep(10);
            }
      
            ManualReset.Copy(Conf);     // Формирование конфигурации для ручного сброса
            // ManualReset.Copy takes its snapshot before Conf.Write stores the configuration.
            Conf.Write();                    // Запись конфигурации в память

            // Clears all MAX_WRLS_ARRAY_SIZE entries; the array is later copied into
            // ManualReset.Awrl.
            for (int i = 0; i < MAX_WRLS_ARRAY_SIZE; i++)
                Conf.Array_wrls[i] = 0;

            ConfigStructure.PutParamItem(ConfigStruct.MS);

            // zCount starts as every zone in the collection.
            int zCount = ZoneCollection.Count;

            // LD blocks are written only for struct types from PERS2R_PERS3 up and a
            // p_count_err_st other than 0x81.
            if (Conf.Header.p_struct_type >= Struct.PERS2R_PERS3 && Conf.Header.p_count_err_st != 0x81)
            {
                if (CheckModules(ModuleType.Pult_Control, 0) == true)
                {
                    // With a Pult_Control module the last zone is left out: 10 zones give 9.
                    zCount = ZoneCollection.Count - 1;
                }
                // Keeps only the low byte: 300 zones would become 44.
                zCount = zCount & 0x00FF;
                // Three LD writes follow: group 1 with number 0, then group 2 with p_outnum, then
                // group 2 with p_outnum2 except on S2000USB.
                Conf.Ld.group = 1;
                Conf.Ld.num = 0;
                
                ConfigStructure.PutParamItem(ConfigStruct.LD);

                Conf.Ld.group = 2;
                // Convert.ToByte throws OverflowException for a p_outnum outside 0 to 255.
                Conf.Ld.num = Convert.ToByte(Conf.Header.p_outnum);
                
                ConfigStructure.PutParamItem(ConfigStruct.LD);

                if (Conf.Header.p_struct_type != Struct.S2000USB)
                {
                    Conf.Ld.num = Conf.Header.p_outnum2;
                    ConfigStructure.PutParamItem(ConfigStruct.LD);
                }
            }

            // Zone index runs from 0 to zCount - 1, one ZN write each.
            for (Conf.Zn.Index = 0; Conf.Zn.Index < zCount; Conf.Zn.Index++)
            {
                ConfigStructure.PutParamItem(ConfigStruct.ZN);
            }

            // Partitions are processed on a background thread, each with a new Part, and
            // ActualPart is reset to 0 afterwards.
            await Task.Run(() =>
            {
                Conf.Part.ActualPart = 0;
                while (Conf.Part.ActualPart < Conf.Part.PartitionsCount)
                {
                    Part rdPart = new Part();
                    rdPart.GetPartitionConfig(Conf.Part.ActualPart, PartCollection, UserCollection, ZoneCollection);
                    Conf.Part.ActualPart++;
                }
                Conf.Part.ActualPart = 0;
            });

            if (Conf.Header.p_struct_type >= Struct.PERS2R_PERS3 && CheckModules(ModuleType.Bi_expander, 0))
            {
                // buzerTimer is AlarmTime times ten, truncated: AlarmTime 1.5 gives 15. The
                // partition is the one at Conf.BiItem.Partition.
                int buzerTimer = (int)(PartCollection[Conf.BiItem.Partition].AlarmTime * 10);
                // All four relay masks are converted with To232 and buzerTimer before the NR4
                // packs are sent.
                Conf.Nr4.FireRelay1 = (int)ConvertFaultMask(Conf.Nr4.FireRelay1, MaskDirection.To232, buzerTimer);
                Conf.Nr4.FireRelay2 = (int)ConvertFaultMask(Conf.Nr4.FireRelay2, MaskDirection.To232, buzerTimer);
                Conf.Nr4.FaultRelay1 = (int)ConvertFaultMask(Conf.Nr4.FaultRelay1, MaskDirection.To232, buzerTimer);
                Conf.Nr4.FaultRelay2 = (int)ConvertFaultMask(Conf.Nr4.FaultRelay2, MaskDirection.To232, buzerTimer);

                // Sends packs 0 to 3 with 100 ms pauses on the calling thread.
                for (Conf.Nr4.PackNum = 0; Conf.Nr4.PackNum < 4; Conf.Nr4.PackNum++)
                {
                    ConfigStructure.PutParamItem(ConfigStruct.NR4);
                    Thread.Sleep(100);
                }
            }
            
            
            ConfigStructure.PutParamItem(ConfigStruct.ARM1_2);
            ConfigStructure.PutParamItem(ConfigStruct.RS485);
            // These pauses block the calling thread, unlike the awaited steps.
            Thread.Sleep(500);
            //----------------------------------------------------------------- Wireless

            if (Conf.Header.p_struct_type >= Struct.PERS2R_PERS3 && Wireless.Items.Count != 0)
            {
                // Wireless data is written only for struct types from PERS2R_PERS3 up with at
                // least one wireless item.
                CheckModules(MODULES_WRLS);

                // Eight WRLS packs, numbered 0 to 7, 50 ms apart.
                for (Conf.Wrls.pack_number = 0; Conf.Wrls.pack_number < 8; Conf.Wrls.pack_number++)
                {
                    ConfigStructure.PutParamItem(ConfigStruct.WRLS);
                    Thread.Sleep(50);
                }
            }
            //-----------------------------------------------------------------
          
            ConfigStructure.PutParamItem(ConfigStruct.SETINFO);
            Thread.Sleep(500);

            if (Conf.Header.p_struct_type >= Struct.PERS2R_PERS3)
            {
                if (CheckModules(ModuleType.Auto_dialer, 0))
                {
                    // Dialer parameters are written only when the Auto_dialer module is present.
                    Conf.Programmable_Dialer.DoWriteParam();
                }
            }


            // WriteSecSync runs on a background thread and is awaited before the comparison.
            await Task.Run(() => WriteSecSync());

            // Сравнение конфигурации, считанной до записи и записанной
            ManualReset.Compare(Conf);
            // The wireless array cleared earlier is copied here.
            ManualReset.Awrl = new BitEx(Conf.Array_wrls).Copy();
            ManualReset.ShowCfgWarn(ManualReset.S);

            // ReadAllConfig is async void, so the read-back starts here and confLoaded becomes
            // true before it has finished.
            ReadAllConfig();

            CurrentDevice.confLoaded = true;
        }
        // from ConfiguratorViewModel.cs
        async void RdCurrentSheet()
        {
            ToUIbacklightSafely();
            StateInf().CleanupWithoutIndication();
            Conf.Header.p_result = Result.NONE;
            await Task.Run(() =>
            {
                // Преобразуем лист (шлейф) в массив байт, т.е. формируем пакет, готовимся записать
                FromUI();
                // FromUI runs first so Conf holds the screen's values; SheetStructN and CNum then
                // pick the sheet, the read fills it, and ToUI overwrites the screen with what was
                // read.
                Conf.SheetStructN((SheetStruct)Sheet.CurrentSheet);
                // The sheet number is cast to byte, so only its low eight bits are used.
                Conf.Sh.CNum = (byte)Sheet.CurrentSheetNumber;
                // Получаем лист (шлейф) в массив байт
                ConfigStructure.GetParamItem(ConfigStruct.SH);
                // Преобразуем лист (шлейф) из массива байт в объекты интерфейса
                ToUI();
            });
        }
        // from ConfiguratorViewModel.cs
        async void WrCurrentSheet()
        {
            StateInf().CleanupWithoutIndication();
            Conf.Header.p_result = Result.NONE;
            await Task.Run(() =>
            {
            FromUI();
            // Same order as RdCurrentSheet, but the sheet is written and the screen is not
            // refreshed.
            Conf.SheetStructN((SheetStruct)Sheet.CurrentSheet);
            Conf.Sh.CNum = (byte)Sheet.CurrentSheetNumber;
            ConfigStructure.PutParamItem(ConfigStruct.SH);
            });
        }
        // from ConfiguratorViewModel.cs
        async void AddKeyTM()
        {
            // The port state is refreshed before the checks, so the no-connection test below sees
            // the current state.
            CurrentDevice.BtnReadState = proto.IsPortOpened();

            // Keys are read only when the current device is TouchMemory.
            if (DeviceType.TouchMemory != CurrentDevice.CurDev)
            {
                ShowMsg("Не выбран прибор", NotifierType.Warning);
                return;
            }

            if (CurrentDevice.BtnReadState == ChannelState.NotAvailable)
            {
                ShowMsg("Идентификация невозможна, нет связи с прибором", NotifierType.Warning);
                return;
            }

            var task = Task.Run(() => tm.PollingStart());
            // task.Result is read after the await, so it no longer blocks.
            await task;
            bool result = task.Result;

            if (!result) return;

            DallasKey key = tm.GetDallasKeyContent;

            UpdateTouchCmd();

            // For a RAW key the method steps through KeyTypesQuantity types: for each it reads the
            // key again, keeps it only if its type equals the current type, then switches type and
            // polls again. Only USER, ADMIN and SERVICE are handled; a later match overwrites an
            // earlier one.
            if (key.Type == Keys.RAW)
            {
                for (int i = 0; i < tm.KeyTypesQuantity; i++)
                {
                    switch (tm.CurrentKeyType)
                    {
                        case Keys.USER:
                            key = tm.GetDallasKeyContent;
                            UpdateTouchCmd();
                            if (key.Type == Keys.USER)
                            {
                                SelectedUser.Key = key.Full.ToString(); // Заполняем место
                            }
                            break;
                        case Keys.ADMIN:
                            key = tm.GetDallasKeyContent;
                            UpdateTouchCmd();
                            if (key.Type == Keys.ADMIN)
                            {
                                SelectedUser.Key = key.Full.ToString(); // Заполняем место
                            }
                            break;
                        case Keys.SERVICE:
                            key = tm.GetDallasKeyContent;
                            UpdateTouchCmd();
                            if (key.Type == Keys.SERVICE)
                            {
                                SelectedUser.Key = key.Full.ToString(); // Заполняем место
                            }
                            break;
                    }
                    tm.SwitchNextKey();
                    // This poll runs on the calling thread and its result is not checked.
                    tm.PollingStart();
                }

            }
            else
            {
                // Any non-RAW key is stored at once; SelectedUser must not be null.
                SelectedUser.Key = key.Full.ToString();
            }
        }
        // from ConfiguratorViewModel.cs
        async void PultStatus()
        {
            // The reset runs off the UI thread; the status line appears after it finishes.
            await Task.Run( () =>
            SelectedPult.StateEx.Reset());
            UpdateStatus("Очистка состояния пульта: " + SelectedPult.NameInd);
        }
        // from ConfiguratorViewModel.cs
        async void PultTechInformation()
        {
            await Task.Run(() =>
            SelectedPult.TechInf.GetParamItem());
            UpdateStatus("Обновление заводской информации пульта: " + SelectedPult.NameInd);
        }
        // from ConfiguratorViewModel.cs
        async void PultInformation()
        {
            // Output Items
            BlockItem block = BlockCollection[(int)(Blocks.INF_OUT)];
            UpdateStatus(block.Title + "...");
            // The block shows Wait during the request and afterwards the bridge state from
            // GetBrigeStateResponse, whose out value is dropped.
            block.State = BlockState.Wait;
            await Task.Run(() =>
            SelectedPult.Inf.GetParamItem());
            block.State = proto.GetBrigeStateResponse(out _);

            UpdateAppInformationCommand(SelectedPult.Addr);
        }
        // from ConfiguratorViewModel.PresetsAndMasters.cs
        /// <summary>
        /// Включить/выключить выход
        /// </summary>
        private async void OutOnOff(bool switchOn)
        {
            proto.Polling = false;
            if (SelectedOut == null || SelectedOut.Suspended) return;

            if (NoteAboutNotSavedChanges(Fiber.Service.Blocks.Outputs)) return;

            SelectedOut.State.Processing = true;
            SelectedOut.State.ProcessingDescr = "WAIT";
            // During the request only the button for the opposite action stays enabled: switching
            // on disables On and leaves Off enabled.
            SelectedOut.State.OnButtonEnabled = !switchOn;
            SelectedOut.State.OffButtonEnabled = switchOn;
            try
            {
                var state = await proto.OutOnOff(SelectedOut.ID, switchOn); //с ожиданием ответа от прибора
                var curDevice = SelectedOut;
                if (SelectedOut.ID != curDevice.ID || SelectedOut.Suspended) return;
            }
            finally
            {
                // The finally acts on whatever SelectedOut is at that moment and re-enables both
                // buttons whatever the outcome.
                SelectedOut.State.Processing = false;
                SelectedOut.State.ProcessingDescr = "";
                SelectedOut.State.OnButtonEnabled = true;
                SelectedOut.State.OffButtonEnabled = true;
            }
        }
        // from ConfiguratorViewModel.PresetsAndMasters.cs
        /// <summary>
        /// получить состояние выхода
        /// </summary>
        private async void OutAllStatus()
        {
            proto.Polling = false;
            // device is captured once and used in the finally, so the flags are cleared on the
            // output that started the request even if the selection changed.
            Fiber.Model.OutItem device = SelectedOut;
            // Unlike OutOnOff, a running request on this output blocks a second one.
            if (device == null || device.Suspended || device.State.Processing) return;

            if (NoteAboutNotSavedChanges(Fiber.Service.Blocks.Outputs)) return;

            device.State.Processing = true;
            device.State.ProcessingDescr = "WAIT";
            try
            { 
                var state2 = await proto.OutAllStatus(device.ID);
                if (device != SelectedOut || device.Suspended) return;
            }
            finally
            {
                device.State.Processing = false;
                device.State.ProcessingDescr = "";
            }
        }
        // from ConfiguratorViewModel.PresetsAndMasters.cs
        /// <summary>
        /// функция записи значения нового статических входов/выходов
        /// </summary>
        private async void OutStatus(bool? lostFocus)
        {
            proto.Polling = false;
            if (SelectedOut == null || SelectedOut.Suspended) return;
            if (NoteAboutNotSavedChanges(Fiber.Service.Blocks.Outputs)) return;

            SelectedOut.State.Processing = true;
            SelectedOut.State.ProcessingDescr = "WAIT";
            try
            {
                // Sends the whole FuncOutCollection for the output's ID and waits for the answer.
                bool state = await proto.SetOutStatus(SelectedOut.ID, SelectedOut.FuncOutCollection);
                if (SelectedOut == null || SelectedOut.Suspended) return;
            }
            finally
            {
                SelectedOut.State.Processing = false;
                SelectedOut.State.ProcessingDescr = "";
            }
        }
        // from ConfiguratorViewModel.PresetsAndMasters.cs
        private async void WrlsCreateSystem(int NewType)
        {
            // The None type reloads the system from the settings file instead of creating one.
            if ((Fiber.ModelRaw.WirelessType)NewType == Fiber.ModelRaw.WirelessType.None)
            {
                // Wireless is set to null and the method waits 300 ms before assigning the new
                // value.
                Wireless = null;
                await Task.Delay(300);
                // When the file loads, the panel's system is taken from the collection; when it
                // fails, ShWrls is still refreshed from the collection.
                if (Fiber.Service.DeviceManager.GetInst().CreateWirelessFromFile("WirelessSettings.xml"))
                {
                    SelectedSh.ShWrls = Fiber.Service.DeviceManager.GetInst().GetWirelessFromCollection(SelectedSh.ID); 
                    if (SelectedSh.ShWrls != null)
                    {
                        Wireless = SelectedSh.ShWrls;
                        // A system of type None gets -1 for its channel, radio line and central
                        // control indexes.
                        if (SelectedSh.ShWrls.ManufactInd == (int)Fiber.ModelRaw.WirelessType.None)
                        {
                            Wireless.ChannelInd = -1;
                            Wireless.IdRadioLineInd = -1;
                            Wireless.CentralControlInd = -1;
                        }
                        // The adjusted system is saved back to WirelessSettings.xml.
                        new Fiber.Service.WirelessXMLSettings("WirelessSettings.xml", true).SaveWrls(Wireless);
                        // Selections that point at nothing are cleared: no master, no selected
                        // master; no sensors, no selected sensor.
                        if (Wireless.Master == null) Wireless.SelectedWrlsMaster = null;
                        if (Wireless.WrlsSensCollection.Count == 0) Wireless.SelectedWrlsSens = null;
                    }
                }
                else SelectedSh.ShWrls = DeviceManager.GetInst().GetWirelessFromCollection(SelectedSh.ID);
            }
            else
            {
                Wireless = null;
                await Task.Delay(300);
                // CreateWrls gets the type, the panel ID and 0; on success a master is added at
                // once, and on failure Wireless stays null and ShWrls is refreshed.
                Wireless = Fiber.Service.DeviceManager.GetInst().CreateWrls((Fiber.ModelRaw.WirelessType)NewType, this.SelectedSh.ID, 0);
                if (Wireless != null) await WrlsAddMaster();
                else SelectedSh.ShWrls = Fiber.Service.DeviceManager.GetInst().GetWirelessFromCollection(SelectedSh.ID);
            }
                            
        }
        // from ConfiguratorViewModel.PresetsAndMasters.cs
        private async void DelMasterLadogaRK(Fiber.ModelRaw.WirelessType type)
        {
            // No device exchange happens; the three indexes of the in-memory system are set to 0.
            Wireless.CentralControlInd = 0;
                Wireless.ChannelInd = 0;
                Wireless.IdRadioLineInd = 0;
            

        }
        // from ConfiguratorViewModel.PresetsAndMasters.cs
        private async void EditMasterAstraM()
        {
            proto.Polling = false;
            if (SelectedSh == null || Wireless == null || SelectedSh.State.Processing) return;

            if (NoteAboutNotSavedChanges(Fiber.Service.Blocks.Wireless)) return;

            SelectedSh.State.Processing = true;
            SelectedSh.State.ProcessingDescr = "WAIT";
            try
            {
                Fiber.Model.WrlsMasterItem wrlsMaster = Wireless.Master.SelectedWrlsMaster;
                if (wrlsMaster == null)
                {
                    new Fiber.View.DialogMessage("Не выбран мастер-блок", "Чтобы редактировать датчик, необходимо выбрать мастер-блок.").ShowDialog();
                    return;
                }
                WrlsMasterSettings wrlsDevices = await proto.WrlsMasterSearchEx(SelectedSh.ID);

                if (SelectedSh == null || Wireless == null || wrlsMaster != Wireless.Master.SelectedWrlsMaster) return;

                
                // Channel and radio line come from the search only when it returned settings, then
                // the sensor counter is updated.
                if (wrlsDevices != null )
                {
                    Wireless.ChannelInd = wrlsDevices.ChannelInd;
                    Wireless.IdRadioLineInd = wrlsDevices.IdRadioLineInd;
                    UpdateNumSensCounter();
                }
            }
            finally
            {
                SelectedSh.State.Processing = false;
                SelectedSh.State.ProcessingDescr = "";
            }
        }
        // from ConfiguratorViewModel.PresetsAndMasters.cs
        private async void EditMasterLadogaRK(Fiber.ModelRaw.WirelessType manufact)
        {
            proto.Polling = false;
            if (SelectedSh == null || Wireless == null || SelectedSh.State.Processing) return;

            if (NoteAboutNotSavedChanges(Fiber.Service.Blocks.Wireless)) return;

            SelectedSh.State.Processing = true;
            SelectedSh.State.ProcessingDescr = "WAIT";

            try
            {
                Fiber.Model.WrlsMasterItem wrlsMaster = Wireless.Master.SelectedWrlsMaster;

                if (wrlsMaster == null)
                {
                    new Fiber.View.DialogMessage("Не выбран мастер-блок", "Чтобы редактировать датчик, необходимо выбрать мастер-блок.").ShowDialog();
                    return;
                }
                WrlsMasterSettings wrlsDevices = await proto.WrlsMasterSearchEx(SelectedSh.ID);

                if (SelectedSh == null|| Wireless == null || wrlsMaster != Wireless.Master.SelectedWrlsMaster) return;

               
                if (wrlsDevices != null)
                {
                    Wireless.ChannelInd = wrlsDevices.ChannelInd;
                    Wireless.IdRadioLineInd = wrlsDevices.IdRadioLineInd;

                    // The retranslators are replaced by those read from the master and each gets
                    // the given type, so a change between LadogaRK and LadogaRKI reaches every
                    // one.
                    Wireless.RetranslatorCollection = wrlsDevices.Retranslator;
                    // -- смена типа в Ладога-РК <--> Ладога-РКИ при изменении ID --
                    for (int i = 0; i < Wireless.RetranslatorCollection.Count; i++)
                    {
                        Wireless.RetranslatorCollection[i].ManufactInd = (int)manufact;
                    }
                    // Saved to WirelessSettings.xml right after the type change.
                    new WirelessXMLSettings("WirelessSettings.xml", true).SaveWrls(Wireless);
                    if(Wireless.SelectedWrlsRetranslator != null)
                    {
                        // Indicator settings go only to the selected retranslator, if any.
                        Wireless.SelectedWrlsRetranslator.ZeroLevelSignalIndicator = wrlsDevices.ZeroLevelSignalIndicator;
                        Wireless.SelectedWrlsRetranslator.IndicatorTimeout = wrlsDevices.IndicatorTimeout;
                    }

                }
            }
            finally
            {
                SelectedSh.State.Processing = false;
                SelectedSh.State.ProcessingDescr = "";
            }
        }
        // from ConfiguratorViewModel.PresetsAndMasters.cs
        private async void MasterPropertiesAstraM()
        {
            proto.Polling = false;
            if (SelectedSh == null || Wireless == null || SelectedSh.State.Processing) return;
            if (NoteAboutNotSavedChanges(Fiber.Service.Blocks.Wireless)) return;

            SelectedSh.State.Processing = true;
            SelectedSh.State.ProcessingDescr = "WAIT";
            try
            {
                // Both MasterProperties variants send the same WrlsWirelessSet for the panel ID.
                bool state = await proto.WrlsWirelessSet(SelectedSh.ID);

                if (SelectedSh == null || Wireless == null) return;
            }
            finally
            {
                SelectedSh.State.Processing = false;
                SelectedSh.State.ProcessingDescr = "";
            }

        }
        // from ConfiguratorViewModel.PresetsAndMasters.cs
        private async void MasterPropertiesLadogaRK()
        {
            proto.Polling = false;
            if (SelectedSh == null || Wireless == null || SelectedSh.State.Processing) return;
            if (NoteAboutNotSavedChanges(Fiber.Service.Blocks.Wireless)) return;

            SelectedSh.State.Processing = true;
            SelectedSh.State.ProcessingDescr = "WAIT";
            try
            {
                    bool state = await proto.WrlsWirelessSet(SelectedSh.ID);
                

                if (SelectedSh == null|| Wireless == null) return;
            }
            finally
            {
                SelectedSh.State.Processing = false;
                SelectedSh.State.ProcessingDescr = "";
            }

        }
        // from ConfiguratorViewModel.PresetsAndMasters.cs
        /// <summary>
        /// запись версии мастер-устройства
        /// </summary>
        private async void WrlsVersionMaster()
        {
            proto.Polling = false;
            if (SelectedSh == null || Wireless == null || SelectedSh.State.Processing) return;
            if (NoteAboutNotSavedChanges(Fiber.Service.Blocks.Wireless)) return;

            SelectedSh.State.Processing = true;
            SelectedSh.State.ProcessingDescr = "WAIT";
            try
            {
                Fiber.Model.WrlsMasterItem wrlsMaster = Wireless.Master.SelectedWrlsMaster;
                if (wrlsMaster == null)
                {
                    new Fiber.View.DialogMessage("Не выбран мастер-блок", "Чтобы редактировать датчик, необходимо выбрать мастер-блок.").ShowDialog();
                    return;
                }
                // The version request is sent for the system's own ManufactInd.
                string version = await proto.WrlsGetVersion(SelectedSh.ID, (Fiber.ModelRaw.WirelessType)Wireless.ManufactInd);

                if (SelectedSh == null || Wireless == null || wrlsMaster != Wireless.Master.SelectedWrlsMaster) return;

                // An empty string means the master did not answer.
                if (version == "")
                {
                    new Fiber.View.DialogMessage("Результат", "Устройство не отвечает").ShowDialog();
                }
                else
                {
                    new Fiber.View.DialogMessage("Версия мастер-блока", "Версия ПО: " + version).ShowDialog();
                }
            }
            finally
            {
                SelectedSh.State.Processing = false;
                SelectedSh.State.ProcessingDescr = "";
            }
        }
        // from ConfiguratorViewModel.PresetsAndMasters.cs
        /// <summary>
        /// Сохранить настройки сети ИБ8001v2 АСТРА--М
        /// </summary>
        private async void WrlsSaveNet()
        {
            proto.Polling = false;
            if (SelectedSh == null || Wireless == null) return;
            if (NoteAboutNotSavedChanges(Fiber.Service.Blocks.Wireless)) return;

            // The network methods below neither check nor set Processing.
            if (SelectedSh == null || Wireless == null) return;
            bool state = await proto.WrlsSaveNet(SelectedSh.ID);//записать данные на прибор с ожиданием ответа
        }
        // from ConfiguratorViewModel.PresetsAndMasters.cs
        /// <summary>
        /// загрузить настройки сети мастер-устройства
        /// </summary>
        private async void WrlsGetNet()
        {
            proto.Polling = false;
            if (SelectedSh == null || Wireless == null || Wireless.Master == null) return;
            if (NoteAboutNotSavedChanges(Fiber.Service.Blocks.Wireless)) return;

            // Unlike its neighbours this needs Wireless.Master to be non-null as well.
            Fiber.Controller.NetSettings Net = await proto.WrlsGetNet(SelectedSh.ID);//получить данные о состоянии прибора с ожиданием ответа

            if (SelectedSh == null|| Wireless == null || Wireless.Master == null) return;
        }
        // from ConfiguratorViewModel.PresetsAndMasters.cs
        /// <summary>
        /// запись настроек сети ИБ8001v2 АСТРА--М
        /// </summary>
        private async void WrlsSetNet()
        {
            proto.Polling = false;
            if (SelectedSh == null || Wireless == null) return;
            if (NoteAboutNotSavedChanges(Fiber.Service.Blocks.Wireless)) return;

            bool state = await proto.WrlsSetNet(SelectedSh.ID);//записать данные на прибор с ожиданием ответа

            if (SelectedSh == null|| Wireless == null) return;
        }
        // from ConfiguratorViewModel.PresetsAndMasters.cs
        /// <summary>
        /// применить настройки сети ИБ8001v2 АСТРА--М
        /// </summary>
        private async void WrlsApplyNet()
        {
            proto.Polling = false;
            if (SelectedSh == null || Wireless == null) return;
            if (NoteAboutNotSavedChanges(Fiber.Service.Blocks.Wireless)) return;

            bool state = await proto.WrlsApplyNet(SelectedSh.ID);//с ожиданием ответа

            if (SelectedSh == null|| Wireless == null) return;
        }
        // from ConfiguratorViewModel.PresetsAndMasters.cs
        /// <summary>
        /// постановка или снятие на охрану датчиков
        /// </summary>
        private async void SensArm(byte com)
        {
            proto.Polling = false;
            if (SelectedSh == null || Wireless == null || SelectedSh.State.Processing) return;
            if (NoteAboutNotSavedChanges(Fiber.Service.Blocks.Wireless)) return;

            SelectedSh.State.Processing = true;
            SelectedSh.State.ProcessingDescr = "WAIT";
            try
            {
                bool state;
                // The selected master's Manufact, not Wireless.ManufactInd, picks the command; a
                // master must be selected. For CubeRK4_08, LadogaRK and LadogaRKI only the panel
                // ID is sent, not com.
                switch (Wireless.Master.SelectedWrlsMaster.Manufact)
                {
                    case Fiber.ModelRaw.WirelessType.AstraM: state = await proto.WrlsSensArm(SelectedSh.ID, com); break;
                    case Fiber.ModelRaw.WirelessType.CubeRK4_08:
                    case Fiber.ModelRaw.WirelessType.LadogaRK:
                    case Fiber.ModelRaw.WirelessType.LadogaRKI: state = await proto.WrlsSensArmLadogaRK(SelectedSh.ID); break;

                    default: state = await proto.WrlsSensArm(SelectedSh.ID, com); break;
                }

                if (SelectedSh == null || Wireless == null) return;

                // A success dialog shows only for true; a false result is silent.
                if (state == true) new Fiber.View.DialogMessage("Выполнено успешно").ShowDialog();
            }
            finally
            {
                SelectedSh.State.Processing = false;
                SelectedSh.State.ProcessingDescr = "";
            }
        }
        // from ConfiguratorViewModel.PresetsAndMasters.cs
        /// <summary>
        /// перенести все датчики на один ретранслятор
        /// </summary>
        private async void WrlsReplaceSens()
        {
            proto.Polling = false;
            // Unlike most handlers here, this guard tells the user why nothing happens.
            if (SelectedSh == null || Wireless == null || SelectedSh.State.Processing)
            {
                new Fiber.View.DialogMessage("Сообщение", "Операция невозможна потому, что SelectedSh == null || Wireless == null").ShowDialog();
                return;
            }

            if (NoteAboutNotSavedChanges(Fiber.Service.Blocks.Wireless)) return;

            if (Wireless != null && (Fiber.ModelRaw.WirelessType)Wireless.ManufactInd == Fiber.ModelRaw.WirelessType.LadogaRK)
            {
                // For LadogaRK the sensor's Loop must index into the collection: Loop 4 needs at
                // least 5 sensors. A sensor must be selected.
                if (Wireless.WrlsSensCollection.Count < Wireless.SelectedWrlsSens.Loop + 1)
                {
                    new Fiber.View.DialogMessage("Номер шлейфа принимает неверное значение").ShowDialog();
                    return;
                }
            }

            if (SelectedSh != null && Wireless != null && !SelectedSh.State.Processing)
            {
                if (Wireless != null && (Fiber.ModelRaw.WirelessType)Wireless.ManufactInd == Fiber.ModelRaw.WirelessType.LadogaRK)
                {

                    // проверка на наличие в коллекции сенсоров привязанных к мастеру сенсоров, что бы не было дубляжей
                    // (считанные с мастера и с файла конфигурации)
                    // не записываем мастера в датчики! Если мы меняем номер мастера, добавляя его к устройству, на этом же мастере,
                    // удаляем старую его запись
                    if (Wireless.SelectedWrlsSens.Id == Wireless.SelectedWrlsMaster.Id)
                    {
                        new Fiber.View.DialogMessage("Операция невозможна!", "Нельзя перенести мастер на мастер!").ShowDialog();
                        return;
                    }
                }
                //вызвать диалог
                Wireless.SelectedWrlsSens.State = 2;
                // The sensor's State stays 2 while the dialog is open; WrlsMoveSensToRetranslator
                // sets it back to 0.
                DialogRetranslator dialog = new DialogRetranslator(Wireless);
                if (dialog.ShowDialog() == true)
                {//проверки
                    int sensor;
                    //скачать коллекцию датчиков с мастер-устройства и выбрать по ID найденный датчик
                    Wireless.FindWrlsSensCollection(Wireless.ChannelInd, Wireless.Master.SelectedWrlsMaster.Id);
                    // Location, detector type and setting come from the dialog's choice only when
                    // a sensor is still selected after the search.
                    if (Wireless.SelectedWrlsSens != null)
                    {
                        //скопировать необходимую информацию
                        Wireless.SelectedWrlsSens.LocationInfo = dialog.SelectedWrlsSens.LocationInfo;
                        Wireless.SelectedWrlsSens.TypeDetInd = dialog.SelectedWrlsSens.TypeDetInd;
                        Wireless.SelectedWrlsSens.SettingInd = dialog.SelectedWrlsSens.SettingInd;
                    }
                    sensor = Wireless.SelectedWrlsSens.Id;
                    //сформировать коллекцию ретранслятор + датчик
                    Fiber.Service.WirelessXMLSettings.CreateWrlsSensCollectionEx(Wireless.WrlsSensCollection, Wireless.RetranslatorCollection);
                    //перенести датчик
                    string message = await WrlsMoveSensToRetranslator(sensor);
                    // Whatever text the move returned is shown, and TranslateAnswer then decides
                    // whether it counts as success.
                    new Fiber.View.DialogMessage(message, 0).ShowDialog();
                    //если перенос произошел успешно, найти датчик в коллекции и удалить его
                    if (Fiber.Controller.ProtocolEx.TranslateAnswer("Ошибка при отсылке команды", message) == 0)
                    {//проверки
                        foreach (Fiber.Model.WrlsSensItem Item in Wireless.WrlsSensCollection)
                        {
                            // Items are matched on ID; a sensor on retranslator index 0 stays in
                            // the collection.
                            if (Item.ID == sensor)
                            {
                                //нужен ли первый(или нулевой ретранслятор)?
                                if (Item.Retranslator.RetranslatorInd != 0)
                                    Wireless.WrlsSensCollection.Remove(Item);//удалить датчик
                                // The break right after Remove stops the foreach before it
                                // advances over the changed collection.
                                break;//выйти из цикла
                            }
                        }
                    }
                    else
                    {//закрыть порт
                        // Any other answer closes the port through proto.Port.
                        proto.Port.Close();
                    }
                }//if (Dialog == true)
            }//if (SelectedSh != null && !SelectedSh.State.Processing)
            else
                new Fiber.View.DialogMessage("Сообщение", "Операция невозможна потому, что SelectedSh == null || SelectedSh.State.Processing").ShowDialog();
        }//private async void WrlsReplaceSens()
        // from ConfiguratorViewModel.PresetsAndMasters.cs
        /// <summary>
        /// добавить датчик
        /// </summary>
        private async Task<string> WrlsAddSens(bool IntoMaster, bool IntoUser, bool replace = false)
        {
            proto.Polling = false;
            // Processing is set before the replace dialog and the Wireless check, so those two
            // early returns leave it set.
            SelectedSh.State.Processing = true;
            SelectedSh.State.ProcessingDescr = "WAIT";
            if (replace == true)
            {
                var DialogMessage = new Fiber.View.DialogMessage("Замена датчика", "Перед тем как заменить датчик, проверьте следующее:\n" +
                    "1) Мастер-блок выбран правильно\n" +
                    "2) Если в мастер-блоке уже хранится старый датчик, то он воспринимается как неисправный и выводит сообщение 'Свободный номер отсутствует'. В таком случае его необходимо удалить, а затем добавить вновь\n" +
                    "3) В помещении, где будет установлен датчик(а) не работает сирена\n" +
                    "4) Не должно быть регистрации с ранее установленных датчиков(а) в этом помещении\n" + 
                    "Продолжить замену датчика?");
                // A dialog closed with a null result still goes on with the replacement.
                if (DialogMessage.ShowDialog() == false) return "Датчик не заменён";
            }
            
            if (Wireless == null) return "Не создано устройство беспроводной связи";
            // The selected sensor is captured first; its TitleInd is used after the add to find
            // the item again.
            Fiber.Model.WrlsSensItem WrlsS = Wireless.SelectedWrlsSens;
            string res;

            // для Отдельного датчика видим Id мастера в списке мастеров
            if (Wireless.ManufactInd == (int)Fiber.ModelRaw.WirelessType.AstraM)
            {
                res = await AddSensAstraM(IntoUser);
            }
            else if (Wireless.ManufactInd == (int)Fiber.ModelRaw.WirelessType.LadogaRK)
            {
                // For Ladoga systems the master whose Id equals the sensor's IdForMaster becomes
                // selected; with no match the previous selection stays.
                for (int i = 0; i < Wireless.Master.WrlsMasterCollection.Count; i++)
                {
                    if (Wireless.Master.WrlsMasterCollection[i].Id == WrlsS.IdForMaster)
                    {
                        Wireless.Master.SelectedWrlsMaster = Wireless.Master.WrlsMasterCollection[i];
                        break;
                    }
                }

                res = await AddSensLadogaRK(Fiber.ModelRaw.WirelessType.LadogaRK);

                // после добавления данные перезапишутся и тп
                foreach (var Item in Wireless.WrlsSensCollection) if (Item.TitleInd == WrlsS.TitleInd) { Wireless.SelectedWrlsSens = Item; break; }
            }
            else if (Wireless.ManufactInd == (int)Fiber.ModelRaw.WirelessType.LadogaRKI)
            {
                for (int i = 0; i < Wireless.Master.WrlsMasterCollection.Count; i++)
                {
                    if (Wireless.Master.WrlsMasterCollection[i].Id == WrlsS.IdForMaster)
                    {
                        Wireless.Master.SelectedWrlsMaster = Wireless.Master.WrlsMasterCollection[i];
                        break;
                    }
                }

                res = await AddSensLadogaRK(Fiber.ModelRaw.WirelessType.LadogaRKI);

                // после добавления данные перезапишутся и тп
                foreach (var Item in Wireless.WrlsSensCollection) if (Item.TitleInd == WrlsS.TitleInd) { Wireless.SelectedWrlsSens = Item; break; }

            }
            else
            {
                res = "Непредвиденная ошибка";
            }
              
            // Runs for every system type; the captured sensor must not be null.
            RebuildSensCollection(WrlsS.TitleInd);
            WrlsS.State = 0;
            if (SelectedSh != null && SelectedSh.State != null)
            {
                SelectedSh.State.Processing = false;
                // ProcessingDescr is set to the result text instead of being cleared.
                SelectedSh.State.ProcessingDescr = res;
            }
            return res;
        }
        // from ConfiguratorViewModel.PresetsAndMasters.cs
        /// <summary>
        /// Перенос датчика на другой ретранслятор
        /// </summary>
        private async Task<string> WrlsMoveSensToRetranslator(int sensor)
        {
            proto.Polling = false;
            // The sensor shows State 2 during the move; the finally sets it back to 0.
            Wireless.SelectedWrlsSens.State = 2;
            try
            {
                // A difference IndUst - PosShleif of 8 or more shows the same message, e.g. 12 - 3
                // = 9, and the method still goes on.
                if (SelectedSh.IndUst - SelectedSh.PosShleif == 8)
                    new Fiber.View.DialogMessage("ИДТЧК не привязан к ретранслятору").ShowDialog();
                else if (SelectedSh.IndUst - SelectedSh.PosShleif > 8)
                    new Fiber.View.DialogMessage("ИДТЧК не привязан к ретранслятору").ShowDialog();

                // Early returns still pass through the finally below.
                if (SelectedSh == null || Wireless == null || SelectedSh.State.Processing) return "WrlsMoveSensToRetranslator -> SelectedSh == null || Wireless == null || SelectedSh.State.Processing";
                if (NoteAboutNotSavedChanges(Fiber.Service.Blocks.Wireless)) return "WrlsMoveSensToRetranslator -> NoteAboutNotSavedChanges(Service.Blocks.Wireless))";

                SelectedSh.State.Processing = true;
                SelectedSh.State.ProcessingDescr = "WAIT";

                // The AstraM path returns a success text whenever ReplaceSensorAstra returns true,
                // which it does when the device command succeeds.
                if (Wireless.ManufactInd == (int)ModelRaw.WirelessType.AstraM)
                    return await ReplaceSensorAstra(sensor) ? "Датчик переведён на ретранслятор" : "Произошла ошибка";
                else if ((ModelRaw.WirelessType)Wireless.ManufactInd == ModelRaw.WirelessType.LadogaRK ||
                         (ModelRaw.WirelessType)Wireless.ManufactInd == ModelRaw.WirelessType.LadogaRKI)
                    return await WrlsMoveSensToRetranslatorLadogaRK((ModelRaw.WirelessType)Wireless.ManufactInd, (byte)sensor) == "Ок" ? "Датчик переведён на ретранслятор" : "Произошла ошибка";
                else
                    return "Ошибка";
            }
            finally
            {
                // Every path, including the early returns, clears Processing and resets the
                // sensor's State.
                SelectedSh.State.Processing = false;
                SelectedSh.State.ProcessingDescr = "";
                Wireless.SelectedWrlsSens.State = 0;
            }
        }
        // from ConfiguratorViewModel.PresetsAndMasters.cs
        /// <summary>
        /// удалить датчик
        /// </summary>
        private async Task<bool> WrlsDelSens(bool cleaningAfter = true)
        {
            proto.Polling = false;
            var sensor = Wireless.SelectedWrlsSens;
            if (sensor == null) return false;
            // A sensor carrying one of these two placeholder titles is dropped locally without
            // confirmation or a device command; it leaves the collection only when RemoveDevice
            // returns true, and true is returned either way.
            if (sensor.TitleInd == "Не задано мастер-устройство" || sensor.TitleInd == "Не выбран мастер-блок")
            {
                if (RemoveDevice(Fiber.ModelRaw.WirelessType.AstraM, sensor))
                    Wireless.WrlsSensCollection.Remove(sensor);
                SelectedSh.NumSens = Wireless.WrlsSensCollection.Count;

                Wireless.SelectedWrlsSens = null;
                return true;
            }
            try
            {
                var DialogMessage = new Fiber.View.DialogMessage("Удаление записи", "Действительно удалить?");
                if (DialogMessage.ShowDialog() == false)
                    return false;

                // The number sent to the device is the selected sensor's Id.
                int nmb = Wireless.SelectedWrlsSens.Id;
                SelectedSh.State.Processing = true;
                SelectedSh.State.ProcessingDescr = "WAIT";

                bool state;
                // An unknown system type gives false, so nothing is removed.
                switch ((Fiber.ModelRaw.WirelessType)Wireless.ManufactInd)
                {
                    case Fiber.ModelRaw.WirelessType.AstraM: state = await DelSensAstraM(nmb); break;
                    case Fiber.ModelRaw.WirelessType.LadogaRK: state = await DelSensLadogaRK(nmb, Fiber.ModelRaw.WirelessType.LadogaRK); break;
                    case Fiber.ModelRaw.WirelessType.LadogaRKI: state = await DelSensLadogaRK(nmb, Fiber.ModelRaw.WirelessType.LadogaRKI); break;
                    default: state = false; break;
                }

                if (state)
                {
                    // RemoveDevice is called with AstraM whatever the system type.
                    if (RemoveDevice(Fiber.ModelRaw.WirelessType.AstraM, sensor))
                        Wireless.WrlsSensCollection.Remove(sensor);
                    Wireless.SelectedWrlsSens = null;
                    SelectedSh.NumSens = Wireless.WrlsSensCollection.Count;
                    Fiber.View.DialogMessage msg = new Fiber.View.DialogMessage("Удаление датчика", "Удаление датчика произошло успешно");
                    msg.ShowDialog();

                }
                // Returns true whenever the user confirmed and no InvalidOperationException
                // occurred, even if the device refused; AddSensAstraM stops only on false.
                return true;
            }//try
            catch (System.InvalidOperationException expt)
            {
                proto.ClosePort();
                
                new Fiber.View.DialogMessage("Сообщение", expt.Message).ShowDialog();
                return false;
            }
            finally
            {
                // Runs for every path in the try, including a declined confirmation.
                SelectedSh.State.Processing = false;
                SelectedSh.State.ProcessingDescr = "";
            }
        }
        // from ConfiguratorViewModel.PresetsAndMasters.cs
        /// <summary>
        /// очистить устройства беспроводной связи
        /// </summary>
        private async Task WrlsDelAllSens()
        {
            proto.Polling = false;
            if (SelectedSh == null || Wireless == null) { return; }
            if (SelectedSh.State.Processing) { return; }
            if (NoteAboutNotSavedChanges(Fiber.Service.Blocks.Wireless)) { return; }

            var DialogMessage = new Fiber.View.DialogMessage("Очистка памяти мастер-устройства", "Действительно очистить?");
            if (DialogMessage.ShowDialog() == false) { return; }

            SelectedSh.State.Processing = true;
            SelectedSh.State.ProcessingDescr = "WAIT";
            // An unknown system type matches no case and sends nothing.
            switch ((Fiber.ModelRaw.WirelessType)Wireless.ManufactInd)
            {
                case Fiber.ModelRaw.WirelessType.AstraM:
                    await DellAllSensAstraM();
                    break;
                case Fiber.ModelRaw.WirelessType.LadogaRK:
                    await DellAllSensLadogaRK(Fiber.ModelRaw.WirelessType.LadogaRK);
                    break;
                case Fiber.ModelRaw.WirelessType.LadogaRKI:
                    await DellAllSensLadogaRK(Fiber.ModelRaw.WirelessType.LadogaRKI);
                    break;
                default:
                    break;
            }

            // The selection and NumSens are reset after the dispatch whatever its outcome.
            Wireless.SelectedWrlsSens = null;
            SelectedSh.NumSens = 0;
            SelectedSh.State.Processing = false;
            SelectedSh.State.ProcessingDescr = "";
        }
        // from ConfiguratorViewModel.PresetsAndMasters.cs
        /// <summary>
        /// Проверить состояние шлейфа CMD-.04
        /// </summary>
        private void WrlsStatus(bool? lostFocus)
        {
            if (Wireless == null) return;
            // LadogaRK and LadogaRKI share one handler; both handlers are async void and are not
            // awaited.
            switch ((Fiber.ModelRaw.WirelessType)Wireless.ManufactInd)
            {
                case Fiber.ModelRaw.WirelessType.AstraM:
                    WrlsStatusAstraM(lostFocus);
                    break;
                case Fiber.ModelRaw.WirelessType.LadogaRK:
                    WrlsStatusLadogaRK(lostFocus);
                    break;
                case Fiber.ModelRaw.WirelessType.LadogaRKI:
                    WrlsStatusLadogaRK(lostFocus);
                    break;
            }
        }
        // from ConfiguratorViewModel.PresetsAndMasters.cs
        /// <summary>
        /// Проверить состояние шлейфа ИБ8001v2 CMD-.04 АСТРА--М
        /// </summary>
        private async void WrlsStatusAstraM(bool? lostFocus)
        {
            proto.Polling = false;
            if (SelectedSh == null || Wireless == null || SelectedSh.State.Processing) return;
            if (NoteAboutNotSavedChanges(Fiber.Service.Blocks.Wireless)) return;

            SelectedSh.State.Processing = true;
            SelectedSh.State.ProcessingDescr = "WAIT";
            try
            {
                // The status result is awaited but only the busy state is updated here.
                bool? state = await proto.WrlsStatus(SelectedSh.ID);

                if (SelectedSh == null || Wireless == null) return;
            }
            finally
            {
                SelectedSh.State.Processing = false;
                SelectedSh.State.ProcessingDescr = "";
            }
        }
        // from ConfiguratorViewModel.PresetsAndMasters.cs
        /// <summary>
        /// Проверить состояние шлейфа Ладога-РК(И)
        /// </summary>
        private async void WrlsStatusLadogaRK(bool? lostFocus)
        {
            proto.Polling = false;
            if (SelectedSh == null || Wireless == null || SelectedSh.State.Processing) return;
            if (NoteAboutNotSavedChanges(Fiber.Service.Blocks.Wireless)) return;

            SelectedSh.State.Processing = true;
            SelectedSh.State.ProcessingDescr = "WAIT";
            try
            {
                // Same flow as the AstraM status check, with the Ladoga status command.
                bool? state = await proto.WrlsWirelessStatusLadogaRK(SelectedSh.ID);
                if (SelectedSh == null || Wireless == null) return;
            }
            finally
            {
                SelectedSh.State.Processing = false;
                SelectedSh.State.ProcessingDescr = "";
            }
        }
        // from ConfiguratorViewModel.RepeatersAndSensorRemoval.cs
        public async Task<string> WrlsLadogaRKRegisterSensAsync(ModelRaw.WirelessType manufact, bool IntoMaster = false, bool IntoUser = false)
        {
            string resultMsg = "";                
            int relay = 0;
            int brshs;
            // From a master: its TitleInd must parse to a positive number n, and brshs becomes (n
            // - 1) << 5, so "3" gives 64; anything else returns an empty string.
            if (IntoMaster)
            {
                if (Int32.TryParse(Wireless.Master.SelectedWrlsMaster.TitleInd, out brshs) && brshs > 0)
                    brshs = ((brshs - 1) << 5) ;
                else return "";
            }
            else 
            {
                int num = 1;
                // The second DialogAdd argument is true for every system except LadogaRKI.
                DialogAdd da = new DialogAdd(Wireless, manufact != WirelessType.LadogaRKI, true);
                bool? dall = da.ShowDialog();
                if (dall == true)
                {
                    num = da.Number;
                    relay = da.RetrNumber;
                }
                else return "";
                // brshs holds the number above the low five bits and the relay in them: number 2,
                // relay 3 gives 32 + 3 = 35; relay 33 is masked to 1.
                brshs = ((num - 1) << 5) + (relay & 0x1F) ;
                da = null;
            }


            // Next with bounds 1 and 255 yields 1 to 254, so rnd is never 0.
            rnd = (byte)Rand.Next(1, 255);
            // The registration command runs on a background thread; a false result returns the
            // still-empty resultMsg.
            bool res0 = await Task.Factory.StartNew(() => proto.WrlsRegisterLadogaRK(manufact, brshs, rnd));
            if (!res0)
            {                    
                return resultMsg;
            }

            BusyFrame = true;
            BusyFrameContent = "Регистрация датчика...";
            BusyFrameSmallContent = "Переведите добавляемый датчик в режим регистрации и ждите завершения операции.";
            // Waits until the parser has stored a registered sensor item; a false result goes to
            // the cancel branch.
            bool res = await PollingParser(() => spy.dc.RegisterSensItem != null);
            if (res)                    
            {
                // The new sensor's title is the address reported in RegSensResLadogaRK.
                var item = new Model.WrlsSensItem() { Active = true, Description = "", TitleInd = Conf.RegSensResLadogaRK.sensor_addr.ToString() };
                Wireless.WrlsSensCollection.Add(item);
                Wireless.SelectedWrlsSens = item;
                Wireless.SelectedWrlsSens.SensRelay = relay;
                Wireless.DisplayCurRetranslator = Wireless.GetDisplayCurRetranslator();
                resultMsg = item.TitleInd;
                // The configuration slot is filled only for an address below MaxWirelessSens;
                // otherwise an empty string is returned, though the item is already in the
                // collection.
                if (Conf.RegSensResLadogaRK.sensor_addr < Model.CurrentDevice.MaxWirelessSens)
                {
                    Conf.LoopWrls[Conf.RegSensResLadogaRK.sensor_addr] = new SensWirelessConfig()
                    {
                        SensID = Service.Const.ID_WIRELESS_SENS
                    };
                    // SensType is the description of the enum value equal to sens_type; with no
                    // match, FirstOrDefault yields 0 and that value is described instead.
                    int[] arr = Enum.GetValues(typeof(SensTypeLadogaRK)).Cast<int>().ToArray();
                    Wireless.SelectedWrlsSens.SensType = EnumHelper.Description((SensTypeLadogaRK)arr.Where(t => t == Conf.RegSensResLadogaRK.sens_type).FirstOrDefault());
                    new ControllerRaw.WrlsSensSync().Put(Wireless.SelectedWrlsSens);
                }
                else return "";

                string currSens = "";
                // The collection is rebuilt around the new sensor's title.
                if (Wireless != null) currSens = Wireless.SelectedWrlsSens.TitleInd;
                RebuildSensCollection(currSens);

                if (IntoUser)
                {
                    // For a user add the sensor is attached to SelectedUser, whose TitleInd must
                    // parse as a number; access is turned off at index TitleInd - 1, and only on
                    // success is the block item cleared from zero.
                    UserSensCompose(UserCollection);
                    SelectedUser.SensIndItem = Wireless.SelectedWrlsSens;
                    UserSensDescription(SelectedUser);
                    if (await Task.Factory.StartNew(() => spy.dc.TurnOffAccess(SelectedBlock, (byte)(Int32.Parse(SelectedUser.TitleInd) - 1), 2)))
                        spy.TurnOffBlockItemFromZero(SelectedBlock, (byte)(Int32.Parse(SelectedUser.TitleInd) - 1));
                }
            }
            else
            {
                // Cancelling sends the registration command again with a fresh rnd and an empty
                // payload, then waits until the registered item is gone.
                rnd = (byte)Rand.Next(1, 255);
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
        // from ConfiguratorViewModel.RepeatersAndSensorRemoval.cs
        public async Task<bool> DelSensLadogaRK(int nmb, ModelRaw.WirelessType SystemType)
        {
                rnd =(byte) Rand.Next(1, 255);
                // Sends delete_sens with a fresh rnd, the number cut to a byte, 2 and a single
                // zero byte; a false send returns at once.
                bool res0 = await Task.Factory.StartNew(() => proto.WrlsCommandLadogaRKType(SystemType, CommandLadogaRK.delete_sens, rnd, (byte)nmb, 2, new byte[] {0 }));
                if (!res0)
                    return false;

                BusyFrame = true;
                BusyFrameContent = "Удаление датчика ...";
                BusyFrameSmallContent = "Пожалуйста, дождитесь удаления датчика.";
                // The result tells whether PollingParser saw a CommandResult other than no, not
                // what that result was.
                bool res = await PollingParser(() => spy.dc.CommandResult != CommandLadogaRK.no);
                
                return res;
        }
        // from ConfiguratorViewModel.PollingAndZones.cs
        /// <summary>
        /// Выбор зоны
        /// </summary>
        async void SelectZoneCommand(bool? lostFocus)
        {
            // Polling applies only to a selected, active zone.
            if (SelectedZone != null)
                if (SelectedZone.Active == true)
                {
                    //Если мы выбрали блок (Зона -> Состояние), то нужно его проинициализировать
                    if (lostFocus == true)
                    {
                        // When focus is lost, a zone marked Refresh has its workspaces cleared,
                        // and Refresh is then set false, so polling stops below.
                        if (SelectedZone.Refresh)
                        {
                            SelectedZone.State.ZoneShStateWorkspace = null;
                            SelectedZone.State.ZoneStateWorkspace = null;
                        }

                        SelectedZone.Refresh = false;
                    }

                    // Polling mirrors Refresh; other handlers set Polling false, which ends this
                    // loop after its current pass.
                    proto.Polling = SelectedZone.Refresh;

                    if (!proto.Polling)
                    {
                        // Cancels the delay of a running loop so it sees the new Polling value at
                        // once instead of after PollingInterval.
                        cancellToken?.Cancel();
                        return;
                    }

                    // The zone id is captured as a byte once, so the loop keeps polling the same
                    // zone even if the selection changes.
                    var nmb = (byte)SelectedZoneId;

                    while (proto.Polling)
                    {
                        //Запрос состояния блока
                        var success = await Task.Factory.StartNew(() => proto.ReadStateAll(nmb));
                        if (success == true)
                        {
                            // repeatPolling is true only while the reply is being parsed.
                            repeatPolling = true;

                            var succ = await PollingParser(() => proto.ReadStateAll(nmb));
                            if (succ == true)
                            {
                                if (proto.Polling)
                                {
                                    // Each wait gets a new token source, which Cancel above
                                    // reaches through cancellToken.
                                    cancellToken = new System.Threading.CancellationTokenSource();

                                    try
                                    {
                                        // Cancelling throws OperationCanceledException, which is
                                        // swallowed; any other exception is logged and the loop
                                        // goes on.
                                        await TaskEx.Delay(Service.Const.PollingInterval, cancellToken.Token);
                                    }
                                    catch (Exception ex)
                                    {
                                        if (!(ex is OperationCanceledException))
                                            Log.Err(ex);
                                    }
                                }
                            }
                            else
                            {
                                // A failed parse stops polling and clears Refresh on the zone
                                // selected at that moment.
                                proto.Polling = false;
                                if (SelectedZone != null)
                                    SelectedZone.Refresh = false;
                            }

                            repeatPolling = false;
                        }
                        else
                        {
                            // A failed state request ends polling the same way as a failed parse.
                            proto.Polling = false;
                            if (SelectedZone != null)
                                SelectedZone.Refresh = false;
                        }
                    }
                }
        }
    }
}
