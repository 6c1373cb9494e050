/*
 * Holds the live on/off and fault flags of one output for display. Each flag is paired with a
 * read-only tooltip whose text is chosen from the flag.
 */
using Fiber.Model.Out;

namespace Fiber.Model
{
    public class OutStateItem:ListedItem
    {
		object outStateWorkspace;
		public object OutStateWorkspace
		{
			get { return outStateWorkspace; }
			set { outStateWorkspace = value; OnPropertyChanged("OutStateWorkspace"); }
		}

		bool refresh;
		public bool Refresh
		{
			get { return refresh; }
			set { refresh = value; OnPropertyChanged("Refresh"); }
		}

		bool itemOutState;
		public bool ItemOutState
		{
			get { return itemOutState; }
			// Also notifies the tooltip's name, because ItemOutStateTooltip has no setter and is
			// only re-read on its own notification. It reads "Включен" (on) when true and
			// "Выключен" (off) when false.
			set { itemOutState = value; OnPropertyChanged("ItemOutState"); OnPropertyChanged("ItemOutStateTooltip"); }
		}
		public string ItemOutStateTooltip
		{
			get
			{
				if (itemOutState)
					return "Включен";
				return "Выключен";
			}
		}
		bool itemOutFail;
        public bool ItemOutFail
        {
            get { return itemOutFail; }
            set { itemOutFail = value; OnPropertyChanged("ItemOutFail"); OnPropertyChanged("ItemOutFailTooltip"); }
        }
	public string ItemOutFailTooltip
        {
            get
            {
                if (itemOutFail)
                    return "Неисправен";
                return "Исправен";
            }
        }
	}
}
