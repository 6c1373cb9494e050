/*
 * Copies module configurations between ModItem entries and the Conf.Mod array of the shared
 * Configuration, using each item's one-based TitleInd to pick the slot.
 */
using System;
using Fiber.Model;
using Fiber.ModelRaw;
using Fiber.Service;

namespace Fiber.ControllerRaw
{
    public class ModSync : ISync
    {
        /// <summary>
        /// Set by an as cast, so any other collection type leaves this null.
        /// </summary>
        private ItemObservableCollection<ModItem> modModel;
        private Configuration Conf = Configuration.Instance();

        public ModSync(object modModel)
        {
            this.modModel = modModel as ItemObservableCollection<ModItem>;
        }

        public void GetBlock()
        {
            foreach (var mod in modModel)
            {
                Get(mod);
            }
        }

        public void PutBlock()
        {
            foreach (var mod in modModel)
            {
                Put(mod);
            }
        }

        int GetDevModulCfgIndex(int ModulIdx)        //Performs iteration by devices and returns the index in the array
        {
            if (ModulIdx == 0) return 0;

            int DevIndex = -1;

            for (int i = 1; i <= ModulIdx; i++)
            {
                if (Conf.Mod[i].IsActive && !Conf.Mod[i].IsPult) 
                {
                    DevIndex++;
                }
            }

            if (DevIndex >= CurrentDevice.MaxDev) DevIndex = -1;

            return DevIndex;
        }

        void Get(ModItem mod)
        {
            var i = Int32.Parse(mod.TitleInd)-1;

            // The item takes Conf.Mod[i] as its Config, and Active mirrors the slot's IsActive
            // flag.
            mod.Config = Conf.Mod[i];
            mod.ModTypeInd = mod.ModTypeInd;
            mod.Active = Conf.Mod[i].IsActive;
        }

        void Put(ModItem mod)
        {
            var numMod = Int32.Parse(mod.TitleInd)-1;

            // An active item writes its Config into the slot. An inactive one instead passes the
            // slot index to ResetConfRaw.InitMod, so whatever its Config holds is not stored.
            if (mod.Active)
            {
                Conf.Mod[numMod] = mod.Config;
            }
            else
            {
                new ResetConfRaw().InitMod(numMod);
            }
        }
    }
}
