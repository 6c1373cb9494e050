using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Fiber.ModelRaw;
using Fiber.Service;

namespace Fiber.ViewModel
{
    /// <summary>
    /// ViewModel для работы с UserControlConfigurator.xaml
    /// </summary>
    public partial class ConfiguratorViewModel : Fiber.Model.INPC
    {
        /// <summary>
        /// Включить/выключить выход
        /// </summary>
        private async void OutOnOff(bool switchOn)
        {
            proto.Polling = false;
            // Polling is stopped before any check, so even a rejected click leaves polling off.
            if (SelectedOut == null || SelectedOut.Suspended) return;

            if (NoteAboutNotSavedChanges(Fiber.Service.Blocks.Outputs)) return;

            SelectedOut.State.Processing = true;
            SelectedOut.State.ProcessingDescr = "WAIT";
            // Only the opposite button stays enabled while the command runs; the finally block
            // enables both again once a reply arrives or the call fails.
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
                SelectedOut.State.Processing = false;
                SelectedOut.State.ProcessingDescr = "";
                SelectedOut.State.OnButtonEnabled = true;
                SelectedOut.State.OffButtonEnabled = true;
            }
        }

        /// <summary>
        /// получить состояние выхода
        /// </summary>
        private async void OutAllStatus()
        {
            proto.Polling = false;
            Fiber.Model.OutItem device = SelectedOut;
            // The output is copied to a local variable, so the finally block clears the flag on
            // the same output even if the selection changes during the await.
            if (device == null || device.Suspended || device.State.Processing) return;

            if (NoteAboutNotSavedChanges(Fiber.Service.Blocks.Outputs)) return;

            device.State.Processing = true;
            device.State.ProcessingDescr = "WAIT";
            try
            { 
                var state2 = await proto.OutAllStatus(device.ID);
                // The reply is dropped if the user selected another output or the output was
                // suspended while waiting.
                if (device != SelectedOut || device.Suspended) return;
            }
            finally
            {
                device.State.Processing = false;
                device.State.ProcessingDescr = "";
            }
        }

        

        private bool NoteAboutNotSavedChanges(Fiber.Service.Blocks block)
        {
            // Any pending entry for this block in spy.Storage counts as an unsaved change. Device
            // commands for that block are refused until the configuration is written.
            bool Changed = spy.Storage.Where(a => a.block == block).ToArray().Length != 0;
            if (Changed)
            {
                // Polling and loop refresh are stopped before the modal dialog, so updates do not
                // arrive while the user reads it.
                proto.Polling = false;
                if (SelectedSh != null)
                    SelectedSh.State.Refresh = false;
                new Fiber.View.DialogMessage("Пожалуйста, сперва запишите конфигурацию").ShowDialog();
                return true;
            }
            return false;
        }
        #region ======================== работа с предустановками ========================
        /// <summary>
        /// Удалить предустановку
        /// </summary>
        public void DelPresetCmdEx(object Item)
        {
            var SelectedPreset = (Fiber.Model.PresetItem)Item;
            // The preset is removed from this output's list in memory and from OutputSettings.xml
            // by both ID and name.
            SelectedOut.PresetOutItems.Remove(SelectedPreset);
            OutPresetsXMLSettings Cfg = new OutPresetsXMLSettings("OutputSettings.xml", true);
            Cfg.DeleteItem(SelectedPreset.ID, SelectedPreset.Name);
        } 
        #endregion

        public void ResetPresetCmdEx()
        {
            var MessageCatchExit = new Fiber.View.DialogMessage("Сброс набора предустановок", "Сбросить набор предустановок на заводские настройки?\n При этом удалятся все предустановки, добавленные на этом компьютере.\nСами настройки выходов, сделанные ранее, не изменятся.");
            if (MessageCatchExit.ShowDialog() == true)
            {
                OutPresetsXMLSettings cfg = new OutPresetsXMLSettings("OutputSettings.xml", true);
                // Rewrites OutputSettings.xml with the default presets, which drops any presets
                // added on this computer. The output settings on the device stay as they are.
                cfg.CreateDefaultCfg();
                var parseEvent = cfg.GetPresetsList();
                for (int i = 0; i < OutCollection.Count; i++)
                {
                    // Every output is given the same list object, so a later change to one
                    // output's presets shows on all outputs.
                    OutCollection[i].PresetOutItems = parseEvent;
                    // An index of -1 or one past the end of the new list is reset to the first
                    // preset.
                    if (OutCollection[i].PresetOutInd > OutCollection[i].PresetOutItems.Count || OutCollection[i].PresetOutInd == -1)
                        OutCollection[i].PresetOutInd = 0;
                }
                ShowMsg("Установлен стандартный набор предустановок!", NotifierType.Success);
            }
        }


        #region ======================== работа с предустановками ========================

