/*
 * Checks three shared helpers. ItemObservableCollection relays an item's property changes only
 * while the item is in the collection. Enum descriptions map to values and back, with NoDevice
 * when no description matches. Log.Err writes the error file only while the Logging setting is on.
 */
using System.Collections.Generic;
using System.IO;
using Fiber.Model;
using Fiber.Service;
using Xunit;

namespace Fiber.Tests
{
    public class BuildingBlocksTests
    {
        [Fact]
        public void ItemChangeReachesTheCollectionUntilTheItemIsRemoved()
        {
            var item = new PresetItem();
            var items = new ItemObservableCollection<PresetItem> { item };
            var seen = new List<string>();
            items.ItemPropertyChanged += (s, e) => { if (e.Item == item) seen.Add(e.PropertyName); };

            item.Name = "A";
            items.Remove(item);
            // The item has been removed, so this change is not relayed and only the first "Name"
            // is recorded.
            item.Name = "B";

            Assert.Equal(new[] { "Name" }, seen);
        }

        [Fact]
        public void EnumTextsGoBothWays()
        {
            Assert.Equal("Планар ОП-4-GSM", DeviceType.OP4Gsm.Description());
            Assert.Equal(DeviceType.OP4Gsm, "Планар ОП-4-GSM".GetItemFromDescription<DeviceType>());
            // Text matching no description falls back to NoDevice rather than throwing.
            Assert.Equal(DeviceType.NoDevice, "нет такого".GetItemFromDescription<DeviceType>());
            // Passiv to Wireless yields three strings, so the range includes both ends and every
            // value between them.
            Assert.Equal(new[] { "Отключен", "Проводной", "Беспроводной" },
                EnumHelper.StringsFromEnum(TypeLoop.Passiv, TypeLoop.Wireless));
            // The two access lists number the same right differently.
            Assert.Equal(LevelAccessView.Installer, EnumHelper.LevelAccessToLevelAccessView(LevelAccess.Installer));
            Assert.Equal(LevelAccess.Room1, EnumHelper.LevelAccessViewToLevelAccess(LevelAccessView.Room1));
        }

        [Fact]
        public void LogWritesOnlyWhileLoggingIsOn()
        {
            var settings = Properties.Settings.Default;
            // Deleting first keeps a file left by an earlier run from failing the File.Exists
            // check.
            File.Delete(Log.ErrorFile);
            try
            {
                settings.Logging = false;
                Log.Err("off");
                Assert.False(File.Exists(Log.ErrorFile));

                settings.Logging = true;
                Log.Err("on");
                Assert.Contains("on", File.ReadAllText(Log.ErrorFile));
            }
            finally
            {
                // Settings.Default is process-wide, so Logging is reset here or it would stay on
                // for the tests that follow.
                settings.Logging = false;
                File.Delete(Log.ErrorFile);
            }
        }
    }
}
