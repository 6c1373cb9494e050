/*
 * Checks an update server for a newer program version and fetches its change history, downloading
 * small files into the program folder through WebLoader and reporting results through events.
 * LoadVersion first checks the date of the last successful check, then starts the download of the
 * version file. Complete parses that file, compares it with the running ClickOnce deployment
 * version, raises UpdAvailable when the server version is higher, and stores the check time in
 * settings. LoadHistory downloads the history file and HistoryAvailable receives its text. Both
 * downloads are asynchronous, and failures in either path are only logged.
 */
using System;
using System.ComponentModel;
using System.Deployment.Application;
using System.IO;
using System.Linq;

using Fiber.Properties;

namespace Fiber.Service
{
    /// <summary>
    ///     Используется для проверки новой версии на сервере обновления
    /// </summary>
    public class CheckVersion
    {
        /// <summary>
        /// Minimum number of days between version checks; with 0, NeedToCheckUpdate passes whenever
        /// LastDate is not later than the current time.
        /// </summary>
        private const int daysInterval = 0;
        private const string fileVersion = "version.inf";
        private const string fileHistory = "history.txt";
        /// <summary>
        /// File names are appended to this path by plain concatenation, with no separator added.
        /// </summary>
        private readonly string currentPath = AppDomain.CurrentDomain.BaseDirectory;

        /// <summary>
        ///     Номер новой версии
        /// </summary>
        public event MessageArg UpdAvailable;

        /// <summary>
        ///     История изменений
        /// </summary>
        public event MessageArg HistoryAvailable;

        /// <summary>
        ///     Проверка даты последней проверки
        /// </summary>
        /// <returns></returns>
        private bool NeedToCheckUpdate()
        {
            // The result can be negative if the stored LastDate lies in the future, and then the
            // check is skipped.
            TimeSpan diff = DateTime.Now.Subtract(Settings.Default.LastDate);
            return diff.TotalDays >= daysInterval;
        }

        /// <summary>
        ///     Проверка истории изменений
        /// </summary>
        public void LoadHistory()
        {
            var wl = new WebLoader();
            wl.Complete += HistoryLoaded;
            wl.LoadFile(currentPath + fileHistory, Settings.Default.UpdateUrl + fileHistory);
        }

        /// <summary>
        /// Reads the local copy without looking at e.Error; a missing or unreadable file is logged
        /// and HistoryAvailable is not raised.
        /// </summary>
        private void HistoryLoaded(object sender, AsyncCompletedEventArgs e)
        {
            try
            {
                string cur = File.ReadAllText(currentPath + fileHistory);
                HistoryAvailable?.Invoke(cur);
            }
            catch (Exception ex)
            {
                Log.Err(ex);
            }
        }

        /// <summary>
        ///     Проверка новой версии если на сервере больше чем установлено
        /// </summary>
        public void LoadVersion()
        {
            if (!NeedToCheckUpdate())
            {
                return;
            }

            var wl = new WebLoader();
            wl.Complete += Complete;
            wl.LoadFile(currentPath + fileVersion, Settings.Default.UpdateUrl + fileVersion);
        }

        /// <summary>
        /// Settings are saved only when the file downloaded, parsed and compared without an
        /// exception, so a failed attempt leaves LastDate unchanged and the next LoadVersion checks
        /// again.
        /// </summary>
        private void Complete(object sender, AsyncCompletedEventArgs e)
        {
            if (e.Error == null)
            {
                try
                {
                    string cur = File.ReadAllText(currentPath + fileVersion);
                    // The first '_'-separated part is dropped and the rest must be integers:
                    // "x_1_2_3_4" gives [1,2,3,4] and version 1.2.3.4. Fewer than four numbers or
                    // a non-numeric part throws, and the catch below logs it.
                    int[] s = cur.Split('_')
                                 .Skip(1)
                                 .Select(int.Parse)
                                 .ToArray();
                    var v = new Version(s[0], s[1], s[2], s[3]);

                    // CurrentDeployment throws when the program is not running as a ClickOnce
                    // deployment, and that case is also only logged.
                    int ret = v.CompareTo(ApplicationDeployment.CurrentDeployment.CurrentVersion);
                    if (ret > 0)
                    {
                        UpdAvailable?.Invoke(v.ToString());
                    }

                    Settings.Default.LastDate = DateTime.Now;
                    Settings.Default.Save();
                }
                catch (Exception ex)
                {
                    Log.Err(ex);
                }
            }
            else
            {
                Log.Err(e.Error);
            }
        }

        /// <summary>
        ///     Делегат на сообщения
        /// </summary>
        /// <param name="message">Сообщение</param>
        public delegate void MessageArg(string message);
    }
}
