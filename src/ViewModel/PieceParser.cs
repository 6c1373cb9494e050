/*
 * Converts decoded device status and identification structures into the view-model items that WPF
 * views bind to. It covers zones, loops, partitions, outputs, wireless sensors and their master,
 * module readings, communicators and Wi-Fi. Each method unpacks bit fields with shifts and masks,
 * turns codes into display text and brushes, and writes them onto the item it is given. Most
 * methods that show a state panel put a view control of the matching type into the item's
 * workspace property, creating one only when the current one is of another type. Grid-backed
 * methods build a new collection and swap it in only when its count or a compared field changed.
 */
using Xceed.Wpf.Toolkit;
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using Fiber.Model;

using System.Collections.ObjectModel;
using System.IO.Ports;
using System.Linq;
using System.Runtime.CompilerServices;
using ToastNotifications;
using ToastNotifications.Lifetime;
using ToastNotifications.Position;
using ToastNotifications.Messages;
using Microsoft.Win32;
using System.ComponentModel;
using Fiber.ModelRaw;
using Fiber.Service;
using System.Windows.Data;

namespace Fiber.ViewModel
{
    /// <summary>
    /// Holds no fields of its own; every method works only on its arguments and on limits read from
    /// CurrentDevice.
    /// </summary>
    public static class PieceParser
    {
        
