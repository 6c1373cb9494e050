/*
 * Downloads a URL to a local file asynchronously with WebClient, sending a fixed user agent and
 * Basic credentials. Progress, completion and text messages are passed on through its own events.
 * LoadFile returns only whether the download was started. The outcome arrives later through
 * Complete, whose e.Error is non-null on failure. A new WebClient is created per call, so one
 * WebLoader can start several downloads.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Net;

namespace Fiber.Service
{
    /// <summary>
    ///     Класс для загрузки файлов по интернету
    /// </summary>
    public class WebLoader
    {
        private const string Login = "<login>";
        private const string Password = "<password>";
        private const string UserAgent = "App_updater";
        /// <summary>
        /// Used when LoadFile is called without a url argument.
        /// </summary>
        private const string defaultURL = "http://update.example/guard/configurator/Data.db";

        /// <summary>
        ///     Этот метод вызывается при изменении статуса загрузки
        /// </summary>
        public event EventHandler<ProgressChangedEventArgs> Progress;

        /// <summary>
        ///     Этот метод вызывается когда метод загрузки закончил свою работу
        /// </summary>
        public event EventHandler<AsyncCompletedEventArgs> Complete;

        /// <summary>
        ///     Для сообщений
        /// </summary>
        public event MessageArg Description;

        /// <summary>
        ///     Выполняет загрузку файла
        /// </summary>
        /// <param name="file">Полный путь, куда сохраним</param>
        /// <param name="url">Что откуда сохраняем</param>
        public bool LoadFile(string file, string url = defaultURL)
        {
            // True means the download was started, not that it succeeded.
            try
            {
                var client = new WebClient();
                client.DownloadProgressChanged += DownloadProgressChanged;
                client.DownloadFileCompleted += DownloadFileCompleted;
                client.Headers.Add("user-agent", UserAgent);
                client.Credentials = GetCredential(url);
                // Creates the target folder first. A bare file name gives an empty directory name,
                // CreateDirectory throws, and LoadFile returns false.
                Directory.CreateDirectory(Path.GetDirectoryName(file));
                client.DownloadFileAsync(new Uri(url), file);
                return true;
            }
            catch (Exception e)
            {
                Description?.Invoke(e.Message);
                Log.Err(e);
                return false;
            }
        }

        private void DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            Progress?.Invoke(this, e);
        }

        /// <summary>
        /// Description is raised before Complete, and Complete is raised for both success and
        /// failure.
        /// </summary>
        private void DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            if (e.Error != null) Description?.Invoke(e.Error.Message);
            else Description?.Invoke(" Загрузка завершена ");
            Complete?.Invoke(this, e);
        }

        private CredentialCache GetCredential(string url)
        {
            // Sets the process-wide SecurityProtocol on every call, so it applies to all later
            // connections in the app domain, not only this client.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | (SecurityProtocolType)768 | (SecurityProtocolType)3072;
            var cache = new CredentialCache();
            // The credential is registered for this exact URI with the Basic scheme.
            cache.Add(new Uri(url), "Basic", new NetworkCredential(Login, Password));
            return cache;
        }

        /// <summary>     
        ///     Делегат на сообщение
        /// </summary>
        public delegate void MessageArg(string message);
    }
}
