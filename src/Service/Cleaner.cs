using System;
using Fiber.Model;

namespace Fiber.Service
{
    /// <summary>
    /// Removes the links to wireless sensors that no longer exist from the blocks Users, Zones and
    /// Outputs. A sensor is known by its number, the slot index that is its TitleInd.
    /// </summary>
    public class Cleaner
    {
        /// <summary>
        /// One sensor was deleted: only the links to the sensor with this TitleInd are removed.
        /// </summary>
        public void RemoveSensor(string id, ItemObservableCollection<UserItem> users, ItemObservableCollection<ZoneItem> zones, ItemObservableCollection<OutItem> outs)
        {
            Remove(n => n.ToString() == id, users, zones, outs);
        }

        /// <summary>
        /// A new wireless system replaced the old one: every link to any sensor is removed.
        /// </summary>
        public void CleanSensors(ItemObservableCollection<UserItem> users, ItemObservableCollection<ZoneItem> zones, ItemObservableCollection<OutItem> outs)
        {
            Remove(n => true, users, zones, outs);
        }

        /// <summary>
        /// A base station was removed. brshs is its first sensor slot, (station - 1) * 32; the
        /// station owns that slot and the next 31.
        /// </summary>
        public void RemoveBrshs(int brshs, ItemObservableCollection<UserItem> users, ItemObservableCollection<ZoneItem> zones, ItemObservableCollection<OutItem> outs)
        {
            Remove(n => n >= brshs && n < brshs + 32, users, zones, outs);
        }

        private void Remove(Func<int, bool> gone, ItemObservableCollection<UserItem> users, ItemObservableCollection<ZoneItem> zones, ItemObservableCollection<OutItem> outs)
        {
            int n;

            // A user points at a sensor (an alarm button) through SensIndItem, which is written to
            // the panel, and KTSid, which was read from it. Both go back to "none": the "Нет" item
            // of the user's own list and 0.
            foreach (UserItem user in users)
            {
                bool linked = user.KTSid > 0 && gone(user.KTSid);
                if (user.SensIndItem != null && int.TryParse(user.SensIndItem.TitleInd, out n) && gone(n)) linked = true;
                if (!linked) continue;
                user.KTSid = 0;
                user.SensIndItem = NoSensor(user);
                user.SensModel = "";
            }

            // A wireless zone loop holds the sensor number in LoopNum. It is switched off the way
            // the zone block deletes a loop, and the zone's count of active loops is redone.
            foreach (ZoneItem zone in zones)
            {
                bool changed = false;
                foreach (ZoneLoopItem loop in zone.ZoneLoopCollection)
                {
                    if (EnumHelper.GetItemFromDescription<TypeLoop>(loop.ZoneTypeLoopItem) != TypeLoop.Wireless) continue;
                    if (!gone(loop.LoopNum)) continue;
                    loop.Active = false;
                    loop.ZoneTypeLoopItem = EnumHelper.Description(TypeLoop.Passiv);
                    loop.SensModel = "";
                    changed = true;
                }
                if (changed) zone.NumActiveLoops = "";
            }

            // A wireless output holds the sensor number as its first location. The output is made
            // inactive, so it is written as reset, and its location goes back to "Нет" (address 0).
            foreach (OutItem output in outs)
            {
                if ((OutType)(byte)output.TypeOut != OutType.Wireless) continue;
                if (!int.TryParse(output.LocationFirstItem, out n) || !gone(n)) continue;
                output.Active = false;
                output.LocationFirstItem = "Нет";
                output.SensModel = "";
            }
        }

        /// <summary>
        /// The "Нет" entry that heads each user's sensor list; null if the list lacks it, which
        /// UserSync also writes as no sensor.
        /// </summary>
        private WrlsSensItem NoSensor(UserItem user)
        {
            if (user.SensIndItems == null) return null;
            foreach (WrlsSensItem sens in user.SensIndItems)
            {
                if (sens.TitleInd == "Нет") return sens;
            }
            return null;
        }
    }
}
