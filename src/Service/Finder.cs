using System;
using System.Collections.Generic;
using System.Windows.Media;
using Fiber.Model;

namespace Fiber.Service
{
    /// <summary>
    /// Lookups across blocks: where a loop or sensor is used and which partitions are available.
    /// </summary>
    public class Finder
    {
        /// <summary>
        /// Names the zones that use the wired loop, e.g. "Раздел 1, зона 2"; "" when none does.
        /// </summary>
        public string StaffInZone(ItemObservableCollection<ZoneItem> zones, ShItem sh)
        {
            return StaffInZone(zones, sh.NumChanals, sh.GetKeyString);
        }

        /// <summary>
        /// Names the zones that use the wireless sensor; "" when none does.
        /// </summary>
        public string StaffInZone(ItemObservableCollection<ZoneItem> zones, WrlsSensItem sens)
        {
            return StaffInZone(zones, sens.NumChanals, sens.GetKeyString);
        }

        /// <summary>
        /// Matches each channel's key against the KeyString of the loops of active zones, the same
        /// way Verification.IsVirtualSensorBusy counts them. Zones are named as the partition
        /// lists show them: partition and zone numbers from 1. A multi-channel loop or sensor adds
        /// the channel letter.
        /// </summary>
        private string StaffInZone(ItemObservableCollection<ZoneItem> zones, int numChanals, Func<int, string> keyOf)
        {
            List<string> places = new List<string>();
            foreach (ZoneItem zone in zones)
            {
                if (!zone.Active) continue;
                foreach (ZoneLoopItem loop in zone.ZoneLoopCollection)
                {
                    for (int chan = 0; chan < numChanals; chan++)
                    {
                        if (loop.KeyString != keyOf(chan)) continue;
                        string place = "Раздел " + (zone.ZonePartIndex + 1) + ", зона " + (zone.ZoneIndexInPart + 1);
                        if (numChanals > 1) place += " (канал " + (char)('A' + chan) + ")";
                        places.Add(place);
                    }
                }
            }
            return string.Join("; ", places);
        }

        /// <summary>
        /// Marks each partition in the virtual partition list and in the sort list as available
        /// (black, no note) when it is active, or unavailable (dark red, "неактивен") when it is
        /// not. Entries are matched by TitleInd, so the "Все" entry of the sort list is left alone.
        /// </summary>
        public void DescriptPartAvailable(ItemObservableCollection<PartItem> parts, ItemObservableCollection<VirtualPartItem> virtualParts, ItemObservableCollection<SortPartItem> sortParts)
        {
            foreach (PartItem part in parts)
            {
                string available = part.Active ? "" : "неактивен";
                SolidColorBrush color = part.Active ? Brushes.Black : Brushes.DarkRed;
                foreach (VirtualPartItem virtualPart in virtualParts)
                {
                    if (virtualPart.TitleInd != part.TitleInd) continue;
                    virtualPart.PartAvailable = available;
                    virtualPart.TextColor = color;
                }
                foreach (SortPartItem sortPart in sortParts)
                {
                    if (sortPart.TitleInd != part.TitleInd) continue;
                    sortPart.PartAvailable = available;
                    sortPart.TextColor = color;
                }
            }
        }
    }
}
