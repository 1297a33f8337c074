/*
 * Keeps the SDK's local state in one password-protected LiteDB file: a config table of named
 * values, downloaded schemes with their render data, integrations, and render resources. Each
 * method opens its collection from the shared localStorageDatabase handle, so each call works on
 * whichever database the constructor or Reinitialise last opened. A config row is found by its
 * Name text and has separate string, int, byte array and tick fields, so one key can hold several
 * typed values at once. Scheme cleanup also deletes the render data stored under the same scheme
 * id, which ties those two tables together.
 */
using System;
using LiteDB;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using OBMETRO.SmartcardSDK.Services.Storage.Models;

namespace OBMETRO.SmartcardSDK.Services.Storage
{
    //this class modifies the local storage db, which is managed by LiteDatabase
    internal partial class LocalStorage
    {
        /// <summary>
        /// This is not readonly because Reinitialise replaces it, and every method reads it at call
        /// time.
        /// </summary>
        private LiteDatabase localStorageDatabase;
        /// <summary>
        /// The file name and the password are kept so that Reinitialise can recreate the same file
        /// with the same password.
        /// </summary>
        private readonly string storageDBFileName;
        private readonly string password;
        /// <summary>
        /// Opens or creates main.ls under the given folder, encrypted with the given LiteDB
        /// password, so the same password must be passed to read an existing file.
        /// </summary>
        public LocalStorage(string internalStoragePath, string password)
        {
            this.password = password;
            // A null path skips the slash step and then fails in Directory.CreateDirectory, which
            // throws on null. A path such as data becomes data/main.ls.
            if (internalStoragePath != null && !internalStoragePath.EndsWith("/"))
            {
                internalStoragePath += "/";
            }
            // CreateDirectory does nothing when the folder already exists, so an existing store is
            // reopened rather than replaced.
            Directory.CreateDirectory(internalStoragePath);
            storageDBFileName = internalStoragePath + "main.ls";
            localStorageDatabase = new LiteDatabase("Filename=" + storageDBFileName + ";Password=" + password);
        }


        /// <summary>
        /// Wipes every table. The open handle is disposed first so the file can be deleted, and
        /// then an empty database is created at the same path with the same password.
        /// </summary>
        internal void Reinitialise()
        {
            localStorageDatabase?.Dispose();
            File.Delete(storageDBFileName);
            localStorageDatabase = new LiteDatabase("Filename=" + storageDBFileName + ";Password=" + password);
        }
        public string GetConfigValueString(ConfigKey key)
        {
            return GetConfigValueString(key.ToString());
        }
        /// <summary>
        /// This overload accepts names outside ConfigKey. It returns null when no row has that
        /// name.
        /// </summary>
        public string GetConfigValueString(string key)
        {
            var col = localStorageDatabase.GetCollection<DBConfigItem>(TB_CONFIG);
            // Calling ToString on a string returns the key itself, so this matches names stored
            // through either overload.
            var result = col.FindOne(x => x.Name.Equals(key.ToString()));
            return result?.StringValue;
        }
        public byte[] GetConfigValueByteArray(ConfigKey key)
        {
            var col = localStorageDatabase.GetCollection<DBConfigItem>(TB_CONFIG);
            var result = col.FindOne(x => x.Name.Equals(key.ToString()));
            return result?.ByteArrayValue;
        }

        /// <summary>
        /// Only the tick count is stored, so the DateTimeKind is lost: a UTC value comes back as
        /// Unspecified with the same clock reading.
        /// </summary>
        public DateTime? GetConfigValueDateTime(ConfigKey key)
        {
            var col = localStorageDatabase.GetCollection<DBConfigItem>(TB_CONFIG);
            var result = col.FindOne(x => x.Name.Equals(key.ToString()));
            // Only a missing row gives null. A row written through another typed setter still
            // produces a date from whatever tick value it holds.
            if (result == null)
            {
                return null;
            }
            else
            {
                return new DateTime(result.DateTickValue);
            }
        }
        public int? GetConfigValueInt(ConfigKey key)
        {
            var col = localStorageDatabase.GetCollection<DBConfigItem>(TB_CONFIG);
            var result = col.FindOne(x => x.Name.Equals(key.ToString()));
            return result?.IntValue;
        }


