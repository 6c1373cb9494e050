/*
 * Saves and loads the whole configuration as one file: an ASCII signature, the raw identification
 * struct, and then the raw image of all blocks. Saving first has the interface push its values
 * into Configuration, and then builds the image. Loading checks the file length and signature,
 * raises a device switch when the file names another device, parses the image into Configuration,
 * and then has the interface refresh. Both directions work on the shared Configuration instance.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using Fiber.Model;
using Fiber.ModelRaw;

namespace Fiber.Service
{
    /// <summary>
    /// Configuration files (*.pdat): a signature, the panel's identification and the whole
    /// configuration as the panel's unstructured image (UnstructDataParser).
    /// </summary>
    public class SaveLoadFile
    {
        private static readonly byte[] Signature = Encoding.ASCII.GetBytes("FIBERCFG");
        private readonly Configuration Conf = Configuration.Instance();

        /// <summary>Конфигурация загружена: заполнить интерфейс</summary>
        public event Action GetDataToInterface;
        /// <summary>Перед сохранением: собрать конфигурацию из интерфейса</summary>
        public event Action PutDataFromInterface;

        public bool SaveAllToFile(string path)
        {
            try
            {
                // The interface must write into Conf before UnstructFromConf serializes it;
                // otherwise the file would hold the values from before the user's edits.
                PutDataFromInterface?.Invoke();
                new UnstructDataParser().UnstructFromConf();
                using (var file = new FileStream(path, FileMode.Create))
                {
                    file.Write(Signature, 0, Signature.Length);
                    byte[] info = Serializer.ToRaw(Conf.Info);
                    file.Write(info, 0, info.Length);
                    file.Write(Conf.UnstructData, 0, Conf.UnstructData.Length);
                }
                return true;
            }
            catch (Exception ex)
            {
                Log.Err(ex);
                return false;
            }
        }

        /// <summary>
        /// Throws InvalidDataException for a file that is not a configuration of this program.
        /// </summary>
        public List<Blocks> LoadAllFromFile(string path)
        {
            byte[] file = File.ReadAllBytes(path);
            int infoSize = Marshal.SizeOf(typeof(ALLidentificators));
            // The length is checked against the image buffer as it is sized now, before the file's
            // device code is read.
            if (file.Length != Signature.Length + infoSize + Conf.UnstructData.Length
                || !file.Take(Signature.Length).SequenceEqual(Signature))
                throw new InvalidDataException("Файл не является файлом конфигурации");

            var info = Serializer.FromRaw<ALLidentificators>(file.Skip(Signature.Length).Take(infoSize).ToArray());
            DeviceType device = Constants.intToDeviceType(info.code_device);
            if (device == DeviceType.NoDevice)
                throw new InvalidDataException("Неизвестный тип прибора в файле конфигурации");
            // The switch is raised before the image is copied and parsed, so its handler runs
            // ahead of ConfUnstructTransform.
            if (device != CurrentDevice.CurDev) SetDevEvent.Handler?.Invoke(device);
            Conf.Info.code_device = info.code_device;

            Array.Copy(file, Signature.Length + infoSize, Conf.UnstructData, 0, Conf.UnstructData.Length);
            new UnstructDataParser().ConfUnstructTransform();
            GetDataToInterface?.Invoke();
            // Every block except All is returned, since the file replaces the whole configuration.
            return Enum.GetValues(typeof(Blocks)).Cast<Blocks>().Where(b => b != Blocks.All).ToList();
        }
    }
}
