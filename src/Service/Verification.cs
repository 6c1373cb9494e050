/*
 * Checks a device configuration held in observable collections of modules, loops, outputs, zones,
 * partitions, users and pults, and reports each rule it breaks. Every Check method builds a fresh
 * VerificatonArg with result true and an empty message list. It sets result to false and appends
 * one Russian message for each problem it finds. The Busy helpers return " Уже используется!" or
 * an empty string, and CheckOut and CheckUser treat a length above 1 as busy. The Is…Busy helpers
 * return counts instead. ConfigIsSimple only reports the settings that ConfigSimplification
 * rewrites in place.
 */
using Fiber.Model;
using Fiber.ViewModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows; // элементы WPF
using System.Windows.Controls; // стандартные контролы
using System.Windows.Data; // привязка данных
using System.Windows.Documents; // поддержка документов
using System.Windows.Input; // поддержка ввода
using System.Windows.Media; // анимация, текст
using Fiber.View;
using System.ComponentModel;
using ToastNotifications;
using Microsoft.Win32;  //для работы с реестром
using System.Deployment.Application;
using System.Xml.Serialization;
using System.Windows.Threading;
using System.Data;
using System.Timers;
using System.Management;
using System.Windows.Media.Effects;
using System.Runtime.InteropServices;



namespace Fiber.Service
{    
    /// <summary>
    /// Holds no fields, so each instance is interchangeable; CheckOut and CheckUser create new
    /// instances just to call BusyOut and BusySens.
    /// </summary>
    public class Verification
    {
   
        /// <summary>
        /// Checks that each active module has the loop and output counts its type requires.
        /// Inactive modules are never checked, and an empty collection yields a passing result.
        /// </summary>
        public VerificatonArg CheckMod(ItemObservableCollection<ModItem> ModCollection)
        {
            // The result starts as passing, so it turns false only when at least one message is
            // appended.
            VerificatonArg verificatonArg = new VerificatonArg {result=true, messages=new List<string>()};            
            foreach (ModItem item in ModCollection)
            {
                if (!item.Active) { continue; }
                string modText = EnumHelper.Description((ModuleType)item.ModTypeInd); 
                bool flag = true;
                // Only the two module types named below are checked; flag stays true for every
                // other type, so those modules always pass.
                switch ((ModuleType)item.ModTypeInd)
                {
                    case ModuleType.OP4:
                        // The non-short-circuit | evaluates both comparisons; a mismatch in either
                        // count fails the module. For example, 4 loops with 5 outputs fails, while
                        // 4 loops with 6 outputs passes.
                        if (item.DevNmbLoop != 4 | item.DevNmbOutput != 6) { flag = false; }                      
                        break;
                    case ModuleType.OP16L:
                        if (item.DevNmbLoop != 16 | item.DevNmbOutput != 5) { flag = false; }
                        break;
                }
                if (!flag)
                {
                    verificatonArg.result = false;
                    // One message is added for each failing module, so several bad modules give
                    // several messages.
                    verificatonArg.messages.Add("Неправильные параметры модуля " + item.TitleInd + " (" + modText + ")");                   
                }
              
            }
            return verificatonArg;
        }

        /// <summary>
        /// Checks whether the selected wireless system can coexist with active expansion modules
        /// and active pults.
        /// </summary>
        public VerificatonArg CheckWrls(Wrls wireless, ItemObservableCollection<ModItem> ModCollection, ItemObservableCollection<PultItem> PultCollection)
        {
            VerificatonArg verificatonArg = new VerificatonArg { result = true, messages = new List<string>() };
            // On the OP4GsmV2 device the whole check is skipped and a passing result is returned,
            // whatever the collections contain.
            if (CurrentDevice.CurDev == DeviceType.OP4GsmV2) { return verificatonArg; }
            // Only one wireless type is restricted here; for any other ManufactInd the module loop
            // is skipped and the pult loop below adds nothing.
            if (wireless.ManufactInd == (int)ModelRaw.WirelessType.LadogaRK)
            {
                foreach (ModItem item in ModCollection)
                {
                    if (!item.Active) { continue; }
                    // The module with ID 1 and modules whose DevGateway is not 8 are exempt, so
                    // only other active modules with gateway 8 fail.
                    if (item.ID == 1) { continue; }
                    if (item.DevGateway != 8) { continue; }
                    verificatonArg.result = false;
                    // The same text is added once for each conflicting module, so three such
                    // modules produce three identical messages.
                    verificatonArg.messages.Add("Текущая беспроводная система и модули расширения не могут работать вместе");                      
                }
            }
            // The wireless type is tested inside the loop, so with the restricted type each active
            // pult adds its own identical message.
            foreach (PultItem item in PultCollection)
            {
                if (!item.Active) { continue; }              
                if (wireless.ManufactInd == (int)ModelRaw.WirelessType.LadogaRK)
                {
                    verificatonArg.result = false;
                    verificatonArg.messages.Add("Текущая беспроводная система и Пульты не могут работать вместе");
                }
            }
            return verificatonArg;            
        }

