/*
 * Drives the connection window. Connect parses the entered codes into CurrentDevice, saves the
 * last used values to the settings, subscribes to the Tract end-of-connect event and starts
 * Road.Connect. When that event fires, the handler unsubscribes. It sends a handshake for Web or
 * only waits for USB, then tries to open an access session through Protocol. On success the window
 * is replaced by Configurator. Failures hide the busy frame and show the message in a dialog.
 * Closing without an open session closes Road, and the host list is saved whenever OnWindowClosing
 * runs.
 */
using Fiber.Model;
using Fiber.Service;
using Fiber.View;
using System;
using System.Collections.Specialized;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using System.Diagnostics;
using System.Collections.Generic;

namespace Fiber.ViewModel
{
	public class TieViewModel : INPC
	{
		//Команды:
		private Command abort;
		/// <summary>
		/// Each command is created on first read and then reused, wrapping the handler method named
		/// in its constructor.
		/// </summary>
		public Command Abort { get { return abort ?? (abort = new Command(AbortConnection, true)); } }

		private Command windowClosing;
		public Command WindowClosing { get { return windowClosing ?? (windowClosing = new Command(OnWindowClosing, true)); } }

		private Command connect;
		public Command Connect { get { return connect ?? (connect = new Command(RoadConnect, true)); } }

		private Command openPropreties;
		public Command OpenPropreties { get { return openPropreties ?? (openPropreties = new Command(OpenWindowPropreties, true)); } }

		// Свойства для привязки к окну:
		private bool busyFrame;
		/// <summary>
		/// BusyFrame and its two texts drive the overlay shown while connecting. Each setter raises
		/// change notification even when the value is unchanged.
		/// </summary>
		public bool BusyFrame
		{
			get { return busyFrame; }
			set { busyFrame = value; OnPropertyChanged("BusyFrame"); }
		}
		private string busyFrameContent;
		public string BusyFrameContent
		{
			get { return busyFrameContent; }
			set { busyFrameContent = value; OnPropertyChanged("BusyFrameContent"); }
		}
		private string busyFrameSmallContent;
		public string BusyFrameSmallContent
		{
			get { return busyFrameSmallContent; }
			set { busyFrameSmallContent = value; OnPropertyChanged("BusyFrameSmallContent"); }
		}

		/// <summary>
		/// RoadConnect casts this value straight to ConnectType, so it must match the numeric value
		/// of an enum member.
		/// </summary>
		private int chosenTypeConnect;
		public int ChosenTypeConnect
		{
			get { return chosenTypeConnect; }
			set { chosenTypeConnect = value; OnPropertyChanged("ChosenTypeConnect"); }
		}

		private int chosenTypeDevice;
		public int ChosenTypeDevice
		{
			get { return chosenTypeDevice; }
			set { chosenTypeDevice = value; OnPropertyChanged("ChosenTypeDevice"); }
		}

		private TieItem selectedTie;
		public TieItem SelectedTie
		{
			get { return selectedTie; }
			set { selectedTie = value; OnPropertyChanged("SelectedTie"); }
		}

		private System.Windows.Controls.UserControl curControl;
		public System.Windows.Controls.UserControl CurControl
		{
			get { return curControl; }
			set { curControl = value; OnPropertyChanged("CurControl"); }
		}

		private ObservableCollection<string> serversStore;
		public ObservableCollection<string> ServersStore
		{
			get { return serversStore; }
			set
			{
				serversStore = value;
				OnPropertyChanged("ServersStore");
			}
		}

     

		/////////// Конец свойств для привязки //////////////////
		private readonly Tract Road = Tract.Instance();
		/// <summary>
		/// Road comes from Tract.Instance() rather than being created here. For that reason the
		/// handler added in RoadConnect is removed explicitly, both when the connect ends and when
		/// the window closes without a session.
		/// </summary>
		private readonly Protocol proto = new Protocol();
		private Window thisWindow = null;
		/// <summary>
		/// Set only by CheckAccessAndGo on success. It tells OnWindowClosing to leave Road open.
		/// </summary>
		private bool SessionOpened = false;

		public TieViewModel()
		{
			// The backing field is assigned before LoadSettingsFromAppSettings writes into it, so
			// no SelectedTie notification is raised during construction.
			selectedTie = new TieItem();
			LoadSettingsFromAppSettings();
			InitServersStore();
		}

