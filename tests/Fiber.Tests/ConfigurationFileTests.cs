/*
 * Tests that the configuration in the shared Configuration singleton survives a round trip. It is
 * written to a file by SaveLoadFile and read back, and it is packed into unstructured pages and
 * rebuilt from page replies. An output preset is also saved to XML and reloaded. Each test fills a
 * few blocks (zone 3, user 5, Wi-Fi), takes their raw bytes as a snapshot, wipes the
 * configuration, and compares the snapshot after reading. The constructor fixes the device type
 * and zeroes the partition and output counts for one test, and Dispose puts the counts back.
 */
using System;
using System.IO;
using System.Linq;
using Fiber.ControllerRaw;
using Fiber.Model;
using Fiber.ModelRaw;
using Fiber.Service;
using Xunit;

namespace Fiber.Tests
{
    /// <summary>
    /// Saving and opening a configuration, its unstructured pages, output presets. Mono's marshaller
    /// cannot read the partition and output blocks back (their array fields are pointers), so the
    /// image here holds none of them.
    /// </summary>
    public class ConfigurationFileTests : IDisposable
    {
        /// <summary>
        /// Shared singleton: every test in the class reads and writes the same configuration, so
        /// each starts from the reset in the constructor.
        /// </summary>
        private readonly Configuration Conf = Configuration.Instance();
        /// <summary>
        /// Device limits as they were before the constructor zeroed them; Dispose restores them.
        /// </summary>
        private readonly int maxPart, maxOut;

        public ConfigurationFileTests()
        {
            Constants.SetVal(DeviceType.OP4Gsm);
            CurrentDevice.CurDev = DeviceType.OP4Gsm;
            Conf.Info.code_device = 71;
            // Runs after the device type is chosen, so the reset follows that device's constants.
            new ResetConfRaw().ResetRawBlock(Blocks.All);
            maxPart = CurrentDevice.MaxPart;
            maxOut = CurrentDevice.MaxLocalOut;
            // Zero counts keep partition and output blocks out of every image built while a test
            // runs.
            CurrentDevice.MaxPart = 0;
            CurrentDevice.MaxLocalOut = 0;
        }

        public void Dispose()
        {
            CurrentDevice.MaxPart = maxPart;
            CurrentDevice.MaxLocalOut = maxOut;
        }

        private void FillSomeBlocks()
        {
            Conf.Zone[3].ZoneID = Const.ID_ZONE;
            Conf.Zone[3].ZoneDescript[0] = 0x41;
            Conf.User[5].CodeAccessKeyb = 777;
            Conf.Wifi.AccessPoint = "net";
        }

        /// <summary>
        /// Raw bytes of the three blocks FillSomeBlocks touches; xUnit compares nested arrays
        /// element by element, so two snapshots are equal only if the blocks match byte for byte.
        /// </summary>
        private byte[][] Snapshot() => new[]
        {
            Serializer.ToRaw(Conf.Zone[3]), Serializer.ToRaw(Conf.User[5]), Serializer.ToRaw(Conf.Wifi)
        };

        [Fact]
        public void SavedConfigurationOpensTheSame()
        {
            string path = Path.GetTempFileName();
            FillSomeBlocks();
            byte[][] saved = Snapshot();
            var file = new SaveLoadFile();
            // The flags record whether SaveLoadFile raised its two interface events during the
            // save and the load.
            bool collected = false, shown = false;
            file.PutDataFromInterface += () => collected = true;
            file.GetDataToInterface += () => shown = true;

            Assert.True(file.SaveAllToFile(path));
            // Wiping the blocks between save and load means equal snapshots can only come from the
            // file.
            new ResetConfRaw().ResetRawBlock(Blocks.All);
            var blocks = file.LoadAllFromFile(path);

            Assert.True(collected && shown);
            Assert.Contains(Blocks.Zone, blocks);
            Assert.Equal(saved, Snapshot());
            File.Delete(path);
        }

        [Fact]
        public void FileThatIsNotAConfigurationIsRefused()
        {
            string path = Path.GetTempFileName();
            // Plain text in place of a configuration image must make loading throw rather than
            // return blocks.
            File.WriteAllText(path, "not a configuration");

            Assert.Throws<InvalidDataException>(() => new SaveLoadFile().LoadAllFromFile(path));
            File.Delete(path);
        }

        [Fact]
        public void UnstructuredPagesSplitIntoBlocksAndJoinBack()
        {
            FillSomeBlocks();
            byte[][] blocks = Snapshot();
            new UnstructDataParser().UnstructFromConf();
            // A copy of the packed pages, taken before the buffer is cleared, so the rebuilt image
            // can be compared with it.
            byte[] image = (byte[])Conf.UnstructData.Clone();

            // The pages come back one reply each, as ReadUnstruct asks for them.
            Array.Clear(Conf.UnstructData, 0, Conf.UnstructData.Length);
            new ResetConfRaw().ResetRawBlock(Blocks.All);
            for (byte n = 0; n < CurrentDevice.MaxUnstructPages; n++)
            {
                // Page n is bytes n*1024 up to n*1024+1023 of the image; for example, page 2
                // covers 2048 to 3071.
                byte[] page = image.Skip(n * 1024).Take(1024).ToArray();
                new ReceivedDataParser().ParsePage(
                    DataLayerTests.Page(1, ControlGroups.config_gr, 1, (byte)CConfigTypeOP4M_1.cnfg_t_unstruct, n, page),
                    DataLayerTests.Page(0, ControlGroups.config_gr, 1, 1, n, new byte[0]));
            }
            // The blocks are rebuilt from the unstructured buffer only after every page has
            // arrived.
            new UnstructDataParser().ConfUnstructTransform();

            Assert.Equal(blocks, Snapshot());
            // Packing again must give the very same image, so splitting and joining lose no byte.
            new UnstructDataParser().UnstructFromConf();
            Assert.Equal(image, Conf.UnstructData);
        }

        [Fact]
        public void SavedPresetComesBack()
        {
            string path = Path.Combine(Path.GetTempPath(), "presets-" + Guid.NewGuid().ToString("N") + ".xml");
            // A unique file name keeps runs from sharing presets.
            var presets = new OutPresetsXMLSettings(path, true);
            int standard = presets.Settings.Count;
            var functions = new OFunctions();
            functions.AddPresetParse(true, 5, "8", "1", "3");

            presets.CreateItem("Мигалка", functions);
            // Renumbering gives the new preset the ID that follows the standard ones; with four
            // standard presets it would get ID 4.
            presets.RenameIDS();
            presets.SaveSettings();
            var loaded = new OutPresetsXMLSettings(path, true).Settings;

            Assert.Equal(standard + 1, loaded.Count);
            var preset = loaded.Last();
            Assert.Equal("Мигалка", preset.Name);
            Assert.Equal(standard, preset.ID);
            Assert.Equal(5, preset.Functions[0].EventOutInd);
            Assert.Equal(3, preset.Functions[0].TimeOffOut);
            File.Delete(path);
        }
    }
}
