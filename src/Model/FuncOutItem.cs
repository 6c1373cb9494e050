/*
 * Bindable settings of a functional output: an event picked by index from a list, and work, on and
 * off times kept as strings of seconds. The validated setters parse all three times and reject a
 * value that breaks work >= on + off or the bounds by throwing ArgumentException, so a binding
 * that validates on exceptions shows the message. The NotVal setters store a value without any
 * check, and raise the same notification names as the validated ones so the same bindings refresh.
 */
using System;
using System.Collections.ObjectModel;
using Fiber.ControllerRaw;
using Fiber.Service;

namespace Fiber.Model
{
  public class FuncOutItem : ListedItem
  {
    public ObservableCollection<string> EventOutItems
    {
      get { return eventOutItems; }
      set { eventOutItems = value; OnPropertyChanged("EventOutItems"); }
    }
    private ObservableCollection<string> eventOutItems;
    public int EventOutInd
    {
      get { return eventOutInd; }
      set { eventOutInd = value; OnPropertyChanged("EventOutInd"); }
    }
    private int eventOutInd;
    public string TimeWorkOut
    {
      get { return timeWorkOut; }
      set 
      {
        // Uses the stored on and off times, so with the defaults on 1 and off 2 the lower limit is
        // 3; a value that is not a number makes float.Parse throw FormatException before any
        // check.
        float timeOnOff = float.Parse(timeOnOut) + float.Parse(timeOffOut);
        float valFload = float.Parse(value);
        // Zero means "use the minimum": with the defaults 0 becomes 1 + 2 = 3 and is stored as the
        // string "3".
        if (valFload == 0) { valFload = timeOnOff; value = valFload.ToString(); }
        if (valFload < timeOnOff) 
          throw new System.ArgumentException("Время работы не может быть меньше, чем сумма времени включения и времени выключения! ");
        else
        {
          if(valFload > 6000)
            throw new System.ArgumentException("Время работы не может быть больше 6000 секунд! ");
          else
          {
            if(valFload < 1)
              throw new System.ArgumentException("Время работы не может быть меньше 1 секунды! ");
            else
            {
              timeWorkOut = value;
              OnPropertyChanged("TimeWorkOut");
            }
          }
        }
      }
    }
    public string NotValTimeWorkOut
    {
      get { return timeWorkOut; }
      set
      {
        timeWorkOut = value; OnPropertyChanged("TimeWorkOut");
      }
    }
    private string timeWorkOut="4";
    public string TimeOnOut
    {
      get { return timeOnOut; }
      set 
      {
        // Checks the new on time against the stored work and off times: with work 4 and off 2,
        // setting on to 3 gives 5 > 4 and throws, so the work time must be raised first.
        float timeOnOff = float.Parse(value) + float.Parse(timeOffOut);
        float timeWorkFl = float.Parse(timeWorkOut);
        float valFloat = float.Parse(value);
        if (timeWorkFl < timeOnOff)
          throw new System.ArgumentException("Время работы не может быть меньше, чем сумма времени включения и времени выключения! ");
        else
        {
          if (valFloat > 6000)
            throw new System.ArgumentException("Время включения не может быть больше 6000 секунд! ");
          else
          {
            timeOnOut = value; 
            OnPropertyChanged("TimeOnOut");
          }
        } 
      }
    }
    public string NotValTimeOnOut
    {
      get { return timeOnOut; }
      set
      {
        timeOnOut = value; OnPropertyChanged("TimeOnOut");
      }
    }
    private string timeOnOut="1";
    public string TimeOffOut
    {
      get { return timeOffOut; }
      set 
      {
        // Same rule seen from the off side: with work 4 and on 1, the off time may be at most 3.
        float timeOnOff = float.Parse(timeOnOut) + float.Parse(value);
        float timeWorkFl = float.Parse(timeWorkOut);
        float valFloat = float.Parse(value);
        if (timeWorkFl < timeOnOff)
          throw new System.ArgumentException("Время работы не может быть меньше, чем сумма времени включения и времени выключения! ");
        else 
        {
          if (valFloat > 6000) throw new System.ArgumentException("Время выключения не может быть больше 6000 секунд! ");
          else
          {
            timeOffOut = value; 
            OnPropertyChanged("TimeOffOut"); 
          }
        } 
      }
    }
    public string NotValTimeOffOut
    {
      get { return timeOffOut; }
      set
      {
        timeOffOut = value; OnPropertyChanged("TimeOffOut");
      }
    }
    private string timeOffOut="2";
  }

}
