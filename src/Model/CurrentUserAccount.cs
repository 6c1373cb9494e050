/*
 * Exposes the shared static Const.CurrentUserAccount as a bindable property, so all instances read
 * and write one value, and setting it raises PropertyChanged.
 */
using Fiber.ControllerRaw;
using Fiber.Service;

namespace Fiber.Model
{
  public class CurrentUserAccount : INPC
  {
    private string nameAppUser
    {
      get { return Fiber.Service.Const.CurrentUserAccount; }
      set { Fiber.Service.Const.CurrentUserAccount = value; }
    }
    public string NameAppUser
    {
      get { return nameAppUser; }
      set
      {
        nameAppUser = value;
        OnPropertyChanged("NameAppUser");
      }
    }
  }
  

}