        public void SetConfigValue(ConfigKey key, string value)
        {
            SetConfigValue(key.ToString(), value);
        }
        public void DeleteConfigValue(ConfigKey key)
        {
            DeleteConfigValue(key.ToString());
        }
        /// <summary>
        /// DeleteMany removes every row with this name, including any duplicates. An absent key
        /// changes nothing.
        /// </summary>
        public void DeleteConfigValue(string key)
        {
            var col = localStorageDatabase.GetCollection<DBConfigItem>(TB_CONFIG);
            col.DeleteMany(x => x.Name.Equals(key));
        }
        /// <summary>
        /// Each typed setter reuses the row found by Name, so Upsert updates it in place instead of
        /// adding a second row, and then changes only its own field. For example, setting
        /// APPVERSION to "1.2" and then to 5 leaves one row with both StringValue and IntValue
        /// filled.
        /// </summary>
        public void SetConfigValue(ConfigKey key, int value)
        {
            var col = localStorageDatabase.GetCollection<DBConfigItem>(TB_CONFIG);
            var item = col.FindOne(x => x.Name.Equals(key.ToString())) ?? new DBConfigItem();
            item.Name = key.ToString();
            item.IntValue = value;
            col.Upsert(item);

            // EnsureIndex runs on every write. After the first call it finds the Name index
            // already there and leaves it as it is.
            col.EnsureIndex(x => x.Name);
        }
        public void SetConfigValue(string key, string value)
        {
            var col = localStorageDatabase.GetCollection<DBConfigItem>(TB_CONFIG);
            var item = col.FindOne(x => x.Name.Equals(key.ToString())) ?? new DBConfigItem();
            item.Name = key;
            item.StringValue = value;
            col.Upsert(item);
            col.EnsureIndex(x => x.Name);
        }
        public void SetConfigValue(ConfigKey key, byte[] value)
        {
            var col = localStorageDatabase.GetCollection<DBConfigItem>(TB_CONFIG);
            var item = col.FindOne(x => x.Name.Equals(key.ToString())) ?? new DBConfigItem();
            item.Name = key.ToString();
            item.ByteArrayValue = value;
            col.Upsert(item);
            col.EnsureIndex(x => x.Name);
        }
        public void SetConfigValue(ConfigKey key, DateTime value)
        {
            var col = localStorageDatabase.GetCollection<DBConfigItem>(TB_CONFIG);
            var item = col.FindOne(x => x.Name.Equals(key.ToString())) ?? new DBConfigItem();
            item.Name = key.ToString();
            // Only Ticks is written here; GetConfigValueDateTime rebuilds the date from it.
            item.DateTickValue = value.Ticks;
            col.Upsert(item);
            col.EnsureIndex(x => x.Name);
        }

        /// <summary>
        /// Upsert matches on the document's own id, not on Identifier. The Identifier index serves
        /// the lookups by name below.
        /// </summary>
        public void SetSchemeInfo(DBSchemeInfo scheme)
        {
            var colDownloadedSchemes = localStorageDatabase.GetCollection<DBSchemeInfo>(TB_DOWNLOADEDSCHEMES);
            colDownloadedSchemes.Upsert(scheme);
            colDownloadedSchemes.EnsureIndex(x => x.Identifier);
        }

        /// <summary>
        /// A null name returns null at once instead of being passed into the query.
        /// </summary>
        public DBSchemeInfo GetSchemeInfo(string sName)
        {
            if (sName == null)
            {
                return null;
            }
            var col = localStorageDatabase.GetCollection<DBSchemeInfo>(TB_DOWNLOADEDSCHEMES);
            return col.FindOne(x => x.Identifier.Equals(sName));
        }

        public List<string> GetSchemeIdList()
        {
            var col = localStorageDatabase.GetCollection<DBSchemeInfo>(TB_DOWNLOADEDSCHEMES);
            var lst = col.FindAll();
            return lst.Select(p => p.Identifier).ToList();
        }

        public List<DBSchemeInfo> GetSchemeList()
        {
            var col = localStorageDatabase.GetCollection<DBSchemeInfo>(TB_DOWNLOADEDSCHEMES);
            var lst = col.FindAll();
            return lst.ToList();
        }

        public List<DBSchemeInfo> GetStaticQRSchemeList()
        {
            var col = localStorageDatabase.GetCollection<DBSchemeInfo>(TB_DOWNLOADEDSCHEMES);
            var lstQueried = col.Find(x => x.StaticQRRegex != null);
            return lstQueried.ToList();//need to explicitly force query, for some reason sometimes
                                             //queries happen after database dispose (in web applications)
        }

        /// <summary>
        /// Keeps only the schemes whose Identifier appears in the list. For example, with A, B and
        /// C stored and a list of [A], B and C are removed together with their render data. An
        /// empty list removes every scheme.
        /// </summary>
        public void DeleteOtherSchemes(List<string> SchemeIds)
        {
            var schemeIdsToDelete = localStorageDatabase.GetCollection<DBSchemeInfo>(TB_DOWNLOADEDSCHEMES)
                .FindAll()
                .Where(x => !SchemeIds.Contains(x.Identifier))
                .Select(x => x.Identifier)
                .ToList();
            // The ids are gathered into a list first, so the deletes below do not run while the
            // collection is still being read.
            foreach (var schemeId in schemeIdsToDelete)
            {
                DeleteSchemeInfo(schemeId);
                DeleteSchemeRenderData(schemeId);
            }
        }