        /// <summary>
        /// Checks each active wired loop against its owning module and its re-arm delay.
        /// </summary>
        public VerificatonArg CheckSh(ItemObservableCollection<ShItem> ShCollection, ItemObservableCollection<ModItem> ModCollection)
        {
            VerificatonArg verificatonArg = new VerificatonArg { result = true, messages = new List<string>() };
            foreach (ShItem item in ShCollection)
            {
                if (!item.Active){ continue;}
                // определяем к какому модулю относится ШС
                int mod = (int.Parse(item.TitleInd) - 1) / Const.MaxLoopInMod;
                // The owning module index comes from the 1-based loop number: loops 1 to
                // Const.MaxLoopInMod map to module 0, the next block to module 1, and so on.
                // TitleInd must parse as an integer, or int.Parse throws. The index must also
                // exist in ModCollection.
                if (!ModCollection[mod].Active)
                {
                    string modText = EnumHelper.Description((ModuleType)ModCollection[mod].ModTypeInd);
                    verificatonArg.result = false;
                    verificatonArg.messages.Add("Активный проводной шлейф " + item.TitleInd + " ссылается на неактивный модуль " + (mod + 1) +" (" + modText + ")");
                }
                // The delay rule applies only to loops with ReGet set.
                if (item.ReGet)
                {
                    int num4;
                    // If TimeFireA is not a whole number the delay comparison is skipped and no
                    // message is added.
                    if (Int32.TryParse(item.TimeFireA, out num4))
                    {
                     // A ReGetDelay of 0 is exempt. Otherwise it must exceed the trigger delay:
                     // with TimeFireA "10", a ReGetDelay of 10 fails and 11 passes.
                     if ((item.ReGetDelay != 0) && (item.ReGetDelay <= num4 )){
                            verificatonArg.result = false;
                            verificatonArg.messages.Add("В проводном шлейфе " + item.TitleInd + " значение задержки перевзятия не должно быть меньше задержки сработки");                 
                        }
                    }
                }
            }
            return verificatonArg;
        }


        /// <summary>
        /// Reports whether key is the sensor title of at least two active users. Each title's first
        /// user is recorded in the dictionary, and a later user with a title already recorded that
        /// equals key marks it busy.
        /// </summary>
        public string BusySens(string key, ItemObservableCollection<UserItem> Users)
        {
            string retVal = "";
            // An empty key, as judged by IsNullOrEmpty, is never reported busy.
            if (key.IsNullOrEmpty())
            {
                return retVal;
            }
            // Any key containing "Нет" is treated as not busy without scanning the users.
            if (key.Contains("Нет")) { return retVal; }
            Dictionary<string, UserItem> dictionaryNod = new Dictionary<string, UserItem>();
            foreach (UserItem item in Users)
            {
                if (!item.Active) { continue; }
                string sens = item.SensIndItem.TitleInd;
                // Example: active users with sensor titles "5", "7", "5" and key "5". The first
                // stores "5", the second stores "7", and the third finds "5" already stored and
                // equal to key, so the method returns busy. A single user with "5" leaves it free.
                if (dictionaryNod.ContainsKey(sens))
                {
                    if (sens == key)
                    {
                        retVal = " Уже используется!";
                        break;
                    }
                }
                else dictionaryNod[sens] = item;
             }

             return retVal;
        }
        /// <summary>
        /// Reports whether key names an output slot that at least two active outputs of the same
        /// type occupy. It uses the same first-seen dictionary scheme as BusySens.
        /// </summary>
        public string BusyOut(string key, ItemObservableCollection<OutItem> OutCollection)
        {
            string retVal = "";
            // Key must not be null, since Contains is called on it directly; keys containing "Нет"
            // are never busy.
            if (key.Contains("Нет")) { return retVal; }
            Dictionary<string, OutItem> dictionaryNodLocal = new Dictionary<string, OutItem>();
            Dictionary<string, OutItem> dictionaryNodWrls = new Dictionary<string, OutItem>();
            foreach (OutItem item in OutCollection)
            {
                if (!item.Active) { continue; }
               switch ((OutType)item.TypeOut)
                  {
                   case OutType.Local:
                        // Builds the same key format that CheckOut passes in: a type prefix, then
                        // LocationFirstItem, then LocationSecondIndex. For example,
                        // LocationFirstItem "2" and LocationSecondIndex 3 give "local23".
                        string localzone = "local" + item.LocationFirstItem + item.LocationSecondIndex.ToString();
                        if (dictionaryNodLocal.ContainsKey(localzone))
                        {
                            if (localzone == key)
                            {
                                retVal = " Уже используется!";
                                // This break leaves only the switch, so the scan goes on over the
                                // remaining outputs; retVal is never reset, so the busy result
                                // stands.
                                break;
                            }
                        }
                        else dictionaryNodLocal[localzone] = item;
                        break;
                    case OutType.Wireless:
                        string wrlszone = "wrls" + item.LocationFirstItem + item.LocationSecondIndex.ToString();
                        if (dictionaryNodWrls.ContainsKey(wrlszone))
                        {
                            if (wrlszone == key)
                            {
                                retVal = " Уже используется!";
                                break;
                            }
                        }
                        else dictionaryNodWrls[wrlszone] = item;
                        break;
                    // Outputs of any other type are never counted.
                    default:
                        break;

               }
            }
            return retVal;
        }




