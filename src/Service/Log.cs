/*
 * Appends timestamped lines to an error file and an exchange file in a Fiber folder under AppData.
 * Each write, and the reset of the exchange file, first checks the Logging setting and does
 * nothing when it is off. One lock serializes every write and the deletion, so lines from
 * different threads do not interleave. IOException, and on writes also
 * UnauthorizedAccessException, are swallowed rather than passed to the caller.
 */
using System;
using System.IO;

namespace Fiber.Service
{
    /// <summary>
    /// Writes errors and the packet exchange to files in the program's folder under AppData,
    /// only while the Logging setting is on.
    /// </summary>
    public static class Log
    {
        public static readonly string Folder =
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Fiber");
        public static readonly string ErrorFile = Path.Combine(Folder, "error.log");
        public static readonly string ExchangeFile = Path.Combine(Folder, "exchange.log");

        private static readonly object sync = new object();

        public static void Err(Exception ex)
        {
            Write(ErrorFile, ex.ToString());
        }

        public static void Err(string message)
        {
            Write(ErrorFile, message);
        }

        /// <summary>Строка обмена с прибором</summary>
        public static void Add(string line)
        {
            Write(ExchangeFile, line);
        }

        /// <summary>Начать журнал обмена заново</summary>
        public static void Clear()
        {
            if (!Properties.Settings.Default.Logging) return;
            lock (sync)
            {
                // After the delete, the next Add starts a fresh file; a file held open elsewhere
                // stays as it is.
                try { if (File.Exists(ExchangeFile)) File.Delete(ExchangeFile); }
                catch (IOException) { }
            }
        }

        private static void Write(string file, string text)
        {
            if (!Properties.Settings.Default.Logging) return;
            lock (sync)
            {
                try
                {
                    // CreateDirectory does nothing when the folder already exists, so it can run
                    // before every append.
                    Directory.CreateDirectory(Folder);
                    File.AppendAllText(file, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff ") + text + Environment.NewLine);
                }
                catch (IOException) { }
                catch (UnauthorizedAccessException) { }
            }
        }
    }
}
