/*
 * Bindable pult settings: a type list and the chosen type, identification, the linked partition
 * and three flags. Each value is stored in a private field and passed to OnPropertyChanged when
 * set.
 */
using System.Collections.ObjectModel;

namespace Fiber.Model
{
    public class PultItem : ListedItem
    {
        #region Variables

        private ObservableCollection<string> typePultItems;
        private string typePultItem;
        private InfItem inf;
        /// <summary>
        /// MaximumParts and PultPart both start at 1. Nothing here keeps PultPart within
        /// MaximumParts.
        /// </summary>
        private int maximumParts = 1;
        private int pultPart = 1;
        private bool jump;
        private bool indicate;
        private bool usingInternalIO;
        #endregion

        #region Public properties
        public ObservableCollection<string> TypePultItems { get => typePultItems; set { typePultItems = value; OnPropertyChanged("TypePultItems"); } }

        public string TypePultItem { get => typePultItem; set { typePultItem = value; OnPropertyChanged("TypePultItem"); } }

        public int MaximumParts { get => maximumParts; set { maximumParts = value; OnPropertyChanged("MaximumParts"); } }

        public InfItem Inf { get => inf; set { inf = value; OnPropertyChanged("Inf"); } }

        public int PultPart { get => pultPart; set { pultPart = value; OnPropertyChanged("PultPart"); } }

        /// <summary>
        /// JumpToPart and LinkedPartZoneIndication are backed by the fields jump and indicate,
        /// whose names differ from the properties.
        /// </summary>
        public bool JumpToPart { get => jump; set { jump = value; OnPropertyChanged("JumpToPart"); } }

        public bool LinkedPartZoneIndication { get => indicate; set { indicate = value; OnPropertyChanged("LinkedPartZoneIndication"); } }

        public bool UsingInternalIO { get => usingInternalIO; set { usingInternalIO = value; OnPropertyChanged("UsingInternalIO"); } }
        #endregion
    }
}