        /// <summary>
        /// Rebuilds a zone's per-loop grid from AttachedSh, which holds one status byte per loop
        /// and must have at least CurrentDevice.MaxLoopsInZone bytes. In each byte, bits 0-1 give
        /// the loop kind, bit 3 the tamper flag, bits 4-5 a two-bit status code and bit 6 a detail
        /// flag. For wireless loops, bit 2 chooses guard or fire. For a local loop, the guard,
        /// technological or fire variant comes from the zone's configured type, not from the byte.
        /// </summary>
        public static void ZoneShState(ZoneShState zoneShState , ZoneItem zone)
        {
            byte[] AttachedSh = zoneShState.AttachedSh;
            ObservableCollection<ZoneStateGridItem> NewItems = new ObservableCollection<ZoneStateGridItem>();

            // Loop numbers are shown 1-based, so the byte at index 0 becomes row "1".
            for (int sh = 0; sh < CurrentDevice.MaxLoopsInZone; sh++)
            {
                ZoneStateGridItem itemS = new ZoneStateGridItem();

                // A kind that matches neither case leaves ShNum null, so that byte produces no row
                // at all rather than an empty one.
                switch ((TypeLoop)(AttachedSh[sh] & 0b00000011)) //тип шлейфа
                {
                    case TypeLoop.Local:
                        itemS.ShNum = (sh + 1).ToString();
                        itemS.Tamper = Convert.ToBoolean((AttachedSh[sh] >> 3) & 1); //вскр
                        // ShNum is already set at this point, so a zone type matching none of the
                        // three cases still yields a row, with Type and Status left null and a
                        // black brush from the default colour case.
                        switch ((LoopType)zone.ZoneTypeInd)
                        {
                            case LoopType.LoopGuard:
                                itemS.Type = "Проводной, Охранный";
                                // Example: for the byte 0x60 the status code is (0x60 >> 4) & 3 =
                                // 2, so Details is chosen from bit 6, which is 1. For any other
                                // status code Details is cleared to an empty string.
                                itemS.Status = Service.Aux.Decision4(((AttachedSh[sh] >> 4) & 0b00000011),"Норма", "Нарушен", "Неисправность", "");
                                if (((AttachedSh[sh] >> 4) & 0b00000011)==2) itemS.Details = Service.Aux.Decision2((AttachedSh[sh] >> 6) & 1, "Обрыв", "Замкнуто"); else itemS.Details = "";
                                break;
                            case LoopType.LoopTechno:
                                itemS.Type = "Проводной, Технологический";
                                itemS.Status = Service.Aux.Decision4(((AttachedSh[sh] >> 4) & 0b00000011), "Норма", "Нарушен", "Неисправность", "");
                                if (((AttachedSh[sh] >> 4) & 0b00000011) == 2) itemS.Details = Service.Aux.Decision2((AttachedSh[sh] >> 6) & 1, "Обрыв", "Замкнуто"); else itemS.Details = "";
                                break;
                            case LoopType.LoopFire:
                                itemS.Type = "Проводной, Пожарный";
                                itemS.Status = Service.Aux.Decision4(((AttachedSh[sh] >> 4) & 0b00000011), "Норма", "Пожар", "Неисправность", "Внимание");
                                if (((AttachedSh[sh] >> 4) & 0b00000011) == 2) itemS.Details = Service.Aux.Decision2((AttachedSh[sh] >> 6) & 1, "Обрыв", "Замкнуто"); else itemS.Details = "";
                                break;
                        }
                        break;
                    case TypeLoop.Wireless:
                        itemS.ShNum = (sh + 1).ToString();
                        itemS.Tamper = Convert.ToBoolean((AttachedSh[sh] >> 3) & 1); //вскр
                        // Only bit 2 decides guard or fire here, and the zone's type is ignored.
                        // Wireless loops always get a battery detail from bit 6, whatever their
                        // status code.
                        switch ((LoopType)((AttachedSh[sh] >> 2) & 1))
                        {
                            case LoopType.LoopGuard:
                                itemS.Type = "Беспроводной, Охранный";
                                itemS.Status = Service.Aux.Decision4(((AttachedSh[sh] >> 4) & 0b00000011), "Норма", "Нарушен", "Неисправность", "Потеря связи");
                                itemS.Details = Service.Aux.Decision2((AttachedSh[sh] >> 6) & 1, "Батарея разряжена", "Батарея в норме");
                                break;
                            case LoopType.LoopFire:
                                itemS.Type = "Беспроводной, Пожарный";
                                itemS.Status = Service.Aux.Decision4(((AttachedSh[sh] >> 4) & 0b00000011), "Норма", "Пожар", "Неисправность", "Внимание!");
                                itemS.Details = Service.Aux.Decision2((AttachedSh[sh] >> 6) & 1, "Батарея разряжена", "Батарея в норме");
                                break;
                        }
                        break;
                }
                // The colour follows only the exact status label text, so a label that appears in
                // none of these cases is drawn in black.
                switch (itemS.Status)
                {
                    case "Норма":
                        itemS.TextColor = Brushes.DarkGreen;
                        break;
                    case "Нарушен":
                    case "Пожар":
                        itemS.TextColor = Brushes.Red;
                        break;
                    case "Неисправность":
                    case "Потеря связи":
                    case "Внимание":
                        itemS.TextColor = Brushes.DarkViolet;
                        break;
                    default:
                        itemS.TextColor = Brushes.Black;
                        break;
                }

                if (!String.IsNullOrEmpty(itemS.ShNum)) NewItems.Add(itemS);
            }

            // A different row count always replaces the grid. With equal counts, the new
            // collection is swapped in only when some row differs in a shown field, so a repeated
            // identical poll leaves the bound collection untouched.
            if (zone.State.ZoneStateGridItems.Count != NewItems.Count)
            {
                // The old collection is emptied first, then the property is pointed at the new
                // one.
                zone.State.ZoneStateGridItems.Clear();
                zone.State.ZoneStateGridItems = NewItems;                           
            } else
            for (int i = 0; i < NewItems.Count; i++)
            {
                // TextColor is derived from Status in this method, so it can only differ here when
                // Status also differs.
                if ((zone.State.ZoneStateGridItems[i].Type != NewItems[i].Type) ||
                    (zone.State.ZoneStateGridItems[i].Status != NewItems[i].Status) ||
                    (zone.State.ZoneStateGridItems[i].Details != NewItems[i].Details) ||
                    (zone.State.ZoneStateGridItems[i].TextColor != NewItems[i].TextColor) ||
                    (zone.State.ZoneStateGridItems[i].ShNum != NewItems[i].ShNum) ||
                    (zone.State.ZoneStateGridItems[i].Tamper != NewItems[i].Tamper)
                    )
                {
                    zone.State.ZoneStateGridItems.Clear();
                    zone.State.ZoneStateGridItems = NewItems;
                    break;
                }
            }
        }

