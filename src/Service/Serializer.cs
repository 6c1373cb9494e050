/*
 * Static helpers that turn objects into bytes or text and back: BinaryFormatter bytes, XML files,
 * DES-encrypted XML files, XML strings, and raw memory images made with Marshal. The Part, Out and
 * Loop methods read and replace entries in the shared Configuration instance held in Conf. They
 * lay out a fixed part of the marshalled struct with a run of nested struct images whose count
 * comes from CurrentDevice. Each FromRaw counterpart must be fed data in the exact layout its
 * ToRaw method writes.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Cryptography;
using System.Text;
using System.Runtime.InteropServices;
using Fiber.Service;
using Fiber.ModelRaw;
using Fiber.Model;


namespace Fiber.Service
{
    public static class Serializer
    {
        /// <summary>
        /// Fetched once, when the class is first used, so every method below works on that same
        /// instance.
        /// </summary>
        private static Configuration Conf = Configuration.Instance();

        #region - ToBin/FromBin -
        public static byte[] ToBin(object obj)
        {
            BinaryFormatter binFormatter = new BinaryFormatter();
            MemoryStream memStr = new MemoryStream();
            binFormatter.Serialize(memStr, obj);
            byte[] bin = memStr.ToArray();
            memStr.Close();
            return bin;
        }

        public static T FromBin<T>(byte[] serializedAsBytes)
        {
            BinaryFormatter binFormatter = new BinaryFormatter();
            MemoryStream memStr = new MemoryStream();
            memStr.Write(serializedAsBytes, 0, serializedAsBytes.Length);
            // Writing leaves the position at the end, so the stream is rewound to 0 before
            // Deserialize reads.
            memStr.Seek(0, SeekOrigin.Begin);
            return (T)binFormatter.Deserialize(memStr);
        }
        #endregion

        #region - ToXml/FromXml -
        public static void ToXml<T>(string fileName, T obj)
        {
            XmlSerializer xmlSerializer = new XmlSerializer(typeof(T));
            // FileMode.Create truncates an existing file, so the previous content is replaced.
            FileStream fileStream = new FileStream(fileName, FileMode.Create);
            xmlSerializer.Serialize(fileStream, obj);
            fileStream.Flush();
            fileStream.Close();
        }

        public static T FromXml<T>(string fileName)
        {
            XmlSerializer xmlSerializer = new XmlSerializer(typeof(T));
            // FileMode.Open throws if the file does not exist.
            using (FileStream fs = new FileStream(fileName, FileMode.Open))
                return (T)xmlSerializer.Deserialize(fs);
        }

        public static void ToXmlEncrypt<T>(string filename, T obj, string encryptionKey)
        {
            DESCryptoServiceProvider encryptor = new DESCryptoServiceProvider();
            // The literal's bytes act as the DES key and encryptionKey's bytes, taken with
            // Encoding.Default, act as the IV. FromXmlDecrypt must be given the same string to
            // read the file back.
            var encryptTransform = encryptor.CreateEncryptor(Encoding.ASCII.GetBytes("PLACEHLD"), Encoding.Default.GetBytes(encryptionKey));
            // The CryptoStream is disposed before the file stream, which writes the final padded
            // block before the file closes.
            using (FileStream fs = File.Open(filename, FileMode.Create))
            using (CryptoStream cs = new CryptoStream(fs, encryptTransform, CryptoStreamMode.Write))
            {
                XmlSerializer xmlSerializer = new XmlSerializer(typeof(T));
                xmlSerializer.Serialize(cs, obj);
            }
        }

        public static T FromXmlDecrypt<T>(string filename, string encryptionKey)
        {
            DESCryptoServiceProvider decryptor = new DESCryptoServiceProvider();
            var decryptTransform = decryptor.CreateDecryptor(Encoding.ASCII.GetBytes("PLACEHLD"), Encoding.Default.GetBytes(encryptionKey));
            using (FileStream fs = File.Open(filename, FileMode.Open))
            using (CryptoStream cs = new CryptoStream(fs, decryptTransform, CryptoStreamMode.Read))
                return (T)new XmlSerializer(typeof(T)).Deserialize(cs);
        }
        #endregion

        #region - ToStr/FromStr -
        public static string ToStr(this object obj)
        {
            // Uses the runtime type, so a derived object is written with its own members; a null
            // obj throws on GetType.
            XmlSerializer xmlSerializer = new XmlSerializer(obj.GetType());
            using (StringWriter textWriter = new StringWriter())
            {
                xmlSerializer.Serialize(textWriter, obj);
                return textWriter.ToString();
            }
        }

        public static T FromStr<T>(this string sourceString)
        {
            XmlSerializer xmlSerializer = new XmlSerializer(typeof(T));
            using (StringReader textWriter = new StringReader(sourceString))
            {
                return (T)xmlSerializer.Deserialize(textWriter);
            }
        }
        #endregion

        #region - Raw - uses Marshal instead of Serializer

        public static byte[] ToRaw(object anything)
        {
            // This is the size of the instance's unmanaged layout. The byte array is pinned so
            // that StructureToPtr can write straight into it.
            int rawsize = Marshal.SizeOf(anything);
            byte[] rawdatas = new byte[rawsize];
            GCHandle handle = GCHandle.Alloc(rawdatas, GCHandleType.Pinned);
            Marshal.StructureToPtr(anything, handle.AddrOfPinnedObject(), false);
            handle.Free();
            return rawdatas;
        }

        public static T FromRaw<T>(byte[] indata) where T : class
        {
            int rawsize = Marshal.SizeOf(typeof(T));
            byte[] rawdatas = new byte[rawsize];
            rawdatas = indata;
            GCHandle handle = GCHandle.Alloc(rawdatas, GCHandleType.Pinned);
            // indata is pinned directly and must hold at least SizeOf(T) bytes, laid out as T's
            // marshalled form.
            T returnObject = (T)Marshal.PtrToStructure(handle.AddrOfPinnedObject(), typeof(T));
            handle.Free();
            return returnObject;
        }

        public static byte[] PartToRaw(int i)
        {
            // The marshalled part carries a pointer-sized field for the TypeArmed array. That size
            // is taken off and replaced by MaxTypeON inline TypeArmed images.
            int PartSize = Marshal.SizeOf(Conf.Part[i]) - Marshal.SizeOf(typeof(IntPtr));
            int PartTypeArmedSize = PartSize + Marshal.SizeOf(Conf.Part[i].PartTypeArmed[0])*CurrentDevice.MaxTypeON;
            byte[] array = new byte[PartTypeArmedSize];

            int rawsize = 24;
            byte[] rawdatas = ToRaw(Conf.Part[i]);
            // Output order is the first 24 bytes of the marshalled part, then each TypeArmed
            // image, then the last 32 bytes of the marshalled part. For example, with MaxTypeON 4
            // and 6-byte TypeArmed entries, the buffer receives 24 + 24 + 32 = 80 bytes.
            Array.Copy(rawdatas, 0, array, 0, rawsize);
            int k = rawsize;

            for(int j = 0; j < CurrentDevice.MaxTypeON; j++)
            {
                byte[] rawdata = ToRaw(Conf.Part[i].PartTypeArmed[j]);
                Array.Copy(rawdata, 0, array, k, rawdata.Length);
                k += rawdata.Length;
            }

            int lastsize = 32;
            Array.Copy(rawdatas, rawdatas.Length - lastsize, array, k, lastsize);

            return array;
        }

        public static void PartFromRaw(int i, byte[] data)
        {
            // The 24-byte head goes into a zeroed buffer of full marshalled size, so every field
            // beyond it comes back as zero until it is set below.
            int PartSize = Marshal.SizeOf(Conf.Part[i]);
            byte[] rawdata = new Byte[PartSize];

            int ms = 24;
            Array.Copy(data, 0, rawdata, 0, ms);
            // Conf.Part[i] is replaced by a new object, so references to the old part held
            // elsewhere keep the old values.
            Conf.Part[i] = FromRaw<PartConfig>(rawdata);
            int k = ms;
            Conf.Part[i].PartTypeArmed = new TypeArmed[CurrentDevice.MaxTypeON];

            for(int j = 0; j < CurrentDevice.MaxTypeON; j++)
            {
                Conf.Part[i].PartTypeArmed[j] = new TypeArmed();
                byte[] TypeArmedData = new byte[Marshal.SizeOf(Conf.Part[i].PartTypeArmed[j])];
                Array.Copy(data, k, TypeArmedData, 0, TypeArmedData.Length);
                Conf.Part[i].PartTypeArmed[j] = FromRaw<TypeArmed>(TypeArmedData);
                k += TypeArmedData.Length;
            }

            int ls = 32;
            // The 32-byte tail after the TypeArmed images goes into PartDescript of the newly
            // built part.
            Array.Copy(data, k, Conf.Part[i].PartDescript, 0, ls);
        }

        public static byte[] OutToRaw(int i)
        {
            int OutSize = Marshal.SizeOf(Conf.Out[i]) - Marshal.SizeOf(typeof(IntPtr));
            // Swaps the pointer for inline array images as PartToRaw does, but the whole head of
            // OutSize bytes is copied and nothing follows the OutputFunction images.
            int OutputFunctionSize = OutSize + Marshal.SizeOf(Conf.Out[i].OutputFunction[0])*CurrentDevice.MaxFunctOutputs;
            byte[] array = new byte[OutputFunctionSize];

            byte[] rawdatas = ToRaw(Conf.Out[i]);
            Array.Copy(rawdatas, 0, array, 0, OutSize);
            int k = OutSize;

            for(int j = 0; j < CurrentDevice.MaxFunctOutputs; j++)
            {
            byte[] rawdata = ToRaw(Conf.Out[i].OutputFunction[j]);
            Array.Copy(rawdata, 0, array, k, rawdata.Length);
            k += rawdata.Length;
            }

            return array;
        }

        public static void OutFromRaw(int i, byte[] data)
        {
            int OutSize = Marshal.SizeOf(Conf.Out[i])-Marshal.SizeOf(typeof(IntPtr));

            byte[] rawdata = new Byte[Marshal.SizeOf(Conf.Out[i])];
            // Only OutSize bytes are filled; the pointer-sized remainder stays zero when FromRaw
            // builds the OutConfig.
            Array.Copy(data, 0, rawdata, 0, OutSize);
            Conf.Out[i] = FromRaw<OutConfig>(rawdata);
            int k = OutSize;
            Conf.Out[i].OutputFunction = new OutputFunction[CurrentDevice.MaxFunctOutputs];

            for(int j=0; j< CurrentDevice.MaxFunctOutputs; j++)
            {
                Conf.Out[i].OutputFunction[j] = new OutputFunction();
                byte[] OutputFunctionData = new Byte[Marshal.SizeOf(Conf.Out[i].OutputFunction[j])];
                Array.Copy(data, k, OutputFunctionData, 0, OutputFunctionData.Length);
                Conf.Out[i].OutputFunction[j] = FromRaw<OutputFunction>(OutputFunctionData);
                k += OutputFunctionData.Length;
            }
        }

        public static byte[] LoopToRaw(int i)
        {
            // The loop struct image is followed by the LoopUnion bytes as they are, with no length
            // prefix.
            byte[] rawArray = new Byte[Marshal.SizeOf(Conf.Loop[i]) + Conf.LoopUnion[i].Length];
            byte[] raw = ToRaw(Conf.Loop[i]);
            Array.Copy(raw, rawArray, raw.Length);
            Array.Copy(Conf.LoopUnion[i], 0, rawArray, raw.Length, Conf.LoopUnion[i].Length);
            return rawArray;
        }

        public static void LoopFromRaw (int i, byte[] data)
        {
            byte[] rawLoop = new Byte[Marshal.SizeOf(Conf.Loop[i])];
            Array.Copy(data, 0, rawLoop, 0, rawLoop.Length);
            Conf.Loop[i] = FromRaw<LoopLocalConfig>(rawLoop);

            // Whatever follows the loop image becomes the new LoopUnion, so its length follows the
            // input. For example, a 16-byte loop in 40 bytes of data leaves 24 bytes.
            Conf.LoopUnion[i] = new Byte[data.Length - rawLoop.Length];
            Array.Copy(data, rawLoop.Length, Conf.LoopUnion[i], 0, data.Length-rawLoop.Length);
        }
        #endregion 


    }
}
