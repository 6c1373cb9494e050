/*
 * Bindable model of one MS channel module: two collections of interfaces with the selected
 * interface in each, an event table, the protocol choice, the telemetry interval, a description
 * and a state. FirstMSChanNum and SecondMSChanNum combine the module's title number with the
 * selected interface's title number into one channel code. The collection properties are
 * auto-properties, so replacing a collection raises no notification.
 */
using System.Collections.ObjectModel;
using Fiber.ControllerRaw;
using Fiber.Service;

namespace Fiber.Model
{
  public class MSItem : ListedItem
  {
    public ItemObservableCollection<InterfaceMSItem> InterfaceFirstMSCollection
    {
      get ;
      set ;
    }
    public InterfaceMSItem SelectedInterfaceFirstMS
    {
      get { return selectedInterfaceFirstMS; }
      set
      {
        selectedInterfaceFirstMS = value;
        OnPropertyChanged("SelectedInterfaceFirstMS");
      }
    }
    private InterfaceMSItem selectedInterfaceFirstMS;
    public int FirstMSChanNum
    {
      get
      { 
        // The module index goes in the high bits and the interface index in the low four: module
        // "2" with interface "3" gives (1 << 4) + 2 = 18. A title that is not an integer gives -1,
        // and SelectedInterfaceFirstMS must be set before this is read.
        int mod, chan;
        if (int.TryParse(TitleInd, out mod)) mod--; else return -1;
        if (int.TryParse(SelectedInterfaceFirstMS.TitleInd, out chan)) chan--; else return -1;
        return (mod << 4) + chan;
      }
    }
    public int SecondMSChanNum
    {
      get 
      {
        // Same code plus 4 for the second set, so module "2" with interface "3" gives 16 + 2 + 4 =
        // 22; SelectedInterfaceSecondMS must be set before this is read.
        int mod, chan;
        if ( int.TryParse(TitleInd, out mod)) mod--; else return -1;
        if (int.TryParse(SelectedInterfaceSecondMS.TitleInd, out chan)) chan--; else return -1;
        return (mod << 4) + chan + 4;
      }
    }
    public ItemObservableCollection<InterfaceMSItem> InterfaceSecondMSCollection
    {
      get;
      set;
    }
    public InterfaceMSItem SelectedInterfaceSecondMS
    {
      get { return selectedInterfaceSecondMS; }
      set
      {
        selectedInterfaceSecondMS = value;
        OnPropertyChanged("SelectedInterfaceSecondMS");
      }

    }
    private InterfaceMSItem selectedInterfaceSecondMS;
    
    public ItemObservableCollection<MSDataGrid> MSDataGridCollection
    {
      get;
      set;
    }
    public ObservableCollection<string> ProtocolTypeItems
    {
      get { return protocolTypeItems; }
      set 
      { 
        protocolTypeItems = value;
        OnPropertyChanged("ProtocolTypeItems");
      }
    }
    private ObservableCollection<string> protocolTypeItems;
    public string ProtocolTypeItem
    {
      get { return protocolTypeItem; }
      set 
      {
        // The assigned value is replaced by the fixed protocol name "Планар" before it is stored,
        // so after any set this property reads that name.
        value = "Планар";
        protocolTypeItem = value;
        OnPropertyChanged("ProtocolTypeItem"); 
      }
    }
    private string protocolTypeItem;
    public string IntervalTelemetry
    {
      get { return intervalTelemetry; }
      set 
      {
        intervalTelemetry = value; 
        OnPropertyChanged("IntervalTelemetry"); 
      }
    }
    private string intervalTelemetry = "3";
    public string Description
    {
      get { return description; }
      set 
      {
        description = value;
        OnPropertyChanged("Description");
      }
    }
    private string description = "";
    public MSStateItem State
    {
      get { return state; }
      set 
      { 
        state = value; 
        OnPropertyChanged("State"); 
      }
    }
    private MSStateItem state;
  }
}
