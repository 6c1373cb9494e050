/*
 * One account record: a login, a stored password hash and the permission flags that
 * Authorization.AccessItem reads. Each setter raises a change notification through
 * OnPropertyChanged from the INPC base. The password has two sides: Pass is the masked,
 * hash-on-write property used for editing, and Password holds the stored hash string that is
 * serialized.
 */
using Fiber.Model;
using System.Xml.Serialization;

namespace Fiber.Service
{
    public class DataBaseItem : INPC
    {
        string l, p;
        bool rc, wc, nc, j, ts, c, dbe;
        public string Login
        {
            get { return l; }
            set
            {
                l = value;
                OnPropertyChanged("Login");
            }
        }
        /// <summary>
        /// Excluded from XML, so only the hash in Password reaches the file, and reloading never
        /// hashes a hash again.
        /// </summary>
        [XmlIgnore]
        public string Pass
        {
            // Always reads back the mask, never the password or its hash.
            get { return "****"; }
            set
            {
                // When the mask itself is written back, as a two-way binding can do, it is
                // ignored, so the stored hash is not replaced by a hash of the mask.
                if (value == "****") return;
                // Any other text is hashed with a new random salt. The notification is raised for
                // Pass only.
                p = PasswordStorage.GetHash(value);
                OnPropertyChanged("Pass");
            }
        }

        /// <summary>
        /// Raw stored hash, assigned as is with no hashing. The XML serializer fills it on load,
        /// and PasswordStorage.Verify accepts it in either the pbkdf2 format or the legacy format.
        /// </summary>
        public string Password
        {
            get { return p; }
            set
            {
                p = value;
                OnPropertyChanged("Password");
            }
        }

        /// <summary>
        /// Permission flags. AccessItem maps ReadConf, WriteConf, NetConf, Journal, TechState,
        /// Controls and DBEdit to the AccessType values ReadConf, WriteConf, NetSettings, Journal,
        /// Tech, Manager and DBEdit.
        /// </summary>
        public bool ReadConf
        {
            get { return rc; }
            set
            {
                rc = value;
                OnPropertyChanged("ReadConf");
            }
        }

        public bool WriteConf
        {
            get { return wc; }
            set
            {
                wc = value;
                OnPropertyChanged("WriteConf");
            }
        }

        public bool NetConf
        {
            get { return nc; }
            set
            {
                nc = value;
                OnPropertyChanged("NetConf");
            }
        }
        public bool Journal
        {
            get { return j; }
            set
            {
                j = value;
                OnPropertyChanged("Journal");
            }
        }

        public bool TechState
        {
            get { return ts; }
            set
            {
                ts = value;
                OnPropertyChanged("TechState");
            }
        }


        public bool Controls
        {
            get { return c; }
            set
            {
                c = value;
                OnPropertyChanged("Controls");
            }
        }



        public bool DBEdit
        {
            get { return dbe; }
            set
            {
                dbe = value;
                OnPropertyChanged("DBEdit");
            }
        }


    }
}