        /// <summary>
        /// Добавить предустановку
        /// </summary>
        public void AddPresetCmdEx()
        {
            if (SelectedOut == null)
            {
                return;
            }

            var DialogGet = new Fiber.View.DialogGet("Добавление предустановки", "Введите название предустановки", "", "", true);
            if (DialogGet.ShowDialog() == true)
            {
                // 888 is a temporary ID; RenameIDS renumbers all presets before the save.
                var NewPreset = new Fiber.Model.PresetItem { ID = 888, Name = DialogGet.fieldBoxTxt.Text };
                SelectedOut.PresetOutItems.Add(NewPreset);
                OutPresetsXMLSettings Cfg = new OutPresetsXMLSettings("OutputSettings.xml", true);
                OFunctions func = new OFunctions();

                // The preset stores one record per function of the output, in list order, from its
                // Active flag, event index and work, on and off times.
                for (int i = 0; i < SelectedOut.FuncOutCollection.Count; i++)
                {
                    func.AddPresetParse(SelectedOut.FuncOutCollection[i].Active, SelectedOut.FuncOutCollection[i].EventOutInd, SelectedOut.FuncOutCollection[i].TimeWorkOut, SelectedOut.FuncOutCollection[i].TimeOnOut, SelectedOut.FuncOutCollection[i].TimeOffOut);
                }
                Cfg.CreateItem(NewPreset.Name, func);
                Cfg.RenameIDS();
                Cfg.SaveSettings();
                ShowMsg("Добавлена предустановка '" + NewPreset.Name + "'", NotifierType.Success);
            }
        }
        #endregion

