/*
 * Downloads an update archive into the program folder, extracts it under the roaming
 * application-data folder, and installs the ClickOnce manifest found there. Each stage is started
 * from the completion of the one before: Load, Loader_Complete, UnZip, Install,
 * Installer_Complete. Progress and status messages from the loader and the installer go to the
 * Progress bar and the Description text. After a successful install, firmware is moved out of a
 * temporary folder and the program shuts down and restarts itself.
 */
using System;
using System.Windows;
using System.ComponentModel;
using System.Deployment.Application;
using System.IO;
using Ionic.Zip;
using Fiber.Service;

namespace Fiber.View
{
	public partial class Updater : Window
	{
		#region Поля

		/// <summary>
		/// The path ends with a separator, so folder and file names are appended to it directly.
		/// </summary>
		private readonly string installerPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\Fiber Installer\\";
		private readonly string currentPath = AppDomain.CurrentDomain.BaseDirectory;
		private readonly string unpackedFolder = "unpacked\\";
		/// <summary>
		/// The same name is used for the local file (currentPath + fileZip) and for the server file
		/// (UpdateUrl + fileZip).
		/// </summary>
		private readonly string fileZip = "Data.db";
		private readonly string fileManifest = "Fiber.application";
		/// <summary>
		/// This is set only through the second constructor. When true, Window_Loaded starts the
		/// install without a click, and Installer_Complete closes the window.
		/// </summary>
		private readonly bool autoInstall = false;
		
		#endregion Поля

		#region Конструкторы

		public Updater() {
			InitializeComponent();
		}
		public Updater(bool autoInstall) {
			InitializeComponent();
			this.autoInstall = autoInstall;
		}

		/// <summary>
		/// One button both starts the install and, once its content is "Готово", closes the window.
		/// Disabling it prevents a second click from starting a parallel download.
		/// </summary>
		private void BtnInstall_Click(object sender, RoutedEventArgs e) {
			if (BtnInstall.Content.Equals("Готово")) {
				Close();
				return;
			}
			BtnInstall.IsEnabled = false;
			Load();
		}
		#endregion Конструкторы

		private void Load() {
			DescriptionChange("Загрузка файлов");
			WebLoader Loader = new WebLoader();
			Loader.Progress += new EventHandler<ProgressChangedEventArgs>(ProgressChanged);
			Loader.Complete += new EventHandler<AsyncCompletedEventArgs>(Loader_Complete);
			Loader.Description += new WebLoader.MessageArg(DescriptionChange);
			// A false result re-enables the button so the user can retry; otherwise the result
			// arrives through Loader_Complete.
			if (!Loader.LoadFile(currentPath + fileZip, Properties.Settings.Default.UpdateUrl + fileZip)) BtnInstall.IsEnabled = true;
		}

		private void Loader_Complete(object sender, AsyncCompletedEventArgs e) {
			// A download error re-enables the button so the user can retry.
			if (e.Error == null) UnZip();
			else BtnInstall.IsEnabled = true;
		}

		private void UnZip() {
			try {
				DescriptionChange("Распаковка файлов программы");
				// The old contents of the unpacked folder are removed, so files from an earlier
				// archive don't mix with the new ones; the folder itself is kept.
				if (Directory.Exists(installerPath + unpackedFolder)) {
					DirectoryInfo TempFolder = new DirectoryInfo(installerPath + unpackedFolder);
					foreach (FileInfo fi in TempFolder.GetFiles()) fi.Delete();
					foreach (DirectoryInfo di in TempFolder.GetDirectories()) di.Delete(true);
				}
				using (ZipFile zip = ZipFile.Read(currentPath + fileZip)) {
					zip.ExtractAll(installerPath + unpackedFolder, ExtractExistingFileAction.OverwriteSilently);
				}
				// Install runs only after extraction succeeds; any exception from clearing,
				// reading or extracting goes to the catch.
				Install();
			}
			catch (Exception ex) {
				BtnInstall.IsEnabled = false;
				DescriptionChange("Ошибка при распаковке. " + ex.Message);
			}
		}

		private void Install() {
			try {
				DescriptionChange("Установка программы");
				string path = installerPath + unpackedFolder + fileManifest;
				ClickOnceInstaller Installer = new ClickOnceInstaller();
				Installer.Progress += new EventHandler<ProgressChangedEventArgs>(ProgressChanged);
				Installer.Description += new ClickOnceInstaller.MessageArg(DescriptionChange);
				Installer.Version += new ClickOnceInstaller.MessageArg(Installer_Version);
				Installer.Complete += new EventHandler<DownloadApplicationCompletedEventArgs>(Installer_Complete);
				// The outcome is reported later through Installer_Complete; only exceptions thrown
				// during this call reach the catch below.
				Installer.InstallApplication(path);
			}
			catch (Exception ex) {
				DescriptionChange("Ошибка при установке. " + ex.Message);
			}
		}
		/// <summary>
		/// Recursively moves (not copies) files; paths are built by concatenation, so both
		/// arguments need a trailing separator. Errors are only shown, not rethrown.
		/// </summary>
		private void CopyDirFiles(string dirName, string destName) {
			try {
				if (!Directory.Exists(destName)) {
					Directory.CreateDirectory(destName);
				}
				if (Directory.Exists(dirName)) {
					DirectoryInfo firmwareFolder = new DirectoryInfo(dirName);
					foreach (DirectoryInfo di in firmwareFolder.GetDirectories()) {
						CopyDirFiles(dirName + di + "\\", destName + di + "\\");
					}
					foreach (FileInfo file in firmwareFolder.GetFiles()) {
						// An existing target is deleted first because File.Move fails when the
						// destination file exists.
						if (File.Exists(destName + file)) File.Delete(destName + file);
						File.Move(dirName + file, destName + file);
					}
				}
			}
			catch (Exception ex) {
				DescriptionChange("Ошибка при установке прошивок. " + ex.Message);
			}

		}
		private void Installer_Complete(object sender, DownloadApplicationCompletedEventArgs e) {
			// если приложение было установлено успешно, то готовимся к перезапуску программы
			if (e.Error == null) {
				// On an install error nothing here runs, and the window stays as it is.
				CopyDirFiles(Aux.GetTempFirmwareFolder(), Aux.GetFirmwareFolder());
				
				BtnInstall.IsEnabled = true;
				BtnInstall.Content = "Готово";
				BtnCancel.IsEnabled = false;
				if (autoInstall) {
					Close();
				}
				new DialogMessage("Приложение успешно обновлено! Программа будет перезапущена для применения изменений.").ShowDialog();
				Application.Current.Shutdown();
				// The first command-line argument is the executable path, so this starts a new
				// instance after Shutdown is requested.
				System.Diagnostics.Process.Start(Environment.GetCommandLineArgs()[0]);
			}
		}

		private void Installer_Version(string message) {
			Version.Text = message;
		}

		private void DescriptionChange(string message) {
			Description.Text = message;
		}
		
		private void ProgressChanged(object sender, ProgressChangedEventArgs e) {
			Progress.Value = e.ProgressPercentage;
		}

		private void BtnCancel_Click(object sender, RoutedEventArgs e) {
			this.Close();
		}

		private void Window_Loaded(object sender, RoutedEventArgs e) {
			// История изменений с сервера обновления
			CheckVersion history = new CheckVersion();
			// The change history from the update server is shown in the Description text.
			history.HistoryAvailable += DescriptionChange;
			history.LoadHistory();
			if (autoInstall) BtnInstall_Click(null, null);
		}
	} // public partial class Updater : Window
} // namespace Fiber.View
