/*
 * Bindable model holding password, system id and serial strings. Each setter stores the value as
 * given and raises its change notification, with no checking or transformation.
 */
using Fiber.Service;


namespace Fiber.Model
{
    public class TieItem: INPC
    {
        /// <summary>
        /// None of these setters compares the old and new values, so setting the same text again
        /// still raises a notification.
        /// </summary>
        private string passWeb;
        public string PassWeb
        {
            get { return passWeb; }
            set { passWeb = value; OnPropertyChanged("PassWeb"); }
        }

        string passUsb;
        public string PassUsb
        {
            get { return passUsb; }
            set { passUsb = value; OnPropertyChanged("PassUsb"); }
        }

        string remotePassword;
        public string RemotePassword
        {
            get { return remotePassword; }
            set { remotePassword = value; OnPropertyChanged("RemotePassword"); }
        }

        string sysId;
        public string SysId
        {
            get { return sysId; }
            set { sysId = value; OnPropertyChanged("SysId"); }
        }
        string serial;
        public string Serial
        {
            get { return serial; }
            set { serial = value; OnPropertyChanged("Serial"); }
        }
    }
}
