/*
 * Bindable settings of one external interface of an MS channel: phone, port and server as strings,
 * the list of interface types and the chosen type, plus a zero-based element number taken from the
 * inherited TitleInd.
 */
using System.Collections.ObjectModel;
using Fiber.ControllerRaw;

namespace Fiber.Model
{
    public class InterfaceMSItem : ListedItem
    {
        public string Phone
        {
            get { return phone; }
            set 
            {
                phone = value;
                OnPropertyChanged("Phone"); 
            }
        }
        private string phone;
        public string Port
        {
            get { return port; }
            set 
            {
                port = value; 
                OnPropertyChanged("Port"); 
            }
        }
        private string port;
        public string Server
        {
            get { return server; }
            set 
            {
                server = value; 
                OnPropertyChanged("Server"); 
            }
        }
        private string server;
        public ObservableCollection<string> IfMSTypeItems
        {
            get { return ifMSTypeItems; }
            set 
            { 
                ifMSTypeItems = value; 
                OnPropertyChanged("IfMSTypeItems");  
            }
        }
        private ObservableCollection<string> ifMSTypeItems;
        public string IfMSTypeItem
        {
            get { return ifMSTypeItem; }
            // Changing the type also raises a notification named IsCurChanEnabled, so bindings
            // that depend on the chosen type read it again.
            set 
            {
                ifMSTypeItem = value;
                OnPropertyChanged("IsCurChanEnabled");
                OnPropertyChanged("IfMSTypeItem"); 
            }
        }
        private string ifMSTypeItem;
        public int ElemNumber
        { 
            // Converts the one-based title number to a zero-based index: TitleInd "3" gives 2, and
            // a title that is not an integer gives -1.
            get
            {
                int i;
                if (int.TryParse(this.TitleInd, out i)) i -= 1;
                else i = -1;
                return i;
            }
        }
    }
}
