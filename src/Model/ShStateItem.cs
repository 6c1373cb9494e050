/*
 * Holds the displayed state of one item as a set of alarm, detector and measurement readings,
 * resistance among them. Every value is a string stored as given, with no derived properties, so
 * any formatting is done by whoever assigns them.
 */
using System.Windows;
using System.Windows.Controls;

namespace Fiber.Model
{
    public class ShStateItem:ListedItem
    {
		/// <summary>
		/// Typed as object, so any content can be assigned; nothing in the class reads it.
		/// </summary>
		object shStateWorkspace;
		public object ShStateWorkspace
		{
			get { return shStateWorkspace; }
			set { shStateWorkspace = value; OnPropertyChanged("ShStateWorkspace"); }
		}

		string fire;
		public string Fire
		{
			get { return fire; }
			set { fire = value; OnPropertyChanged("Fire");}
		}

		string curAlarm;
		public string CurrentAlarm
		{
			get { return curAlarm; }
			set { curAlarm = value; OnPropertyChanged("CurrentAlarm");}
		}

		string repeatAlarm;
		public string RepeatAlarm
		{
			get { return repeatAlarm; }
			set { repeatAlarm = value; OnPropertyChanged("RepeatAlarm");}
		}

		string attention;
		public string Attention
		{
			get { return attention; }
			set { attention = value; OnPropertyChanged("Attention");}
		}

		string defect;
		public string Defect
		{
			get { return defect; }
			set { defect = value; OnPropertyChanged("Defect");}
		}

		string smoke;
		public string Smoke
		{
			get { return smoke; }
			set { smoke = value; OnPropertyChanged("Smoke");}
		}

		string heat;
		public string Heat
		{
			get { return heat; }
			set { heat = value; OnPropertyChanged("Heat");}
		}

		string factState;
		public string FactState
		{
			get { return factState; }
			set { factState = value; OnPropertyChanged("FactState");}
		}

		string resistance;
		public string Resistance
		{
			get { return resistance; }
			set { resistance = value; OnPropertyChanged("Resistance");}
		}

		string state;
		public string State
		{
			get { return state; }
			set { state = value; OnPropertyChanged("State");}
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
