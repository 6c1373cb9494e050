/*
 * Keeps the list of application accounts, saves it to and loads it from an encrypted XML file, and
 * answers login and permission checks against it. The constructor works out the file path, then
 * calls LoadFromFile; if that fails, one default account is added in memory only. Verify checks a
 * password against each stored hash through PasswordStorage. AccessItem maps an AccessType to the
 * matching flag of a DataBaseItem. Permission checks are skipped when the file is absent or the
 * Auth setting is off.
 */
using Fiber.Model;
using System;
using System.Collections.ObjectModel;
using System.IO;

namespace Fiber.Service
{
    public class Authorization
    {
        /// <summary>
        /// Bound list of accounts. LoadFromFile swaps in a new collection object instead of
        /// refilling this one.
        /// </summary>
        public ObservableCollection<DataBaseItem> DBAppCollection { get; set; }
        string path;
        public Authorization()
        {
            DBAppCollection = new ObservableCollection<DataBaseItem>();
            // Example: if ApplicationData is C:\Users\U\AppData\Roaming, this yields
            // C:\Users\U\AppData. On OS major version 6 or later the next step goes up once more,
            // to C:\Users\U.
            path = Directory.GetParent(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData)).FullName;
            if (Environment.OSVersion.Version.Major >= 6)
            {
                path = Directory.GetParent(path).ToString();
            }
            // The file name is added by plain string concatenation, so no separator is inserted
            // between folder and name.
            path += Const.FileDataBase;
            // A failed or missing load leaves a single account with DBEdit and ReadConf rights,
            // which exists only until SaveToFile writes it out.
            if (!LoadFromFile())
                DBAppCollection.Add(new DataBaseItem() { Login = "user", Pass = "1234", DBEdit = true, ReadConf = true });
        }
        public bool AccessItem(string login, AccessType Access)
        {

            // With no database file on disk, every request is granted before the Auth setting is
            // read.
            if (!File.Exists(path))
                return true;
            bool result = false;
            if (!Properties.Settings.Default.Auth)
                return true;
            foreach (DataBaseItem s in DBAppCollection)
            {
                // Every item is visited with no early exit. If several items match, through a
                // repeated login or an empty login that matches all of them, the last one decides
                // the result. No match leaves false.
                if (s.Login == login || string.IsNullOrEmpty(login))
                {
                    switch (Access)
                    {
                        case AccessType.Common:
                            result = true;
                            break;

                        case AccessType.ReadConf:
                            result = s.ReadConf;
                            break;

                        case AccessType.WriteConf:
                            result = s.WriteConf;
                            break;


                        case AccessType.NetSettings:
                            result = s.NetConf;
                            break;

                        case AccessType.Journal:
                            result = s.Journal;
                            break;

                        case AccessType.Tech:
                            result = s.TechState;
                            break;

                        case AccessType.Manager:
                            result = s.Controls;
                            break;

                        case AccessType.DBEdit:
                            result = s.DBEdit;
                            break;

                    }


                }
            }

            return result;


        }

        /// <summary>
        /// Returns true at the first item whose login matches and whose stored hash accepts the
        /// password, so each duplicate login is tried. An unknown login gives false.
        /// </summary>
        public bool Verify(string login, string password)
        {
            foreach (DataBaseItem s in DBAppCollection)
            {
                if (s.Login == login)
                {
                    if (PasswordStorage.Verify(password, s.Password))
                    {
                        return true;
                    }
                }
            }
            return false;
        }



        /// <summary>
        /// Clears only the in-memory list; the file keeps its content until SaveToFile runs.
        /// </summary>
        public bool DeleteBase()
        {
            DBAppCollection.Clear();
            return true;
        }

        public bool SaveToFile()
        {
            try
            {
                if (!Directory.Exists(Path.GetDirectoryName(path))) Directory.CreateDirectory(Path.GetDirectoryName(path));

                // Serializes the collection to XML encrypted with a fixed key string. LoadFromFile
                // must pass the same key to read it back.
                Serializer.ToXmlEncrypt(path, DBAppCollection, "DATABASE_KEY_PLACEHOLDER");
                return true;
            }
            catch (Exception ex)
            {
                // Any failure, including directory creation, is logged and reported as false.
                Log.Err(ex);
                return false;
            }
        }

        public bool LoadFromFile()
        {
            if (File.Exists(path))
            {
                try
                {
                    // On failure the existing collection is kept, and the false result makes the
                    // constructor add the default account.
                    DBAppCollection = Serializer.FromXmlDecrypt<ObservableCollection<DataBaseItem>>(path, "DATABASE_KEY_PLACEHOLDER");
                    return true;
                }
                catch (Exception ex)
                {
                    Log.Err(ex);

                    return false;
                }
            }
            else
                return false;
        }
    }

}
