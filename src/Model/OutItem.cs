/*
 * Holds the editable settings of one output: which part and position it belongs to, its type, its
 * location choices, its function slots, its fault-monitor flags and its state object. Every setter
 * stores the value and then calls OnPropertyChanged with the property name, even when the value is
 * unchanged. Selecting a preset through PresetOutInd is the one place with side effects: it
 * rebuilds FuncOutCollection and fills it from the presets file.
 */
using System.Linq;
using Fiber.Model.Out;
using Fiber.Service;
using LibUsbDotNet.Descriptors;
using System.Collections.ObjectModel;

namespace Fiber.Model
{
    public class OutItem:ListedItem
    {
		/// <summary>
		/// Both indexes start at 1, not 0, as does MaximumParts.
		/// </summary>
		int outPartIndex = 1;
		public int OutPartIndex
		{
			get { return outPartIndex; }
			set { outPartIndex = value; OnPropertyChanged("OutPartIndex"); }
		}

		int outIndexInPart = 1;
		public int OutIndexInPart
		{
			get { return outIndexInPart; }
			set { outIndexInPart = value; OnPropertyChanged("OutIndexInPart"); }
		}

		int typeOut = 0;
		public int TypeOut
		{
			get { return typeOut; }
			set { typeOut = value; OnPropertyChanged("TypeOut"); }
		}

		ObservableCollection<OutLocItem> locationFirstItems;
		public ObservableCollection<OutLocItem> LocationFirstItems
		{
			get { return locationFirstItems; }
			set { locationFirstItems = value; OnPropertyChanged("LocationFirstItems"); }
		}
		/// <summary>
		/// Walks the location list and returns true on the first item whose Title matches exactly,
		/// using an ordinal, case-sensitive comparison. A null list or no match gives false.
		/// Example: with titles "A" and "B", the title "b" gives false.
		/// </summary>
		public bool ContainsItemWithTitle(string title)
		{
			if (LocationFirstItems == null)
				return false;
			foreach (OutLocItem ifi in locationFirstItems)
			{
				if (ifi.Title.Equals(title))
					return true;
			}
			return false;
		}

		string locationFirstItem;
		public string LocationFirstItem
		{
			get { return locationFirstItem; }
			set { locationFirstItem = value; OnPropertyChanged("LocationFirstItem"); }
		}

		ObservableCollection<string> locationSecondItems;
		public ObservableCollection<string> LocationSecondItems
		{
			get { return locationSecondItems; }
			set { locationSecondItems = value; OnPropertyChanged("LocationSecondItems"); }
		}

		int locationSecondIndex;
		public int LocationSecondIndex
		{
			get { return locationSecondIndex; }
			set { locationSecondIndex = value; OnPropertyChanged("LocationSecondIndex"); }
		}

		string sensModel = "";
		public string SensModel
		{
			get { return sensModel; }
			set { sensModel = value; OnPropertyChanged("SensModel"); }
		}

		int maximumParts = 1;
		public int MaximumParts
		{
			get { return maximumParts; }
			set { maximumParts = value; OnPropertyChanged("MaximumParts"); }
		}

		ItemObservableCollection<FuncOutItem> funcOutCollection;
		public ItemObservableCollection<FuncOutItem> FuncOutCollection
		{
			get { return funcOutCollection; }
			set { funcOutCollection = value; OnPropertyChanged("FuncOutCollection"); }
		}

		FuncOutItem selectedFuncOut;
		public FuncOutItem SelectedFuncOut
		{
			get { return selectedFuncOut; }
			set { selectedFuncOut = value; OnPropertyChanged("SelectedFuncOut"); }
		}

		ObservableCollection<PresetItem> presetOutItems;
		public ObservableCollection<PresetItem> PresetOutItems
		{
			get { return presetOutItems; }
			set { presetOutItems = value; OnPropertyChanged("PresetOutItems"); }
		}

		/// <summary>
		/// Index 0 leaves FuncOutCollection untouched. Any positive value triggers SetPreset, and
		/// it does so on every set, including a repeat of the same index.
		/// </summary>
		int presetOutInd;
		public int PresetOutInd
		{
			get { return presetOutInd; }
			set
			{
				presetOutInd = value; OnPropertyChanged("PresetOutInd");
				if (presetOutInd > 0)
					SetPreset();
			}
		}

		/// <summary>
		/// The collection is replaced before the range check. So when the index is past the end of
		/// the loaded settings, the output keeps the freshly created collection with no preset
		/// values. Example: with 4 presets loaded, index 3 copies preset 3, while index 4 only
		/// resets the collection.
		/// </summary>
		void SetPreset()
		{
			FuncOutCollection = new InstanceCreators(CurrentDevice.CurDev).FunOutCollectionCreator();
			OutPresetsXMLSettings OutPresetsXMLSettings = new OutPresetsXMLSettings("OutputSettings.xml", true);
			OutPresetsXMLSettings.LoadSettings();
			int i = presetOutInd;
			if (i < OutPresetsXMLSettings.Settings.Count)
			{
				// Copies the first MaxFunctOutputs slots, so both the new collection and the
				// preset's Functions list must hold at least that many entries. Active becomes
				// true for any stored value above 0, and the time values are kept in their string
				// form.
				for (int j = 0; j < CurrentDevice.MaxFunctOutputs; j++)
				{
					FuncOutCollection[j].Active = OutPresetsXMLSettings.Settings[i].Functions[j].Active > 0;
					FuncOutCollection[j].TimeWorkOut = OutPresetsXMLSettings.Settings[i].Functions[j].TimeWorkOut.ToString();
					FuncOutCollection[j].EventOutInd = OutPresetsXMLSettings.Settings[i].Functions[j].EventOutInd;
					FuncOutCollection[j].TimeOnOut = OutPresetsXMLSettings.Settings[i].Functions[j].TimeOnOut.ToString();
					FuncOutCollection[j].TimeOffOut = OutPresetsXMLSettings.Settings[i].Functions[j].TimeOffOut.ToString();
				}
			}
		}

		bool isEnabledFaultOut = false;
		public bool IsEnabledFaultOut
		{
			get { return isEnabledFaultOut; }
			set { isEnabledFaultOut = value; OnPropertyChanged("IsEnabledFaultOut"); }
		}

		bool outFaultMonitor;
		public bool OutFaultMonitor
		{
			get { return outFaultMonitor; }
			set { outFaultMonitor = value; OnPropertyChanged("OutFaultMonitor");}
		}

		OutStateItem state;
		public OutStateItem State
		{
			get { return state; }
			set { state = value; OnPropertyChanged("State");}
		}
    }
}
