/*
 * Bindable holder for Ethernet settings: own IP, mask, gateway, broadcast, DNS, TFTP and SNTP
 * addresses as strings, plus a DHCP flag. Each setter stores the value as given, with no parsing
 * or format checks, and raises PropertyChanged with its own property name.
 */
namespace Fiber.Model
{
  public class EthItem : INPC
  {
    public string SelfIP
    {
      get { return selfIP; }
      set { selfIP = value; OnPropertyChanged("SelfIP"); }
    }
    private string selfIP;
    public string Mask
    {
      get { return mask; }
      set { mask = value; OnPropertyChanged("Mask"); }
    }
    private string mask;
    public string Gate
    {
      get { return gate; }
      set { gate = value; OnPropertyChanged("Gate"); }
    }
    private string gate;
    public string Broadcast
    {
      get { return broadcast; }
      set { broadcast = value; OnPropertyChanged("Broadcast"); }
    }
    private string broadcast;
    public string DNS
    {
      get { return dns; }
      set { dns = value; OnPropertyChanged("DNS"); }
    }
    private string dns;
    public string TFTP
    {
      get { return tftp; }
      set { tftp = value; OnPropertyChanged("TFTP"); }
    }
    private string tftp;
    public string SNTP
    {
      get { return sntp; }
      set { sntp = value; OnPropertyChanged("SNTP"); }
    }
    private string sntp;
    /// <summary>
    /// The DHCP flag is stored on its own; nothing in this class clears or locks the address fields
    /// when it is set.
    /// </summary>
    public bool DHCP
    {
      get { return dhcp; }
      set { dhcp = value; OnPropertyChanged("DHCP"); }
    }
    private bool dhcp;
  }
}
