/*
 * Bindable state of one zone in the zone-state view: a workspace object, a table of grid items, a
 * set of flags (excluded, fault, alarm, past alarms, tamper, smoke, heat, fire button, attention,
 * fire) and a refresh flag. Each flag setter stores the value and raises notifications for both
 * the flag and its tooltip. The tooltip text is chosen from the flag's current value, so a bound
 * tooltip changes together with its indicator. Refresh has no tooltip and notifies only itself.
 */
using Fiber.ControllerRaw;
using System.Collections.ObjectModel;
namespace Fiber.Model
{
  public class ZoneStateItem : ListedItem
  {
    /// <summary>
    /// Typed as object, so any content can be assigned to the main workspace.
    /// </summary>
    public object ZoneStateWorkspace // основное рабочее пространство
    {
      get { return zoneStateWorkspace; }
      set
      {
        zoneStateWorkspace = value;
        OnPropertyChanged("ZoneStateWorkspace");
      }
    }
    private object zoneStateWorkspace;
    public ObservableCollection<ZoneStateGridItem> ZoneStateGridItems // элементы таблицы состояния зон
    {
      get { return zoneStateGridItems; }
      set
      {
        zoneStateGridItems = value;
        OnPropertyChanged("ZoneStateGridItems");
      }
    }
    private ObservableCollection<ZoneStateGridItem> zoneStateGridItems;
    public bool Exclude
    {
      get { return exclude; }
      set
      {
        exclude = value;
        // The flag and its tooltip are notified together; without the second call the tooltip text
        // would stay stale after a change.
        OnPropertyChanged("Exclude");
        OnPropertyChanged("ExcludeTooltip");
      }
    }
    private bool exclude;
    public string ExcludeTooltip
    {
      get
      {
        // Reads the field, so the text matches the last stored value: Exclude true gives the text
        // saying the zone is excluded from the current arming.
        if (exclude) return "Зона исключена для Текущей Постановки";
        else return "Зона не исключена";
      }
    }
    public bool Fail
    {
      get { return fail; }
      set
      {
        fail = value;
        OnPropertyChanged("Fail");
        OnPropertyChanged("FailTooltip");
      }
    }
    private bool fail;
    public string FailTooltip
    {
      get
      {
        if (fail) return "Зона неисправна!";
        else return "Зона исправна";
      }
    }
    public bool Alert
    {
      get { return alert; }
      set
      {
        alert = value;
        OnPropertyChanged("Alert");
        OnPropertyChanged("AlertTooltip");
      }
    }
    private bool alert;
    public string AlertTooltip
    {
      get
      {
        if (alert) return "Тревога!";
        else return "Тревоги нет";
      }
    }
    public bool Alerted
    {
      get { return alerted; }
      set
      {
        alerted = value;
        OnPropertyChanged("Alerted");
        OnPropertyChanged("AlertedTooltip");
      }
    }
    private bool alerted;
    public string AlertedTooltip
    {
      get
      {
        // Alerted records that alarms happened during the guarded period, separate from Alert,
        // which marks a current alarm; each has its own tooltip.
        if (alerted) return "За время охраны были тревоги!";
        else return "За время охраны тревог не было";
      }
    }
    public bool Tamper
    {
      get { return tamper; }
      set
      {
        tamper = value;
        OnPropertyChanged("Tamper");
        OnPropertyChanged("TamperTooltip");
      }
    }
    private bool tamper;
    public string TamperTooltip
    {
      get
      {
        // Per its tooltip text, Tamper reports an opened sensor housing.
        if (tamper) return "Вскрытие корпуса датчика, сработал тампер!";
        else return "Вскрытия корпуса датчика нет";
      }
    }
    public bool Smoke// дым
    {
      get { return smoke; }
      set
      {
        smoke = value;
        OnPropertyChanged("Smoke");
        OnPropertyChanged("SmokeTooltip");
      }
    }
    private bool smoke;
    public string SmokeTooltip
    {
      get
      {
        // Smoke, heat, fire button, attention and fire are separate flags, so several can be true
        // at once, and each tooltip reads only its own flag.
        if (smoke) return "Сработал датчик дыма, задымление!";
        else return "Задымления нет";
      }
    }
    public bool Heat// тепло
    {
      get { return heat; }
      set
      {
        heat = value;
        OnPropertyChanged("Heat");
        OnPropertyChanged("HeatTooltip");
      }
    }
    private bool heat;
    public string HeatTooltip
    {
      get
      {
        if (heat) return "Сработал тепловой датчик, перегрев!";
        else return "Перегрева нет, тепловой датчик в норме";
      }
    }
    public bool FireBtn// пожарная кнопка
    {
      get { return fireBtn; }
      set
      {
        fireBtn = value;
        OnPropertyChanged("FireBtn");
        OnPropertyChanged("FireBtnTooltip");
      }
    }
    private bool fireBtn;
    public string FireBtnTooltip
    {
      get
      {
        if (fireBtn) return "Нажата пожарная кнопка, Пожар!";
        else return "Пожарная кнопка не нажата";
      }
    }
    public bool Attention// внимание
    {
      get { return attention; }
      set
      {
        attention = value;
        OnPropertyChanged("Attention");
        OnPropertyChanged("AttentionTooltip");
      }
    }
    private bool attention;
    public string AttentionTooltip
    {
      get
      {
        // The Attention tooltip warns of a possible fire, which is separate from the Fire flag and
        // its own tooltip.
        if (attention) return "Сигнал <<Внимание>>! Возможно, это пожар!";
        else return "Сигнал <<Внимание>> отсутствует";
      }
    }
    public bool Fire// пожар
    {
      get { return fire; }
      set
      {
        fire = value;
        OnPropertyChanged("Fire");
        OnPropertyChanged("FireTooltip");
      }
    }
    private bool fire;
    public string FireTooltip
    {
      get
      {
        if (fire) return "Пожар!!!";
        else return "Пожара нет";
      }
    }
    public bool Refresh // обновление состояния
    {
      get { return refresh; }
      set
      {
        refresh = value;
        OnPropertyChanged("Refresh");
      }
    }
    private bool refresh;
  }
  

}