		private void LoadSettingsFromAppSettings()
		{
			SelectedTie.SysId = Properties.Settings.Default.LastSysId;
			SelectedTie.RemotePassword = Properties.Settings.Default.LastPass;
			SelectedTie.Serial = Properties.Settings.Default.LastSerial;
		}

		/// <summary>
		/// Ignores null, empty and calls made before the list exists. A new name goes to the front,
		/// while an existing one keeps its place. The tail is then trimmed to five: with six
		/// entries a to f, adding g gives seven, and f then e are removed.
		/// </summary>
		public void AddServerToSettings(string serverName)
		{
			if (serverName == null) return;
			if (serverName.Length < 1) return;
			if (serversStore == null) return;

			int idx = serversStore.IndexOf(serverName);
			if (idx == -1) { serversStore.Insert(0, serverName); }
			while (serversStore.Count > 5)
			{
				serversStore.RemoveAt(serversStore.Count - 1);

			}
		}

		

		/// <summary>
		/// Чтение списка имён хостов
		/// </summary>
		private void InitServersStore()
		{
			// A missing list is replaced by a one-entry default in the settings object itself,
			// which is not saved here, before being copied into the observable collection.
			if (Properties.Settings.Default.Servers == null)
			{
				var initialStore = new StringCollection();
				initialStore.Add("127.0.0.1");
				Properties.Settings.Default.Servers = initialStore;
			}

			serversStore = new ObservableCollection<string>();

			foreach (var item in Properties.Settings.Default.Servers)
			{
				serversStore.Add(item);
			}

		}

		/// <summary>
		/// Запись списка имён хостов в конфигурацию, 
		/// при закрытии окна
		/// </summary>
		private void SaveServersStore()
		{
			if (ServersStore == null) { return; }
			// The stored list is rewritten from ServersStore; the server first in the settings,
			// the one chosen in the settings window, stays first.
			Properties.Settings.Default.SaveServers(ServersStore);
		}
	

		// Срабатывает при закрытии окна TieWindow
		public void OnWindowClosing(object sender)
		{
			// After a successful session the connection stays open and the handler is left as is.
			if (!SessionOpened) // Сессия не была открыта
			{
				Road.Close();
				Road.EventEndConnect -= Road_eventEndConnect;
			}
			// Запомнить текущие имена хостов:
			SaveServersStore();
		}



		/// <summary>
		/// Парсит содержимое заполненных полей, при соединении
		/// </summary>
		private void ParseCodes()
		{
			// A failed TryParse writes 0 into the CurrentDevice field. USB parses only PassUsb.
			// Web parses four values and copies three raw texts into the settings, which
			// RoadConnect then saves. Other channels parse nothing.
			switch (CurrentDevice.CurCon)
			{
				case ConnectType.USB:
					uint.TryParse(SelectedTie.PassUsb, out CurrentDevice.workPass);
					break;
				case ConnectType.Web:
					uint.TryParse(SelectedTie.PassWeb, out CurrentDevice.workPass);
					uint.TryParse(SelectedTie.Serial, out CurrentDevice.serNmb);
					Properties.Settings.Default.LastSerial = SelectedTie.Serial;

					uint.TryParse(SelectedTie.RemotePassword, out CurrentDevice.remoteCode);
					Properties.Settings.Default.LastPass = SelectedTie.RemotePassword;

					uint.TryParse(SelectedTie.SysId, out CurrentDevice.sysId);
					Properties.Settings.Default.LastSysId = SelectedTie.SysId;
					break;
			}
		}

		/// <summary>
		/// Нажали кнопку 'Connect'
		/// </summary>
		/// <param name="window"></param>
		public void RoadConnect(object window)
		{
			BusyFrame = true;
			BusyFrameContent = "Подключение...";
			BusyFrameSmallContent = "";

			// The command parameter must be the Window. It is kept so the connect handlers can
			// close it later.
			thisWindow = (Window)window;

			CurrentDevice.CurDev = DeviceType.OP4Gsm;
			CurrentDevice.CurCon = (ConnectType)chosenTypeConnect;

			ParseCodes();
			Properties.Settings.Default.LastChannel = chosenTypeConnect;
			Properties.Settings.Default.Save();

			// Subscribing before Connect keeps the handler in place even if Connect reports its
			// result before returning.
			Road.EventEndConnect += Road_eventEndConnect;
			Road.Connect();
		}