        /// <summary>
        /// Copies zone flags from a decoded state onto the zone, choosing the field set by the low
        /// two bits of packType. Fire zones take their fault and tamper flags from FireFail and
        /// FireTamper. Guard and technological zones copy the same five fields and differ only in
        /// the view control they get. A packType value matching none of the cases changes nothing.
        /// </summary>
        public static void ZoneState(ZoneState state, ZoneItem zone)
        {
            ZoneType packType = (ZoneType)(state.packType & 0x3);
            switch (packType)
            {
                case ZoneType.ZoneTypeGuard:
                    {
                        // The workspace is replaced only when it holds another control type, so a
                        // control already shown is reused across polls.
                        if (!(zone.State.ZoneStateWorkspace is View.ZoneStateControlGuard)) zone.State.ZoneStateWorkspace = new View.ZoneStateControlGuard();
                        zone.State.Exclude = state.Exclude;                       
                        zone.State.Fail = state.Fail;
                        zone.State.Alert = state.Alert;
                        zone.State.Alerted = state.Alerted;
                        zone.State.Tamper = state.Tamper;                        
                    }
                    break;
                case ZoneType.ZoneTypeFire:
                    {
                        if (!(zone.State.ZoneStateWorkspace is View.ZoneStateControlFire)) zone.State.ZoneStateWorkspace = new View.ZoneStateControlFire();
                        zone.State.Exclude = state.Exclude;
                        zone.State.Smoke = state.Smoke;
                        zone.State.Heat = state.Heat;
                        zone.State.FireBtn = state.FireBtn;
                        zone.State.Attention = state.Attention;
                        zone.State.Fail = state.FireFail;
                        zone.State.Fire = state.Fire;
                        zone.State.Tamper = state.FireTamper;
                    }
                    break;
                case ZoneType.ZoneTypeTechno:
                    {
                        if (!(zone.State.ZoneStateWorkspace is View.ZoneStateControlTehno)) zone.State.ZoneStateWorkspace = new View.ZoneStateControlTehno();
                        zone.State.Exclude = state.Exclude;
                        zone.State.Fail = state.Fail;
                        zone.State.Alert = state.Alert;
                        zone.State.Alerted = state.Alerted;
                        zone.State.Tamper = state.Tamper;
                    }
                    break;
            }
        }

        //--------------------------------------------------------------------------info

        /// <summary>
        /// Puts an identification just read into the InfItem a view shows, converted as InfSync
        /// converts the panel's own.
        /// </summary>
        public static void InfoItself(ALLidentificators ident, InfItem inf)
        {
            inf.Software = Service.Aux.ParseSoftVersion(ident.dev_soft_version);
            // Text fields arrive as fixed-size byte arrays and are decoded with the system's
            // default encoding. Trimming strips the NUL padding at both ends, so a field with no
            // text becomes an empty string.
            inf.Serial = System.Text.Encoding.Default.GetString(ident.serial_nmb).Trim(new[] { '\0' });
            inf.NameDevice = System.Text.Encoding.Default.GetString(ident.symb_name_device).Trim(new[] { '\0' });
            inf.Hardware = Service.Aux.ParseHardVersion(ident.dev_hard_version);
        }

        /// <summary>
        /// Forwards unchanged to InfoItself; the same identification layout and conversion are used
        /// for this item.
        /// </summary>
        public static void InfoMod(ALLidentificators ident, InfItem inf)
        {
            InfoItself(ident, inf);
        }

        /// <summary>
        /// Forwards unchanged to InfoItself, exactly like InfoMod.
        /// </summary>
        public static void InfoPult(ALLidentificators ident, InfItem inf)
        {
            InfoItself(ident, inf);
        }

        /// <summary>
        /// Fills the master item's numeric fields and their caption strings from two network
        /// parameter structures. pack1 holds the letter number in bits 0-3 and the radio module
        /// type in bit 4. pack2 holds the contact period index in bits 0-3 and the allowed missed
        /// count in bits 4-7. When ladogaAdd is null, the timeout and restore fields keep whatever
        /// values they held before.
        /// </summary>
        public static void WrlsMasterItem(WrlsMasterItem master, LadogaRKNetParametrs ladoga, LadogaRKAddNetParametrs ladogaAdd)
        {
            master.NumSens = "Всего датчиков " + ladoga.nmb_registered_td.ToString();

            master.LiterInt = (ladoga.pack1 & 0b00001111);
            master.Liter = "Литера " + master.LiterInt.ToString();

            master.RadioInt = ((ladoga.pack1 & 0b00010000) >> 4);
            master.Radio = "Тип радиомодуля " + Service.EnumHelper.Description((LadogaRadioModul)master.RadioInt);


            // Example: pack2 = 0x35 gives TimeCtrlIndex 5 and MissInt 3.
            master.TimeCtrlIndex = (ladoga.pack2 & 0b00001111);
            master.TimeCtrl = "Период связи " + Service.EnumHelper.Description((Period)master.TimeCtrlIndex);

            master.MissInt = ((ladoga.pack2 >> 4) & 0b00001111);
            master.Missed = "Допустимые пропуски " + master.MissInt.ToString();
            if (ladogaAdd != null)
            {

                // TimeOutControl is multiplied by 10 and divided by 20 using integer division, so
                // the index is half the raw value, rounded down. For example, 4 gives 40 / 20 = 2
                // and the caption "40 мин". A value of 1 gives 0, which falls to the fixed
                // 10-minute caption.
                master.TimeOutIndex = (ladogaAdd.TimeOutControl * 10) / 20;
                if (master.TimeOutIndex == 0)
                {
                    master.TimeOutCtrl = "Время контроля 10 мин";
                }
                else master.TimeOutCtrl = "Время контроля " + (master.TimeOutIndex * 20).ToString() + " мин";

                master.RestoreTime = ladogaAdd.RestoreTime;

                // A restore time of zero is shown as auto-restore switched off; any other value is
                // shown as a number of seconds.
                if (ladogaAdd.RestoreTime == 0) master.RestoreTimeTxt = "Автовосстановление зон выключено";
                else master.RestoreTimeTxt = "Автовосстановление зон " + ladogaAdd.RestoreTime.ToString() + " c";
            }

            master.NetInt = ladoga.net_nmb;
            master.NetNum = "Номер сети " + master.NetInt.ToString();
        }

