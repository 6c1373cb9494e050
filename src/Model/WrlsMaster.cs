/*
 * Holds a collection of wireless master items, the currently selected item, and an Active flag
 * that starts true. Nothing here ties the selection to the collection, so callers keep them
 * consistent.
 */
using Fiber.Service;

namespace Fiber.Model
{
    public class WrlsMaster:INPC
    {
        bool active = true;
		public bool Active
		{
			get { return active; }
			set { active = value; OnPropertyChanged("Active");}
		}

		ItemObservableCollection<WrlsMasterItem> wrlsMasterCollection;

		public ItemObservableCollection<WrlsMasterItem> WrlsMasterCollection
		{
			get { return wrlsMasterCollection; }
			set { wrlsMasterCollection = value; OnPropertyChanged("WrlsMasterCollection"); }
		}

		WrlsMasterItem selectedWrlsMaster;
		public WrlsMasterItem SelectedWrlsMaster
		{
			get { return selectedWrlsMaster; }
			set { selectedWrlsMaster = value; OnPropertyChanged("SelectedWrlsMaster"); }
		}
    }
}
