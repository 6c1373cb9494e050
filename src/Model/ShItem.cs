/*
 * Holds the editable settings of one wired loop for data binding. These cover the type and
 * pre-type choices backed by string lists, resistor values, thresholds, timings, and the tamper
 * and normal flags. The setters store the value, sometimes after normalizing it, and raise a
 * change notification through the inherited OnPropertyChanged. Paired properties such as R0Hand
 * and R0HandInd write each other's fields and notify both names. The channel count is derived from
 * the type and pre-type indices, and GetFullName and GetKeyString turn a channel number into a
 * display name and a lookup key.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using Fiber.Service;

namespace Fiber.Model
{
    /// <summary>
    /// TitleInd and OnPropertyChanged come from ListedItem, and TitleInd is the text both
    /// GetFullName and GetKeyString build on.
    /// </summary>
    public class ShItem : ListedItem
    {
        private SchemeImages schemeImage;
        public SchemeImages SchemeImage
        {
            get
            {
                return schemeImage;
            }
            set
            {
                schemeImage = value;
                OnPropertyChanged("SchemeImage");
            }
        }
        private int modulId;
        public int ModulId
        {
            get
            {
                return modulId;
            }
            set
            {
                modulId = value;
                OnPropertyChanged("ModulId");
            }
        }
        private string modulName;
        public string ModulName
        {
            get
            {
                return modulName;
            }
            set
            {
                modulName = value;
                OnPropertyChanged("ModulName");
            }
        }
        private string modulHeadName;
        public string ModulHeadName
        {
            get
            {
                return modulHeadName;
            }
            set
            {
                modulHeadName = value;
                OnPropertyChanged("ModulHeadName");
            }
        }
        /// <summary>
        /// A loop is two-channel only for the doubled pre-type of a techno or guard loop; every
        /// other combination counts as one channel. The value is derived and has no setter, so
        /// change ShTypeInd or ShPreTypeInd instead.
        /// </summary>
        public byte NumChanals  //Количество каналов
        {
            get
            {
                if((LoopType)ShTypeInd == LoopType.LoopTechno)
                {
                    if(ShPreTypeInd == (int)LoopPreTypeTeh.LoopTechnoDoubl) // с удвоением
                        return 2;
                }
                if((LoopType)ShTypeInd == LoopType.LoopGuard)
                {
                    if(ShPreTypeInd == (int)LoopPreTypeDoubl.LoopGuardDoubl) // с удвоением
                        return 2;
                }

                return 1;
            } 
        }   
        /// <summary>
        /// A channel letter is added only when NumChanals is above 1, counting from 'A' for channel
        /// 0. TitleInd "3" with Chan 1 gives "3, канал B", while a one-channel loop returns
        /// TitleInd alone whatever Chan is.
        /// </summary>
        public string GetFullName(int Chan)
        {
            if(NumChanals > 1)
            {
                Char Letter = 'A';
                // The sum is taken on character codes, so the result is a capital Latin letter
                // only for Chan 0 to 25.
                Letter = (char)(Letter + (Char)Chan);
                return TitleInd + ", канал " + Letter.ToString();
            }
            else
                return TitleInd;
        }
        /// <summary>
        /// Builds the same "local_sens&lt;n&gt;_chan&lt;c&gt;" shape as ZoneLoopItem.KeyString, so
        /// both give equal keys when TitleInd holds the text of that link's LoopNum. TitleInd "3"
        /// and Chan 0 give "local_sens3_chan0". Unlike GetFullName, it always includes the channel,
        /// even for a one-channel loop.
        /// </summary>
        public string GetKeyString(int Chan)
        {
            return "local_sens" + TitleInd + "_chan" + Chan.ToString();
        }
        /// <summary>
        /// Filled either by TuneInputsTypesList or by the setter, and read by GetCurType together
        /// with shTypeInd.
        /// </summary>
        private ObservableCollection<string> shTypeItems;  // Комбо-бокс Тип шлейфа
        public ObservableCollection<string> ShTypeItems
        {
            get
            {
                return shTypeItems;
            }
            set
            {
                shTypeItems = value;
                OnPropertyChanged("ShTypeItems");
            }
        }
        private int shTypeInd;
        /// <summary>
        /// Used both as an index into ShTypeItems in GetCurType and as a LoopType value in
        /// NumChanals, so the list order has to match the enum values. The setter raises only its
        /// own name, so bindings to NumChanals are not refreshed by it.
        /// </summary>
        public int ShTypeInd
        {
            get
            {
                return shTypeInd;
            }
            set
            {
                shTypeInd = value;
                OnPropertyChanged("ShTypeInd");
            }
        }
        /// <summary>
        /// Returns "" when the list is empty or nothing is selected (index -1). Any other index is
        /// used without a range check, so it must lie inside the list; items {"a","b"} with index 1
        /// give "b".
        /// </summary>
        public string GetCurType()
        {
            if((ShTypeItems.Count != 0) && (shTypeInd != -1))
                return ShTypeItems[shTypeInd];
            else
                return "";
        }
        /// <summary>
        /// Chooses between the LoopTypeNoFire and LoopType name lists. The field is written
        /// directly, so no ShTypeItems notification is raised here. shTypeInd is left unchanged
        /// even if it no longer fits the new list.
        /// </summary>
        public void TuneInputsTypesList(Boolean NoFireType)
        {
            if(NoFireType)
                shTypeItems = EnumHelper.StringsFromEnum<LoopTypeNoFire>();
            else
                shTypeItems = EnumHelper.StringsFromEnum<LoopType>();
        }
        private ObservableCollection<string> shPreTypeItems;
        public ObservableCollection<string> ShPreTypeItems
        {
            get
            {
                return shPreTypeItems;
            }
            set
            {
                shPreTypeItems = value;
                OnPropertyChanged("ShPreTypeItems");
            }
        }
        private int shPreTypeInd;
        /// <summary>
        /// Besides indexing ShPreTypeItems, it is compared with LoopPreTypeTeh and LoopPreTypeDoubl
        /// values in NumChanals, which decides whether the loop has two channels.
        /// </summary>
        public int ShPreTypeInd
        {
            get
            {
                return shPreTypeInd;
            }
            set
            {
                shPreTypeInd = value;
                OnPropertyChanged("ShPreTypeInd");
            }
        }
        /// <summary>
        /// Same rule as GetCurType: "" for an empty list or index -1, otherwise the index must be
        /// inside ShPreTypeItems.
        /// </summary>
        public string GetCurPreType()
        {
            if((ShPreTypeItems.Count != 0) && (shPreTypeInd != -1))
                return ShPreTypeItems[shPreTypeInd];
            else
                return "";
        }
        /// <summary>
        /// Typed as object, so any value can be stored; nothing in this class reads it.
        /// </summary>
        private object shWorkspace;
        public object ShWorkspace
        {
            get
            {
                return shWorkspace;
            }
            set
            {
                shWorkspace = value;
                OnPropertyChanged("ShWorkspace");
            }
        }
        private string locate = "";
        public string Locate
        {
            get
            {
                return locate;
            }
            set
            {
                locate = value;
                OnPropertyChanged("Locate");
            }
        }
        private ShStateItem state;
        public ShStateItem State
        {
            get
            {
                return state;
            }
            set
            {
                state = value;
                OnPropertyChanged("State");
            }
        }
        /// <summary>
        /// 0.5.ToString() formats with the current culture, so the default text is "0.5" or "0,5"
        /// depending on the system decimal separator. The same holds for the other fractional time
        /// defaults below.
        /// </summary>
        private string timeAlarm = 0.5.ToString();
        public string TimeAlarm
        {
            get
            {
                return timeAlarm;
            }
            set
            {
                timeAlarm = value;
                OnPropertyChanged("TimeAlarm");
            }
        }
        private int r0Hand;
        public int R0Hand
        {
            get
            {
                return r0Hand;
            }
            set
            {
                // Integer division cuts to whole hundreds: 4750 becomes 4700, 99 becomes 0, and
                // -150 becomes -100 because division rounds toward zero. The display text follows
                // the stored number, but "Нет" is chosen from the raw input, so only an exact 0
                // shows "Нет" while 50 stores 0 and shows "0". Both names are raised because each
                // setter writes the other's field directly.
                r0Hand = value / 100 * 100;
                r0HandInd = r0Hand.ToString();
                if(value == 0)
                    r0HandInd = "Нет";
                OnPropertyChanged("R0Hand");
                OnPropertyChanged("R0HandInd");
            }
        }
        /// <summary>
        /// Accepts "Нет", a plain number of ohms, or a value ending in " кОм". The kilo-ohm form
        /// drops the last four characters, turns ',' into '.' and multiplies by 1000, so "4.7 кОм"
        /// becomes 4700. That form is not rounded to hundreds, while plain input is truncated and
        /// rounded down. Unparsable text throws from Double.Parse and leaves the stored value
        /// unchanged.
        /// </summary>
        private string r0HandInd;
        public string R0HandInd
        {
            get
            {
                return r0HandInd;
            }
            set
            {
                // "Нет" stores 0, which makes HasR0 false.
                if(value == "Нет")
                {
                    r0Hand = 0;
                    r0HandInd = "Нет";
                }
                else
                {
                    // The unit is found by IndexOf("кОм") > 0, so at least one character must come
                    // before it. The four dropped characters are the space and the unit in a value
                    // written like "2,2 кОм", which ends as 2200.
                    if(value.IndexOf("кОм") > 0)
                    {
                        if(value.Length < 4)
                            return;
                        String tmp = value.Substring(0, value.Length - 4);
                        // A point is used as the decimal separator, so this parse does not depend on
                        // the current culture.
                        tmp = tmp.Replace(',', '.');
                        r0Hand = (int)(Double.Parse(tmp, CultureInfo.InvariantCulture) * 1000);
                    }
                    else
                    {
                        // This branch parses with the current culture, unlike the kilo-ohm branch,
                        // so a fractional plain value is read with the system decimal separator
                        // before the cast drops the fraction.
                        r0Hand = ((int)Double.Parse(value)) / 100 * 100;
                    }
                    // The text is rebuilt from the stored number, so what was typed is replaced by
                    // its normalized form; "4,7 кОм" is shown back as "4700".
                    r0HandInd = r0Hand.ToString();
                }
                OnPropertyChanged("R0Hand");
                OnPropertyChanged("R0HandInd");
            }
        }
        private int r1Hand;
        public int R1Hand
        {
            get
            {
                return r1Hand;
            }
            set
            {
                // Same hundreds cut as R0Hand, but with no "Нет" case, so zero is shown as "0".
                r1Hand = value / 100 * 100;
                r1HandInd = r1Hand.ToString();
                OnPropertyChanged("R1Hand");
                OnPropertyChanged("R1HandInd");
            }
        }
        private string r1HandInd;
        public string R1HandInd
        {
            get
            {
                return r1HandInd;
            }
            set
            {
                // Accepts the same two forms as R0HandInd but has no "Нет" branch, so that text
                // reaches Double.Parse in the plain branch and throws a FormatException.
                if(value.IndexOf("кОм") > 0)
                {
                    if(value.Length < 4)
                        return;
                    String tmp = value.Substring(0, value.Length - 4);
                    tmp = tmp.Replace(',', '.');
                    // The kilo-ohm value is not rounded, so "1,25 кОм" stores 1250 while plain
                    // "1250" stores 1200.
                    r1Hand = (int)(Double.Parse(tmp, CultureInfo.InvariantCulture) * 1000);
                }
                else
                {
                    r1Hand = ((int)Double.Parse(value)) / 100 * 100;
                }
                r1HandInd = r1Hand.ToString();
                OnPropertyChanged("R1Hand");
                OnPropertyChanged("R1HandInd");
            }
        }
        private int r2Hand;
        public int R2Hand
        {
            get
            {
                return r2Hand;
            }
            set
            {
                // Mirrors R1Hand for the second resistor, with the same cut to hundreds and no
                // "Нет" text.
                r2Hand = value / 100 * 100;
                r2HandInd = r2Hand.ToString();
                OnPropertyChanged("R2Hand");
                OnPropertyChanged("R2HandInd");
            }
        }
        private string r2HandInd;
        public string R2HandInd
        {
            get
            {
                return r2HandInd;
            }
            set
            {
                // Same parsing rules as R1HandInd, including the exception on non-numeric text
                // such as "Нет".
                if(value.IndexOf("кОм") > 0)
                {
                    if(value.Length < 4)
                        return;
                    String tmp = value.Substring(0, value.Length - 4);
                    tmp = tmp.Replace(',', '.');
                    r2Hand = (int)(Double.Parse(tmp, CultureInfo.InvariantCulture) * 1000);
                }
                else
                {
                    r2Hand = ((int)Double.Parse(value)) / 100 * 100;
                }
                r2HandInd = r2Hand.ToString();
                OnPropertyChanged("R2Hand");
                OnPropertyChanged("R2HandInd");
            }
        }
        /// <summary>
        /// Computed on each read and true only while the stored value is positive. Neither R0Hand
        /// nor R0HandInd raises HasR0, so bindings to it refresh only when something else notifies
        /// them.
        /// </summary>
        public bool HasR0
        {
            get
            {
                return r0Hand > 0;
            }
        }
        private bool r1Tamper;
        public bool R1Tamper
        {
            get
            {
                return r1Tamper;
            }
            set
            {
                r1Tamper = value;
                OnPropertyChanged("R1Tamper");
            }
        }
        private bool r2Tamper;
        public bool R2Tamper
        {
            get
            {
                return r2Tamper;
            }
            set
            {
                r2Tamper = value;
                OnPropertyChanged("R2Tamper");
            }
        }
        private int loopNormal1Ind = 0;
        public int LoopNormal1Ind
        {
            get
            {
                return loopNormal1Ind;
            }
            set
            {
                loopNormal1Ind = value;
                OnPropertyChanged("LoopNormal1Ind");
            }
        }
        private bool loopNormal2Ind = false;
        public bool LoopNormal2Ind
        {
            get { return loopNormal2Ind; }
            set
            {
                loopNormal2Ind = value;
                OnPropertyChanged("LoopNormal2Ind");
            }
        }

        private int rInd;
        public int RInd
        {
            get
            {
                return rInd;
            }
            set
            {
                rInd = value;
                OnPropertyChanged("RInd");
            }
        }
        /// <summary>
        /// The R0, R1 and R2 item lists and selected strings are kept separately from the numeric
        /// R0Hand, R1Hand and R2Hand values; nothing in this class links them.
        /// </summary>
        private ObservableCollection<string> r1Items;
        public ObservableCollection<string> R1Items
        {
            get
            {
                return r1Items;
            }
            set
            {
                r1Items = value;
                OnPropertyChanged("R1Items");
            }
        }
        private string r1Item;
        public string R1Item
        {
            get
            {
                return r1Item;
            }
            set
            {
                r1Item = value;
                OnPropertyChanged("R1Item");
            }
        }
        private ObservableCollection<string> r2Items;
        public ObservableCollection<string> R2Items
        {
            get
            {
                return r2Items;
            }
            set
            {
                r2Items = value;
                OnPropertyChanged("R2Items");
            }
        }
        private string r2Item;
        public string R2Item
        {
            get
            {
                return r2Item;
            }
            set
            {
                r2Item = value;
                OnPropertyChanged("R2Item");
            }
        }
        private ObservableCollection<string> r0Items;
        public ObservableCollection<string> R0Items
        {
            get
            {
                return r0Items;
            }
            set
            {
                r0Items = value;
                OnPropertyChanged("R0Items");
            }
        }
        private string r0Item;
        public string R0Item
        {
            get
            {
                return r0Item;
            }
            set
            {
                r0Item = value;
                OnPropertyChanged("R0Item");
            }
        }
        private Boolean isSeriesSchem = false;
        public Boolean IsSeriesSchem
        {
            get
            {
                return isSeriesSchem;
            }
            set
            {
                isSeriesSchem = value;
                OnPropertyChanged("IsSeriesSchem");
            }
        }
        private ObservableCollection<string> loopSchItems;
        public ObservableCollection<string> LoopSchItems
        {
            get
            {
                return loopSchItems;
            }
            set
            {
                loopSchItems = value;
                OnPropertyChanged("LoopSchItems");
            }
        }
        /// <summary>
        /// This and the later threshold, resistance and time settings are kept as text with fixed
        /// defaults, and this class neither parses them nor checks their range.
        /// </summary>
        private String botThrTech = "3760";
        public String BotThrTech
        {
            get
            {
                return botThrTech;
            }
            set
            {
                botThrTech = value;
                OnPropertyChanged("BotThrTech");
            }
        }
        private int technoInd = 0;
        public int TechnoInd
        {
            get
            {
                return technoInd;
            }
            set
            {
                technoInd = value;
                OnPropertyChanged("TechnoInd");
            }
        }
        private String timeASingle = 0.5.ToString();
        public String TimeASingle
        {
            get
            {
                return timeASingle;
            }
            set
            {
                timeASingle = value;
                OnPropertyChanged("TimeASingle");
            }
        }
        private String timeRSingle = 0.5.ToString();
        public String TimeRSingle
        {
            get
            {
                return timeRSingle;
            }
            set
            {
                timeRSingle = value;
                OnPropertyChanged("TimeRSingle");
            }
        }
        private int deviationSingle = 20;
        public int DeviationSingle
        {
            get
            {
                return deviationSingle;
            }
            set
            {
                deviationSingle = value;
                OnPropertyChanged("DeviationSingle");
            }
        }
        private String botThrSingle = "3760";
        public String BotThrSingle
        {
            get
            {
                return botThrSingle;
            }
            set
            {
                botThrSingle = value;
                OnPropertyChanged("BotThrSingle");
            }
        }
        private String topThrSingle = "5640";
        public String TopThrSingle
        {
            get
            {
                return topThrSingle;
            }
            set
            {
                topThrSingle = value;
                OnPropertyChanged("TopThrSingle");
            }
        }
        private String resSingle = "4700";
        public String ResSingle
        {
            get
            {
                return resSingle;
            }
            set
            {
                resSingle = value;
                OnPropertyChanged("ResSingle");
            }
        }
        private Boolean shSingleTamper = false;     // Тампер
        public Boolean ShSingleTamper
        {
            get
            {
                return shSingleTamper;
            }
            set
            {
                shSingleTamper = value;
                OnPropertyChanged("ShSingleTamper");
            }
        }
        private int shSingleOpenClose = 0;          // Нормал
        public int ShSingleOpenClose
        {
            get
            {
                return shSingleOpenClose;
            }
            set
            {
                shSingleOpenClose = value;
                OnPropertyChanged("ShSingleOpenClose");
            }
        }
        private Boolean shSingleSimple = false;
        public Boolean ShSingleSimple
        {
            get
            {
                return shSingleSimple;
            }
            set
            {
                shSingleSimple = value;
                OnPropertyChanged("ShSingleSimple");
            }
        }
        private String thrL = "1000";
        public String ThrL
        {
            get
            {
                return thrL;
            }
            set
            {
                thrL = value;
                OnPropertyChanged("ThrL");
            }
        }
        private String thrH = "1850";
        public String ThrH
        {
            get
            {
                return thrH;
            }
            set
            {
                thrH = value;
                OnPropertyChanged("ThrH");
            }
        }
        private String timeFireA = 0.7.ToString();
        public String TimeFireA
        {
            get
            {
                return timeFireA;
            }
            set
            {
                timeFireA = value;
                OnPropertyChanged("TimeFireA");
            }
        }
        private String timeFireR = 0.7.ToString();
        public String TimeFireR
        {
            get
            {
                return timeFireR;
            }
            set
            {
                timeFireR = value;
                OnPropertyChanged("TimeFireR");
            }
        }
        private String timeBranchFail = 0.7.ToString();
        public String TimeBranchFail
        {
            get
            {
                return timeBranchFail;
            }
            set
            {
                timeBranchFail = value;
                OnPropertyChanged("TimeBranchFail");
            }
        }
        private int reGetDelay = 55;
        public int ReGetDelay
        {
            get
            {
                return reGetDelay;
            }
            set
            {
                reGetDelay = value;
                OnPropertyChanged("ReGetDelay");
            }
        }
        private Boolean reGet = false;
        public Boolean ReGet
        {
            get
            {
                return reGet;
            }
            set
            {
                // Switching on from off raises ReGetDelay to at least 21 through the property, so
                // its notification fires too: a delay of 10 becomes 21, while 55 stays 55.
                // Switching off, or setting true while already on, leaves the delay alone, and
                // ReGetDelay can still be lowered afterwards.
                if(value && (!reGet) && (reGetDelay < 21))
                {
                    ReGetDelay = 21;
                }
                reGet = value;
                OnPropertyChanged("ReGet");
            }
        }
        private int warningDelay = 60;
        public int WarningDelay
        {
            get
            {
                return warningDelay;
            }
            set
            {
                warningDelay = value;
                OnPropertyChanged("WarningDelay");
            }
        }
    }
}