        /// <summary>
        /// Reads bit nmb of both the status mask and the fault mask for this output. For example,
        /// nmb = 2 with statuses 0b0100 sets ItemOutState to true.
        /// </summary>
        public static void OutState(OutState state, int nmb, OutItem outItem)
        {
            if (!(outItem.State.OutStateWorkspace is View.OutStateControl)) outItem.State.OutStateWorkspace = new View.OutStateControl();

            outItem.State.ItemOutState = (((state.statuses >> nmb) & 1) != 0);
            outItem.State.ItemOutFail = (((state.fails >> nmb) & 1) != 0);

        }

        public static void ParseWiFiState(WiFiState state, WiFiItem wiFi)
        {
            // Stores the signal strength as text for display only.
            wiFi.WifiLevel = state.Rssi.ToString();
        }

        public static void WifiNetInfo(WiFiNetInfo net, WiFiNetItem wiFi)
        {
            // Copies the scanned network's signal, channel, BSSID and access point name without
            // conversion.
            wiFi.Rssi = net.Rssi;
            wiFi.WifiChanal = net.Channel;
            wiFi.WifiMAC = net.Bssid;
            wiFi.WifiSsid = net.AccessPoint;
        }

        /// <summary>
        /// Updates a partition's flags and lock tooltip from its decoded state, then rebuilds the
        /// grid of its zones. The grid step needs part.TitleInd to parse as a 1-based number, which
        /// becomes the 0-based index matched against ZoneItem.ZonePartIndex. When it does not
        /// parse, the flags and tooltip are still updated but the grid is left as it was.
        /// </summary>
        public static void PartState(PartState state, PartItem part, ItemObservableCollection<ZoneItem> ZoneCollection)
        {
            if (!(part.State.PartStateWorkspace is Fiber.View.PartStateControl)) part.State.PartStateWorkspace = new Fiber.View.PartStateControl();

            // pack1 carries eight one-bit flags, from bit 0 through bit 7 in the order below.
            part.State.Armed = Convert.ToBoolean(state.pack1 & 0b00000001);         //Взят    
            part.State.AlertPart = Convert.ToBoolean((state.pack1 >> 1) & 1);       //Тревога
            part.State.Alert = Convert.ToBoolean((state.pack1 >> 2) & 1);           //Оповещение
            part.State.Fire = Convert.ToBoolean((state.pack1 >> 3) & 1);            //Пожар
            part.State.Attention = Convert.ToBoolean((state.pack1 >> 4) & 1);       //Внимание
            part.State.AlertBtn = Convert.ToBoolean((state.pack1 >> 5) & 1);        //Тревожная кнопка
            part.State.PowerOff = Convert.ToBoolean((state.pack1 >> 6) & 1);        //Нарушен VIN1
            part.State.FireBtn = Convert.ToBoolean((state.pack1 >> 7) & 1);         //Пожарная кнопка

            part.State.UPSpower = state.UPSpower;
            part.State.UPSAccProblem = state.UPSAccProblem;

            part.State.MedicalBtn = state.MedicalBtn;
            part.State.Flooding = state.Flooding;
            part.State.Gasing = state.Gasing;
            part.State.TemperatureAlert = state.TemperatureAlert;

            part.State.Locked = state.lockArmed & 0xf;                 //Заблокированные типы постановки
            part.State.LockedObj = state.objRef & 0b00000011;           //Заблокированный тип без объектовых зон (2013)  

            #region Tooltips
            // Example: a low nibble of 0b0101 is neither all set nor zero, so the tooltip lists
            // types " 1 " and " 3 " after its prefix.
            if ((state.lockArmed & 0xf) == 0xf) 
            {
                part.State.LockedTooltip = "Раздел полностью заблокирован";
            }
            else
            {
                if ((state.lockArmed & 0xf) == 0)
                {
                    part.State.LockedTooltip = "Раздел НЕ заблокирован";
                }
                else
                {
                    part.State.LockedTooltip = "Заблокированы типы постановки: ";
                    if (Convert.ToBoolean(state.lockArmed & 1)) part.State.LockedTooltip += " 1 ";
                    if (Convert.ToBoolean((state.lockArmed >> 1) & 1)) part.State.LockedTooltip += " 2 ";
                    if (Convert.ToBoolean((state.lockArmed >> 2) & 1)) part.State.LockedTooltip += " 3 ";
                    if (Convert.ToBoolean((state.lockArmed >> 3) & 1)) part.State.LockedTooltip += " 4 ";
                }
            }
            #endregion

            int? TitleInd;
            int titl;
            // Example: a TitleInd of "3" becomes index 2; an empty or non-numeric title gives
            // null, and the method returns before building the grid.
            if (!Int32.TryParse(part.TitleInd, out titl)) TitleInd = null; else TitleInd = titl - 1;

            if (!TitleInd.HasValue) return;

            ItemObservableCollection<PartStateGridItem> NewItems = new ItemObservableCollection<PartStateGridItem>();
            foreach (var Item in ZoneCollection)
            {
                // Only active zones of this partition appear. The row number and every per-zone
                // flag come from the zone's index within the partition, and that index is what the
                // state object is queried with.
                if ((Item.Active) && (Item.ZonePartIndex == TitleInd))
                {
                    NewItems.Add(new PartStateGridItem
                    {
                        Title = (Item.ZoneIndexInPart + 1).ToString(),
                        Alert = state.AlertededZone(Item.ZoneIndexInPart),
                        Except = state.ExceptedZone(Item.ZoneIndexInPart),
                        ShadowStat = state.OpenedZone(Item.ZoneIndexInPart),
                        IsBroken = state.FailuredZone(Item.ZoneIndexInPart),
                        SensorBatteryLow = state.LowBatteryZone(Item.ZoneIndexInPart)
                    });
                }
            }

            // Follows the same replace-on-change rule as the zone loop grid: a count change or any
            // differing field swaps in the new collection, otherwise the existing one stays bound.
            if (part.State.GridStateItems.Count != NewItems.Count)
            {
                    part.State.GridStateItems.Clear();
                    part.State.GridStateItems = NewItems;
            } else
            for (int i = 0; i < NewItems.Count; i++)
            {
                if ((part.State.GridStateItems[i].Title != NewItems[i].Title) ||
                    (part.State.GridStateItems[i].Alert != NewItems[i].Alert) ||
                    (part.State.GridStateItems[i].ShadowStat != NewItems[i].ShadowStat) ||
                    (part.State.GridStateItems[i].IsBroken != NewItems[i].IsBroken) ||
                    (part.State.GridStateItems[i].Except != NewItems[i].Except) ||
                    (part.State.GridStateItems[i].SensorBatteryLow != NewItems[i].SensorBatteryLow)
                    )
                {
                    part.State.GridStateItems.Clear();
                    part.State.GridStateItems = NewItems;
                    break;
                }               
            }
            
        }

