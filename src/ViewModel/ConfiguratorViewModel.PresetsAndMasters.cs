/*
 * Handles output presets and wireless master and sensor bookkeeping for the configurator. The
 * preset commands keep each output's PresetOutItems in step with OutPresetsXMLSettings, which is
 * opened on "OutputSettings.xml". Each command changes the list in memory and also writes the
 * change to that file. The wireless master actions cast Wireless.ManufactInd to WirelessType and
 * pass control to a type-specific async routine. The sensor helpers rebuild or trim
 * WrlsSensCollection and keep the selection and the count label current. NoteAboutNotSavedChanges
 * checks spy.Storage for pending edits to a block before work goes on.
 */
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
        /// Returns true when spy.Storage holds at least one entry for the given block. In that case
        /// it first stops protocol polling and the selected item's state refresh, then shows a
        /// modal request to write the configuration. Returns false with no side effects when
        /// nothing is pending.
        /// </summary>
        private bool NoteAboutNotSavedChanges(Fiber.Service.Blocks block)
        {
            bool Changed = spy.Storage.Where(a => a.block == block).ToArray().Length != 0;
            if (Changed)
            {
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
            // Item is cast directly, so an argument that is not a PresetItem throws. The preset
            // leaves the selected output's list first, then the file entry matching both its ID
            // and Name is deleted.
            var SelectedPreset = (Fiber.Model.PresetItem)Item;
            SelectedOut.PresetOutItems.Remove(SelectedPreset);
            OutPresetsXMLSettings Cfg = new OutPresetsXMLSettings("OutputSettings.xml", true);
            Cfg.DeleteItem(SelectedPreset.ID, SelectedPreset.Name);
        } 
        #endregion

        public void ResetPresetCmdEx()
        {
            var MessageCatchExit = new Fiber.View.DialogMessage("Сброс набора предустановок", "Сбросить набор предустановок на заводские настройки?\n При этом удалятся все предустановки, добавленные на этом компьютере.\nСами настройки выходов, сделанные ранее, не изменятся.");
            // Only a true dialog result resets; false or null leaves presets untouched.
            if (MessageCatchExit.ShowDialog() == true)
            {
                OutPresetsXMLSettings cfg = new OutPresetsXMLSettings("OutputSettings.xml", true);
                cfg.CreateDefaultCfg();
                // Defaults are written to the file first, then read back, so every output receives
                // the freshly created list.
                var parseEvent = cfg.GetPresetsList();
                for (int i = 0; i < OutCollection.Count; i++)
                {
                    OutCollection[i].PresetOutItems = parseEvent;
                    // Clamps stale selections, for example with 5 presets an index of 7 or -1
                    // becomes 0.
                    if (OutCollection[i].PresetOutInd > OutCollection[i].PresetOutItems.Count || OutCollection[i].PresetOutInd == -1)
                        OutCollection[i].PresetOutInd = 0;
                }
                // Shown only after every output has been updated.
                ShowMsg("Установлен стандартный набор предустановок!", NotifierType.Success);
            }
        }


        #region ======================== работа с предустановками ========================

        /// <summary>
        /// Добавить предустановку
        /// </summary>
        public void AddPresetCmdEx()
        {
            // Without a selected output there is nothing to copy a preset from.
            if (SelectedOut == null)
            {
                return;
            }

            var DialogGet = new Fiber.View.DialogGet("Добавление предустановки", "Введите название предустановки", "", "", true);
            if (DialogGet.ShowDialog() == true)
            {
                // The in-memory item gets the fixed ID 888 and the name typed by the user.
                // NewPreset itself is never passed to Cfg, so renumbering there does not touch
                // this object.
                var NewPreset = new Fiber.Model.PresetItem { ID = 888, Name = DialogGet.fieldBoxTxt.Text };
                SelectedOut.PresetOutItems.Add(NewPreset);
                OutPresetsXMLSettings Cfg = new OutPresetsXMLSettings("OutputSettings.xml", true);
                OFunctions func = new OFunctions();

                // Each function row of the output, in collection order, contributes its active
                // flag, event index and three time values to func. func then becomes the stored
                // content of the preset.
                for (int i = 0; i < SelectedOut.FuncOutCollection.Count; i++)
                {
                    func.AddPresetParse(SelectedOut.FuncOutCollection[i].Active, SelectedOut.FuncOutCollection[i].EventOutInd, SelectedOut.FuncOutCollection[i].TimeWorkOut, SelectedOut.FuncOutCollection[i].TimeOnOut, SelectedOut.FuncOutCollection[i].TimeOffOut);
                }
                // The item is created, IDs in the file are renumbered, and only then is the file
                // saved.
                Cfg.CreateItem(NewPreset.Name, func);
                Cfg.RenameIDS();
                Cfg.SaveSettings();
                ShowMsg("Добавлена предустановка '" + NewPreset.Name + "'", NotifierType.Success);
            }
        }
        #endregion

        #region privat void Status()

        
        #endregion
        //================================== система управления радиоканалом ===================
        #region ======================== Работа с беспроводными устройствами ========================



        /// <summary>
        /// удалить мастер-устройство
        /// </summary>
        private void WrlsDelMaster()
        {
            var DialogMessage = new Fiber.View.DialogMessage("Удаление мастера", "Все связанные с блоком датчики будут удалены. Продолжить?");
            // Only an explicit false cancels; a null dialog result continues to deletion.
            if (DialogMessage.ShowDialog() == false) return;

            // AstraM and any value outside these cases do nothing; both Ladoga types share one
            // delete routine, parameterised by type.
            switch ((Fiber.ModelRaw.WirelessType)Wireless.ManufactInd)
            {
                case Fiber.ModelRaw.WirelessType.AstraM:
                    break;
                case Fiber.ModelRaw.WirelessType.LadogaRK:
                    // -- для Ладоги-РК и Ладоги-РКИ в WrlsMasterDeleteAsync(Fiber.ModelRaw.WirelessType type) --
                    WrlsMasterDeleteAsync(Fiber.ModelRaw.WirelessType.LadogaRK);
                    break;
                case Fiber.ModelRaw.WirelessType.LadogaRKI:
                    // -- для Ладоги-РК и Ладоги-РКИ в WrlsMasterDeleteAsync(Fiber.ModelRaw.WirelessType type) --
                    WrlsMasterDeleteAsync(Fiber.ModelRaw.WirelessType.LadogaRKI);
                    break;
            }
        }

        /// <summary>
        /// редактировать мастер-устройство
        /// </summary>
        private void WrlsEditMaster()
        {
            // For AstraM, editing rereads the current sheet; both Ladoga types instead read the
            // master's network parameters.
            switch ((Fiber.ModelRaw.WirelessType)Wireless.ManufactInd)
            {
                case Fiber.ModelRaw.WirelessType.AstraM:
                    ReadCurrentSheetAsync();
                    break;
                case Fiber.ModelRaw.WirelessType.LadogaRK:
                    ReadWrlsMasterNetParamAsync();
                    break;
                case Fiber.ModelRaw.WirelessType.LadogaRKI:
                    ReadWrlsMasterNetParamAsync();
                    break;
            }
        }




        private void UpdateNumSensCounter()
        {
            // The count label is written only when a master is selected; otherwise the call is a
            // no-op.
            if(Wireless != null && Wireless.Master != null && Wireless.Master.SelectedWrlsMaster != null)
            {
                Wireless.Master.SelectedWrlsMaster.NumSens = "Всего датчиков " + Wireless.WrlsSensCollection.Count.ToString();
            }
            
        }

        /// <summary>
        /// запись свойств мастер-устройства
        /// </summary>
        private void WrlsPropertiesMaster()
        {
            // AstraM gets a null argument, while the Ladoga types share one routine that receives
            // the concrete type.
            switch ((Fiber.ModelRaw.WirelessType)Wireless.ManufactInd)
            {
                case Fiber.ModelRaw.WirelessType.AstraM:
                    WrlsAstraMPropertiesAsync(null);
                    break;
                case Fiber.ModelRaw.WirelessType.LadogaRK:
                    WrlsMasterPropertiesLadogaRKAsync(Fiber.ModelRaw.WirelessType.LadogaRK);
                    break;
                case Fiber.ModelRaw.WirelessType.LadogaRKI:
                    WrlsMasterPropertiesLadogaRKAsync(Fiber.ModelRaw.WirelessType.LadogaRKI);
                    break;
            }
        }



        #endregion





        /// <summary>
        /// Формирует заново коллекцию датчиков WrlsSensCollection + новый датчика
        /// </summary>
        private void RebuildSensCollection(string curSelInd)
        {
            // пересоздание wrlsSensCollection после добавления датчика и связывание 
            // с ретрансляторами
            new Fiber.ControllerRaw.WrlsSensSync(Wireless.WrlsSensCollection, Wireless.RetranslatorCollection)
                .CreateWrlsSensCollection();
            // After the rebuild, the first sensor whose TitleInd equals curSelInd becomes
            // selected; if none matches, SelectedWrlsSens is left as it was.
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
        /// удалить датчик из коллекции
        /// </summary>
        private void DelSensorByID(int Id)
        {
            // Removes only the first sensor with the given ID and stops, so RemoveAt shifting
            // later items cannot cause a skip; an unknown ID leaves the collection unchanged.
            for (int i = 0; i < Wireless.WrlsSensCollection.Count; i++)
            {
                if (Wireless.WrlsSensCollection[i].ID == Id)
                {
                    Wireless.WrlsSensCollection.RemoveAt(i);
                    break;
                }
            }
        }







        #region ======================== Определение состояния шлейфа ========================


        #endregion

        //========================= перенести все датчики на один ретранслятор ============================================

    }
}
