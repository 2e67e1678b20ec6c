/*
 * Keeps string values by key in a LiteDB collection named "secure", one document per key. Each
 * public method opens a new database on AppConfig.DatabasePath, runs one operation and disposes it
 * when the method returns, so no connection is shared between calls. Fixed-key methods hold the
 * token, cached user JSON and tenant name, while Save, Get and Remove take any key and back the
 * Has and ClearUserSession helpers.
 */
using System.IO;
using AqsatPlus.Desktop.Config;
using LiteDB;

namespace AqsatPlus.Desktop.Core.Storage
{
    /// <summary>
    /// Secure local storage using LiteDB
    /// </summary>
    public static class SecureStorage
    {
        /// <summary>
        /// The caller owns the returned database and must dispose it.
        /// </summary>
        private static LiteDatabase GetDb()
        {
            // The folder is created first so LiteDB can create the database file there; an
            // existing folder is left as it is.
            Directory.CreateDirectory(AppConfig.AppDataPath);
            return new LiteDatabase(AppConfig.DatabasePath);
        }

        /// <summary>
        /// Id maps to LiteDB's document id, so each key is unique within the collection.
        /// </summary>
        private class KeyValue
        {
            public string Id { get; set; } = "";
            public string Value { get; set; } = "";
        }

        public static void SaveToken(string token)
        {
            using var db = GetDb();
            var col = db.GetCollection<KeyValue>("secure");
            // Upsert inserts the document or replaces the stored value when the key already
            // exists.
            col.Upsert(new KeyValue { Id = "auth_token", Value = token });
        }

        public static string? GetToken()
        {
            using var db = GetDb();
            var col = db.GetCollection<KeyValue>("secure");
            var item = col.FindById("auth_token");
            // Returns null when the key has never been saved or was removed.
            return item?.Value;
        }

        public static void ClearToken()
        {
            using var db = GetDb();
            var col = db.GetCollection<KeyValue>("secure");
            // Deleting a key that is not present leaves the collection unchanged.
            col.Delete("auth_token");
        }

        public static void SaveUser(string userJson)
        {
            using var db = GetDb();
            var col = db.GetCollection<KeyValue>("secure");
            col.Upsert(new KeyValue { Id = "cached_user", Value = userJson });
        }

        public static string? GetUser()
        {
            using var db = GetDb();
            var col = db.GetCollection<KeyValue>("secure");
            var item = col.FindById("cached_user");
            return item?.Value;
        }

        public static void ClearAll()
        {
            using var db = GetDb();
            // After the drop, GetCollection starts an empty collection again, so every Get returns
            // null until something is saved.
            db.DropCollection("secure");
        }

        public static void SaveTenantName(string name)
        {
            using var db = GetDb();
            var col = db.GetCollection<KeyValue>("secure");
            col.Upsert(new KeyValue { Id = "activated_tenant_name", Value = name });
        }

        public static string? GetTenantName()
        {
            using var db = GetDb();
            var col = db.GetCollection<KeyValue>("secure");
            var item = col.FindById("activated_tenant_name");
            return item?.Value;
        }

        /// <summary>
        /// Save key-value pair to secure storage
        /// </summary>
        public static void Save(string key, string value)
        {
            using var db = GetDb();
            var col = db.GetCollection<KeyValue>("secure");
            col.Upsert(new KeyValue { Id = key, Value = value });
        }

        /// <summary>
        /// Get value by key from secure storage
        /// </summary>
        public static string? Get(string key)
        {
            using var db = GetDb();
            var col = db.GetCollection<KeyValue>("secure");
            var item = col.FindById(key);
            return item?.Value;
        }

        /// <summary>
        /// Remove key from secure storage
        /// </summary>
        public static void Remove(string key)
        {
            using var db = GetDb();
            var col = db.GetCollection<KeyValue>("secure");
            col.Delete(key);
        }

        /// <summary>
        /// Check if tenant ID exists
        /// </summary>
        public static bool HasTenantId()
        {
            // A stored empty string counts as absent too, so Save("tenant_id", "") makes this
            // false.
            return !string.IsNullOrEmpty(Get("tenant_id"));
        }

        /// <summary>
        /// Check if remember me is enabled
        /// </summary>
        public static bool HasRememberMe()
        {
            return !string.IsNullOrEmpty(Get("remember_me_user_id"));
        }

        /// <summary>
        /// Clear only user session data (preserving tenant ID and database)
        /// </summary>
        public static void ClearUserSession()
        {
            // Each Remove opens the database again; cached_user, tenant_id and
            // activated_tenant_name are not among these keys and stay stored.
            Remove("auth_token");
            Remove("current_user_id");
            Remove("current_user_name");
            Remove("current_user_role");
            Remove("remember_me_user_id");
        }
    }
}