        /// <summary>
        /// Fills a loop's state panel. Resistance is always updated, while the rest depends on the
        /// loop type in bits 0-2 of packType. Guard and technological loops share one status enum
        /// and pick a single or double view from bits 3-6. Fire loops get seven yes/no flags from
        /// bits 0-6 of pack.
        /// </summary>
        public static void LoopState(LoopState state, ShItem sh)
        {
            sh.State.Resistance = state.LoopCurrResist.ToString();


            LoopType packType = (LoopType)(state.packType & 0b111);
            switch (packType)
            {
                case LoopType.LoopGuard:
                case LoopType.LoopTechno:

                    // Only the double variant reads pack, through GuardDoublLoopStat. For any
                    // other pack value, the workspace and FactState stay as they were.
                    LoopPreTypeDoubl pack = (LoopPreTypeDoubl)((state.packType >> 3) & 0b1111);
                    sh.State.State = Service.EnumHelper.Description((GuardLoopStat)state.Stat);


                    switch (pack)
                    {
                        case LoopPreTypeDoubl.LoopGuardSingl:
                            {
                                if (!(sh.State.ShStateWorkspace is View.ShStateSingleControl)) sh.State.ShStateWorkspace = new View.ShStateSingleControl();
                            }
                            break;
                        case LoopPreTypeDoubl.LoopGuardDoubl:
                            {
                                if (!(sh.State.ShStateWorkspace is View.ShStateDoubleControl)) sh.State.ShStateWorkspace = new View.ShStateDoubleControl();
                                sh.State.FactState = Service.EnumHelper.Description((GuardDoublLoopStat)state.pack);
                            }
                            break;
                    }

                    break;
                case LoopType.LoopFire:
                    {
                        if (!(sh.State.ShStateWorkspace is View.ShStateFireControl)) sh.State.ShStateWorkspace = new Fiber.View.ShStateFireControl();
                        sh.State.State = Service.EnumHelper.Description((FireLoopStat)state.Stat);
                        // Example: pack = 0b0100001 passes 1 for Fire and Smoke (bits 0 and 5) and
                        // 0 for the other five flags.
                        sh.State.Fire = Service.Aux.GetYesNo(state.pack & 0b00000001);
                        sh.State.CurrentAlarm = Service.Aux.GetYesNo((state.pack >> 1) & 1);
                        sh.State.RepeatAlarm = Service.Aux.GetYesNo((state.pack >> 2) & 1);
                        sh.State.Attention = Service.Aux.GetYesNo((state.pack >> 3) & 1);
                        sh.State.Defect = Service.Aux.GetYesNo((state.pack >> 4) & 1);
                        sh.State.Smoke = Service.Aux.GetYesNo((state.pack >> 5) & 1);
                        sh.State.Heat = Service.Aux.GetYesNo((state.pack >> 6) & 1);
                    }
                    break;
            }
        }

