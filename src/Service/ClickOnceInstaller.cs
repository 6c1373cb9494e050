/*
 * Installs a ClickOnce application from a deployment manifest URL through InPlaceHostingManager as
 * a chain of asynchronous steps: create the manager, fetch the manifest, verify requirements, then
 * download. A failure at any step stops the chain and is reported twice, as text through
 * Description and as a numeric code through ErrorOccured. Complete is not raised in that case. On
 * success the caller receives the product name and version, download progress, a completion
 * message and then Complete. The manager instance is kept in a field so that each later handler
 * works on the same install.
 */
using System;
using System.ComponentModel;
using System.Deployment.Application;

namespace Fiber.Service
{
    /// <summary>
    ///     Используется для тихой установки программы с сервера обновления
    /// </summary>
    public class ClickOnceInstaller
    {
        /// <summary>
        /// Replaced on every InstallApplication call, so each call subscribes its handlers to a
        /// fresh manager and no handler is subscribed twice.
        /// </summary>
        private InPlaceHostingManager iphm;

        public ClickOnceInstaller()
        {
        }

        /// <summary>
        ///     Событие отслеживания прогресса установки
        /// </summary>
        public event EventHandler<ProgressChangedEventArgs> Progress;

        /// <summary>
        ///     Окончание установки
        /// </summary>
        public event EventHandler<DownloadApplicationCompletedEventArgs> Complete;

        /// <summary>
        ///     Сообщения об ошибках
        /// </summary>
        public event MessageArg Description;

        /// <summary>
        ///     Версия устанавливаемой программы
        /// </summary>
        public event MessageArg Version;

        /// <summary>
        ///     Коды ошибок установки
        /// </summary>
        public event CodeArg ErrorOccured;

        /// <summary>
        /// Codes used here: 68 for an unusable manifest URL, 69 for an unsupported platform, 70 for
        /// manifest, verification or download failures, and 73 when this version is already
        /// installed.
        /// </summary>
        public delegate void CodeArg(int code);

        public delegate void MessageArg(string message);

        /// <summary>
        ///     Установка программы в локальном хранилище ClickOnce
        /// </summary>
        /// <param name="deployManifestUriStr">URI на файл манифеста виде <paramref name="deployManifestUriStr" />.</param>
        public void InstallApplication(string deployManifestUriStr)
        {
            try
            {
                var deployManifestUri = new Uri(deployManifestUriStr);
                // The second argument, launchInHostProcess, is false, so the application is
                // installed as a standalone program rather than hosted in another process.
                iphm = new InPlaceHostingManager(deployManifestUri, false);
            }
            catch (UriFormatException e)
            {
                Description?.Invoke("Cannot install the application: The deployment manifest URL supplied is not a valid URL. Error: " + e.Message);
                ErrorOccured?.Invoke(68);
                return;
            }
            catch (PlatformNotSupportedException e)
            {
                Description?.Invoke("Cannot install the application: This program requires Windows XP or higher. Error: " + e.Message);
                ErrorOccured?.Invoke(69);
                return;
            }
            catch (ArgumentException e)
            {
                // Reported with the same code, 68, as a malformed URL.
                Description?.Invoke("Cannot install the application: The deployment manifest URL supplied is not a valid URL. Error: " + e.Message);
                ErrorOccured?.Invoke(68);
                return;
            }

            iphm.GetManifestCompleted += iphm_GetManifestCompleted;
            iphm.GetManifestAsync();
        }

        private void iphm_GetManifestCompleted(object sender, GetManifestCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                Description?.Invoke("Could not download manifest. Error: " + e.Error.Message);
                ErrorOccured?.Invoke(70);
                return;
            }

            try
            {
                // Passing true lets the manager grant the application trust during the check. Any
                // exception from this call stops the install with code 70.
                iphm.AssertApplicationRequirements(true);
            }
            catch (Exception ex)
            {
                Description?.Invoke("An error occurred while verifying the application. Error: " + ex.Message);
                ErrorOccured?.Invoke(70);
                return;
            }

            // Raised before the already-installed check, so listeners receive the version text
            // even when the install is refused.
            Version?.Invoke($"{e.ProductName} v.{e.Version}");
            // StoreBounded means the application from this manifest is already present in the
            // ClickOnce store.
            if (e.ActivationContext.Form == ActivationContext.ContextForm.StoreBounded)
            {
                Description?.Invoke("Данная версия программы уже установлена.");
                ErrorOccured?.Invoke(73);
                return;
            }

            // Progress and completion handlers are attached only after every check has passed.
            iphm.DownloadProgressChanged += iphm_DownloadProgressChanged;
            iphm.DownloadApplicationCompleted += iphm_DownloadApplicationCompleted;
            try
            {
                iphm.DownloadApplicationAsync();
            }
            catch (Exception ex)
            {
                Description?.Invoke("Cannot initiate download of application. Error: " + ex.Message);
                ErrorOccured?.Invoke(70);
            }
        }

        /// <summary>
        /// Complete is raised only on success; a failed download produces only the error events.
        /// </summary>
        private void iphm_DownloadApplicationCompleted(object sender, DownloadApplicationCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                Description?.Invoke("Could not download and install application. Error: " + e.Error.Message);
                ErrorOccured?.Invoke(70);
                return;
            }

            Description?.Invoke(" Программа установлена! \n Созданы ярлыки на рабочем столе и в меню Пуск");
            Complete?.Invoke(this, e);
        }

        /// <summary>
        /// Forwards progress unchanged, with this installer as the sender.
        /// </summary>
        private void iphm_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            Progress?.Invoke(this, e);
        }
    }
}
