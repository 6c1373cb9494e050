/*
 * Models a partition for binding. PartItem keeps its settings in fields that call
 * OnPropertyChanged on set and derives lock status from bit flags in State. PartDataGridImpact and
 * PartDataGridTypeON each describe one data-grid row: a title plus check flags. PartItem holds a
 * collection of the first, and PartTypeOnItem holds a collection of the second. State must be set
 * before any lock property is read, since those properties dereference it without a check.
 */
using Fiber.Service;
using System;
using System.ComponentModel;
using System.Windows;

namespace Fiber.Model
{
    #region Classes PartDataGrid

    /// <summary>
    /// One row of LoopImpactCollection: a title with independent Disarming and Arming flags.
    /// </summary>
    public class PartDataGridImpact : INPC
    {
        private string title;
        public string Title { get => title; set { title = value; OnPropertyChanged("Title"); } }

        private bool disarming;
        public bool Disarming { get => disarming; set { disarming = value; OnPropertyChanged("Disarming"); } }

        private bool arming;
        public bool Arming { get => arming; set { arming = value; OnPropertyChanged("Arming"); } }
    }

    /// <summary>
    /// One row of a PartTypeOnItem's LoopTypeONCollection. EntryDelayCheckIsVisible shows or hides
    /// each row's entry-delay check box separately from the EntryDelay value.
    /// </summary>
    public class PartDataGridTypeON : INPC
    {
        public string Title { get => title; set { title = value; OnPropertyChanged("Title"); } }
        private string title;
        public bool EntryDelay { get => entryDelay; set { entryDelay = value; OnPropertyChanged("EntryDelay"); } }
        private bool entryDelay;
        public Visibility EntryDelayCheckIsVisible { get => entryDelayCheckIsVisible; set { entryDelayCheckIsVisible = value; OnPropertyChanged("EntryDelayCheckIsVisible"); } }
        private Visibility entryDelayCheckIsVisible;
        public bool ExitDelay { get => exitDelay; set { exitDelay = value; OnPropertyChanged("ExitDelay"); } }
        private bool exitDelay;
        public bool Exclusion { get => exclusion; set { exclusion = value; OnPropertyChanged("Exclusion"); } }
        private bool exclusion;
    }

    #endregion

    #region Class PartItem

    public class PartItem : ListedItem
    {
        #region Variables

        private PartTypeOnItem selectedPartTypeOn;
        private ItemObservableCollection<PartDataGridImpact> loopImpactCollection;
        /// <summary>
        /// Defaults are arming type 1 and 30 for both InTime and OutTime. None of these values is
        /// range-checked when set.
        /// </summary>
        private int typeONPart = 1;
        private bool amnedPultNum;
        private bool commonPart;
        private bool autoZoneBypass;
        private bool modeVestibule;
        private int inTime = 30;
        private int outTime = 30;
        private string description = "";
        private string pultNum;
        private bool noArmOpenDoor;
        private bool sendFailureZone;
        private PartStateItem state;
        #endregion

        /// <summary>
        /// An auto-property without OnPropertyChanged, so replacing the whole collection is not
        /// announced, unlike LoopImpactCollection.
        /// </summary>
        public ItemObservableCollection<PartTypeOnItem> PartTypeOnCollection
        { get; set; }

        #region Public properties
        public PartTypeOnItem SelectedPartTypeOn
        { get => selectedPartTypeOn; set { selectedPartTypeOn = value; OnPropertyChanged("SelectedPartTypeOn"); } }

        public ItemObservableCollection<PartDataGridImpact> LoopImpactCollection { get => loopImpactCollection; set { loopImpactCollection = value; OnPropertyChanged("LoopImpactCollection"); } }

        public bool AmnedPultNum { get => amnedPultNum; set { amnedPultNum = value; OnPropertyChanged("AmnedPultNum"); } }

        public bool CommonPart { get => commonPart; set { commonPart = value; OnPropertyChanged("CommonPart"); } }

        public int TypeONPart { get => typeONPart; set { typeONPart = value; OnPropertyChanged("TypeONPart"); } }

        public bool AutoZoneBypass { get => autoZoneBypass; set { autoZoneBypass = value; OnPropertyChanged("AutoZoneBypass"); } }

        public bool ModeVestibule { get => modeVestibule; set { modeVestibule = value; OnPropertyChanged("ModeVestibule"); } }

        public int InTime { get => inTime; set { inTime = value; OnPropertyChanged("InTime"); } }

        public int OutTime { get => outTime; set { outTime = value; OnPropertyChanged("OutTime"); } }

        public string Description { get => description; set { description = value; OnPropertyChanged("Description"); } }

        /// <summary>
        /// Prefixes the trimmed description with TitleInd in angle brackets. For example, TitleInd
        /// 3 with description " Hall " gives "&lt;3&gt; Hall". Description starts as an empty
        /// string, and setting it to null makes this getter throw on Trim.
        /// </summary>
        public string DescriptionWithNum { get => "<" + TitleInd.ToString() + "> " + description.Trim(); }

        public string PultNum { get => pultNum; set { pultNum = value; OnPropertyChanged("PultNum"); } }

        public bool NoArmOpenDoor { get => noArmOpenDoor; set { noArmOpenDoor = value; OnPropertyChanged("NoArmOpenDoor"); } }

        public bool SendFailureZone { get => sendFailureZone; set { sendFailureZone = value; OnPropertyChanged("SendFailureZone"); } }

        /// <summary>
        /// Both object-lock properties look at the low two bits of LockedObj. A value of 0 reads as
        /// unlocked only, 1 as both unlocked and locked, and 2 or 3 as locked only.
        /// </summary>
        public Boolean ObjIsUnLocked
        {
            get
            {
                return ((State.LockedObj & 3) < 2);
            }
        }

        public Boolean ObjIsLocked
        {
            get
            {
                return ((State.LockedObj & 3) > 0);
            }
        }

        /// <summary>
        /// True only when all four low bits of Locked are set; for example, 0x1F &amp; 15 = 15
        /// gives true. The four SettingTypeN properties test the same bits one at a time, type 1 in
        /// bit 0 through type 4 in bit 3.
        /// </summary>
        public Boolean AllPartIsLocked
        {
            get
            {
                return ((State.Locked & 15) == 15);
            }
        }

        public Boolean SettingType1IsLocked
        {
            get
            {
                return Convert.ToBoolean(State.Locked & 1);
            }
        }

        public Boolean SettingType2IsLocked
        {
            get
            {
                return Convert.ToBoolean((State.Locked >> 1) & 1);
            }
        }

        public Boolean SettingType3IsLocked
        {
            get
            {
                return Convert.ToBoolean((State.Locked >> 2) & 1);
            }
        }

        public Boolean SettingType4IsLocked
        {
            get
            {
                return Convert.ToBoolean((State.Locked >> 3) & 1);
            }
        }

        public PartStateItem State { get => state; set { state = value; OnPropertyChanged("State"); } }
        #endregion
    }

    #endregion
}