        /// <summary>
        /// Counts the active loops, inside active zones, whose KeyString equals key. The count
        /// includes the loop being edited if it is active, so a caller reading it must allow for
        /// that one.
        /// </summary>
        public int IsVirtualSensorBusy(string key, ItemObservableCollection<ZoneItem> ZoneCollection)
        {
            int result = 0;
            foreach (ZoneItem zoneItem in ZoneCollection)
            {
                if (!zoneItem.Active) { continue; }
                foreach (ZoneLoopItem zoneLoopItem in zoneItem.ZoneLoopCollection)
                {
                    if (!zoneLoopItem.Active) { continue; }                    
                   if (zoneLoopItem.KeyString == key ) { result = result + 1; }
                }
            }
            return result;
        }

        /// <summary>
        /// Counts active users other than currentUser whose KTSid, turned into a string, equals
        /// key. A result of 0 means no other active user holds that value.
        /// </summary>
        public int IsAlertButBusy(string key, UserItem currentUser, ItemObservableCollection<UserItem> userCollection)
        {
            int result = 0;
            foreach (UserItem userItem in userCollection)
            {
                if (!userItem.Active)
                {
                    continue;
                }
                // currentUser is compared with ==, which lets the user being edited be left out so
                // that it does not count against itself.
                if (userItem == currentUser) { continue; }
                if (userItem.KTSid.ToString() == key) result = result + 1;
            }
            return result;
        }


        /// <summary>
        /// Reports whether key is used by at least two loops of the same type across active zones,
        /// using the first-seen dictionary scheme of BusySens.
        /// </summary>
        public string BusyShInZone(string key, ItemObservableCollection<ZoneItem> ZoneCollection)
        {
            string retVal = "";          

            //сохраняем все  исользующиеся проводные шлейфы в Zone каждого раздела
            // для оптимизации
            Dictionary<string, ZoneItem> dictionaryNodLocal = new Dictionary<string, ZoneItem>();
            Dictionary<string, ZoneItem> dictionaryNodWrls = new Dictionary<string, ZoneItem>();
            
  
            foreach (ZoneItem item in ZoneCollection)
            {
                if (!item.Active) { continue; }
                // Unlike CheckZone, this does not skip inactive loops; only the zone's Active flag
                // filters what is counted.
                foreach (ZoneLoopItem zoneLoopItem in item.ZoneLoopCollection)
                {
                    // ZoneTypeLoopItem holds display text, which is mapped back to a TypeLoop
                    // value; loops of any other type are ignored.
                    switch (EnumHelper.GetItemFromDescription<TypeLoop>(zoneLoopItem.ZoneTypeLoopItem))
                    {
                        case TypeLoop.Local:
                            string numLocalZone = zoneLoopItem.KeyString;
                            if (dictionaryNodLocal.ContainsKey(numLocalZone))
                            {
                                if (numLocalZone == key)
                                {
                                    retVal = " Уже используется!";
                                    // As in BusyOut, this break exits only the switch; the outer
                                    // loops continue, but retVal stays set.
                                    break;
                                }
                            }
                            else dictionaryNodLocal[numLocalZone] = item;
                         break;
                        case TypeLoop.Wireless:
                            string numWirelessZone = zoneLoopItem.KeyString;
                            if (dictionaryNodWrls.ContainsKey(numWirelessZone))
                            {
                                if (numWirelessZone == key)
                                {
                                    retVal = " Уже используется!";
                                    break;
                                }
                            }
                            else dictionaryNodWrls[numWirelessZone] = item;
                            break;
                        default:
                            break;
                    }

                }
            }
            return retVal;
        }



