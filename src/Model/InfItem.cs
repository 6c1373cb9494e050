/*
 * Bindable device information for display: name, serial number, software and hardware versions.
 * All are held as strings exactly as assigned, and each setter raises PropertyChanged with its own
 * name.
 */
namespace Fiber.Model
{
  public class InfItem : INPC
  {
    public string NameDevice
    {
      get { return nameDevice; }
      set { nameDevice = value; OnPropertyChanged("NameDevice"); }
    }
    private string nameDevice;
    public string Serial
    {
      get { return serial; }
      set { serial = value; OnPropertyChanged("Serial"); }
    }
    private string serial;
    public string Software
    {
      get { return software; }
      set { software = value; OnPropertyChanged("Software"); }
    }
    private string software;
    public string Hardware
    {
      get { return hardware; }
      set { hardware = value; OnPropertyChanged("Hardware"); }
    }
    private string hardware;
  }
}
