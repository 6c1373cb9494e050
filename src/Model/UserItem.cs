/*
 * Holds one user's settings for binding: access level indices, notification flags, and text for
 * key, password, phone and description. Per-position rights live in PartTypeOnCollection, a list
 * of UserPartTypeOnItem entries that each carry their own TypeOnItem choices. HasRigthsToPartition
 * reads the Active flag of these entries by a 1-based number. Most setters raise change
 * notifications; KTSid and the auto-properties do not.
 */
using System;
using System.Collections.ObjectModel;
using Fiber.Service;

namespace Fiber.Model
{
    public class UserItem : ListedItem
    {
        /// <summary>
        /// An auto-property with no notification. HasRigthsToPartition indexes it without a null or
        /// count check, so it has to be assigned and long enough before that method runs.
        /// </summary>
        public ItemObservableCollection<UserPartTypeOnItem> PartTypeOnCollection
        {
            get;set;
        }
        UserPartTypeOnItem selectedPartTypeOn;
        public UserPartTypeOnItem SelectedPartTypeOn
        {
            get
            {
                return selectedPartTypeOn;
            }
            set
            {
                selectedPartTypeOn = value;
                OnPropertyChanged("SelectedPartTypeOn");
            }
        }

        private ObservableCollection<WrlsSensItem> sensIndItems;
        public ObservableCollection<WrlsSensItem> SensIndItems
        {
            get
            {
                return sensIndItems;
            }
            set
            {
                sensIndItems = value;
                OnPropertyChanged("SensIndItems");
            }
        }

        private WrlsSensItem sensIndItem;
        public WrlsSensItem SensIndItem
        {
            get
            {
                return sensIndItem;
            }
            set
            {
                sensIndItem = value;
                OnPropertyChanged("SensIndItem");
            }
        }

        private int kTSid;
        public int KTSid
        {
            get
            {
                return kTSid;
            }
            // No change notification is raised, so bindings do not see values assigned in code.
            set
            {
                kTSid = value;
            }
        }

        private string sensModel;
        public string SensModel
        {
            get
            {
                return sensModel;
            }
            set
            {
                sensModel = value;
                OnPropertyChanged("SensModel");
            }
        }

        /// <summary>
        /// MaximumParts, Group, TypeON and Part all start at 1 rather than 0.
        /// </summary>
        private int maximumParts = 1;
        public int MaximumParts         
        {
            get
            {
                return maximumParts;
            }
            set
            {
                maximumParts = value;
                OnPropertyChanged("MaximumParts");
            }
        }
        private int group = 1;
        public int Group
        {
            get
            {
                return group;
            }
            set
            {
                group = value;
                OnPropertyChanged("Group");
            }
        }
        private int typeON = 1;
        public int TypeON
        {
            get
            {
                return typeON;
            }
            set
            {
                typeON = value;
                OnPropertyChanged("TypeON");
            }
        }
        private int part = 1;
        public int Part
        {
            get
            {
                return part;
            }
            set
            {
                part = value;
                OnPropertyChanged("Part");
            }
        }

        bool speak;
        public bool Speak
        {
            get
            {
                return speak;
            }
            set
            {
                speak = value;
                OnPropertyChanged("Speak");
            }
        }
        bool sms;
        public bool Sms
        {
            get
            {
                return sms;
            }
            set
            {
                sms = value;
                OnPropertyChanged("Sms");
            }
        }
        bool except;
        public bool Except
        {
            get
            {
                return except;
            }
            set
            {
                except = value;
                OnPropertyChanged("Except");
            }
        }
        private string key = "";
        public string Key
        {
            get
            {
                return key;
            }
            set
            {
                key = value;
                OnPropertyChanged("Key");
            }
        }
        /// <summary>
        /// Key, Password and Phone start as "" rather than null, so string operations on them work
        /// until null is assigned.
        /// </summary>
        private string password = "";
        public string Password
        {
            get
            {
                return password;
            }
            set
            {
                password = value;
                OnPropertyChanged("Password");
            }
        }
        private string phone = "";
        public string Phone
        {
            get
            {
                return phone;
            }
            set
            {
                phone = value;
                OnPropertyChanged("Phone");
            }
        }

        /// <summary>
        /// Idx is 1-based: 0 gives false, and Idx 3 reads entry 2. After the decrement, the bound
        /// check lets Idx-1 reach CurrentDevice.MaxPart inclusive. The collection therefore needs
        /// at least MaxPart+1 entries, or that last index throws.
        /// </summary>
        public Boolean HasRigthsToPartition(int Idx)
        {
            if(Idx == 0)
                return false;
            Idx--;

            if(Idx > CurrentDevice.MaxPart)
                return false;

            return PartTypeOnCollection[Idx].Active;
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
        private ObservableCollection<string> levelAccessItems;
        public ObservableCollection<string> LevelAccessItems    // Доступ
        {
            get
            {
                return levelAccessItems;
            }
            set
            {
                levelAccessItems = value;
                OnPropertyChanged("LevelAccessItems");
            }
        }

        private int levelKBInd = 0;
        public int LevelKBInd                   // Доступ с клавиаутуры
        {
            get
            {
                return levelKBInd;
            }
            set
            {
                levelKBInd = value;
                OnPropertyChanged("LevelKBInd");
            }
        }
        private int levelTMInd = 0;
        public int LevelTMInd                   //// Доступ с трубки
        {
            get
            {
                return levelTMInd;
            }
            set
            {
                levelTMInd = value;
                OnPropertyChanged("LevelTMInd");
            }
        }
    }
    /// <summary>
    /// Entries of PartTypeOnCollection. Their inherited Active flag is what HasRigthsToPartition
    /// returns, and SelectedTypeOn holds the chosen entry from TypeOnCollection.
    /// </summary>
    public class UserPartTypeOnItem : ListedItem
    {
        public ItemObservableCollection<TypeOnItem> TypeOnCollection
        {
            get;
            set;
        }
        TypeOnItem selectedTypeOn;
        public TypeOnItem SelectedTypeOn
        {
            get
            {
                return selectedTypeOn;
            }
            set
            {
                selectedTypeOn = value;
                OnPropertyChanged("SelectedTypeOn");
            }
        }
    }
    /// <summary>
    /// Adds nothing to ListedItem and serves only as the element type of TypeOnCollection.
    /// </summary>
    public class TypeOnItem:  ListedItem
    {
    }
}
