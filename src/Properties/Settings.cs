//------------------------------------------------------------------------------
// Настройки программы (пользовательские; значения по умолчанию также в App.config)
//------------------------------------------------------------------------------
using System.Collections.Generic;
using System.Linq;

namespace Fiber.Properties
{
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase
    {
        /// <summary>
        /// Builds the single instance once and wraps it with ApplicationSettingsBase.Synchronized,
        /// so reads and writes from several threads go through a synchronized wrapper.
        /// </summary>
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

        /// <summary>
        /// Every caller shares this one object, so a value set anywhere is seen everywhere and is
        /// written out by the next Save.
        /// </summary>
        public static Settings Default
        {
            get { return defaultInstance; }
        }

        /// <summary>
        /// User-scoped, so each Windows user keeps a separate value; until one is saved, the
        /// default text "True" is converted to the bool.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool Auth
        {
            // The settings indexer returns object, and the cast unboxes it to the declared type.
            get { return ((bool)(this["Auth"])); }
            set { this["Auth"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool Extended
        {
            get { return ((bool)(this["Extended"])); }
            set { this["Extended"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string FirmwareUpdateUrl
        {
            get { return ((string)(this["FirmwareUpdateUrl"])); }
            set { this["FirmwareUpdateUrl"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int LastChannel
        {
            get { return ((int)(this["LastChannel"])); }
            set { this["LastChannel"] = value; }
        }

        /// <summary>
        /// The default text "2000-01-01" is converted to a DateTime the first time the value is
        /// read.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("2000-01-01")]
        public global::System.DateTime LastDate
        {
            get { return ((global::System.DateTime)(this["LastDate"])); }
            set { this["LastDate"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string LastPass
        {
            get { return ((string)(this["LastPass"])); }
            set { this["LastPass"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string LastSerial
        {
            get { return ((string)(this["LastSerial"])); }
            set { this["LastSerial"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string LastSysId
        {
            get { return ((string)(this["LastSysId"])); }
            set { this["LastSysId"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string LastWifiNet
        {
            get { return ((string)(this["LastWifiNet"])); }
            set { this["LastWifiNet"] = value; }
        }

        /// <summary>
        /// Starts at 30 until another value is saved.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("30")]
        public int PollingTimeout
        {
            get { return ((int)(this["PollingTimeout"])); }
            set { this["PollingTimeout"] = value; }
        }

        /// <summary>
        /// The default is XML that deserializes into a StringCollection with a single entry, so a
        /// fresh profile starts with one server in the list.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("<?xml version=\"1.0\" encoding=\"utf-16\"?>\r\n<ArrayOfString xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\">\r\n  <string>127.0.0.1</string>\r\n</ArrayOfString>")]
        public global::System.Collections.Specialized.StringCollection Servers
        {
            get { return ((global::System.Collections.Specialized.StringCollection)(this["Servers"])); }
            set { this["Servers"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string UpdateUrl
        {
            get { return ((string)(this["UpdateUrl"])); }
            set { this["UpdateUrl"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string Port
        {
            get { return ((string)(this["Port"])); }
            set { this["Port"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool Logging
        {
            get { return ((bool)(this["Logging"])); }
            set { this["Logging"] = value; }
        }

        /// <summary>
        /// Rewrites Servers from a window's list and saves: the server first in the settings, the
        /// one chosen in the settings window, stays first, and the first 5 are kept.
        /// </summary>
        public void SaveServers(IEnumerable<string> store)
        {
            // A lazy query that yields at most the first stored server; if Servers is empty, it
            // yields nothing, and the list becomes the first five distinct entries of store.
            var chosen = Servers.Cast<string>().Take(1);
            // ToArray runs the whole query here, before Servers.Clear. If the query were left
            // lazy, Clear would empty the source of chosen and the first server would be lost.
            // Except also drops duplicate strings, compared case-sensitively. Example: Servers
            // [A,B] and store [C,A,D,E,F,G] give [A] + [C,D,E,F,G], and Take(5) leaves
            // [A,C,D,E,F].
            var servers = chosen.Concat(store.Except(chosen)).Take(5).ToArray();
            Servers.Clear();
            Servers.AddRange(servers);
            // Writes the user-scoped values to the user's configuration file; until this call, the
            // changes exist only in memory.
            Save();
        }
    }
}