        /// <summary>
        /// Checks zones in four steps: zones in inactive partitions, loops shared by two zones,
        /// wired loops against ShCollection, and wireless loops against WrlsSensCollection.
        /// ZonePartIndex and ZoneIndexInPart are 0-based and shown 1-based in messages.
        /// </summary>
        public VerificatonArg CheckZone(ItemObservableCollection<ZoneItem> ZoneCollection, ItemObservableCollection<ShItem> ShCollection, 
            ItemObservableCollection<WrlsSensItem> WrlsSensCollection, ItemObservableCollection<PartItem> PartCollection)
        {
            VerificatonArg verificatonArg = new VerificatonArg { result = true, messages = new List<string>() };           

            // ZonePartIndex must be a valid index into PartCollection.
            foreach (ZoneItem item in ZoneCollection)
            {
                if (!item.Active) { continue; }
                if (!PartCollection[item.ZonePartIndex].Active)
                {
                    verificatonArg.result = false;
                    verificatonArg.messages.Add("Есть активные Зоны в неактивном разделе " + PartCollection[item.ZonePartIndex].TitleInd);
                    // The loop stops at the first offending zone, so at most one message of this
                    // kind is added even if several zones are affected.
                    break;                    
                }
            }


            //сохраняем все  исользующиеся проводные шлейфы в Zone каждого раздела
            // для оптимизации
            Dictionary<string, ZoneItem> dictionaryNodLocal = new Dictionary<string, ZoneItem>();
            Dictionary<string, ZoneItem> dictionaryNodWrls = new Dictionary<string, ZoneItem>();
            // The dictionaries map each loop key to the first zone that used it, so a later
            // duplicate can name both places. Wired and wireless keys are tracked apart, so one
            // key string may appear once in each without conflict.
            foreach (ZoneItem item in ZoneCollection)
            {
                if (!item.Active) { continue; }
                foreach (ZoneLoopItem zoneLoopItem in item.ZoneLoopCollection)
                {
                    if (!zoneLoopItem.Active) { continue; }
                    string keyString= zoneLoopItem.KeyString;
                    switch (EnumHelper.GetItemFromDescription<TypeLoop>(zoneLoopItem.ZoneTypeLoopItem))
                    {
                        case TypeLoop.Local:
                            // Only the second and later users of a key are reported; the first
                            // zone that claimed it gets no message.
                            if (dictionaryNodLocal.ContainsKey( keyString) )
                            {
                                verificatonArg.result = false;
                                verificatonArg.messages.Add("раздел " +(item.ZonePartIndex + 1) + ", зона " + (item.ZoneIndexInPart + 1) + ", прикрепленный вход " +
                                    zoneLoopItem.TitleInd +", проводной шлейф " + zoneLoopItem.ZoneNumLoopItem +", уже используется в разделе " +
                                    (dictionaryNodLocal[keyString].ZonePartIndex + 1) + ", зона " + (dictionaryNodLocal[keyString].ZoneIndexInPart + 1));
                            }
                            else
                            {
                                dictionaryNodLocal[keyString] = item;
                            }

                            //пробегаемся по шлейфам и  проеряем валиден ли прикрепленый шлейф у зоны
                            bool isShFounded0 = false;
                            // The attached wired loop is matched by comparing LoopNum as text with
                            // each loop's TitleInd. Every loop is scanned, so more than one
                            // matching title would produce more than one message.
                            foreach (ShItem shItem in ShCollection)
                            {
                                if (zoneLoopItem.LoopNum.ToString().Equals(shItem.TitleInd))
                                {
                                    isShFounded0 = true;
                                    if (!shItem.Active)
                                    {
                                        verificatonArg.result = false;
                                        verificatonArg.messages.Add("Неактивен прикрепленный проводной шлейф " + zoneLoopItem.TitleInd + " в разделе " +  (item.ZonePartIndex+1) +", зона " + (item.ZoneIndexInPart+1) );
                                    }
                                    else
                                    {
                                        // An active loop must have the same numeric type as the
                                        // zone; for example, ShTypeInd 2 on a zone with
                                        // ZoneTypeInd 3 fails.
                                        if (shItem.ShTypeInd != item.ZoneTypeInd)
                                        {
                                            verificatonArg.result = false;
                                            verificatonArg.messages.Add("Тип входа (" +EnumHelper.Description((LoopType)shItem.ShTypeInd) + 
                                                ") не соответствует типу зоны (" + EnumHelper.Description((ZoneType)item.ZoneTypeInd)  + "). раздел " 
                                                + (item.ZonePartIndex + 1) + ", зона " + (item.ZoneIndexInPart + 1) + ", прикреплен вход " + zoneLoopItem.TitleInd + ".");
                                        }
                                    }
                                }
                            }
                            // The break here exits only the switch, the same as the break after
                            // it, so the remaining loops of the zone are still checked.
                            if (!isShFounded0)
                            {
                                verificatonArg.result = false;
                                verificatonArg.messages.Add("Отсутствует прикрепленный проводной шлейф " + zoneLoopItem.TitleInd + ", раздел "
                                        + (item.ZonePartIndex + 1) + ", зона " + (item.ZoneIndexInPart + 1));
                                break;
                            }
                            break;
                        case TypeLoop.Wireless:
                            string keyStringWrls = zoneLoopItem.KeyString;                            
                            if (dictionaryNodWrls.ContainsKey(keyStringWrls))
                            {
                                verificatonArg.result = false;
                                verificatonArg.messages.Add("Беспроводной датчик " + zoneLoopItem.ZoneNumLoopItem +"в разделе " +
                                    (item.ZonePartIndex + 1) + ", зона " + (item.ZoneIndexInPart + 1) + " уже используется в разделе " +
                                    (dictionaryNodWrls[keyStringWrls].ZonePartIndex + 1) + ", зона " + (dictionaryNodWrls[keyStringWrls].ZoneIndexInPart + 1));
                            }
                            else
                            {
                                dictionaryNodWrls[keyStringWrls] = item;
                            }

                            bool isShFounded = false;
                            // Wireless sensors are matched by display name, and multi-channel
                            // sensors expose one name per channel.
                            foreach (WrlsSensItem wrlsSensItem in WrlsSensCollection)
                            {
                                string wrlzone;
                                
                                // A sensor with NumChanals 0 produces no names and can never
                                // match.
                                for (int i = 0; i < wrlsSensItem.NumChanals; i++)
                                {
                                    char letter = 'A';
                                    // The channel letter is counted up from 'A': with NumChanals 3
                                    // the names are "Title, канал A", "Title, канал B" and "Title,
                                    // канал C". A single-channel sensor uses its bare TitleInd.
                                    letter += (char)i;
                                    
                                    if (wrlsSensItem.NumChanals > 1)
                                    { wrlzone = wrlsSensItem.TitleInd + ", канал " + letter.ToString(); }
                                    else wrlzone = wrlsSensItem.TitleInd; 

                                    // isShFounded is not reset between sensors, so a match on any
                                    // sensor or channel counts as found.
                                    if (zoneLoopItem.ZoneNumLoopItem.Equals(wrlzone))
                                    {
                                        isShFounded = true;
                                        if (!wrlsSensItem.Active)
                                        {
                                            verificatonArg.result = false;
                                            verificatonArg.messages.Add("Неактивен прикрепленный беспроводной шлейф " + zoneLoopItem.TitleInd + ", раздел "
                                                + (item.ZonePartIndex + 1) + ", зона " + (item.ZoneIndexInPart + 1));
                                        }
                                    }

                                }
                            }
                            // As with wired loops, this break leaves only the switch.
                            if (!isShFounded)
                            {
                                verificatonArg.result = false;
                                verificatonArg.messages.Add("Отсутствует прикрепленный беспроводной датчик " + zoneLoopItem.TitleInd + ", раздел "
                                        + (item.ZonePartIndex + 1) + ", зона " + (item.ZoneIndexInPart + 1));
                                break;
                            }
                            break;
                        default:
                            break;
                    }
                    
                }
            }
            return verificatonArg;
        }


