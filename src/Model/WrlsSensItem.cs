/*
 * Describes one wireless sensor for binding: type text, category, relay number, channel count,
 * location, state and record number. IsNotRetr and IsRetr are derived from SensCategory compared
 * with ModelRaw.SensCategory.ws_sys. GetFullName and GetKeyString build per-channel display names
 * and "wrls_sens" keys the same way ShItem does for wired loops.
 */
using System;
using Fiber.Service;


namespace Fiber.Model
{
    public class WrlsSensItem : ListedItem
    {

        private string sensType = "Беспроводной датчик";
        public string SensType
        {
            get
            {
                return sensType;
            }
            set
            {
                sensType = value;
                OnPropertyChanged("SensType");
            }
        }

        /// <summary>
        /// Computed on each read. The SensCategory setter raises only its own name, so bindings to
        /// IsNotRetr and IsRetr refresh only when something else notifies them.
        /// </summary>
        public Boolean IsNotRetr
        {
            get
            {
                return(SensCategory != (byte)ModelRaw.SensCategory.ws_sys);
            }
        }
        public string IsRetr
        {
            get
            {
                // The " р" text starts with a space so it can be appended straight after a title;
                // other categories give "".
                return (SensCategory == (byte)ModelRaw.SensCategory.ws_sys) ? " р" : "";
            }
        }
        private byte numChanals;
        public byte NumChanals  //Количество каналов
        {
            get { return numChanals; }
            set
            {
                numChanals = value;
                OnPropertyChanged("NumChanals");
            }
        }

        /// <summary>
        /// Matches the "wrls_sens" branch of ZoneLoopItem.KeyString when TitleInd equals the text
        /// of that link's LoopNum; TitleInd "2" with Chan 1 gives "wrls_sens2_chan1".
        /// </summary>
        public string GetKeyString(int Chan)
        {
            return "wrls_sens" + TitleInd + "_chan" + Chan.ToString();
        }
        /// <summary>
        /// Unlike ShItem, NumChanals here is a stored value, so a letter such as "2, канал B"
        /// appears only after NumChanals has been set above 1.
        /// </summary>
        public string GetFullName(int Chan)
        {
            if(NumChanals > 1)
            {
                Char Letter = 'A';
                Letter = (char)(Letter + (Char)Chan);
                return TitleInd + ", канал " + Letter.ToString();
            }
            else
                return TitleInd;
        }
        private byte sensCategory = 0;
        public byte SensCategory    //Категория датчика
        {
            get
            {
                return sensCategory;
            }
            set
            {
                sensCategory = value;
                OnPropertyChanged("SensCategory");
            }
        }
        private int sensRelay;
        public int SensRelay        //Ретранслятор (Имя)
        {
            get { return sensRelay; }
            // Also raises DisplayCurRetranslator, so bindings under that name re-read when the
            // relay changes.
            set
            {
                sensRelay = value;
                OnPropertyChanged("SensRelay");
                OnPropertyChanged("DisplayCurRetranslator");
            }
        }
        private string description = "";
        public string Description
        {
            get
            {
                return description;
            }
            set
            {
                description = value;
                OnPropertyChanged("Description");
            }
        }
        private Byte attentionToFireTime = 0;
        public Byte AttentionToFireTime
        {
            get
            {
                return attentionToFireTime;
            }
            set
            {
                attentionToFireTime = value;
                OnPropertyChanged("AttentionToFireTime");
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
        private WrlsStateItem state;
        public WrlsStateItem State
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
        private int recNumber;
        public int RecNumber
        {
            get
            {
                return recNumber;
            }
            set
            {
                recNumber = value;
                OnPropertyChanged("RecNumber");
            }
        }
    }
}