        /// <summary>
        /// Copies a wireless sensor's decoded state onto its panel and decides which fields the
        /// panel shows. The battery level is visible only when ManufactInd equals the AstraM type.
        /// The sound, light and recognition rows are collapsed when sensSystem is 1.
        /// </summary>
        public static void LadogaSensState(WrlsSensStateLadoga state, WrlsSensItem wrlsSens, int ManufactInd)
        {
            if (!(wrlsSens.State.WrlsStateWorkspace is Fiber.View.WrlsAstraMStateControl)) wrlsSens.State.WrlsStateWorkspace = new Fiber.View.WrlsAstraMStateControl();
            
            wrlsSens.State.Category = state.sensCategory;
            wrlsSens.State.NumChannels = state.channNmb;
            wrlsSens.State.SensLevel = state.levelByte;
            wrlsSens.State.NoiseLevel = state.noiseByte.ToString();
            // The top bit of rest_battery is masked off, so the displayed value lies in 0-127.
            wrlsSens.State.BatLevel = (state.rest_battery & 127).ToString();

            wrlsSens.State.BatLevelIsVisible = (ManufactInd == (int)WirelessType.AstraM);

            wrlsSens.State.Loss = state.Loss;
            wrlsSens.State.MainPower = state.MainPower;
            wrlsSens.State.BackupPower = state.BackupPower;
            wrlsSens.State.Tamper = state.Tamper;
            wrlsSens.State.Fail = state.Fail;
            wrlsSens.State.Armed = state.Armed;
            wrlsSens.State.ArmedBtn = state.ArmButton;
            wrlsSens.State.DisarmBtn = state.DisarmButton;
            wrlsSens.State.PanicBtn = state.PanicButton;
            wrlsSens.State.Test = state.Test;
            wrlsSens.State.Fire = state.Fire;
            wrlsSens.State.Alarm1 = state.Alarm1;
            wrlsSens.State.Alarm2 = state.Alarm2;
            wrlsSens.State.Alarm3 = state.Alarm3;
            wrlsSens.State.Alarm4 = state.Alarm4;
            wrlsSens.State.Recognition = state.Recognition;
            wrlsSens.State.Sound = state.Sound;
            wrlsSens.State.Light = state.Light;

            wrlsSens.State.ShowSoundLightRec = (state.sensSystem == 1) ? Visibility.Collapsed : Visibility.Visible;
            wrlsSens.State.ShowAlarm1 = Visibility.Visible;
            // Hidden, unlike Collapsed, keeps the unused alarm rows' space in the layout. Example:
            // NumChannels 2 shows Alarm1 and Alarm2 and hides Alarm3 and Alarm4.
            wrlsSens.State.ShowAlarm2 = (wrlsSens.State.NumChannels > 1) ? Visibility.Visible : Visibility.Hidden;
            wrlsSens.State.ShowAlarm3 = (wrlsSens.State.NumChannels > 2) ? Visibility.Visible : Visibility.Hidden;
            wrlsSens.State.ShowAlarm4 = (wrlsSens.State.NumChannels > 3) ? Visibility.Visible : Visibility.Hidden;
        }

        /// <summary>
        /// Raw values are tenths of a volt, so 123 becomes "12.3 В", written with the decimal
        /// separator of the current culture.
        /// </summary>
        static string GetVolt(ushort v)
        {
            return ((float)(((float)v) / 10)).ToString("F1") + " В";
        }