        /// <summary>
        /// Checks each active output for an inactive partition, a missing location and an occupied
        /// slot. It then groups outputs by their partition and index text to find repeated indices.
        /// </summary>
        public VerificatonArg CheckOut(ItemObservableCollection<OutItem> OutCollection, ItemObservableCollection<PartItem> PartCollection)
        {
            VerificatonArg verificatonArg = new VerificatonArg { result = true, messages = new List<string>() };


            // Maps each checked output to a "part_index" text built from 1-based numbers. For
            // example, OutPartIndex 0 with OutIndexInPart 2 gives "1_3". The same OutItem instance
            // appearing twice would make Add throw.
            Dictionary<OutItem, String> b = new Dictionary<OutItem, String>();
            foreach (OutItem item in OutCollection)
            {
                if (!item.Active) { continue; }
                if (!PartCollection[item.OutPartIndex].Active)
                {
                    verificatonArg.result = false;
                    verificatonArg.messages.Add("Есть активные Выходы в неактивном разделе " + PartCollection[item.OutPartIndex].TitleInd);
                    // This break leaves the whole foreach, so outputs after the first one in an
                    // inactive partition are neither checked nor added to b.
                    break;
                }
                //проверяе точно ли инициализированны выходы на модулях
                if (item.TypeOut == (uint)OutType.Local)
                {
                    // ContainsItemWithTitle is asked about the output's own LocationFirstItem;
                    // when it reports no such entry, the output is treated as pointing at an
                    // inactive module.
                    if( !item.ContainsItemWithTitle(item.LocationFirstItem))
                    {
                        verificatonArg.result = false;
                        verificatonArg.messages.Add("Активный Выход " + (item.OutIndexInPart + 1)+ " в разделе " + (item.OutPartIndex + 1)
                            + " ссылается на неактивный модуль " + item.LocationFirstItem);
                    }
                    // BusyOut scans the whole collection, so when two outputs share a slot, each
                    // of them gets its own message.
                    string busyOut = new Verification().BusyOut("local" + item.LocationFirstItem + item.LocationSecondIndex.ToString(), OutCollection);
                    if (busyOut.Length > 1) {
                                    verificatonArg.result = false;
                                    verificatonArg.messages.Add("Выход " + (item.OutIndexInPart + 1) + " в разделе " + (item.OutPartIndex + 1) + " уже используется");
                    }
                }
                if (item.TypeOut == (uint)OutType.Wireless)
                {
                    if (!item.ContainsItemWithTitle(item.LocationFirstItem))
                    {
                        verificatonArg.result = false;
                        verificatonArg.messages.Add("Активный Выход " + (item.OutIndexInPart + 1) + " в разделе " + (item.OutPartIndex + 1)
                            + " ссылается на неактивный датчик " + item.LocationFirstItem);
                    }
                    string busyOut = new Verification().BusyOut("wrls" + item.LocationFirstItem + item.LocationSecondIndex.ToString(), OutCollection);
                    if (busyOut.Length > 1) {
                                    verificatonArg.result = false;
                                    verificatonArg.messages.Add("Выход " + (item.OutIndexInPart + 1) + " в разделе " + (item.OutPartIndex + 1) + " уже используется");
                    }
                }


                // Only outputs that reached this point take part in the duplicate-index check
                // below.
                b.Add(item, (item.OutPartIndex + 1).ToString() + "_" + (item.OutIndexInPart + 1).ToString());
            }

            // Grouping by the "part_index" text leaves only groups of two or more outputs with the
            // same partition and index.
            var dups = b.ToLookup(x => x.Value, x => x.Key)
                        .Where(x => x.Count() > 1);
            foreach (var d in dups)
            {
                List<int> outParts= new List<int>();
                foreach (OutItem o in d)
                {
                            // Each partition number is listed once per group, so a group inside
                            // partition 2 yields the text "2".
                            if (!outParts.Contains(o.OutPartIndex + 1)) outParts.Add(o.OutPartIndex + 1);
                }
                string err = "У Выходов  в разделе " + string.Join<int>(", ", outParts) + " есть одинаковые индекы";
                verificatonArg.result = false;
                verificatonArg.messages.Add(err);
            }
            return verificatonArg;
        }



