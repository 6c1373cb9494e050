/*
 * Holds remote-connection settings for two channels, plus a password and two IP/port pairs. Each
 * channel has a list of information types, the chosen type, a list of connection types and the
 * chosen connection index. On either channel, choosing an information type other than the literal
 * "Отключен" while that channel's connection index is 0 moves the index to 2.
 */
using System;
using System.Collections.ObjectModel;

namespace Fiber.Model
{
    /// <summary>
    /// Remote management settings
    /// </summary>
    public class RemoteItem : INPC
    {
        #region Variables

        private ObservableCollection<String> infType1Items;
        private string infType1Item;
        private ObservableCollection<String> connectType1Items;
        private int connectType1Ind;
        private ObservableCollection<String> infType2Items;
        private string infType2Item;
        private ObservableCollection<String> connectType2Items;
        private int connectType2Ind;
        private string remotePassword;
        /// <summary>
        /// IP addresses start as empty strings and ports as 0. Values are stored as given, without
        /// parsing or range checks.
        /// </summary>
        private string ip1 = "";
        private string ip2 = "";
        private int port1;
        private int port2;
        private int modeConnectOpen = 1;
        #endregion

        #region Public properties

        public ObservableCollection<String> InfType1Items { get => infType1Items; set { infType1Items = value; OnPropertyChanged("InfType1Items"); } }
        /// <summary>
        /// Acts only when the value actually changes, so re-selecting the same item neither
        /// notifies nor touches ConnectType1Ind. A new value other than "Отключен", with
        /// ConnectType1Ind at 0, sets the index to 2 through its property. That raises the index's
        /// own notification after InfType1Item's.
        /// </summary>
        public string InfType1Item
        {
            get => infType1Item;
            set
            {
                if (infType1Item != value)
                {
                    infType1Item = value; OnPropertyChanged("InfType1Item");

                    if (value != "Отключен" && ConnectType1Ind == 0)
                    {
                        ConnectType1Ind = 2;
                    }
                }
            }
        }

        /// <summary>
        /// Using the first channel
        /// </summary>
        public ObservableCollection<String> ConnectType1Items
        { get => connectType1Items; set { connectType1Items = value; OnPropertyChanged("ConnectType1Items"); } }
        public int ConnectType1Ind { get => connectType1Ind; set { connectType1Ind = value; OnPropertyChanged("ConnectType1Ind"); } }

        public ObservableCollection<String> InfType2Items
        { get => infType2Items; set { infType2Items = value; OnPropertyChanged("InfType2Items"); } }
        /// <summary>
        /// Same rule as InfType1Item, applied to ConnectType2Ind.
        /// </summary>
        public string InfType2Item
        {
            get => infType2Item;
            set
            {
                if (infType2Item != value)
                {
                    infType2Item = value; OnPropertyChanged("InfType2Item");

                    if (value != "Отключен" && ConnectType2Ind == 0)
                    {
                        ConnectType2Ind = 2;
                    }
                }
            }
        }

        /// <summary>
        /// Using the second channel
        /// </summary>
        public ObservableCollection<String> ConnectType2Items
        { get => connectType2Items; set { connectType2Items = value; OnPropertyChanged("ConnectType2Items"); } }
        public int ConnectType2Ind { get => connectType2Ind; set { connectType2Ind = value; OnPropertyChanged("ConnectType2Ind"); } }

        /// <summary>
        /// Remote Access Password
        /// </summary>
        public string RemotePassword { get => remotePassword; set { remotePassword = value; OnPropertyChanged("RemotePassword"); } }


        public string IP1 { get => ip1; set { ip1 = value; OnPropertyChanged("IP1"); } }

        public int Port1 { get => port1; set { port1 = value; OnPropertyChanged("Port1"); } }

        public string IP2 { get => ip2; set { ip2 = value; OnPropertyChanged("IP2"); } }

        public int Port2 { get => port2; set { port2 = value; OnPropertyChanged("Port2"); } }

        /// <summary>
        /// The setter ignores the assigned value and always stores 1, so this property reads 1
        /// whatever a binding writes, while still calling OnPropertyChanged.
        /// </summary>
        public int ModeConnectOpen { get => modeConnectOpen; set { modeConnectOpen = 1; OnPropertyChanged("ModeConnectOpen"); } }
        #endregion
    }
}
