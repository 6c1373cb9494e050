/*
 * Holds one entry of the block tree: the control shown for it, its block value, its title and
 * whether it is highlighted. Each setter stores the value and raises PropertyChanged with the
 * property name.
 */
using System.Windows.Controls;
using Fiber.Service;

namespace Fiber.Model
{
  public class BlockItem : INPC
  {
    public UserControl CurControl // текущий, отображаемый контрол
    {
      get { return curControl; }
      set { curControl = value; OnPropertyChanged("CurControl"); }
    }
    private UserControl curControl; 
    public Blocks BlockValue // значение блока
    {
      get { return blockValue; }
      set { blockValue = value; OnPropertyChanged("BlockValue"); }
    }
    private Blocks blockValue;
    public string Title // заголовок
    {
      get { return title; }
      set { title = value; OnPropertyChanged("Title"); }
    }
    private string title;
    public bool Backlight 
    {   // выбран в дереве блоков для программирования    
      get { return backlight; }
      // BacklightColor is computed from Backlight, so its notification is raised here as well;
      // without it the bound highlight color would keep its old value.
      set { backlight = value; OnPropertyChanged("Backlight"); OnPropertyChanged("BacklightColor");}
    }
    private bool backlight;
    public string BacklightColor
    {   // цвет выделения   
      get 
      {
        if (Backlight) return "PeachPuff"; else return "Transparent";
      }
    }
  }
    
}