        /// <summary>
        /// Checks active users for a missing administrator, inactive partitions, shared key fobs
        /// and pult access to inactive partitions.
        /// </summary>
        public VerificatonArg CheckUser(ItemObservableCollection<UserItem> UserCollection, ItemObservableCollection<PartItem> PartCollection)
        {
            VerificatonArg verificatonArg = new VerificatonArg { result = true, messages = new List<string>() };
            // NoAdmin stays true until an active administrator is seen. If it is still true after
            // the loop, no administrator exists and a message is added.
            bool NoAdmin = true;
            // item.Part and each PartTypeOnCollection TitleInd are 1-based partition numbers,
            // hence the "- 1" when indexing PartCollection.
            foreach (UserItem item in UserCollection)
            {
                //проверяем только активных
                if (!item.Active) { continue; }
                //проверяем наличие Администратора
                if (item.LevelKBInd == (int)LevelAccessView.Admin ) NoAdmin = false;
                //проверяем допуск к неактивным разделам
                if (!PartCollection[item.Part - 1].Active)
                {
                    verificatonArg.result = false;
                    verificatonArg.messages.Add("Активный пользователь " + item.TitleInd + " ссылается на неактивный раздел " + item.Part + " (ключи)");                    
                }
                //проверяем наличие датчика и его занятость
                string busySens = new Verification().BusySens(item.SensIndItem.TitleInd, UserCollection);
                // BusySens counts this user too, so busy here means at least one other active user
                // shares the fob; every user in such a pair gets a message.
                if (busySens.Length > 1) {
                                verificatonArg.result = false;
                                verificatonArg.messages.Add("У Пользователя " + item.TitleInd + " Беспроводной Брелок " + item.SensIndItem.ToString() + " уже используется");
                }
                //проверяем допуск к неактивным разделам
                foreach (UserPartTypeOnItem typeOnItem in item.PartTypeOnCollection)
                {
                    if (!typeOnItem.Active) { continue; }
                     // TitleInd must convert to an integer, or Convert.ToInt32 throws. Only active
                     // entries are checked.
                     if (!PartCollection[Convert.ToInt32(typeOnItem.TitleInd)-1].Active)
                    {
                        verificatonArg.result = false;
                        verificatonArg.messages.Add("Активный пользователь " + item.TitleInd + " ссылается на неактивный раздел " + typeOnItem.TitleInd + " (пульты)");
                    }
                }
                
            }
            // An empty collection, or one with no active administrator, also fails here.
            if (NoAdmin) {
                verificatonArg.result = false;
                verificatonArg.messages.Add(" Нет ни одного пользователя с правами администратора ! ");                
            }

            return verificatonArg;
        }

        /// <summary>
        /// Checks that each active pult points at an active partition; PultPart is 1-based.
        /// </summary>
        public VerificatonArg CheckPult(ItemObservableCollection<PultItem> PultCollection, ItemObservableCollection<PartItem> PartCollection)
        {
            VerificatonArg verificatonArg = new VerificatonArg { result = true, messages = new List<string>() };
           
            foreach (PultItem item in PultCollection)
            {
                //проверяем только активных
                if (!item.Active) { continue; }
                //проверяем доступ к неактиным разделам
                if (!PartCollection[item.PultPart - 1].Active)
                {
                    // PultPart 256 is exempt from the message. It is tested only after
                    // PartCollection[255] has been read, so that index must exist.
                    if (item.PultPart == 256)
                    {
                        continue;
                    }
                    verificatonArg.result = false;
                    verificatonArg.messages.Add("Активный пульт " + item.TitleInd + " ссылается на неактивный раздел " + item.PultPart);
                }
            }
           
            return verificatonArg;
        }

