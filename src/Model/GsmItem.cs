/*
 * Bindable GSM channel settings: two APNs each with a user and a password, two server addresses
 * each with a port and a test flag, SMS limits, the SIM policy, and a telephone SMS flag with its
 * count. Most setters store the value and raise PropertyChanged with their own name, and no value
 * is checked here. PolicySIM is the only stored value with derived readers: PolicySIMind1 and
 * PolicySIMind2 turn it into a pair of numbers through PolicyToVal1 and PolicyToVal2.
 */
namespace Fiber.Model
{
  public class GsmItem : INPC
  {
    public string APN1
    {
      get { return apn1; }
      set { apn1 = value; OnPropertyChanged("APN1"); }
    }
    private string apn1;
    public string UserAPN1
    {
      get { return userAPN1; }
      set { userAPN1 = value; OnPropertyChanged("UserAPN1"); }
    }
    private string userAPN1;
    public string PasAPN1
    {
      get { return pasAPN1; }
      set { pasAPN1 = value; OnPropertyChanged("PasAPN1"); }
    }
    private string pasAPN1;
    public string APN2
    {
      get { return apn2; }
      set { apn2 = value; OnPropertyChanged("APN2"); }
    }
    private string apn2;
    public string UserAPN2
    {
      get { return userAPN2; }
      set { userAPN2 = value; OnPropertyChanged("UserAPN2"); }
    }
    private string userAPN2;
    public string PasAPN2
    {
      get { return pasAPN2; }
      set { pasAPN2 = value; OnPropertyChanged("PasAPN2"); }
    }
    private string pasAPN2;
    public string IP1
    {
      get { return ip1; }
      set { ip1 = value; OnPropertyChanged("IP1"); }
    }
    private string ip1;
    public int Port1
    {
      get { return port1; }
      set { port1 = value; OnPropertyChanged("Port1"); }
    }
    private int port1;
    public bool ActiveTest1
    {
      get { return activeTest1; }
      set { activeTest1 = value; OnPropertyChanged("ActiveTest1"); }
    }
    private bool activeTest1;
    public string IP2
    {
      get { return ip2; }
      set { ip2 = value; OnPropertyChanged("IP2"); }
    }
    private string ip2;
    public int Port2
    {
      get { return port2; }
      set { port2 = value; OnPropertyChanged("Port2"); }
    }
    private int port2;
    public bool ActiveTest2
    {
      get { return activeTest2; }
      set { activeTest2 = value; OnPropertyChanged("ActiveTest2"); }
    }
    private bool activeTest2;
    public int MaxSendSMSAlarm
    {
      get { return maxSendSMSAlarm; }
      set { maxSendSMSAlarm = value; OnPropertyChanged("MaxSendSMSAlarm"); }
    }
    private int maxSendSMSAlarm;
    public int MaxSendSMSEvent
    {
      get { return maxSendSMSEvent; }
      set { maxSendSMSEvent = value; OnPropertyChanged("MaxSendSMSEvent"); }
    }
    private int maxSendSMSEvent;
    /// <summary>
    /// LimitSMS is stored beside MaxSendSMSAlarm and MaxSendSMSEvent; this class neither applies
    /// the limits nor ties them to the flag.
    /// </summary>
    public bool LimitSMS
    {
      get { return limitSMS; }
      set { limitSMS = value; OnPropertyChanged("LimitSMS"); }
    }
    private bool limitSMS;
    public int PolicySIM
    {
      get { return policySIM; }
      set 
      { 
        // Both derived indices are read from policySIM, so their notifications are raised here;
        // otherwise bound views would keep showing the old pair.
        policySIM = value;
        OnPropertyChanged("PolicySIM");
        OnPropertyChanged("PolicySIMind1");
        OnPropertyChanged("PolicySIMind2");
      }
    }
    private int policySIM;
    public int PolicySIMind1
    {
      get { return PolicyToVal1(); }
    }
    public int PolicyToVal1()
    {
      // Policy 0 gives 2, 1 gives 1, and 2 or any other value gives 2. Together with PolicyToVal2
      // the pairs are 0 → (2,1), 1 → (1,2) and 2 → (2,2).
      switch (policySIM)
      {
        case 0: return 2;
        case 1: return 1;
        case 2: return 2;
        default: return 2;
      }
    }
    public int PolicySIMind2
    {
      get { return PolicyToVal2(); }
    }
    public int PolicyToVal2()
    {
      // Unknown policies fall back to 1 here, so together with PolicyToVal1 any value outside 0..2
      // gives the same pair (2,1) as policy 0.
      switch (policySIM)
      {
        case 0: return 1;
        case 1: return 2;
        case 2: return 2;
        default: return 1;
      }
    }
    public bool TeleSMS
    {
      get { return teleSMS; }
      set { teleSMS = value; OnPropertyChanged("TeleSMS"); }
    }
    private bool teleSMS;
    public int NumTeleSMS
    {
      get { return numTeleSMS; }
      set { numTeleSMS = value; OnPropertyChanged("NumTeleSMS"); }
    }
    private int numTeleSMS;
  }
}
