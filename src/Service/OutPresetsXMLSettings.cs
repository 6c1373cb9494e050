/*
 * Keeps output presets in an XML file, each preset a named list of output functions with their
 * timings. The constructor can write the standard set when the file is missing, and then loads the
 * file. DeleteItem saves on its own, while CreateItem only changes the list and leaves saving to
 * the caller. IDs are meant to equal list positions: RenameIDS restores this after a delete, and
 * CreateItem numbers a new preset by the current count.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using Fiber.Model;

namespace Fiber.Service
{
    /// <summary>Функция выхода в предустановке</summary>
    public class PresetFunction
    {
        public int Active;
        public int EventOutInd;
        /// <summary>
        /// A function built without values, such as an unused slot of the standard set, is inactive
        /// with event 0, work time 4, on time 1 and off time 2.
        /// </summary>
        public double TimeWorkOut = 4;
        public double TimeOnOut = 1;
        public double TimeOffOut = 2;
    }

    /// <summary>Предустановка выхода: набор его функций</summary>
    public class OutPreset
    {
        public int ID;
        public string Name;
        public List<PresetFunction> Functions = new List<PresetFunction>();
    }

    /// <summary>Функции выхода, собранные из полей окна, для новой предустановки</summary>
    public class OFunctions
    {
        public List<PresetFunction> Functions { get; } = new List<PresetFunction>();

        /// <summary>
        /// double.Parse uses the current culture and throws on text that is not a number in that
        /// format, so the window's fields must already hold valid numbers.
        /// </summary>
        public void AddPresetParse(bool active, int eventInd, string work, string on, string off)
        {
            Functions.Add(new PresetFunction
            {
                Active = active ? 1 : 0,
                EventOutInd = eventInd,
                TimeWorkOut = double.Parse(work),
                TimeOnOut = double.Parse(on),
                TimeOffOut = double.Parse(off)
            });
        }
    }

    /// <summary>
    /// The output presets kept in an XML file on this computer. The standard set (one preset per
    /// PresetOutType, ids 0-5) is written when the file does not exist yet.
    /// </summary>
    public class OutPresetsXMLSettings
    {
        private readonly string file;
        public List<OutPreset> Settings { get; private set; } = new List<OutPreset>();

        public OutPresetsXMLSettings(string file, bool createIfMissing)
        {
            this.file = file;
            // Without createIfMissing, a missing file leaves Settings empty, because LoadSettings
            // skips a file that does not exist.
            if (!File.Exists(file) && createIfMissing) CreateDefaultCfg();
            LoadSettings();
        }

        public void LoadSettings()
        {
            try
            {
                // If the read fails, the error is logged and Settings keeps its previous list,
                // which is empty on the first load.
                if (File.Exists(file)) Settings = Serializer.FromXml<List<OutPreset>>(file);
            }
            catch (Exception ex)
            {
                Log.Err(ex);
            }
        }

        public void SaveSettings()
        {
            try
            {
                Serializer.ToXml(file, Settings);
            }
            catch (Exception ex)
            {
                Log.Err(ex);
            }
        }

        /// <summary>Стандартный набор: по предустановке на тип выхода</summary>
        public void CreateDefaultCfg()
        {
            // Each output type maps to the events its preset switches on; Other gets none.
            var events = new Dictionary<PresetOutType, OutEvents[]>
            {
                { PresetOutType.Other, new OutEvents[0] },
                { PresetOutType.Indicator, new[] { OutEvents.shadow_guard } },
                { PresetOutType.Fire, new[] { OutEvents.shadow_fire_alarm_light } },
                { PresetOutType.SecSiren, new[] { OutEvents.shadow_alarm } },
                { PresetOutType.FireSiren, new[] { OutEvents.shadow_fire_alarm_sound } },
                { PresetOutType.CommSiren, new[] { OutEvents.shadow_alarm, OutEvents.shadow_fire_alarm_sound } }
            };
            Settings = new List<OutPreset>();
            foreach (var item in events)
            {
                var preset = new OutPreset { ID = (int)item.Key, Name = item.Key.Description() };
                // Each preset gets exactly MaxFunctOutputs functions: the first ones are active
                // with the listed events, and the rest are defaults. With room for 4 functions,
                // CommSiren gets two active functions and two inactive ones.
                for (int j = 0; j < CurrentDevice.MaxFunctOutputs; j++)
                {
                    preset.Functions.Add(j < item.Value.Length
                        ? new PresetFunction { Active = 1, EventOutInd = (int)item.Value[j] }
                        : new PresetFunction());
                }
                Settings.Add(preset);
            }
            SaveSettings();
        }

        public ObservableCollection<PresetItem> GetPresetsList()
        {
            return new ObservableCollection<PresetItem>(Settings.Select(p => new PresetItem { ID = p.ID, Name = p.Name }));
        }

        public void CreateItem(string name, OFunctions functions)
        {
            // Count is the next free ID only while the IDs run 0..Count-1. The new preset holds
            // the same list instance as the OFunctions object.
            Settings.Add(new OutPreset { ID = Settings.Count, Name = name, Functions = functions.Functions });
        }

        public void DeleteItem(int id, string name)
        {
            // A preset is removed only when both its ID and its Name match; the rest are then
            // renumbered and the file is saved.
            Settings.RemoveAll(p => p.ID == id && p.Name == name);
            RenameIDS();
            SaveSettings();
        }

        /// <summary>Номера предустановок по порядку, с нуля</summary>
        public void RenameIDS()
        {
            for (int i = 0; i < Settings.Count; i++) Settings[i].ID = i;
        }
    }
}