        public static void ModTechItself(ModTechItself tech, ModItem mod)
        {
            // Unlike the other panel methods, this creates a new control on every call, replacing
            // any control already shown.
            mod.Tech.ModTechWorkspace = new View.ModTechControl();

            // Charge current is shown as the raw integer followed by the milliamp unit.
            mod.Tech.ChargeCurrent = tech.curr_charg.ToString() + " мА";
            mod.Tech.U5Pult = GetVolt(tech.volt_5ps24).ToString();
            mod.Tech.U12Bat = GetVolt(tech.volt_12bat).ToString();
            mod.Tech.U220 = GetVolt(tech.volt_220).ToString();
            
            mod.Tech.U5Internal = GetVolt(tech.volt_5);
            mod.Tech.U12Device = GetVolt(tech.volt_12);
            mod.Tech.UExternal = GetVolt(tech.volt_ext_supply);
            
            mod.Tech.U24Out = GetVolt(tech.volt_24_out);
            mod.Tech.U12Fire = GetVolt(tech.volt_12_f);
            mod.Tech.UForLoad = GetVolt(tech.volt_12_ext_out);

                mod.Tech.UGsm = GetVolt(tech.volt_gsm_modul);
                mod.Tech.U3 = GetVolt(tech.volt_3_3_intern);
            
            
        }

        /// <summary>
        /// Rebuilds a module's technical parameter list from a raw buffer. Byte 1 is the record
        /// count, and the records follow from offset 2, three bytes each, so the buffer must hold
        /// at least 2 + 3 × count bytes. The list is replaced only when the count or any record's
        /// type or value changed, and the list control's selected row is carried over.
        /// </summary>
        public static void ModulTechnoInfo(byte[] data, ModItem mod)
        {
            if (!(mod.ModulTehWorkspace is View.ConfiguratorControls.ModulTehWorkspaceControl)) mod.ModulTehWorkspace = new View.ConfiguratorControls.ModulTehWorkspaceControl();

            Byte manufactCode = data[0];
            Byte recordsNumber = data[1];

            ObservableCollection<CTechnoParamRecord> NewItems = new ObservableCollection<CTechnoParamRecord>();
            for (int i = 0; i < recordsNumber; i++)
            {
                // Record i starts at offset i * 3 + 2; for example, record 1 uses bytes 5, 6 and
                // 7.
                NewItems.Add(Service.Serializer.FromRaw<CTechnoParamRecord>(data.Skip(i * 3 + 2).Take(3).ToArray()));
            }

            // count serves as a changed flag, set to 1 on a length change or at the first
            // differing record.
            int count = 0;
            if (mod.ModulTechItems.Count != NewItems.Count)
            {
                count++;
            }
            else
            {
                for (int i = 0; i < NewItems.Count; i++)
                {
                    if (mod.ModulTechItems[i].type != NewItems[i].type || mod.ModulTechItems[i].value!=NewItems[i].value)
                    {
                        count = 1;
                        break;
                    }
                    
                }
            }

            if (count > 0)
            {
                // This cast holds because the check at the top of the method guarantees a
                // ModulTehWorkspaceControl in the workspace.
                View.ConfiguratorControls.ModulTehWorkspaceControl cntrl = (View.ConfiguratorControls.ModulTehWorkspaceControl)mod.ModulTehWorkspace;
                // The selection is read before the collection is swapped so that it can be put
                // back afterwards.
                int selInd = cntrl.ModTechParamsCollection.SelectedIndex;
                
                mod.ModulTechItems.Clear();
                mod.ModulTechItems = NewItems;
                // A fresh default view is taken so that the view property follows the new
                // collection rather than the old one.
                mod.ModulTechItemsView = CollectionViewSource.GetDefaultView(mod.ModulTechItems); ;                

                if (cntrl.ModTechParamsCollection.Items.Count > cntrl.ModTechParamsCollection.SelectedIndex)
                {
                    cntrl.ModTechParamsCollection.SelectedIndex = selInd;
                }
            }

        }

