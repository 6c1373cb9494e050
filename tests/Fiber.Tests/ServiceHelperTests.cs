/*
 * Tests the checks and lookups run over the interface's item collections. They cover the
 * configuration check on users, finding which user holds a key, naming the zones that use a
 * wireless sensor, and removing a sensor from users, zones and outputs. Collections come from
 * InstanceCreators for an OP4Gsm device, with noItem as the empty sensor choice. Zones are built
 * by hand, with loops linked to sensors the way ZoneSync reads them.
 */
using System;
using Fiber.Model;
using Fiber.Service;
using Xunit;

namespace Fiber.Tests
{
    public class ServiceHelperTests
    {
        /// <summary>
        /// Builds item collections sized for an OP4Gsm device.
        /// </summary>
        private readonly InstanceCreators creators = new InstanceCreators(DeviceType.OP4Gsm);
        /// <summary>
        /// The empty sensor entry the user collection is built with; RemoveSensor sets a user back
        /// to this same instance.
        /// </summary>
        private readonly WrlsSensItem noItem = new WrlsSensItem { TitleInd = "Нет", SensType = "" };

        // The key text as the program stores it: bytes reversed, written as hex.
        private static string KeyText(byte[] key)
        {
            // Reversed on a copy, so the key passed to Overlap keeps its order; for example,
            // {0x10, 0x20} gives the text "2010".
            byte[] rev = (byte[])key.Clone();
            Array.Reverse(rev, 0, rev.Length);
            return BitConverter.ToString(rev).Replace("-", "");
        }

        // Zones as ZoneCollectionCreator makes them, less the state grid, which holds WPF brushes.
        private ItemObservableCollection<ZoneItem> Zones()
        {
            var zones = new ItemObservableCollection<ZoneItem>();
            for (int i = 0; i < CurrentDevice.MaxZone; i++)
            {
                zones.Add(new ZoneItem
                {
                    TitleInd = (i + 1).ToString(),
                    ZoneLoopCollection = creators.ZoneLoopCollectionCreator(i)
                });
            }
            return zones;
        }

        // Links a loop of a zone to a wireless sensor channel the way ZoneSync reads it.
        private static void LinkWireless(ZoneItem zone, int loop, byte sensor, byte chan = 0)
        {
            ZoneLoopItem item = zone.ZoneLoopCollection[loop];
            // The wireless type is picked by its description among the loop's own type items.
            item.ZoneTypeLoopItem = TypeLoop.Wireless.Description(item.ZoneTypeLoopItems);
            item.LoopNum = sensor;
            item.LoopChan = chan;
            item.Active = true;
        }

        [Fact]
        public void ConfigurationCheckRefusesUsersWithoutAnAdministratorOrOnAnInactivePartition()
        {
            var parts = new ItemObservableCollection<PartItem> { new PartItem { TitleInd = "1", Active = true }, new PartItem { TitleInd = "2" } };
            var users = creators.UserCollectionCreator(noItem);
            // One active user at the default access level, so the check fails for want of an
            // administrator.
            users[0].Active = true;

            VerificatonArg refused = new Verification().CheckUser(users, parts);
            Assert.False(refused.result);
            Assert.Equal(new[] { " Нет ни одного пользователя с правами администратора ! " }, refused.messages);

            users[0].LevelKBInd = (int)LevelAccessView.Admin;
            Assert.True(new Verification().CheckUser(users, parts).result);
            // Partition 2 is inactive in parts above, so an administrator on it produces the
            // single message below.
            users[0].Part = 2;
            Assert.Equal(new[] { "Активный пользователь 1 ссылается на неактивный раздел 2 (ключи)" }, new Verification().CheckUser(users, parts).messages);
        }

        [Fact]
        public void OverlapNamesTheUserHoldingTheKeyAndNoneForAFreeKey()
        {
            var users = creators.UserCollectionCreator(noItem);
            byte[] held = { 0x10, 0x20, 0x30, 0x40, 0x50, 0x60 };
            users[4].Active = true;
            // The key is held by users[4], and Overlap names that user "5", its one-based number.
            users[4].Key = KeyText(held);
            users[6].Active = true;
            users[6].Key = KeyText(new byte[] { 1, 2, 3, 4, 5, 6 });

            Assert.Equal("5", new KeyFind().Overlap(held, users));
            // This key differs only in its last byte (0x61), so it matches no one and gives the
            // empty string.
            Assert.Equal("", new KeyFind().Overlap(new byte[] { 0x10, 0x20, 0x30, 0x40, 0x50, 0x61 }, users));
        }

