/*
 * Keeps the highlight state of blocks in step with a list of block and index entries. The TurnOn
 * and TurnOff methods set each BlockItem's Backlight and add or remove entries, and Lock makes all
 * of them return at once until Unlock. Suspend takes a snapshot of the current backlights and
 * stops new entries from being added; Resume writes the snapshot back by position. Entries use a
 * 0-based index, and -1 is the index stored when whole blocks are turned on.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Fiber.Service;


namespace Fiber.Model
{
    public class Spy
    {
        /// <summary>
        /// One recorded entry. IsExist compares both fields, so a block may appear with several
        /// indices, but each pair only once.
        /// </summary>
        public class StorageItem
        {
            public Blocks block;
            public int index;
        }

        readonly List<StorageItem> storage = new List<StorageItem>();
        public List<StorageItem> Storage => storage;

        bool IsSuspended = false;
        readonly Collection<bool> lights = new Collection<bool>();
        bool locked = false;
        public void Lock()
        {
            locked = true;
        }
        public void Unlock()
        {
            locked = false;
        }

        /// <summary>
        /// The snapshot is taken in collection order. While suspended, AddFromZero and AddFromOne
        /// return without adding, but removals still apply.
        /// </summary>
        public void Suspend(Service.ItemObservableCollection<BlockItem> blockCollection)
        {
            IsSuspended = true;
            lights.Clear();

            foreach (BlockItem block in blockCollection)
            {
                lights.Add(block.Backlight);
            }
        }
        public void Resume(Service.ItemObservableCollection<BlockItem> blockCollection)
        {
            IsSuspended = false;
            // Restores by position, so the collection must keep the same order and hold at least
            // as many items as when Suspend ran. An extra item at the end keeps its current
            // backlight.
            for (int i = 0; i < lights.Count; i++)
            {
                blockCollection[i].Backlight = lights[i];
            }
        }

        public void TurnOffBlock(BlockItem block)
        {
            if (locked) return;

            if (block == null) return;

            block.Backlight = false;
            // Drops every entry for this block, whatever its index.
            Remove(block.BlockValue);
        }
        public void TurnOffSomeBlocks(ItemObservableCollection<BlockItem> blockCollection)
        {
            if (locked) return;

            foreach (BlockItem block in blockCollection)
            {
                block.Backlight = false;
            }
            storage.Clear();
        }
        /// <summary>
        /// Lights every block but clears the entries, so storage ends empty even though all blocks
        /// are lit.
        /// </summary>
        public void TurnOnSomeBlocks(ItemObservableCollection<BlockItem> blockCollection)
        {
            if (locked) return;

            foreach (BlockItem block in blockCollection)
            {
                block.Backlight = true;
            }
            storage.Clear();
        }

        public void TurnOnSomeBlocks(ItemObservableCollection<BlockItem> blockCollection, List<Blocks> difference)
        {
            if (locked) return;

            // Storage is rebuilt from scratch: every block is first dimmed, then only those in
            // difference are lit and recorded with index -1.
            storage.Clear();
            foreach (BlockItem block in blockCollection)
            {
                block.Backlight = false;
                if (difference.Contains(block.BlockValue))
                {
                    block.Backlight = true;
                    AddFromZero(block.BlockValue, "-1");
                }
            }
        }

        public void TurnOnBlockItem(ItemObservableCollection<BlockItem> blockCollection, Blocks blockValue, string titleInd = "1")
        {
            if (locked) return;

            foreach (BlockItem block in blockCollection)
            {
                // A Sens request is met by the first Wrls block found; that block is lit, but the
                // entry is stored under Sens. The loop stops at the first match in collection
                // order.
                if (block.BlockValue == Blocks.Wrls && blockValue == Blocks.Sens)
                {
                    block.Backlight = true;
                    // AddFromOne shifts to 0-based, so a title of "3" is stored as index 2.
                    AddFromOne(Blocks.Sens, titleInd);
                    break;
                }
                else if (block.BlockValue == blockValue)
                {
                    block.Backlight = true;
                    AddFromOne(block.BlockValue, titleInd);
                    break;
                }
            }
        }
        public void TurnOnBlockItemFromZero(ItemObservableCollection<BlockItem> blockCollection, Blocks blockValue, string ind = "0")
        {
            if (locked) return;
            foreach (BlockItem block in blockCollection)
            {
                if (block.BlockValue == Blocks.Wrls && blockValue == Blocks.Sens)
                {
                    block.Backlight = true;
                    AddFromZero(Blocks.Sens, ind);
                    break;
                }
                else if (block.BlockValue == blockValue)
                {
                    block.Backlight = true;
                    AddFromZero(block.BlockValue, ind);
                    break;
                }
            }
        }
        public void TurnOnAllBlockItems(ItemObservableCollection<BlockItem> blockCollection)
        {
            if (locked) return;

            foreach (BlockItem block in blockCollection)
            {
                block.Backlight = true;
                AddFromZero(block.BlockValue, "-1");
            }
            // Sens, Wifi and Other get entries even when no block in the collection carries them.
            // IsExist stops a second add from duplicating an entry already added in the loop.
            AddFromZero(Blocks.Sens, "-1");
            AddFromZero(Blocks.Wifi, "-1");
            AddFromZero(Blocks.Other, "-1");
        }
        public void TurnOffBlockItemFromZero(BlockItem block, int ind)
        {
            if (locked) return;

            if (block == null) return;

            Remove(block.BlockValue, ind);
            // The backlight goes off only after the last entry for this block is gone. With
            // entries 0 and 2, removing 0 keeps the block lit.
            if (storage.Where(a => a.block == block.BlockValue).Count() == 0) block.Backlight = false;
        }

        private bool IsExist(StorageItem item)
        {
            if (storage.Where(a => a.block == item.block && a.index == item.index).Count() > 0) return true;
            else return false;
        }
        public void AddFromZero(Blocks b, string titleInd = "0")
        {
            if (Int32.TryParse(titleInd, out int ind))
            {
                // Unparsable text, indices below -1 and any call while suspended are all ignored.
                if ((ind < -1) || IsSuspended) return;
                StorageItem item = new StorageItem { block = b, index = ind };
                if (!IsExist(item)) Storage.Add(item);
            }
        }
        void AddFromOne(Blocks b, string titleInd = "1")
        {
            if (Int32.TryParse(titleInd, out int ind))
            {
                if ((ind < -1) || IsSuspended) return;
                StorageItem item = new StorageItem { block = b, index = ind - 1 };
                if (!IsExist(item)) Storage.Add(item);
            }
        }

        public void Remove(Blocks b, string titleInd)
        {
            if (Int32.TryParse(titleInd, out int ind))
            {
                if (ind < -1) return;
                // Subtracts one, as AddFromOne does, so Remove(b, "1") deletes index 0.
                Remove(b, ind - 1);
            }
        }
        public void Remove(Blocks b, int ind)
        {
            if (ind < -1) return;
            StorageItem item = storage.Where(a => (a.block == b) && (a.index == ind)).FirstOrDefault();
            if (item != null)
            {
                storage.Remove(item);
            }
        }
        void Remove(Blocks b)
        {
            List<int> removable = new List<int>();
            int i = 0;
            foreach (StorageItem item in storage)
            {
                if (item.block == b)
                {
                    removable.Add(i);
                }
                i++;
            }
            // Indices were collected in ascending order, and removing from the end keeps earlier
            // positions valid. With matches at 1 and 3, removing 3 first leaves position 1 still
            // pointing at the right entry.
            removable.Reverse();
            foreach (int ind in removable)
            {
                storage.RemoveAt(ind);
            }
        }
    }
}