        /// <summary>
        /// Flags active common partitions whose arming or disarming impact lists repeat a title
        /// already listed by any earlier checked partition, or earlier within the same one.
        /// </summary>
        public VerificatonArg CheckPart(ItemObservableCollection<PartItem> PartCollection)
        {
            VerificatonArg verificatonArg = new VerificatonArg { result = true, messages = new List<string>() };
            // impactsPart is shared by all partitions and holds every impact title seen so far;
            // alarmArr collects each flagged partition title once.
            List<string> impactsPart = new List<string>();
            List<string> alarmArr = new List<string>();

            foreach (PartItem item in PartCollection)
            {
                //проверяем только активных
                if (!item.Active) { continue; }
                //ищем пересечения влияющих
                if (!item.CommonPart) { continue; }
                
                foreach (PartDataGridImpact pi in item.LoopImpactCollection) {
                        if (pi.Arming || pi.Disarming) {
                                // The first partition to list a title is not flagged, only later
                                // ones. Example: common partitions 3 and 4 both arm from impact
                                // "1"; "1" is recorded at 3, and partition 4 is flagged.
                                if (impactsPart.Contains(pi.Title))
                                {
                                    if (!alarmArr.Contains(item.TitleInd)) alarmArr.Add(item.TitleInd);
                                }
                                else impactsPart.Add(pi.Title);
                        }
                }
            }
            // One message is added for each flagged partition.
            foreach (string a in alarmArr)
            {
                verificatonArg.result = false;
                verificatonArg.messages.Add("Раздел " + a + ": есть повторяющиеся разделы, влияющие на постановку и снятие.");

            }
            return verificatonArg;
        }


        /// <summary>
        /// Reports every active partition, zone and user setting that differs from the simple setup
        /// which ConfigSimplification writes. Nothing is changed.
        /// </summary>
        public VerificatonArg ConfigIsSimple(ItemObservableCollection<PartItem> PartCollection, ItemObservableCollection<ZoneItem> ZoneCollection, ItemObservableCollection<UserItem> UserCollection)
        {
            VerificatonArg verificatonArg = new VerificatonArg { result = true, messages = new List<string>() };

            foreach (PartItem partItem in PartCollection)
            {
                if (! partItem.Active ) { continue; }
                // A partition must use arming type 1, and the first entry of its
                // PartTypeOnCollection must have AnalyseInternal and ONFast set. That collection
                // must not be empty.
                if (!(partItem.TypeONPart == 1))
                {
                    verificatonArg.result = false;
                    verificatonArg.messages.Add("В разделе " + partItem.TitleInd + " используется " + partItem.TypeONPart.ToString() + " тип постановки");
                }
                //цу наборо 1 типа постановки
                if (!partItem.PartTypeOnCollection[0].AnalyseInternal || !partItem.PartTypeOnCollection[0].ONFast)
                {
                    verificatonArg.result = false;
                    verificatonArg.messages.Add("В разделе " + partItem.TitleInd + " первый тип постановки настроен нестандартно");
                }
                foreach (PartDataGridTypeON partDataGridTypeOn in partItem.PartTypeOnCollection[0].LoopTypeONCollection)
                {
                    // Each row of the first arming type must have Exclusion off and both delays
                    // on; the non-short-circuit | evaluates all three.
                    if (partDataGridTypeOn.Exclusion | !partDataGridTypeOn.ExitDelay | !partDataGridTypeOn.EntryDelay)
                    {
                        verificatonArg.result = false;
                        verificatonArg.messages.Add("В разделе " + partItem.TitleInd + " первый тип постановки настроен нестандартно");
                        // Only the first bad row is reported per partition, though its text may
                        // repeat the message added just above.
                        break;
                    }
                }
            }
            foreach (ZoneItem zontItem in ZoneCollection)
            {
                if (!zontItem.Active) { continue; }
                // A zone must use arming type 1 and may have only the loop titled "1" active; each
                // other active loop adds a message.
                if (!(zontItem.TypeOn == 1))
                {
                    verificatonArg.result = false;
                    verificatonArg.messages.Add("Зона " + (zontItem.ZoneIndexInPart + 1) + " раздела " + (zontItem.ZonePartIndex + 1) + " использует " + zontItem.TypeOn.ToString() + " тип постановки");
                }
                foreach (ZoneLoopItem loopItem in zontItem.ZoneLoopCollection)
                {
                    if (loopItem.Active && !loopItem.TitleInd.Equals("1"))
                    {
                        verificatonArg.result = false;
                        verificatonArg.messages.Add("Зона " + (zontItem.ZoneIndexInPart + 1) + " раздела " + (zontItem.ZonePartIndex + 1) + " используют несколько прикрепленных шлейфов ");
                    }
                }
            }
            foreach (UserItem userItem in UserCollection)
            {
                if (!userItem.Active) { continue; }
                // A user must use arming type 1, and every TypeOnItem under every partition entry
                // must be active. Entries are not filtered by their own Active flag, and each
                // inactive item adds a message.
                if (!(userItem.TypeON == 1))
                {
                    verificatonArg.result = false;
                    verificatonArg.messages.Add("Пользователь " + userItem.TitleInd + " использует " + userItem.TypeON.ToString() + " тип постановки");
                }
                //цу наборо 1 типа постановки
                foreach ( UserPartTypeOnItem userPartTypeON in userItem.PartTypeOnCollection)
                {
                    foreach (TypeOnItem partDataGridTypeOn in userPartTypeON.TypeOnCollection)
                    {
                        if (!partDataGridTypeOn.Active)
                        {
                            verificatonArg.result = false;
                            verificatonArg.messages.Add("Пользователь " + userItem.TitleInd + " использует расширеннную настройку типов постановки ");
                        }
                    }
                }
            }
            return verificatonArg;
        }

