/*
 * Describes one arming type for a partition: two flags and a description that call
 * OnPropertyChanged on set, plus a per-loop grid of PartDataGridTypeON rows.
 */
using Fiber.Service;
using System.ComponentModel;

namespace Fiber.Model
{
    #region Class PartTypeOnItem

    public class PartTypeOnItem : ListedItem
    {
        #region Variables

        private bool analyseInternal;
        private bool oNFast;
        private string description = "";
        #endregion

        #region Public Properties
        /// <summary>
        /// A plain auto-property, so replacing the grid collection calls no OnPropertyChanged.
        /// </summary>
        public ItemObservableCollection<PartDataGridTypeON> LoopTypeONCollection
        { get; set; }

        public bool AnalyseInternal { get => analyseInternal; set { analyseInternal = value; OnPropertyChanged("AnalyseInternal"); } }

        public bool ONFast { get => oNFast; set { oNFast = value; OnPropertyChanged("ONFast"); } }
        public string Description
        { get => description; set { description = value; OnPropertyChanged("Description"); } }
        #endregion
    }
    #endregion
}