        #region privat void Status()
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
                bool state = await proto.SetOutStatus(SelectedOut.ID, SelectedOut.FuncOutCollection);
                // Processing is cleared in the finally block whatever the outcome of this check.
                if (SelectedOut == null || SelectedOut.Suspended) return;
            }
            finally
            {
                SelectedOut.State.Processing = false;
                SelectedOut.State.ProcessingDescr = "";
            }
        }

        
        #endregion
        //================================== система управления радиоканалом ===================
        #region ======================== Работа с беспроводными устройствами ========================
        private async void WrlsCreateSystem(int NewType)
        {
            if ((Fiber.ModelRaw.WirelessType)NewType == Fiber.ModelRaw.WirelessType.None)
            {
                // Wireless is cleared and the code waits 300 ms before a new object is assigned,
                // so bindings see a change even when an equal object comes back.
                Wireless = null;
                await Task.Delay(300);
                if (Fiber.Service.DeviceManager.GetInst().CreateWirelessFromFile("WirelessSettings.xml"))
                {
                    SelectedSh.ShWrls = Fiber.Service.DeviceManager.GetInst().GetWirelessFromCollection(SelectedSh.ID); 
                    if (SelectedSh.ShWrls != null)
                    {
                        Wireless = SelectedSh.ShWrls;
                        // A system of type None has no channel, radio line or central unit, so -1
                        // marks each index as "not selected" before saving.
                        if (SelectedSh.ShWrls.ManufactInd == (int)Fiber.ModelRaw.WirelessType.None)
                        {
                            Wireless.ChannelInd = -1;
                            Wireless.IdRadioLineInd = -1;
                            Wireless.CentralControlInd = -1;
                        }
                        new Fiber.Service.WirelessXMLSettings("WirelessSettings.xml", true).SaveWrls(Wireless);
                        // Clears the selections that point at a missing master unit or an empty
                        // sensor list, so the view does not keep stale items.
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
                // The last argument is 0; after the system is created, the master-unit add runs at
                // once.
                Wireless = Fiber.Service.DeviceManager.GetInst().CreateWrls((Fiber.ModelRaw.WirelessType)NewType, this.SelectedSh.ID, 0);
                if (Wireless != null) await WrlsAddMaster();
                else SelectedSh.ShWrls = Fiber.Service.DeviceManager.GetInst().GetWirelessFromCollection(SelectedSh.ID);
            }
                            
        }
        /// <summary>
        /// добавить мастер устройство
        /// </summary>
        private async Task WrlsAddMaster()
        {
            // Only AstraM, LadogaRK and LadogaRKI add a master unit; any other type does nothing.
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

        private async Task AddMasterAstraM() // ------------------- АСТРА--М -------------------
        {
            proto.Polling = false;
            int setRetranslatorVariant = 0;
            if (SelectedSh == null || Wireless == null || SelectedSh.State.Processing) return;

            if (NoteAboutNotSavedChanges(Fiber.Service.Blocks.Wireless)) return;

            //вызвать диалог проверки нужны ли сразу параметры
            DialogRough dialog = new DialogRough(SelectedSh.ID);
            // Setting the variable right after the dialog ties the repeater creation to the
            // dialog's true result. The block that follows is a plain scope and runs either way.
            if (dialog.ShowDialog() == true)
                setRetranslatorVariant = 1;
            {
                if (dialog.Check_Default == true)
                {
                    // Resets the selected master unit to defaults before it is read below. This
                    // happens even when the dialog was cancelled.
                    Wireless.Master.SelectedWrlsMaster.Default();
                }
            }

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

                // If the selected panel, the system or the master unit changed during the search,
                // the result belongs to another target and is dropped.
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

        private async Task AddMasterLadogaRK() // ------------------- Ладога-РК -------------------
        {
            proto.Polling = false;
            int setRetranslatorVariant = 0;
            if (SelectedSh == null || Wireless == null || SelectedSh.State.Processing) return;

            if (NoteAboutNotSavedChanges(Fiber.Service.Blocks.Wireless)) return;

            //вызвать диалог проверки нужны ли сразу параметры
            DialogRough dialog = new DialogRough(SelectedSh.ID, true);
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
            if (dialog.Check_Default == true)
                Wireless.Master.SelectedWrlsMaster.Default();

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
        /// <summary>
        /// удалить мастер-устройство
        /// </summary>
        private void WrlsDelMaster()
        {
            var DialogMessage = new Fiber.View.DialogMessage("Удаление мастера", "Все связанные с блоком датчики будут удалены. Продолжить?");
            if (DialogMessage.ShowDialog() == false) return;

            switch ((Fiber.ModelRaw.WirelessType)Wireless.ManufactInd)
            {
                // For AstraM, deleting a master unit does nothing after the confirmation.
                case Fiber.ModelRaw.WirelessType.AstraM:
                    break;
                case Fiber.ModelRaw.WirelessType.LadogaRK:
                    // -- для Ладоги-РК и Ладоги-РКИ в DelMasterLadogaRK(Fiber.ModelRaw.WirelessType type) --
                    DelMasterLadogaRK(Fiber.ModelRaw.WirelessType.LadogaRK);
                    break;
                case Fiber.ModelRaw.WirelessType.LadogaRKI:
                    // -- для Ладоги-РК и Ладоги-РКИ в DelMasterLadogaRK(Fiber.ModelRaw.WirelessType type) --
                    DelMasterLadogaRK(Fiber.ModelRaw.WirelessType.LadogaRKI);
                    break;
            }
        }
        private async void DelMasterLadogaRK(Fiber.ModelRaw.WirelessType type)
        {
            // Deleting a Ladoga master unit only resets the local channel, radio line and central
            // unit indexes to 0; nothing is sent to the device.
            Wireless.CentralControlInd = 0;
                Wireless.ChannelInd = 0;
                Wireless.IdRadioLineInd = 0;
            

        }

        /// <summary>
        /// редактировать мастер-устройство
        /// </summary>
        private void WrlsEditMaster()
        {
            switch ((Fiber.ModelRaw.WirelessType)Wireless.ManufactInd)
            {
                case Fiber.ModelRaw.WirelessType.AstraM:
                    EditMasterAstraM();
                    break;
                case Fiber.ModelRaw.WirelessType.LadogaRK:
                    EditMasterLadogaRK(Fiber.ModelRaw.WirelessType.LadogaRK);
                    break;
                case Fiber.ModelRaw.WirelessType.LadogaRKI:
                    EditMasterLadogaRK(Fiber.ModelRaw.WirelessType.LadogaRKI);
                    break;
            }
        }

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

                
                if (wrlsDevices != null )
                {
                    // Only the channel and radio line are taken from the search result; a null
                    // result leaves the local settings as they were.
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

        private void UpdateNumSensCounter()
        {
            if(Wireless != null && Wireless.Master != null && Wireless.Master.SelectedWrlsMaster != null)
            {
                // The text is rebuilt from the current list count, for example "Всего датчиков 3"
                // for three sensors.
                Wireless.Master.SelectedWrlsMaster.NumSens = "Всего датчиков " + Wireless.WrlsSensCollection.Count.ToString();
            }
            
        }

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

                    // The repeater list is replaced with the one read from the device, and each
                    // entry is given the chosen type, so switching between RK and RKI shows up on
                    // the repeaters too.
                    Wireless.RetranslatorCollection = wrlsDevices.Retranslator;
                    // -- смена типа в Ладога-РК <--> Ладога-РКИ при изменении ID --
                    for (int i = 0; i < Wireless.RetranslatorCollection.Count; i++)
                    {
                        Wireless.RetranslatorCollection[i].ManufactInd = (int)manufact;
                    }
                    // Saved before the indicator settings are copied, so the file holds the
                    // repeaters but not the indicator values set just below.
                    new WirelessXMLSettings("WirelessSettings.xml", true).SaveWrls(Wireless);
                    if(Wireless.SelectedWrlsRetranslator != null)
                    {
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

        /// <summary>
        /// запись свойств мастер-устройства
        /// </summary>
        private void WrlsPropertiesMaster()
        {
            switch ((Fiber.ModelRaw.WirelessType)Wireless.ManufactInd)
            {
                case Fiber.ModelRaw.WirelessType.AstraM:
                    MasterPropertiesAstraM();
                    break;
                case Fiber.ModelRaw.WirelessType.LadogaRK:
                    MasterPropertiesLadogaRK();
                    break;
                case Fiber.ModelRaw.WirelessType.LadogaRKI:
                    MasterPropertiesLadogaRK();
                    break;
            }
        }

        private async void MasterPropertiesAstraM()
        {
            proto.Polling = false;
            if (SelectedSh == null || Wireless == null || SelectedSh.State.Processing) return;
            if (NoteAboutNotSavedChanges(Fiber.Service.Blocks.Wireless)) return;

            SelectedSh.State.Processing = true;
            SelectedSh.State.ProcessingDescr = "WAIT";
            try
            {
                bool state = await proto.WrlsWirelessSet(SelectedSh.ID);

                if (SelectedSh == null || Wireless == null) return;
            }
            finally
            {
                SelectedSh.State.Processing = false;
                SelectedSh.State.ProcessingDescr = "";
            }

        }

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
                string version = await proto.WrlsGetVersion(SelectedSh.ID, (Fiber.ModelRaw.WirelessType)Wireless.ManufactInd);

                if (SelectedSh == null || Wireless == null || wrlsMaster != Wireless.Master.SelectedWrlsMaster) return;

                // An empty version string means the master unit gave no answer.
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
        #endregion

        /// <summary>
        /// Сохранить настройки сети ИБ8001v2 АСТРА--М
        /// </summary>
        private async void WrlsSaveNet()
        {
            proto.Polling = false;
            if (SelectedSh == null || Wireless == null) return;
            if (NoteAboutNotSavedChanges(Fiber.Service.Blocks.Wireless)) return;

            if (SelectedSh == null || Wireless == null) return;
            // The second null check repeats the first, because the unsaved-changes dialog above is
            // modal and blocks the method.
            bool state = await proto.WrlsSaveNet(SelectedSh.ID);//записать данные на прибор с ожиданием ответа
        }

        /// <summary>
        /// загрузить настройки сети мастер-устройства
        /// </summary>
        private async void WrlsGetNet()
        {
            proto.Polling = false;
            if (SelectedSh == null || Wireless == null || Wireless.Master == null) return;
            if (NoteAboutNotSavedChanges(Fiber.Service.Blocks.Wireless)) return;

            Fiber.Controller.NetSettings Net = await proto.WrlsGetNet(SelectedSh.ID);//получить данные о состоянии прибора с ожиданием ответа

            if (SelectedSh == null|| Wireless == null || Wireless.Master == null) return;
        }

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
        /// <summary>
        /// добавить датчик
        /// </summary>
        private async Task<string> WrlsAddSens(bool IntoMaster, bool IntoUser, bool replace = false)
        {
            // Processing is set before the replace confirmation. Declining that dialog returns
            // without clearing it.
            proto.Polling = false;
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
                if (DialogMessage.ShowDialog() == false) return "Датчик не заменён";
            }
            
            // This null check comes after Processing was set, so an early return here leaves the
            // panel in the WAIT state. WrlsS must not be null on the Ladoga paths and on the final
            // rebuild.
            if (Wireless == null) return "Не создано устройство беспроводной связи";
            Fiber.Model.WrlsSensItem WrlsS = Wireless.SelectedWrlsSens;
            string res;

            // для Отдельного датчика видим Id мастера в списке мастеров
            if (Wireless.ManufactInd == (int)Fiber.ModelRaw.WirelessType.AstraM)
            {
                res = await AddSensAstraM(IntoUser);
            }
            else if (Wireless.ManufactInd == (int)Fiber.ModelRaw.WirelessType.LadogaRK)
            {
                // For Ladoga systems the master unit is chosen by the sensor's IdForMaster before
                // the add. If no master matches, the current selection is kept.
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
              
            // The rebuild and the State reset also run on failure, so the list always matches the
            // shared collections afterwards.
            RebuildSensCollection(WrlsS.TitleInd);
            WrlsS.State = 0;
            if (SelectedSh != null && SelectedSh.State != null)
            {
                SelectedSh.State.Processing = false;
                // The result text is kept as the processing description so the user sees the
                // outcome of the add.
                SelectedSh.State.ProcessingDescr = res;
            }
            return res;
        }

        /// <summary>
        /// Формирует заново коллекцию датчиков WrlsSensCollection + новый датчика
        /// </summary>
        private void RebuildSensCollection(string curSelInd)
        {
            // пересоздание wrlsSensCollection после добавления датчика и связывание 
            // с ретрансляторами
            new Fiber.ControllerRaw.WrlsSensSync(Wireless.WrlsSensCollection, Wireless.RetranslatorCollection)
                .CreateWrlsSensCollection();
            foreach (var Item in Wireless.WrlsSensCollection)
            {
                if (Item.TitleInd.Equals(curSelInd))
                {
                    Wireless.SelectedWrlsSens = Item; // выбор обновлённого датчика
                    break;
                }
            }
        }

        /// <summary>
        /// добавить датчик АСТРА--М
        /// </summary>
        private async Task<string> AddSensAstraM(bool IntoUser = false)
        {
            proto.Polling = false;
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
                    // When the sensor list is full, the selected entry is assumed to be stale and
                    // deletion is tried first. Passing false means cleaningAfter is false; the
                    // shown body never reads that flag.
                    if (await WrlsDelSens(false) == false) return "WrlsDelSens(false) == false";//удалить несуществующий элемент

                    // If the count is unchanged after the delete attempt, the memory really is
                    // full. Otherwise the stale entry was removed, the add itself is skipped, and
                    // the user is asked to run it again.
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

                // The sensor is looked up under AstraM first, then LadogaRK, then LadogaRKI. The
                // first match wins, so a sensor registered under several types is taken as AstraM.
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


                if (wrlsDevice == null)
                {
                    return "По данному номеру устройство не найдено. Или мастер-блок под этим номером в локальной сети отсутствует";
                }
                // This check is skipped when IntoUser is true, because in that mode the sensor is
                // expected to be on the master unit already.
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

                wrlsSens.Retranslator = wrlsDevice.Retranslator;
                wrlsSens.MasterID = wrlsMaster.Id;
                wrlsSens.LocationInfo = wrlsDevice.LocationInfo;
                wrlsSens.SensorType = wrlsDevice.SensorType;
                wrlsSens.Loop = wrlsDevice.Line;

                // The port is closed after a successful search so that later polling or commands
                // can reopen it.
                proto.Port.Close();//закрыть порт

                // NumSens is taken from the list count before RebuildSensCollection runs, so it
                // reflects the list as it is at this step.
                if (!IntoUser) SelectedSh.NumSens = Wireless.WrlsSensCollection.Count;
                Fiber.Model.WrlsSensItem WrlsS = wrlsSens;
                RebuildSensCollection(WrlsS.TitleInd);
                WrlsS.State = 0;

                return "Ok";

            }//try
            catch (System.InvalidOperationException)
            {
                proto.ClosePort();
                
                return "";
            }
        }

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

            // This reads the revision for the chosen radio line before the try block.
            // IdRadioLineInd must be a valid index into RadioLineCollection; the value -1, which
            // WrlsCreateSystem assigns for type None, would throw here. The value is not used
            // later in the method.
            int revisionNumber = Wireless.RadioLineCollection[Wireless.IdRadioLineInd].RevisionNumber;

            try
            {
                // Проверка переполнения датчиков
                if (Wireless.WrlsSensCollection.Count > Wireless.NumSens)
                {
                    new Fiber.View.DialogMessage("Сообщение", "Запрошенная операция не может быть выполнена из-за переполнения памяти контрольной панели или мастер блока.").ShowDialog();

                    return "WrlsSens Collection переполнен";
                }

                
                Fiber.Controller.WrlsSens wrlsDevice;
                // When IntoMaster is false, a sensor that is already on the master unit but
                // missing from the settings is refused. Both branches then run the same search.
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
                
                // Line, Sector and SubSectorPoint are copied only for the Ladoga systems; the
                // AstraM path stores Line into Loop instead.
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
            return "Ok";

        }

        /// <summary>
        /// Перенос датчика на другой ретранслятор
        /// </summary>
        private async Task<string> WrlsMoveSensToRetranslator(int sensor)
        {
            proto.Polling = false;
            Wireless.SelectedWrlsSens.State = 2;
            try
            {
                // IndUst - PosShleif gives an offset; any offset of 8 or more shows the "not
                // linked to a repeater" note. The operation still continues after the note.
                if (SelectedSh.IndUst - SelectedSh.PosShleif == 8)
                    new Fiber.View.DialogMessage("ИДТЧК не привязан к ретранслятору").ShowDialog();
                else if (SelectedSh.IndUst - SelectedSh.PosShleif > 8)
                    new Fiber.View.DialogMessage("ИДТЧК не привязан к ретранслятору").ShowDialog();

                // The null checks come after SelectedSh and Wireless have already been used above,
                // so they guard only the later steps.
                if (SelectedSh == null || Wireless == null || SelectedSh.State.Processing) return "WrlsMoveSensToRetranslator -> SelectedSh == null || Wireless == null || SelectedSh.State.Processing";
                if (NoteAboutNotSavedChanges(Fiber.Service.Blocks.Wireless)) return "WrlsMoveSensToRetranslator -> NoteAboutNotSavedChanges(Service.Blocks.Wireless))";

                SelectedSh.State.Processing = true;
                SelectedSh.State.ProcessingDescr = "WAIT";

                // The AstraM path returns a success text whenever ReplaceSensorAstra returns true.
                // That method returns true on every path that reaches the device command.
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
                SelectedSh.State.Processing = false;
                SelectedSh.State.ProcessingDescr = "";
                // The sensor's State is reset to 0 when the move ends. WrlsReplaceSens set it to 2
                // while the move was in progress.
                Wireless.SelectedWrlsSens.State = 0;
            }
        }

        /// <summary>
        /// перенести датчик на другой ретранслятор Ладога-РК(И)
        /// </summary>
        private async Task<string> WrlsMoveSensToRetranslatorLadogaRK(Fiber.ModelRaw.WirelessType manufact, byte sensorId)
        {
            proto.Polling = false;

            Fiber.ModelRaw.WirelessDevice device = Wireless.FindDevice(manufact, sensorId);
            if (device == null)
            {
                new Fiber.View.DialogMessage("Операция замены невозможна").ShowDialog();
                return "Операция замены невозможна";
            }

            Fiber.Model.WrlsMasterItem wrlsMaster = Wireless.SelectedWrlsMaster;
            if (wrlsMaster == null)
            {
                new Fiber.View.DialogMessage("Не выбран мастер-блок", "Чтобы заменить датчик, необходимо выбрать мастер-блок.").ShowDialog();
                return "Не выбран мастер-блок";
            }
            // A sensor can be moved only through its own master unit. Otherwise the move command
            // would go to a unit that does not hold the sensor.
            if (wrlsMaster.Id != device.MasterId)
            {
                new Fiber.View.DialogMessage("Выбранный мастер-блок и мастер-блок этого датчика не совпадают", "Чтобы заменить датчик, выбранный мастер-блок и мастер-блок датчика должны совпадать.").ShowDialog();
                return "Выбранный мастер-блок и мастер-блок этого датчика не совпадают";
            }

            try
            {
                var response = await proto.WrlsMoveSensToRetranslatorLadogaRK(SelectedSh.ID, manufact, sensorId);
                // A move counts as done only when the response exists and both the move flag and
                // the sensor-removal flag are set.
                if (response == null || !response.move || !response.sensRem) return "Операция замены невозможна";
                return "Ок";
                
            }//try
            catch (System.InvalidOperationException)
            {
                proto.ClosePort();
                
                return "";
            }

        }

        /// <summary>
        /// удалить датчик
        /// </summary>
        private async Task<bool> WrlsDelSens(bool cleaningAfter = true)
        {
            proto.Polling = false;
            var sensor = Wireless.SelectedWrlsSens;
            if (sensor == null) return false;
            // Entries whose title marks a missing or unselected master unit exist only in the
            // local configuration, so they are removed here without asking the device and without
            // a confirmation dialog.
            if (sensor.TitleInd == "Не задано мастер-устройство" || sensor.TitleInd == "Не выбран мастер-блок")
            {
                // RemoveDevice is always given the AstraM type, whatever system is active; the
                // entry leaves the sensor list only when RemoveDevice reports true.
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

                int nmb = Wireless.SelectedWrlsSens.Id;
                SelectedSh.State.Processing = true;
                SelectedSh.State.ProcessingDescr = "WAIT";

                bool state;
                switch ((Fiber.ModelRaw.WirelessType)Wireless.ManufactInd)
                {
                    case Fiber.ModelRaw.WirelessType.AstraM: state = await DelSensAstraM(nmb); break;
                    case Fiber.ModelRaw.WirelessType.LadogaRK: state = await DelSensLadogaRK(nmb, Fiber.ModelRaw.WirelessType.LadogaRK); break;
                    case Fiber.ModelRaw.WirelessType.LadogaRKI: state = await DelSensLadogaRK(nmb, Fiber.ModelRaw.WirelessType.LadogaRKI); break;
                    default: state = false; break;
                }

                if (state)
                {
                    // After a device-side delete succeeds, the local entry is removed the same way
                    // as for placeholder entries, again using the AstraM type for RemoveDevice.
                    if (RemoveDevice(Fiber.ModelRaw.WirelessType.AstraM, sensor))
                        Wireless.WrlsSensCollection.Remove(sensor);
                    Wireless.SelectedWrlsSens = null;
                    SelectedSh.NumSens = Wireless.WrlsSensCollection.Count;
                    Fiber.View.DialogMessage msg = new Fiber.View.DialogMessage("Удаление датчика", "Удаление датчика произошло успешно");
                    msg.ShowDialog();

                }
                // True is returned whenever the user confirmed the deletion, even if the device
                // command failed. The return value therefore means "the user went ahead", not "the
                // sensor was deleted".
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
                // Processing is cleared here even when the user declined the dialog. That path
                // never set it, so a flag set by an outer caller such as WrlsAddSens can be reset
                // early.
                SelectedSh.State.Processing = false;
                SelectedSh.State.ProcessingDescr = "";
            }
        }

        /// <summary>
        /// удалить датчик АСТРА--М
        /// </summary>
        private async Task<bool> DelSensAstraM(int nmb)
        {
            proto.Polling = false;
            bool state;
            // The first attempt passes false to TakeSens2. If it fails, the call is repeated with
            // true, and the second result decides.
            state = await proto.TakeSens2(false, nmb);
            if (!state)
                state = await proto.TakeSens2(true, nmb);

            return state;
        }
        /// <summary>
        /// удалить датчик из коллекции
        /// </summary>
        private void DelSensorByID(int Id)
        {
            for (int i = 0; i < Wireless.WrlsSensCollection.Count; i++)
            {
                if (Wireless.WrlsSensCollection[i].ID == Id)
                {
                    Wireless.WrlsSensCollection.RemoveAt(i);
                    break;
                }
            }
        }
        /// <summary>
        /// очистить ячейку от старого номера
        /// </summary>
        private async Task<bool> ReplaceSensor(Fiber.ModelRaw.WirelessType SystemType, int nmb)
        {
            proto.Polling = false;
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


        /// Заменить датчик в ячейке (АСТРА-М)
        private async Task<bool> ReplaceSensorAstra(int nmb)
        {
            proto.Polling = false;
            if (SelectedSh == null || Wireless == null) return false;
            // The awaited result of this Task.FromResult call is discarded, so a busy panel does
            // not stop the method.
            if (SelectedSh.State.Processing) await Task.FromResult(false);
            if (NoteAboutNotSavedChanges(Fiber.Service.Blocks.Wireless)) return false;
            var DialogMessage = new Fiber.View.DialogMessage("Удаление записи", "Действительно удалить?");
            if (DialogMessage.ShowDialog() == false) return false;

            SelectedSh.State.Processing = true;
            SelectedSh.State.ProcessingDescr = "WAIT";

            bool state = await proto.TakeSens2(true, nmb);

            if (state == true)
            {
                new Fiber.View.DialogMessage("Сообщение", "Успешно выполнено!").ShowDialog();
            }

            // When the panel or the radio system went away during the await, Processing is not
            // cleared, but true is still returned.
            if (SelectedSh == null || Wireless == null) return true;

            SelectedSh.State.Processing = false;
            SelectedSh.State.ProcessingDescr = "";

            // True is returned even when TakeSens2 failed; only the success dialog depends on the
            // result.
            return true;
        }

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

            bool state = await DelSensLadogaRK(nmb, type);

            if (state == true)
            {
                new Fiber.View.DialogMessage("Сообщение", "Датчик успешно выключен!").ShowDialog();
            }

            if (SelectedSh == null || Wireless == null) return true;

            SelectedSh.State.Processing = false;
            SelectedSh.State.ProcessingDescr = "";

            return true;
        }

        /// <summary>
        /// удалить датчик Ладога-РК(И)
        /// </summary>
        private async Task<bool> DelSensLadogaRK(int nmb, Fiber.ModelRaw.WirelessType manufact)
        {
            bool state = false;
            proto.Polling = false;
            try
            {
                // The master unit ID is narrowed to a byte, so IDs above 255 wrap. Any exception
                // is taken to mean the master unit did not answer.
                state = await proto.WrlsWirelessClear(nmb, (byte)Wireless.Master.SelectedWrlsMaster.Id);
            }
            catch
            {
                proto.ClosePort();
                new Fiber.View.DialogMessage("Сообщение", "Выбранный мастер-блок не отвечает").ShowDialog();
                return false;
            }

            if (!state) return false;
            return true;
        }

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

            // The local count and the selection are reset whatever the device replied, and the
            // sensor list itself is not cleared here.
            Wireless.SelectedWrlsSens = null;
            // When the switch hits the default case, no device command runs, yet the sensor count
            // is still set to 0.
            SelectedSh.NumSens = 0;
            SelectedSh.State.Processing = false;
            SelectedSh.State.ProcessingDescr = "";
        }

        /// <summary>
        /// очистить устройства беспроводной связи АСТРА--М
        /// </summary>
        private async Task DellAllSensAstraM()
        {
            proto.Polling = false;
            int countErr = 0;// количество ошибок при очистке памяти датчиков
            // This runs NumSens + 1 take commands, one more than the stored count. countErr is
            // never increased, so the summary always reports 0 errors.
            for (int i = 0; i < SelectedSh.NumSens + 1; i++)
            {
                bool state = await proto.TakeSens();
            }

            // When NumSens is 0, this reads 0 < 0, which is false, so the error message is shown.
            if (countErr < SelectedSh.NumSens)
                new Fiber.View.DialogMessage("Сообщение", "Операция исполнена до конца! Ошибок - " + countErr).ShowDialog();
            else
                new Fiber.View.DialogMessage("Сообщение", "В процессе произошла ошибка! Ошибок - " + countErr).ShowDialog();
            return;
        }
        /// <summary>
        /// очистить устройства беспроводной связи Ладога-РК(И)
        /// </summary>
        private async Task DellAllSensLadogaRK(Fiber.ModelRaw.WirelessType manufact)
        {
            bool state = false;
            proto.Polling = false;
            try
            {
                // An address of 0 with the trailing true asks the selected master unit to clear
                // all of its sensors in one command.
                state = await proto.WrlsWirelessClear(0x0000, (byte)Wireless.Master.SelectedWrlsMaster.Id, true);
            }
            catch
            {
                proto.ClosePort();
                new Fiber.View.DialogMessage("Сообщение", "Выбранный мастер-блок не отвечает").ShowDialog();
                return;
            }

            if (!state)
                new Fiber.View.DialogMessage("Сообщение", "В процессе произошла ошибка").ShowDialog();
            else
                new Fiber.View.DialogMessage("Сообщение", "Операция исполнена до конца").ShowDialog();
            return;
        }

        #region ======================== Определение состояния шлейфа ========================
        /// <summary>
        /// Проверить состояние шлейфа CMD-.04
        /// </summary>
        private void WrlsStatus(bool? lostFocus)
        {
            // Without a wireless system there is nothing to query; types other than the three
            // listed are ignored.
            if (Wireless == null) return;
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
                bool? state = await proto.WrlsStatus(SelectedSh.ID);

                if (SelectedSh == null || Wireless == null) return;
            }
            finally
            {
                SelectedSh.State.Processing = false;
                SelectedSh.State.ProcessingDescr = "";
            }
        }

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
                bool? state = await proto.WrlsWirelessStatusLadogaRK(SelectedSh.ID);
                if (SelectedSh == null || Wireless == null) return;
            }
            finally
            {
                SelectedSh.State.Processing = false;
                SelectedSh.State.ProcessingDescr = "";
            }
        }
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
                // CubeRK4_08 uses the Ladoga arm command; types that are not listed fall back to
                // the AstraM command.
                switch (Wireless.Master.SelectedWrlsMaster.Manufact)
                {
                    case Fiber.ModelRaw.WirelessType.AstraM: state = await proto.WrlsSensArm(SelectedSh.ID, com); break;
                    case Fiber.ModelRaw.WirelessType.CubeRK4_08:
                    case Fiber.ModelRaw.WirelessType.LadogaRK:
                    case Fiber.ModelRaw.WirelessType.LadogaRKI: state = await proto.WrlsSensArmLadogaRK(SelectedSh.ID); break;

                    default: state = await proto.WrlsSensArm(SelectedSh.ID, com); break;
                }

                if (SelectedSh == null || Wireless == null) return;

                if (state == true) new Fiber.View.DialogMessage("Выполнено успешно").ShowDialog();
            }
            finally
            {
                SelectedSh.State.Processing = false;
                SelectedSh.State.ProcessingDescr = "";
            }
        }
        #endregion

        //========================= перенести все датчики на один ретранслятор ============================================

        /// <summary>
        /// перенести все датчики на один ретранслятор
        /// </summary>
        private async void WrlsReplaceSens()
        {
            proto.Polling = false;
            if (SelectedSh == null || Wireless == null || SelectedSh.State.Processing)
            {
                new Fiber.View.DialogMessage("Сообщение", "Операция невозможна потому, что SelectedSh == null || Wireless == null").ShowDialog();
                return;
            }

            if (NoteAboutNotSavedChanges(Fiber.Service.Blocks.Wireless)) return;

            if (Wireless != null && (Fiber.ModelRaw.WirelessType)Wireless.ManufactInd == Fiber.ModelRaw.WirelessType.LadogaRK)
            {
                // For LadogaRK, the selected sensor's Loop must be lower than the number of
                // sensors in the list; for example, Loop 5 needs at least 6 entries.
                if (Wireless.WrlsSensCollection.Count < Wireless.SelectedWrlsSens.Loop + 1)
                {
                    new Fiber.View.DialogMessage("Номер шлейфа принимает неверное значение").ShowDialog();
                    return;
                }
            }

            // Repeats the guard checked at the start, because the checks and the dialogs in
            // between could run while the state changes.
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
                DialogRetranslator dialog = new DialogRetranslator(Wireless);
                if (dialog.ShowDialog() == true)
                {//проверки
                    int sensor;
                    //скачать коллекцию датчиков с мастер-устройства и выбрать по ID найденный датчик
                    Wireless.FindWrlsSensCollection(Wireless.ChannelInd, Wireless.Master.SelectedWrlsMaster.Id);
                    if (Wireless.SelectedWrlsSens != null)
                    {
                        //скопировать необходимую информацию
                        Wireless.SelectedWrlsSens.LocationInfo = dialog.SelectedWrlsSens.LocationInfo;
                        Wireless.SelectedWrlsSens.TypeDetInd = dialog.SelectedWrlsSens.TypeDetInd;
                        Wireless.SelectedWrlsSens.SettingInd = dialog.SelectedWrlsSens.SettingInd;
                    }
                    // SelectedWrlsSens must still be set here; the check above only guards the
                    // copy of location and type.
                    sensor = Wireless.SelectedWrlsSens.Id;
                    //сформировать коллекцию ретранслятор + датчик
                    Fiber.Service.WirelessXMLSettings.CreateWrlsSensCollectionEx(Wireless.WrlsSensCollection, Wireless.RetranslatorCollection);
                    //перенести датчик
                    string message = await WrlsMoveSensToRetranslator(sensor);
                    // WrlsMoveSensToRetranslator returns a Russian status text; TranslateAnswer
                    // maps that text to a code, and 0 counts as success.
                    new Fiber.View.DialogMessage(message, 0).ShowDialog();
                    //если перенос произошел успешно, найти датчик в коллекции и удалить его
                    if (Fiber.Controller.ProtocolEx.TranslateAnswer("Ошибка при отсылке команды", message) == 0)
                    {//проверки
                        foreach (Fiber.Model.WrlsSensItem Item in Wireless.WrlsSensCollection)
                        {
                            if (Item.ID == sensor)
                            {
                                //нужен ли первый(или нулевой ретранслятор)?
                                if (Item.Retranslator.RetranslatorInd != 0)
                                    Wireless.WrlsSensCollection.Remove(Item);//удалить датчик
                                break;//выйти из цикла
                            }
                        }
                    }
                    else
                    {//закрыть порт
                        proto.Port.Close();
                    }
                }//if (Dialog == true)
            }//if (SelectedSh != null && !SelectedSh.State.Processing)
            else
                new Fiber.View.DialogMessage("Сообщение", "Операция невозможна потому, что SelectedSh == null || SelectedSh.State.Processing").ShowDialog();
        }//private async void WrlsReplaceSens()
    }
}
