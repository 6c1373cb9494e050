/*
 * Static helpers for a device link: they pack packet buffers, version numbers and phone numbers
 * into the byte and integer forms that are exchanged, unpack them again, turn status codes into
 * Russian display strings, and provide a WPF validation rule for hexadecimal input. The pack and
 * parse methods come in pairs (TwoToOne/OneToTwo, PackSoftVersion/ParseSoftVersion,
 * PackHardVersion/ParseHardVersion, StrToByteTel/ByteToStrTel), so changing a layout in one member
 * of a pair means changing its partner to match. No method keeps state between calls.
 */
using System;
using System.Windows;
using Ionic.Zip;
using LibUsbDotNet.LibUsb;
using System.Windows.Controls;
using System.Globalization;
using LibUsbDotNet;

namespace Fiber.Service
{
    public static class Aux
    {
        /// <summary>
        /// Преобразует двумерный массив ачаек в одномерный
        /// </summary>
        /// <param name="Two">двумерный массив</param>
        /// <param name="size">Длина пакета</param>
        /// <returns></returns>
        public static byte[] TwoToOne(byte[][] Two,int size)
        {
            // The output has exactly Two.Length*size bytes, so each row must hold at least size
            // bytes; extra bytes in a longer row are ignored.
            byte[] One=new byte[Two.Length*size];
            int i=0;
            for (int j = 0; j < Two.Length; j++)
            {
                // Row j lands at offset j*size, the same slot the single-row overload below writes
                // to.
                Array.Copy(Two[j],0,One,i,size);
                i=i+size;
            }
            return One;
        }
        /// <summary>
        /// Преобразует одномерный массиво в двумерный
        /// </summary>
        /// <param name="data">Одномерный массив</param>
        /// <param name="size">Длина пакета</param>
        /// <returns></returns>
        public static byte[][] OneToTwo(byte[] data, int size)
        {
            // Integer division drops any remainder: 10 bytes with size 4 give 2 rows and the last
            // 2 bytes are lost. A size of 0 throws DivideByZeroException.
            int count = data.Length / size;
            byte[][] Arr = new byte[count][];
            for (int j = 0; j < count;j++)
			{
                Arr[j] = new byte[size];
			}
            int l = 0;
            for (int i = 0; i < count; i++)
	        {
                Array.Copy(data, l, Arr[i], 0, size);
                l = l + size;    
	        }
            return Arr;
        }
        public static void TwoToOne(byte[][] Source, ref byte[] Destination, int j,int size)
        {
            // Writes only row j into a Destination the caller has already allocated. Filling every
            // j from 0 to Source.Length-1 produces the same buffer as the two-argument TwoToOne.
            int pos = j * size;
            Array.Copy(Source[j], 0, Destination, pos, size);
        }
        /// <summary>
        /// Версия софта
        /// </summary>
        public static string ParseSoftVersion(ushort ver)
        { 
        	int rev = ver & 15;
	        int upd = (ver>>4) & 15;
	        int sub = (ver>>8) & 15;
	        int min = (ver>>12) & 15;
	        return min.ToString()+"."+sub.ToString()+"."+upd.ToString()+"."+rev.ToString();
        }
        /// <summary>
        /// Запаковывает строку версии в число 4.12.12.8
        /// </summary>
        /// <param name="ver"></param>
        /// <returns></returns>
        public static ushort PackSoftVersion(string ver)
        {
            try
            {
                string[] str = ver.Split('.');
                uint[] nums = new uint[4];
                uint res=0;
                for (int i = 0; i < 4; i++)
                {
                    // Fewer than four parts raise IndexOutOfRangeException and non-numeric parts
                    // raise FormatException; both reach the catch block, which logs and returns 0.
                    nums[i] = uint.Parse(str[i]);
                    res += nums[i]<<(12-i*4);
                }
                return (ushort)res;

            }
            catch (Exception e)
            {
                Log.Err(e);
                return 0;
            }
        }
        public static string GetStatus1(int val)
        {
            string str = "Статус - ";
            switch (val)
            {
                case 0:
                    str += "Норма";
                    break;
                case 1:
                    str += "Нарушен";
                    break;
                case 2:
                    str += "КЗ";
                    break;
                case 3:
                    str += "Обрыв";
                    break;
                default:
                    // Unknown codes return an empty string rather than the bare "Статус - "
                    // prefix.
                    str = "";
                    break;
            }
            return str;
        }
        public static string GetStatus2(int val)
        {
            string str = "Статус - ";
            switch (val)
            {
                case 0:
                    str += "Норма";
                    break;
                case 1:
                    str += "Тревога. Верхний порог.";
                    break;
                case 2:
                    str += "Тревога. Нижний порог.";
                    break;
                case 3:
                    str += "Сброс датчика.";
                    break;
                case 4:
                    str += "Обрыв";
                    break;
                case 5:
                    str += "Нет питания датчика";
                    break;
                case 6:
                    str += "Замыкание на общий";
                    break;
                case 7:
                    str += "Замыкание между каналами";
                    break;
                // Codes 8, 9 and 10 share the same text.
                case 8:
                    str += "Нет корректных данных";
                    break;
                case 9:
                    str += "Нет корректных данных";
                    break;
                case 10:
                    str += "Нет корректных данных";
                    break;
                case 11:
                    str += "Температура вне диапазона -55/+125";
                    break;
                default:
                    str = "";
                    break;
            }
            return str;
        }
        public static string GetYesNo(int val)
        {
            // Convert.ToBoolean(int) is true for any non-zero value, negatives included.
            if (Convert.ToBoolean(val))
                return "ДА";
            else
                return "НЕТ";
        }
        public static string Decision2(int val, string ifTrue, string ifFalse)
        {
            if (Convert.ToBoolean(val))
                return ifTrue;
            else
                return ifFalse;
        }
        public static string Decision4(int val, string if0, string if1, string if2, string if3)
        {
            switch (val)
            {
                case 0:
                    return if0;
                case 1:
                    return if1;
                case 2:
                    return if2;
                case 3:
                    return if3;
                default:
                    // Values outside 0–3 give an empty string.
                    return "";
            }            
        }
        /// <summary>
        /// Разбор версии железа
        /// </summary>
        /// <returns></returns>
        public static string ParseHardVersion(uint ver)
        {
            // Layout is build in bits 24–31, maj in bits 16–23 and min in bits 0–15, but the text
            // order is build.min.maj: 0x01020101 gives "1.257.2".
            uint min = ver & 0xffff;
            uint maj = (ver >> 16) & 0xff;
            uint build = (ver >> 24) & 0xff;
            return build.ToString() + "." + min.ToString() + "." + maj.ToString();                    
        }
        /// <summary>
        /// Запаковка версии железа 0x01020101
        /// </summary>
        /// <param name="ver"></param>
        /// <returns></returns>
        public static uint PackHardVersion(string ver)
        {
            try
            {
                string[] str = ver.Split('.');
                uint[] nums = new uint[3];
                uint res = 0;
                for (int i = 0; i < 3; i++)
                {
                    nums[i] = uint.Parse(str[i]);                    
                }
                // The text parts are build.min.maj, the same order ParseHardVersion prints:
                // "1.257.2" gives 257 + (2<<16) + (1<<24) = 0x01020101. Values above 0xFF for
                // build or maj overflow into neighbouring bits.
                res = nums[1] + (nums[2]<<16) + (nums[0]<<24);
                return res;

            }
            catch (Exception e)
            {
                Log.Err(e);
                return 0;
            }

        }
        /// <summary>
        /// Конвертация номера телефона в массив байт
        /// </summary>
        /// <param name="tel"></param>
        /// <returns></returns>
        public static byte[] StrToByteTel(string tel)
        {
            byte[] res = new byte[7];
            tel = tel.Trim();
            // Only a 12-character string after trimming is encoded; the character at index 0 (such
            // as '+') is never read. Each digit becomes its nibble value by subtracting 48, the
            // code of '0'.
            if (tel.Length == 12)
            {
                for (int i = 0; i < 6; i++)
                {
                    // Byte 0 carries the first digit in its high nibble over a 0x0E low nibble,
                    // while bytes 1–5 hold the next two digits low nibble first. For example,
                    // "+12345678901" gives 0x1E, 0x32, 0x54, ...
                    if(i==0)
                        res[i] = (byte)(0x0E | ((Convert.ToByte(tel[i * 2 + 1]) - 48) << 4));
                    else
                        res[i] = (byte)((Convert.ToByte(tel[i * 2 + 1]) - 48) << 4 | (Convert.ToByte(tel[i * 2]) - 48));
                }
                // The last byte is fixed at 0x0F; ByteToStrTel does not read it.
                res[6] = 0x0F;
            }
            else
            {
                // Any other length yields seven zero bytes, which ByteToStrTel turns back into an
                // empty string.
                res = new byte[7]; 
            }
            return res;
        }
        public static string GetFirmwareFolder()
        {            
            // A per-user folder under the roaming application data, ending with a backslash so
            // that file names can be appended directly.
            string str=System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData)+"\\Fiber\\Firmware\\";
            return str;
        }
        public static string GetTempFirmwareFolder()
        {
            // Unlike GetFirmwareFolder, this folder is relative to the application's base
            // directory.
            return AppDomain.CurrentDomain.BaseDirectory+"Firmware\\";
        }
        /// <summary>
        /// Конвертация массива байт в номер телефона
        /// </summary>
        /// <param name="src"></param>
        /// <returns></returns>
        public static string ByteToStrTel(byte[] src)
        {
            string ss = "+";
            // A zero first byte marks an empty number. Otherwise the result is "+" followed by 11
            // digits: the high nibble of byte 0, then for each of bytes 1–5 its low nibble and
            // then its high nibble, reversing StrToByteTel.
            if (src[0] != 0)
            {
                ss += (Convert.ToChar((src[0] >> 4)+48)).ToString();
                for (int i = 1; i < 6; i++)
                {
                    ss += (Convert.ToChar((src[i] & 0x0F) + 48)).ToString();
                    ss += (Convert.ToChar((src[i] >> 4) + 48)).ToString();
                }
            }
            else
                ss = String.Empty;
            return ss;
        }
        /// <summary>
        /// Сравнение двух массиов. Равны - true, не равны - false
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        /// <returns></returns>
        public static bool IsArrEqual(byte[] a, byte[] b)
        {
            // Returns true when either array is null.
            if ((a == null) || (b == null))
                return true;
            // Only a.Length elements are compared, so b must be at least as long as a, or an
            // IndexOutOfRangeException is thrown.
            for (int i = 0; i < a.Length; i++)
            {
                if (a[i] != b[i])
                    return false;
            }
            return true;
        }
        /// <summary>
        /// Сравнение двух массиов. Равны - true, не равны - false
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        /// <returns></returns>
        public static bool IsArrEqual(byte[][] a, byte[][] b)
        {
            if ((a == null) || (b == null))
                return true;
            for (int i = 0; i < a.Length; i++)
            {
                // A null row ends the comparison at once with true, so rows after it are not
                // checked.
                if ((a[i] == null) || (b[i] == null))
                    return true;
                for (int j = 0; j < a[i].Length; j++)
                {
                    if (a[i][j] != b[i][j])
                    {
                        // сенсора
                        if ((j == 0) || (j == 2) || (j == 4) || (j == 6) || (j == 8))
                        {
                            // At even columns 0–8 a difference up to Const.ThrResSpread still
                            // counts as equal. The bytes are subtracted as ints, so 10 and 14
                            // differ by 4. Any difference in another column means the arrays are
                            // not equal.
                            if (Math.Abs(a[i][j] - b[i][j])>Const.ThrResSpread)
                                return false;
                        }
                        else
                            return false;
                    }
                }
            }
            return true;
        }

    }

    /// <summary>
    /// WPF binding rule that rejects text which is not hexadecimal.
    /// </summary>
    public class ValidatorKey : ValidationRule
    {
        public override ValidationResult Validate(object value, CultureInfo ci)
        {
            // The value is cast to string, so it must be a string. The pattern accepts only a
            // non-empty run of hex digits (\Z also lets one trailing newline through), so an empty
            // string fails.
            if (System.Text.RegularExpressions.Regex.IsMatch((string)value, @"\A\b[0-9a-fA-F]+\b\Z") == false)
            {
                return new ValidationResult(false, "Недопустимые символы");
            }

            // проверку пройдено
            return new ValidationResult(true, null);
        }
    }
}
