/*
 * Holds the settings of a wireless master for binding, mostly in two forms. One form is an Int32
 * auto-property (LiterInt, TimeCtrlIndex, TimeOutIndex, MissInt, NetInt); the other is a notifying
 * string (Liter, TimeCtrl, TimeOutCtrl, Missed, NetNum). Nothing in the class keeps the two forms
 * in step, so callers set both. RestoreTime and RadioInt are the only numeric members that raise
 * notifications.
 */
using System;
using Fiber.Service;

namespace Fiber.Model
{
    public class WrlsMasterItem : ListedItem
    {
        private string numSens;
        public string NumSens
        {
            get
            {
                return numSens;
            }
            set
            {
                numSens = value;
                OnPropertyChanged("NumSens");
            }
        }
        /// <summary>
        /// These auto-properties raise no change notifications, so a bound control does not see
        /// values assigned to them after binding.
        /// </summary>
        public Int32 LiterInt { get; set; }
        public Int32 TimeCtrlIndex { get; set; }
        public Int32 TimeOutIndex { get; set; }
        public Int32 MissInt { get; set; }

        /// <summary>
        /// A Byte, so the value is limited to 0 through 255. Its text form is kept separately in
        /// RestoreTimeTxt.
        /// </summary>
        private Byte restoreTime = 0;
        public Byte RestoreTime
        {
            get
            {
                return restoreTime;
            }
            set
            {
                restoreTime = value;
                OnPropertyChanged("RestoreTime");
            }
        }
        public Int32 NetInt { get; set; }
        private Int32 radioInt = 0;
        public Int32 RadioInt
        {
            get
            {
                return radioInt;
            }
            set
            {
                radioInt = value;
                OnPropertyChanged("RadioInt");
            }
        }



        private string liter;
        public string Liter
        {
            get
            {
                return liter;
            }
            set
            {
                liter = value;
                OnPropertyChanged("Liter");
            }
        }
        private string timeCtrl;
        public string TimeCtrl
        {
            get
            {
                return timeCtrl;
            }
            set
            {
                timeCtrl = value;
                OnPropertyChanged("TimeCtrl");
            }
        }
        private string timeOutCtrl;
        public string TimeOutCtrl
        {
            get
            {
                return timeOutCtrl;
            }
            set
            {
                timeOutCtrl = value;
                OnPropertyChanged("TimeOutCtrl");
            }
        }
        private string missed;
        public string Missed
        {
            get
            {
                return missed;
            }
            set
            {
                missed = value;
                OnPropertyChanged("Missed");
            }
        }
        private string radio;
        public string Radio
        {
            get
            {
                return radio;
            }
            set
            {
                radio = value;
                OnPropertyChanged("Radio");
            }
        }
        private string resetTimeTxt;
        /// <summary>
        /// RestoreTimeTxt is backed by the field resetTimeTxt; the names differ, but they hold the
        /// same value.
        /// </summary>
        public string RestoreTimeTxt
        {
            get
            {
                return resetTimeTxt;
            }
            set
            {
                resetTimeTxt = value;
                OnPropertyChanged("RestoreTimeTxt");
            }
        }
        private string netNum;
        public string NetNum
        {
            get
            {
                return netNum;
            }
            set
            {
                netNum = value;
                OnPropertyChanged("NetNum");
            }
        }
    }
}