        public void DeleteSchemeInfo(string sName)
        {
            var col = localStorageDatabase.GetCollection<DBSchemeInfo>(TB_DOWNLOADEDSCHEMES);
            col.DeleteMany(x => x.Identifier.Equals(sName));
        }
        public int GetSchemeInfoCount()
        {
            var col = localStorageDatabase.GetCollection<DBSchemeInfo>(TB_DOWNLOADEDSCHEMES);
            return col.Count();
        }
        /// <summary>
        /// A null name gives false without any query; otherwise the result is whether any row has
        /// this Identifier.
        /// </summary>
        public bool SchemeExists(string name)
        {
            if (name == null)
            {
                return false;
            }
            var col = localStorageDatabase.GetCollection<DBSchemeInfo>(TB_DOWNLOADEDSCHEMES);
            return col.Exists(x => x.Identifier.Equals(name));
        }

        public void SetIntegration(DBIntegrationInfo integration)
        {
            var col = localStorageDatabase.GetCollection<DBIntegrationInfo>(TB_DOWNLOADEDINTEGRATION);
            col.Upsert(integration);
            col.EnsureIndex(x => x.Identifier);
        }

        public DBIntegrationInfo GetIntegration(string intName)
        {
            if (intName == null)
            {
                return null;
            }
            var col = localStorageDatabase.GetCollection<DBIntegrationInfo>(TB_DOWNLOADEDINTEGRATION);
            return col.FindOne(x => x.Identifier.Equals(intName));
        }

        public List<DBIntegrationInfo> GetIntegrationList()
        {
            var col = localStorageDatabase.GetCollection<DBIntegrationInfo>(TB_DOWNLOADEDINTEGRATION);
            var lst = col.FindAll();
            return lst.ToList();
        }
        public bool IntegrationExists(string name)
        {
            if (name == null)
            {
                return false;
            }
            var col = localStorageDatabase.GetCollection<DBIntegrationInfo>(TB_DOWNLOADEDINTEGRATION);
            return col.Exists(x => x.Identifier.Equals(name));
        }
        /// <summary>
        /// Follows the same pattern as DeleteOtherSchemes, but integrations have no linked render
        /// data to remove.
        /// </summary>
        public void DeleteOtherIntegrations(List<string> IntegrationIds)
        {
            var integrationIdsToDelete = localStorageDatabase.GetCollection<DBIntegrationInfo>(TB_DOWNLOADEDINTEGRATION)
                .FindAll()
                .Where(x => !IntegrationIds.Contains(x.Identifier))
                .Select(x => x.Identifier)
                .ToList();
            foreach (var integrationId in integrationIdsToDelete)
            {
                DeleteIntegrationInfo(integrationId);
            }
        }
        public void DeleteIntegrationInfo(string intName)
        {
            var col = localStorageDatabase.GetCollection<DBIntegrationInfo>(TB_DOWNLOADEDINTEGRATION);
            col.DeleteMany(x => x.Identifier.Equals(intName));
        }

        /// <summary>
        /// Writes sName into the caller's object before saving it, so that same instance is
        /// changed. The row is linked to its scheme only through SchemeId.
        /// </summary>
        public void SetSchemeRenderData(string sName, DBSchemeRenderData renderData)
        {
            var col = localStorageDatabase.GetCollection<DBSchemeRenderData>(TB_SCHEMERENDERDATA);
            renderData.SchemeId = sName;
            col.Upsert(renderData);
        }

        /// <summary>
        /// There is no null check here, unlike GetSchemeInfo. Returns the first row with this
        /// SchemeId, or null when there is none.
        /// </summary>
        public DBSchemeRenderData GetSchemeRenderData(string sName)
        {
            var col = localStorageDatabase.GetCollection<DBSchemeRenderData>(TB_SCHEMERENDERDATA);
            return col.FindOne(x => x.SchemeId.Equals(sName));
        }
        /// <summary>
        /// DeleteOtherSchemes calls this so that render data is removed along with its scheme. It
        /// deletes every row stored under the id.
        /// </summary>
        public void DeleteSchemeRenderData(string sName)
        {
            var col = localStorageDatabase.GetCollection<DBSchemeRenderData>(TB_SCHEMERENDERDATA);
            col.DeleteMany(x => x.SchemeId.Equals(sName));
        }


        /// <summary>
        /// Upsert keys on the resource's Id, which GetRenderResource then matches by Guid.
        /// </summary>
        public void SetRenderResource(DBRenderResource resource)
        {
            var col = localStorageDatabase.GetCollection<DBRenderResource>(TB_RENDERRESOURCES);
            col.Upsert(resource);
        }

        public DBRenderResource GetRenderResource(Guid id)
        {
            var col = localStorageDatabase.GetCollection<DBRenderResource>(TB_RENDERRESOURCES);
            return col.FindOne(x => x.Id.Equals(id));
        }

        public int GetRenderResourceCount()
        {
            var col = localStorageDatabase.GetCollection<DBRenderResource>(TB_RENDERRESOURCES);
            return col.Count();
        }
    }
}
