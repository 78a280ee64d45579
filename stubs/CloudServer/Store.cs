// Stand-in cloud's storage: JSON records by collection and id, and byte blobs with their content type. Kept in memory,
// and also written under the data folder when one is given (records in db/<collection>.json, blob bytes in
// blobs/<sha-256 of the key>, blob metadata in the "blobs" collection), so a restarted server answers from it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;

namespace CloudServer
{
    public sealed class Store
    {
        private const string Blobs = "blobs";
        private readonly string m_folder;
        private readonly Dictionary<string, Dictionary<string, JsonObject>> m_records = new();
        private readonly Dictionary<string, byte[]> m_bytes = new();
        private readonly object m_lock = new();

        public Store(string folder)
        {
            m_folder = folder;
            if (folder == null) return;
            Directory.CreateDirectory(Path.Combine(folder, "db"));
            Directory.CreateDirectory(Path.Combine(folder, Blobs));
        }

        public JsonObject Get(string collection, string id)
        {
            lock (m_lock) return id != null && Records(collection).TryGetValue(id, out var o) ? (JsonObject)o.DeepClone() : null;
        }

        public List<JsonObject> All(string collection, Func<JsonObject, bool> where = null)
        {
            lock (m_lock) return Records(collection).Values.Where(where ?? (_ => true)).Select(o => (JsonObject)o.DeepClone()).ToList();
        }

        public void Put(string collection, string id, JsonObject value)
        {
            lock (m_lock)
            {
                Records(collection)[id] = (JsonObject)value.DeepClone();
                Save(collection);
            }
        }

        public bool Delete(string collection, string id)
        {
            lock (m_lock)
            {
                if (!Records(collection).Remove(id)) return false;
                Save(collection);
                return true;
            }
        }

        public void DeleteWhere(string collection, Func<JsonObject, bool> where)
        {
            foreach (var o in All(collection, where)) Delete(collection, (string)o["Id"]);
        }

        public JsonObject PutBlob(string key, string contentType, byte[] data) => PutBlobs(new[] { (key, contentType, data) })[0];

        /// <summary>Stores the blobs and writes the metadata once (a repository push sends many objects).</summary>
        public List<JsonObject> PutBlobs(IEnumerable<(string key, string contentType, byte[] data)> blobs)
        {
            lock (m_lock)
            {
                var records = Records(Blobs);
                var result = blobs.Select(b =>
                {
                    var meta = records.TryGetValue(b.key, out var old) ? old : new JsonObject { ["Id"] = Guid.NewGuid().ToString() };
                    meta["Key"] = b.key;
                    meta["ContentType"] = string.IsNullOrWhiteSpace(b.contentType) ? "application/octet-stream" : b.contentType;
                    meta["Length"] = b.data.Length;
                    meta["Created"] = DateTime.UtcNow.ToString("o");
                    if (m_folder == null) m_bytes[b.key] = b.data;
                    else File.WriteAllBytes(BlobPath(b.key), b.data);
                    records[b.key] = meta;
                    return (JsonObject)meta.DeepClone();
                }).ToList();
                Save(Blobs);
                return result;
            }
        }

        /// <summary>The blob's metadata and bytes; null when none is stored under the key.</summary>
        public (JsonObject meta, byte[] data)? GetBlob(string key)
        {
            lock (m_lock)
            {
                var meta = Get(Blobs, key);
                if (meta == null) return null;
                return (meta, m_folder == null ? m_bytes[key] : File.ReadAllBytes(BlobPath(key)));
            }
        }

        public bool DeleteBlob(string key)
        {
            lock (m_lock)
            {
                if (!Delete(Blobs, key)) return false;
                if (m_folder == null) m_bytes.Remove(key);
                else File.Delete(BlobPath(key));
                return true;
            }
        }

        /// <summary>Metadata of the blobs whose key starts with the prefix, oldest first.</summary>
        public List<JsonObject> ListBlobs(string prefix) =>
            All(Blobs, m => ((string)m["Key"]).StartsWith(prefix, StringComparison.Ordinal)).OrderBy(m => (string)m["Created"]).ToList();

        public void DeleteBlobs(string prefix)
        {
            foreach (var m in ListBlobs(prefix)) DeleteBlob((string)m["Key"]);
        }

        private Dictionary<string, JsonObject> Records(string collection)
        {
            if (m_records.TryGetValue(collection, out var records)) return records;
            records = new Dictionary<string, JsonObject>();
            var file = m_folder == null ? null : Path.Combine(m_folder, "db", collection + ".json");
            if (file != null && File.Exists(file))
                foreach (var (id, value) in JsonNode.Parse(File.ReadAllText(file))!.AsObject())
                    records[id] = (JsonObject)value!.DeepClone();
            return m_records[collection] = records;
        }

        private void Save(string collection)
        {
            if (m_folder == null) return;
            var all = new JsonObject();
            foreach (var (id, value) in m_records[collection]) all[id] = value.DeepClone();
            var file = Path.Combine(m_folder, "db", collection + ".json");
            File.WriteAllText(file + ".tmp", all.ToJsonString());
            File.Move(file + ".tmp", file, true);
        }

        private string BlobPath(string key) =>
            Path.Combine(m_folder, Blobs, Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(key))).ToLowerInvariant());
    }
}