        /// <summary>
        /// Updates communicator nmb's panel from a combined GSM and remote-control status block.
        /// The block packs the sender status of CurrentDevice.MaxMS communicators as 34-byte
        /// records. Each of those records in turn packs CurrentDevice.MaxInterfacesMS interface
        /// records of 4 bytes. Only record nmb is decoded, and its interface records become the
        /// grid rows, coloured by their state, connection and interface labels.
        /// </summary>
        public static void MSState(MSStateOP4M state, int nmb, MSItem ms)
        {
            if (!(ms.State.MSStateWorkspace is Fiber.View.MSStateControl)) ms.State.MSStateWorkspace = new Fiber.View.MSStateControl();
            ms.State.Level = state.gsm_modem_stat.signalLevel;
            // The SIM and server indexes arrive 0-based and are shown 1-based, so a simNum of 0
            // reads "SIM1".
            ms.State.Sim = "SIM" + ( state.gsm_modem_stat.simNum + 1 ).ToString();
            ms.State.Status = Service.EnumHelper.Description(state.gsm_modem_stat.gsm_module_stat);
            ms.State.ServIndex = "Текущий сервер: №" + ( state.remote_control_connect_stat.index_control_sv + 1 ).ToString();
            ms.State.StateIF = Service.EnumHelper.Description(state.remote_control_connect_stat.infoConnectStat.intf_stat);

            // messag_sender_stat_pack must hold at least MaxMS × 34 bytes. Block i starts at i ×
            // 34, so nmb 1 reads bytes 34 to 67.
            byte[][] pack = new byte[CurrentDevice.MaxMS][];
            for (int i = 0; i < CurrentDevice.MaxMS; i++) //количество комуникаторов
            {
                pack[i] = new byte[34];
            }

            int j = 0;
            for (int i = 0; i < CurrentDevice.MaxMS; i++)
            {
                Array.Copy(state.messag_sender_stat_pack, j, pack[i], 0, 34);
                j += 34;
            }

            // nmb must be below CurrentDevice.MaxMS, otherwise indexing pack throws.
            MessagSenderStat inf = Service.Serializer.FromRaw<MessagSenderStat>(pack[nmb]);

            ms.State.IndexIF = "Канал коммуникатора в работе: №" + ( inf.index_send_intf + 1 ).ToString();


            // Interface record i starts at i × 4 within infoConnectStatPack, which must hold
            // MaxInterfacesMS × 4 bytes.
            byte[][] packIF = new byte[CurrentDevice.MaxInterfacesMS][];
            for (int i = 0; i < CurrentDevice.MaxInterfacesMS; i++) //количество интерфейсов
            {
                packIF[i] = new byte[4];
            }

            j = 0;
            for (int i = 0; i < CurrentDevice.MaxInterfacesMS; i++)
            {
                Array.Copy(inf.infoConnectStatPack, j, packIF[i], 0, 4);
                j += 4;
            }

            ObservableCollection<MSStateGridItem> NewItems = new ObservableCollection<MSStateGridItem>();
            for (int i = 0; i < CurrentDevice.MaxInterfacesMS; i++)
            {
                InfoConnectStat inf1 = Service.Serializer.FromRaw<InfoConnectStat>(packIF[i]);
                MSStateGridItem item = new MSStateGridItem
                {
                    Title = (i + 1).ToString(),
                    StateIF = Service.EnumHelper.Description(inf1.intf_stat),
                    TypeConnect = Service.EnumHelper.Description(inf1.connect_typ),
                    TypeIF = Service.EnumHelper.Description(inf1.intf_type)
                };
                // The colour depends on the description text of the state, so only these exact
                // labels are matched; any other label is shown in silver.
                switch (item.StateIF)
                {
                    case "Готов":
                    case "Отправка данных":
                        item.TextColor = Brushes.DarkGreen;
                        break;
                    case "Соединение с сервером...":
                    case "Подключен к сети":
                        item.TextColor = Brushes.Teal;
                        break;
                    case "Соединение закрыто":
                        item.TextColor = Brushes.DarkViolet;
                        break;
                    default:
                        item.TextColor = Brushes.Silver;
                        break;
                }

                switch (item.TypeConnect)
                {
                    case "Нет":
                        item.ConnTextColor = Brushes.Silver;
                        break;
                    default:
                        item.ConnTextColor = Brushes.Black;
                        break;
                }

                // The channel and number brushes turn silver together when the interface type
                // reads as switched off.
                switch (item.TypeIF)
                {
                    case "Отключен":
                        item.ChanTextColor = Brushes.Silver;
                        item.NumTextColor = Brushes.Silver;
                        break;
                    default:
                        item.ChanTextColor = Brushes.Black;
                        item.NumTextColor = Brushes.Black;
                        break;
                }

                NewItems.Add(item);
            }

            if (ms.State.IFItems.Count != NewItems.Count)
            {
                    ms.State.IFItems.Clear();
                    ms.State.IFItems = NewItems;
            } else
            for (int i = 0; i < NewItems.Count; i++)
            {
                // ConnTextColor and the two channel brushes are not compared here. They are
                // derived from TypeConnect and TypeIF, which are compared, so a change in them
                // still triggers the swap.
                if ((ms.State.IFItems[i].Title != NewItems[i].Title) ||
                    (ms.State.IFItems[i].StateIF != NewItems[i].StateIF) ||
                    (ms.State.IFItems[i].TextColor != NewItems[i].TextColor) ||
                    (ms.State.IFItems[i].TypeConnect != NewItems[i].TypeConnect) ||
                    (ms.State.IFItems[i].TypeIF != NewItems[i].TypeIF))
                {
                    ms.State.IFItems.Clear();
                    ms.State.IFItems = NewItems;
                    break;
                }
            }
        }
    }
}