        [Fact]
        public void StaffInZoneNamesTheZonesUsingTheSensor()
        {
            var zones = Zones();
            zones[2].Active = true;
            zones[2].ZonePartIndex = 1;
            // Partition index 1 and zone index 3 are shown one-based, as partition 2, zone 4.
            zones[2].ZoneIndexInPart = 3;
            LinkWireless(zones[2], 0, 7);
            zones[5].Active = true;
            // Zone 5 links sensor 8 rather than 7, so only zone 2 is named for sensor 7; sensor 9
            // is linked nowhere and gets an empty string.
            LinkWireless(zones[5], 1, 8);

            var sensor7 = new WrlsSensItem { TitleInd = "7", Active = true, NumChanals = 1 };
            var sensor9 = new WrlsSensItem { TitleInd = "9", Active = true, NumChanals = 1 };

            Assert.Equal("Раздел 2, зона 4", new Finder().StaffInZone(zones, sensor7));
            Assert.Equal("", new Finder().StaffInZone(zones, sensor9));
        }

        [Fact]
        public void RemoveSensorClearsOnlyTheLinksToThatSensor()
        {
            var sensor5 = new WrlsSensItem { TitleInd = "5", ID = 5, Active = true };
            var sensor6 = new WrlsSensItem { TitleInd = "6", ID = 6, Active = true };

            var users = creators.UserCollectionCreator(noItem);
            users[0].Active = true;
            users[0].SensIndItems.Add(sensor5);
            users[0].SensIndItem = sensor5;
            // KTSid holds the sensor's ID; after removal it is 0 for sensor 5's user and stays 6
            // for the other user.
            users[0].KTSid = 5;
            users[1].Active = true;
            users[1].SensIndItems.Add(sensor6);
            users[1].SensIndItem = sensor6;
            users[1].KTSid = 6;

            var zones = Zones();
            zones[0].Active = true;
            LinkWireless(zones[0], 0, 5);
            // Zone 0 links both sensors, on loops 0 and 1, so removal must clear one loop and keep
            // the other.
            LinkWireless(zones[0], 1, 6);

            // Outputs as OutSync reads them: wireless type, sensor number as first location.
            var outs = new ItemObservableCollection<OutItem>
            {
                new OutItem { TitleInd = "1", Active = true, TypeOut = (int)OutType.Wireless, LocationFirstItem = "5" },
                new OutItem { TitleInd = "2", Active = true, TypeOut = (int)OutType.Wireless, LocationFirstItem = "6" },
                new OutItem { TitleInd = "3", Active = true, TypeOut = (int)OutType.Local, LocationFirstItem = "5" }
            };

            // The sensor to remove is named by its title text, "5".
            new Cleaner().RemoveSensor("5", users, zones, outs);

            Assert.Same(noItem, users[0].SensIndItem);
            Assert.Equal(0, users[0].KTSid);
            Assert.Same(sensor6, users[1].SensIndItem);
            Assert.Equal(6, users[1].KTSid);

            ZoneLoopItem cleared = zones[0].ZoneLoopCollection[0];
            Assert.False(cleared.Active);
            Assert.Equal(TypeLoop.Passiv, cleared.ZoneTypeLoopItem.GetItemFromDescription<TypeLoop>());
            // Loop 1 keeps its key, which names sensor 6, channel 0.
            Assert.Equal("wrls_sens6_chan0", zones[0].ZoneLoopCollection[1].KeyString);

            Assert.False(outs[0].Active);
            Assert.Equal("Нет", outs[0].LocationFirstItem);
            Assert.True(outs[1].Active);
            Assert.Equal("6", outs[1].LocationFirstItem);
            // A wired output on module 5 is not a sensor link.
            Assert.True(outs[2].Active);
        }
    }
}
