/*
 * Holds the displayed state of one part: armed status, lock values, a grid of sub-items, a text
 * colour, and a set of alarm and power flags. Most bool flags come with a read-only tooltip whose
 * text is picked from the flag. The flag's setter also notifies the tooltip's name, so a bound
 * tooltip follows the flag. Plain values such as BlockArmed, Locked, LockedObj and LockedTooltip
 * are stored as given; nothing here derives them.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Fiber.Model
{
    public class PartStateItem:ListedItem
    {
		/// <summary>
		/// Typed as object, so any content can be assigned; the class itself never reads it.
		/// </summary>
		object partStateWorkspace;
		public object PartStateWorkspace
		{
			get { return partStateWorkspace; }
			set { partStateWorkspace = value; OnPropertyChanged("PartStateWorkspace"); }
		}

		ObservableCollection<PartStateGridItem> gridStateItems;
		public ObservableCollection<PartStateGridItem> GridStateItems
		{
			get { return gridStateItems; }
			set { gridStateItems = value; OnPropertyChanged("GridStateItems"); }
		}

		string blockArmed;
		public string BlockArmed
		{
			get { return blockArmed; }
			set { blockArmed = value; OnPropertyChanged("BlockArmed"); }
		}

		/// <summary>
		/// This is the text brush until a caller assigns another.
		/// </summary>
		SolidColorBrush textColor = Brushes.DarkSlateGray;
		public SolidColorBrush TextColor
		{
			get { return textColor; }
			set { textColor = value; OnPropertyChanged("TextColor"); }
		}

		bool armed;
		public bool Armed
		{
			get { return armed; }
			// When true, the tooltip reads that the part is armed, ending with an exclamation
			// mark. The other flags follow the same pattern: a warning text when true and a
			// normal-state text when false.
			set { armed = value; OnPropertyChanged("Armed"); OnPropertyChanged("ArmedTooltip"); }
		}
		public string ArmedTooltip
		{
			get
			{
				if (armed)
					return "Раздел на охране!";
				return "Раздел не на охране";
			}
		}

		int locked;
		public int Locked
		{
			get { return locked; }
			set { locked = value; OnPropertyChanged("Locked");}
		}

		int lockedObj;
		public int LockedObj
		{
			get { return lockedObj; }
			set { lockedObj = value; OnPropertyChanged("LockedObj");}
		}

		/// <summary>
		/// Unlike the flag tooltips, this text is not derived from Locked or LockedObj, so whoever
		/// sets the lock values must set it as well.
		/// </summary>
		string lockedTooltip;
		public string LockedTooltip
		{
			get { return lockedTooltip; }
			set { lockedTooltip = value; OnPropertyChanged("LockedTooltip");}
		}

		/// <summary>
		/// Its tooltip states in both cases that the indicator is not used, and adds only whether
		/// an alarm is present.
		/// </summary>
		bool alertPart;
		public bool AlertPart
		{
			get { return alertPart; }
			set { alertPart = value; OnPropertyChanged("AlertPart"); OnPropertyChanged("AlertPartTooltip");}
		}
		public string AlertPartTooltip
		{
			get
			{
				if (alertPart)
					return "ИНДИКАТОР НЕ ИСПОЛЬЗУЕТСЯ! Тревога!";
				return "ИНДИКАТОР НЕ ИСПОЛЬЗУЕТСЯ ! Тревоги нет";
			}
		}

		bool alert;
		public bool Alert
		{
			get { return alert; }
			set { alert = value; OnPropertyChanged("Alert"); OnPropertyChanged("AlertTooltip");}
		}
		public string AlertTooltip
		{
			get
			{
				if (alert)
					return "Тревога!";
				return "Тревоги нет";
			}
		}

		bool alertBtn;
		public bool AlertBtn
		{
			get { return alertBtn; }
			set { alertBtn = value; OnPropertyChanged("AlertBtn"); OnPropertyChanged("AlertBtnTooltip"); }
		}
		public string AlertBtnTooltip
		{
			get
			{
				if (alertBtn)
					return "Нажата кнопка Тревога!";
				return "Тревожная кнопка не нажата";
			}
		}

		bool fireBtn;
		public bool FireBtn
		{
			get { return fireBtn; }
			set { fireBtn = value; OnPropertyChanged("FireBtn"); OnPropertyChanged("FireBtnTooltip"); }
		}
		public string FireBtnTooltip
		{
			get
			{
				if (fireBtn)
					return "Нажата кнопка 'Пожар'!";
				return "Кнопка 'Пожар' не нажата";
			}
		}

		bool medicalBtn;
		public bool MedicalBtn
		{
			get { return medicalBtn; }
			set { medicalBtn = value; OnPropertyChanged("MedicalBtn"); OnPropertyChanged("MedicalBtnTooltip"); }
		}
		public string MedicalBtnTooltip
		{
			get
			{
				if (medicalBtn)
					return "Требуется медицинская помощь!";
				return "Медицинская помощь не нужна";
			}
		}

		bool attention;
		public bool Attention
		{
			get { return attention; }
			set { attention = value; OnPropertyChanged("Attention"); OnPropertyChanged("AttentionTooltip"); }
		}
		public string AttentionTooltip
		{
			get
			{
				if (attention)
					return "Сигнал 'Внимание'!";
				return "Сигнал 'Внимание' отсутствует";
			}
		}

		bool fire;
		public bool Fire
		{
			get { return fire; }
			set { fire = value; OnPropertyChanged("Fire"); OnPropertyChanged("FireTooltip"); }
		}
		public string FireTooltip
		{
			get
			{
				if (fire)
					return "Пожар!";
				return "Пожара нет";
			}
		}

		bool flooding;
		public bool Flooding
		{
			get { return flooding; }
			set { flooding = value; OnPropertyChanged("Flooding"); OnPropertyChanged("FloodingTooltip"); }
		}
		public string FloodingTooltip
		{
			get
			{
				if (flooding)
					return "Протечка воды!";
				return "Протечек нет";
			}
		}

		bool gasing;
		public bool Gasing
		{
			get { return gasing; }
			set { gasing = value; OnPropertyChanged("Gasing"); OnPropertyChanged("GasingTooltip"); }
		}
		public string GasingTooltip
		{
			get
			{
				if (gasing)
					return "Утечка газа!";
				return "Утечки газа нет";
			}
		}

		bool temperatureAlert;
		public bool TemperatureAlert
		{
			get { return temperatureAlert; }
			set { temperatureAlert = value; OnPropertyChanged("TemperatureAlert"); OnPropertyChanged("TemperatureAlertTooltip"); }
		}
		public string TemperatureAlertTooltip
		{
			get
			{
				if (temperatureAlert)
					return "Температура вне нормы!";
				return "Температура в норме";
			}
		}

		/// <summary>
		/// True means the tooltip reports missing mains power at the UPS, so the flag marks a
		/// fault, not the presence of power. UPSAccProblem likewise is true for a discharged
		/// battery.
		/// </summary>
		bool uPSpower;
		public bool UPSpower
		{
			get { return uPSpower; }
			set { uPSpower = value; OnPropertyChanged("UPSpower"); OnPropertyChanged("UPSpowerTooltip"); }
		}
		public string UPSpowerTooltip
		{
			get
			{
				if (uPSpower)
					return "Отсутствует сетевое питание ИБП!";
				return "Питание ИБП в норме";
			}
		}

		bool uPSAccProblem;
		public bool UPSAccProblem
		{
			get { return uPSAccProblem; }
			set { uPSAccProblem = value; OnPropertyChanged("UPSAccProblem"); OnPropertyChanged("UPSAccProblemTooltip"); }
		}
		public string UPSAccProblemTooltip
		{
			get
			{
				if (uPSAccProblem)
					return "Разряжен аккумулятор ИБП!";
				return "Аккумулятор ИБП в норме";
			}
		}

		/// <summary>
		/// True reports that the device's power was switched off at some point during arming; false
		/// reports that it was not.
		/// </summary>
		bool powerOff;
		public bool PowerOff
		{
			get { return powerOff; }
			set { powerOff = value; OnPropertyChanged("PowerOff"); OnPropertyChanged("PowerOffTooltip"); }
		}
		public string PowerOffTooltip
		{
			get
			{
				if (powerOff)
					return "За время охраны выключалось питание прибора!";
				return "Питание не выключалось";
			}
		}

		/// <summary>
		/// Only stored and notified; no other member here reads it.
		/// </summary>
		bool refresh;
		public bool Refresh
		{
			get { return refresh; }
			set { refresh = value; OnPropertyChanged("Refresh"); }
		}
	}
}