        /// <summary>
        /// Rewrites active partitions, zones and users in place to the settings ConfigIsSimple
        /// accepts. It returns one (block, title) pair for each change, so the same title may
        /// appear several times.
        /// </summary>
        public List < (Blocks, string )> ConfigSimplification(ItemObservableCollection<PartItem> PartCollection, ItemObservableCollection<ZoneItem> ZoneCollection, ItemObservableCollection<UserItem> UserCollection)
        {
            // The caller can use these pairs to see which blocks changed; an empty list means
            // nothing was modified.
            List <(Blocks, string )> changedBlocks= new List<(Blocks, string)>();
            
            foreach (PartItem partItem in PartCollection)
            {
                if (!partItem.Active) { continue; }
                if (!(partItem.TypeONPart == 1))
                {
                    // Partition rule: arming type 1 and AnalyseInternal on for the first type;
                    // PartTypeOnCollection must be non-empty.
                    partItem.TypeONPart = 1;
                    changedBlocks.Add((Blocks.Part, partItem.TitleInd));
                }
                //цу наборо 1 типа постановки
                if (!partItem.PartTypeOnCollection[0].AnalyseInternal)
                {
                    partItem.PartTypeOnCollection[0].AnalyseInternal = true;
                    changedBlocks.Add((Blocks.Part, partItem.TitleInd));
                }
                // ONFast is switched on without adding a pair, so a partition whose only
                // difference is ONFast is changed but not listed.
                if (!partItem.PartTypeOnCollection[0].ONFast) partItem.PartTypeOnCollection[0].ONFast = true;

                foreach (PartDataGridTypeON partDataGridTypeOn in partItem.PartTypeOnCollection[0].LoopTypeONCollection)
                {
                    if (partDataGridTypeOn.Exclusion)
                    {
                        // Each row fix adds its own pair, so one row with all three settings wrong
                        // adds three entries for the same partition.
                        partDataGridTypeOn.Exclusion = false;
                        changedBlocks.Add((Blocks.Part, partItem.TitleInd));
                    }
                    if (!partDataGridTypeOn.EntryDelay)
                    {
                        partDataGridTypeOn.EntryDelay = true;
                        changedBlocks.Add((Blocks.Part, partItem.TitleInd));
                    }
                    if (!partDataGridTypeOn.ExitDelay)
                    {
                        partDataGridTypeOn.ExitDelay = true;
                        changedBlocks.Add((Blocks.Part, partItem.TitleInd));
                    }
                }
            }
            foreach (ZoneItem zonItem in ZoneCollection)
            {
                if (!zonItem.Active) { continue; }
                if (!(zonItem.TypeOn == 1))
                {
                    zonItem.TypeOn = 1;
                    changedBlocks.Add((Blocks.Zone, zonItem.TitleInd));
                }
                foreach (ZoneLoopItem loopItem in zonItem.ZoneLoopCollection)
                {
                    if (loopItem.Active && !loopItem.TitleInd.Equals("1"))
                    {
                        loopItem.Active = false;
                        // Loops other than the one titled "1" are turned off, and their type text
                        // is set to "Отключен".
                        loopItem.ZoneTypeLoopItem = "Отключен";
                        changedBlocks.Add((Blocks.Zone, zonItem.TitleInd));
                    }
                }
                // Every active zone, changed or not, gets its first loop selected;
                // ZoneLoopCollection must be non-empty.
                zonItem.SelectedZoneLoop = zonItem.ZoneLoopCollection[0];
            }
            foreach (UserItem userItem in UserCollection)
            {
                if (!userItem.Active) { continue; }
                if (!(userItem.TypeON == 1))
                {
                    userItem.TypeON = 1;
                    changedBlocks.Add((Blocks.Users, userItem.TitleInd));
                }
                //цу наборо 1 типа постановки
                foreach (UserPartTypeOnItem userPartTypeON in userItem.PartTypeOnCollection)
                {
                    foreach (TypeOnItem partDataGridTypeOn in userPartTypeON.TypeOnCollection)
                    {
                        // All TypeOnItems of active users are activated, including those under
                        // inactive partition entries, each adding a pair.
                        if (!partDataGridTypeOn.Active)
                        {
                            partDataGridTypeOn.Active = true;
                            changedBlocks.Add((Blocks.Users, userItem.TitleInd));
                        }
                    }
                }
            }
                // Returns the pairs in processing order: partitions, then zones, then users.
                return changedBlocks;
        }
    }
}
