/*
 * Holds the displayed state of one wireless device as flags, levels and texts. Most bool flags
 * have a read-only tooltip whose text is picked from the flag, and the flag's setter notifies both
 * names so a bound tooltip follows the flag. SensLevel is the one numeric value with derived
 * output: a quality text with a percentage, a background brush and a text brush, all cut at the
 * same band edges. The ShowAlarm visibilities and ShowSoundLightRec are stored apart from the
 * flags beside them, so hiding an alarm does not change its value.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Fiber.Model
{
	public class WrlsStateItem:ListedItem
	{
		/// <summary>
		/// Typed as object, so any content can be assigned; the class never reads it.
		/// </summary>
		object wrlsStateWorkspace;
		public object WrlsStateWorkspace
		{
			get { return wrlsStateWorkspace; }
			set { wrlsStateWorkspace = value; OnPropertyChanged("WrlsStateWorkspace"); }
		}

		/// <summary>
		/// MainPower and BackupPower are true on a fault, per their tooltip texts, not when power
		/// is present.
		/// </summary>
		bool mainPower;
		public bool MainPower
		{
			get { return mainPower; }
			set { mainPower = value; OnPropertyChanged("MainPower"); OnPropertyChanged("MainPowerToolTip"); }
		}
		public string MainPowerToolTip
		{
			get
			{
				if (mainPower)
					return "Неисправность основного питания!";
				return "Основное питание в норме";
			}
		}

		bool backupPower;
		public bool BackupPower
		{
			get { return backupPower; }
			set { backupPower = value; OnPropertyChanged("BackupPower"); OnPropertyChanged("BackupPowerToolTip"); }
		}
		public string BackupPowerToolTip
		{
			get
			{
				if (backupPower)
					return "Неисправность резервного питания!";
				return "Резервное питание в норме";
			}
		}

		/// <summary>
		/// The idle tooltip is just the button name, and the pressed text adds that it was pressed.
		/// The numbered alarms likewise show only their number when false and add an exclamation
		/// mark when true.
		/// </summary>
		bool panicBtn;
		public bool PanicBtn
		{
			get { return panicBtn; }
			set { panicBtn = value; OnPropertyChanged("PanicBtn"); OnPropertyChanged("PanicBtnToolTip"); }
		}
		public string PanicBtnToolTip
		{
			get
			{
				if (panicBtn)
					return "Кнопка 'Тревога' нажата!";
				return "Кнопка 'Тревога'";
			}
		}

		bool armedBtn;
		public bool ArmedBtn
		{
			get { return armedBtn; }
			set { armedBtn = value; OnPropertyChanged("ArmedBtn"); OnPropertyChanged("ArmedBtnToolTip"); }
		}
		public string ArmedBtnToolTip
		{
			get
			{
				if (armedBtn)
					return "Кнопка 'Взятие на охрану' нажата";
				return "Кнопка 'Взятие на охрану'";
			}
		}

		bool disarmBtn;
		public bool DisarmBtn
		{
			get { return disarmBtn; }
			set { disarmBtn = value; OnPropertyChanged("DisarmBtn"); OnPropertyChanged("DisarmBtnToolTip"); }
		}
		public string DisarmBtnToolTip
		{
			get
			{
				if (disarmBtn)
					return "Кнопка 'Снятие с охраны' нажата";
				return "Кнопка 'Снятие с охраны'";
			}
		}

		bool tamper;
		public bool Tamper
		{
			get { return tamper; }
			set { tamper = value; OnPropertyChanged("Tamper"); OnPropertyChanged("TamperToolTip"); }
		}
		public string TamperToolTip
		{
			get
			{
				if (tamper)
					return "Корпус вскрыт!";
				return "Корпус закрыт";
			}
		}

		bool alarm1;
		public bool Alarm1
		{
			get { return alarm1; }
			set { alarm1 = value; OnPropertyChanged("Alarm1"); OnPropertyChanged("Alarm1ToolTip"); }
		}
		public string Alarm1ToolTip
		{
			get
			{
				if (alarm1)
					return "Тревога '1'!";
				return "Тревога '1'";
			}
		}

		bool alarm2;
		public bool Alarm2
		{
			get { return alarm2; }
			set { alarm2 = value; OnPropertyChanged("Alarm2"); OnPropertyChanged("Alarm2ToolTip"); }
		}
		public string Alarm2ToolTip
		{
			get
			{
				if (alarm2)
					return "Тревога '2'!";
				return "Тревога '2'";
			}
		}

		bool alarm3;
		public bool Alarm3
		{
			get { return alarm3; }
			set { alarm3 = value; OnPropertyChanged("Alarm3"); OnPropertyChanged("Alarm3ToolTip"); }
		}
		public string Alarm3ToolTip
		{
			get
			{
				if (alarm3)
					return "Тревога '3'!";
				return "Тревога '3'";
			}
		}

		bool alarm4;
		public bool Alarm4
		{
			get { return alarm4; }
			set { alarm4 = value; OnPropertyChanged("Alarm4"); }
		}
		public string Alarm4ToolTip
		{
			get
			{
				if (alarm4)
					return "Тревога '4'!";
				return "Тревога '4'";
			}
		}

		/// <summary>
		/// Visibility fields start at the enum's default value, Visible, so every numbered alarm is
		/// shown until a caller sets Hidden or Collapsed. ShowSoundLightRec starts the same way.
		/// </summary>
		Visibility show_alarm1;
		public Visibility ShowAlarm1
		{
			get { return show_alarm1; }
			set { show_alarm1 = value; OnPropertyChanged("ShowAlarm1"); }
		}
		Visibility show_alarm2;
		public Visibility ShowAlarm2
		{
			get { return show_alarm2; }
			set { show_alarm2 = value; OnPropertyChanged("ShowAlarm2"); }
		}
		Visibility show_alarm3;
		public Visibility ShowAlarm3
		{
			get { return show_alarm3; }
			set { show_alarm3 = value; OnPropertyChanged("ShowAlarm3"); }
		}
		Visibility show_alarm4;
		public Visibility ShowAlarm4
		{
			get { return show_alarm4; }
			set { show_alarm4 = value; OnPropertyChanged("ShowAlarm4"); }
		}

		bool test;
		public bool Test
		{
			get { return test; }
			set { test = value; OnPropertyChanged("Test"); OnPropertyChanged("TestToolTip"); }
		}
		public string TestToolTip
		{
			get
			{
				if (test)
					return "Режим 'Тест' включен!";
				return "Режим 'Тест' выключен";
			}
		}

		bool fail;
		public bool Fail
		{
			get { return fail; }
			set { fail = value; OnPropertyChanged("Fail"); OnPropertyChanged("FailToolTip"); }
		}
		public string FailToolTip
		{
			get
			{
				if (fail)
					return "Датчик неисправен!";
				return "Неисправности нет";
			}
		}

		/// <summary>
		/// Error, Attention, Jamming, Armed and NoAck have no tooltip property and notify only
		/// their own name.
		/// </summary>
		bool error;
		public bool Error
		{
			get { return error; }
			set { error = value; OnPropertyChanged("Error"); }
		}

		/// <summary>
		/// True means the tooltip reports lost contact with the sensor.
		/// </summary>
		bool loss;
		public bool Loss
		{
			get { return loss; }
			set { loss = value; OnPropertyChanged("Loss"); OnPropertyChanged("LossToolTip"); }
		}
		public string LossToolTip
		{
			get
			{
				if (loss)
					return "Потеряна связь с датчиком!";
				return "На связи";
			}
		}

		bool alarm;
		public bool Alarm
		{
			get { return alarm; }
			set { alarm = value; OnPropertyChanged("Alarm"); OnPropertyChanged("AlarmToolTip"); }
		}
		public string AlarmToolTip
		{
			get
			{
				if (alarm)
					return "Тревога!";
				return "Нет тревоги";
			}
		}

		bool fire;
		public bool Fire
		{
			get { return fire; }
			set { fire = value; OnPropertyChanged("Fire"); OnPropertyChanged("FireToolTip"); }
		}
		public string FireToolTip
		{
			get
			{
				if (fire)
					return "Пожар!";
				return "Нет пожара";
			}
		}

		bool attention;
		public bool Attention
		{
			get { return attention; }
			set { attention = value; OnPropertyChanged("Attention");}
		}

		bool jamming;
		public bool Jamming
		{
			get { return jamming; }
			set { jamming = value; OnPropertyChanged("Jamming");}
		}

		bool light;
		public bool Light
		{
			get { return light; }
			// LightToolTip is raised here, so a bound tooltip is refreshed when Light
			// changes.
			set { light = value; OnPropertyChanged("Light"); OnPropertyChanged("LightToolTip"); }
		}
		public string LightToolTip
		{
			get
			{
				if (light)
					return "Световая сигнализация включена!";
				return "Световая сигнализация выключена";
			}
		}

		bool sound;
		public bool Sound
		{
			get { return sound; }
			set { sound = value; OnPropertyChanged("Sound"); OnPropertyChanged("SoundToolTip"); }
		}
		public string SoundToolTip
		{
			get
			{
				if (sound)
					return "Звуковая сигнализация включена!";
				return "Звуковая сигнализация выключена";
			}
		}

		Visibility showSound;
		public Visibility ShowSoundLightRec
		{
			get { return showSound; }
			set { showSound = value; OnPropertyChanged("ShowSoundLightRec"); }
		}

		bool recognition;
		public bool Recognition
		{
			get { return recognition; }
			// RecognitionToolTip is raised here, so a bound tooltip is refreshed when
			// Recognition changes.
			set { recognition = value; OnPropertyChanged("Recognition"); OnPropertyChanged("RecognitionToolTip"); }
		}
		public string RecognitionToolTip
		{
			get
			{
				if (recognition)
					return "Опознавание включено!";
				return "Опознавание выключено";
			}
		}

		bool armed;
		public bool Armed
		{
			get { return armed; }
			set { armed = value; OnPropertyChanged("Armed");}
		}

		bool noAck;
		public bool NoAck
		{
			get { return noAck; }
			set { noAck = value; OnPropertyChanged("NoAck");}
		}

		/// <summary>
		/// NumChannels, Category and ClassSens are plain numbers stored as given. No member here
		/// uses them to set the visibilities above.
		/// </summary>
		int numChannels;
		public int NumChannels
		{
			get { return numChannels; }
			set { numChannels = value; OnPropertyChanged("NumChannels");}
		}

		int category;
		public int Category
		{
			get { return category; }
			set { category = value; OnPropertyChanged("Category");}
		}

		int classSens;
		public int ClassSens
		{
			get { return classSens; }
			set { classSens = value; OnPropertyChanged("ClassSens");}
		}

		byte sensLevel;
		/// <summary>
		/// The setter also notifies SensLevelQuality and SensLevelColor, so both are re-read
		/// whenever the level changes.
		/// </summary>
		public byte SensLevel
		{
			get { return sensLevel; }
			set { sensLevel = value; OnPropertyChanged("SensLevel"); OnPropertyChanged("SensLevelQuality"); OnPropertyChanged("SensLevelColor");}
		}
		/// <summary>
		/// Picks a word by band (below 2, below 4, below 6, below 7, then 7 or more). It then
		/// appends sensLevel as a share of 7, truncated and capped at 100. Example: 5 gives
		/// "Хороший (71%)" since 5/7*100 = 71.4. A value of 7 gives "Отличный (100%)", and 10 gives
		/// 142.8, capped to "Отличный (100%)".
		/// </summary>
		public string SensLevelQuality 
		{
			get
            {
				string ret = sensLevel.ToString();
				if (sensLevel < 2)
					ret = "Очень слабый";
				else if (sensLevel < 4)
					ret = "Слабый";
				else if (sensLevel < 6)
					ret = "Хороший";
				else if (sensLevel < 7)
					ret = "Очень хороший";
				else
					ret = "Отличный";
				// The cast to double comes before the division, so the fraction survives until
				// (int) truncates it. For example, 1 gives 14, where integer division would give
				// 0.
				double per = (double)sensLevel / 7 * 100;
				if (per > 100)
					per = 100;
				if (per < 0)
					per = 0;
				ret += " (" + ((int)per).ToString() + "%)";
				return ret;
			}
			// The setter stores nothing; the text is always recomputed from sensLevel.
			set
            {}
		}
		/// <summary>
		/// Uses the same band edges as SensLevelQuality, so 5 gives YellowGreen alongside
		/// "Хороший". A level of 6 is the only value that lands in the LightGreen band.
		/// </summary>
		public SolidColorBrush SensLevelColor
		{
			get
			{
				if (sensLevel < 2)
					return Brushes.DarkRed; 
				else if (sensLevel < 4)
					return Brushes.Red;
				else if (sensLevel < 6)
					return Brushes.YellowGreen;
				else if (sensLevel < 7)
					return Brushes.LightGreen;
				else
					return Brushes.Green; 
            }
		}
		/// <summary>
		/// Pairs a text brush with each SensLevelColor band: AliceBlue on the two reds, Black on
		/// YellowGreen and LightGreen, and White on Green.
		/// </summary>
		public SolidColorBrush SensLevelTxtColor
		{
			get
			{
				if (sensLevel < 2)
					return Brushes.AliceBlue;
				else if (sensLevel < 4)
					return Brushes.AliceBlue;
				else if (sensLevel < 6)
					return Brushes.Black;
				else if (sensLevel < 7)
					return Brushes.Black;
				else
					return Brushes.White;
			}
		}

		/// <summary>
		/// NoiseLevel and BatLevel are kept as text. BatLevelIsVisible starts false and is set
		/// separately, so assigning a battery level does not change it.
		/// </summary>
		string noiseLevel;
		public string NoiseLevel
		{
			get { return noiseLevel; }
			set { noiseLevel = value; OnPropertyChanged("NoiseLevel");}
		}

		string batLevel;
		public string BatLevel
		{
			get { return batLevel; }
			set { batLevel = value; OnPropertyChanged("BatLevel");}
		}

		bool batLevelIsVisible = false;
		public bool BatLevelIsVisible
		{
			get { return batLevelIsVisible; }
			set { batLevelIsVisible = value; OnPropertyChanged("BatLevelIsVisible"); }
		}
		
		string status1;
		public string Status1
		{
			get { return status1; }
			set { status1 = value; OnPropertyChanged("Status1");}
		}

		string status2;
		public string Status2
		{
			get { return status2; }
			set { status2 = value; OnPropertyChanged("Status2");}
		}

		string status3;
		public string Status3
		{
			get { return status3; }
			set { status3 = value; OnPropertyChanged("Status3");}
		}

		string status4;
		public string Status4
		{
			get { return status4; }
			set { status4 = value; OnPropertyChanged("Status4"); }
		}

		/// <summary>
		/// Only stored and notified; nothing in this class reads it.
		/// </summary>
		bool refresh;
		public bool Refresh
		{
			get { return refresh; }
			set { refresh = value; OnPropertyChanged("Refresh"); }
		}
	}
}