		/// <summary>
		/// Нажали кнопку "Cancel"
		/// </summary>
		/// <param name="window"></param>
		public void AbortConnection(object window)
		{
			BusyFrame = false;
			OnWindowClosing(window);
			(window as Window).Close();
		}

		/// <summary>
		/// Событие завершения подключения к хосту 
		/// </summary>
		/// <param name="result"> True, если операция успешна </param>
		/// <param name="msg"> Сообщение для отображения </param>
		async
		private void Road_eventEndConnect(bool result, string msg)
		{
			// Unsubscribing first keeps repeated Connect presses from stacking handlers, because
			// RoadConnect adds the handler again on each press.
			Road.EventEndConnect -= Road_eventEndConnect;

			if (result)
			{
				switch (Model.CurrentDevice.CurCon)
				{
					case Service.ConnectType.Web:
						// Запрос сессии:
						Debug.WriteLine("*** ПОДКЛЮЧИЛИСЬ *** ");
						// The pack carries the parsed serial number. The access check follows only
						// after the write succeeds and a 2000 ms pause.
						byte[] pack = Serializer.ToRaw(RemoteServer.CreatePack(CurrentDevice.serNmb, ServerCommand.Handshake));

						bool res = await Road.WriteAwait(pack);
						if (res)
						{
							await TaskEx.Delay(2000);
							await CheckAccessAndGo();
						}
						else
						{
							BusyFrame = false;
							DlgMsgThreadSafe("Ошибка при отправке Handshake");
						}
						break;
					case Service.ConnectType.USB:
						// USB needs no handshake, only a 500 ms pause.
						await TaskEx.Delay(500);
						await CheckAccessAndGo();
						break;
					case Service.ConnectType.NoConnect:
						// NoConnect skips the session check and leaves SessionOpened false, so a
						// later OnWindowClosing would close Road.
						new OpenWindow<Configurator>().Replace();
						thisWindow?.Close();
						break;
					default:
						break;
				}
			}
			else
			{
				BusyFrame = false;
				DlgMsgThreadSafe(msg);
			}
		}


		async
		private Task CheckAccessAndGo()
		{
			// The message is shown in both outcomes. Because Dispatcher.Invoke waits for
			// ShowDialog to return, the window switch happens only after the user dismisses the
			// dialog.
			var (r, m) = await new FastStart().ActAndParse(() => proto.AccessOpenSession());

			if (r) // Если удалось открыть сессию 
			{
				SessionOpened = true;

				DlgMsgThreadSafe(m);
				new OpenWindow<Configurator>().Replace();
				thisWindow?.Close();
			}
			else
			{
				BusyFrame = false;
				DlgMsgThreadSafe(m);
			}
		}



		private void DlgMsgThreadSafe(string message)
		{
			// Null or empty messages show nothing, and without a current Application nothing is
			// shown either.
			if (StringEx.IsNullOrEmpty(message) == false)
			{
				Application.Current?.Dispatcher.Invoke(DispatcherPriority.Background, new ThreadStart(() =>
				{
					new DialogMessage(message).ShowDialog();
				}));
			}
		}

		/// <summary>
		/// Reads and writes the setting directly and saves on every set. ParseCodes also writes
		/// this same setting from SelectedTie.RemotePassword.
		/// </summary>
		public string LastRemotePassword
		{
			get { return Properties.Settings.Default.LastPass; }
			set { Properties.Settings.Default.LastPass = value; Properties.Settings.Default.Save(); 
				OnPropertyChanged("LastRemotePassword");
			}
		}


		/// <summary>
		/// Открыть окно настроек программы
		/// </summary>
		/// <param name="sender"></param>
		private void OpenWindowPropreties(object sender)
		{
			// The parent is blurred while the modal settings dialog is open. Afterwards the
			// settings are reloaded into the existing SelectedTie properties, so edits made there
			// are picked up.
			if (sender is Window parent)
				Blur.BlurEnable(parent);

			new OpenWindow<AppProperties>().ShowDialog(this);
			LoadSettingsFromAppSettings(); // Если пользователь изменил

			if (sender is Window par)
				Blur.BlurDisable(par);
		}

	}
}
