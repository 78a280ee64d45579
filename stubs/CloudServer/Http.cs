// Helpers of the stand-in cloud's endpoints: JSON answers in the client's member names (PascalCase, as its models and
// LitJson read them), request bodies, uploaded files, paging, and the content-type filter of the listings.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.StaticFiles;

namespace CloudServer
{
    public static class Http
    {
        private static readonly FileExtensionContentTypeProvider Types = new();

        public static IResult Json(JsonNode node, int status = 200) =>
            Results.Text(node?.ToJsonString() ?? "null", "application/json", statusCode: status);

        public static IResult JsonOr404(JsonNode node) => node == null ? Results.NotFound() : Json(node);

        public static string Base(HttpRequest r) => $"{r.Scheme}://{r.Host}";

        public static string Now() => DateTime.UtcNow.ToString("o");

        public static string NewId() => Guid.NewGuid().ToString();

        public static async Task<byte[]> Body(HttpRequest r)
        {
            using var ms = new MemoryStream();
            await r.Body.CopyToAsync(ms);
            return ms.ToArray();
        }

        /// <summary>The JSON object sent, or an empty one for no body.</summary>
        public static async Task<JsonObject> Object(HttpRequest r)
        {
            var body = await Body(r);
            return body.Length == 0 ? new JsonObject() : JsonNode.Parse(body) as JsonObject ?? new JsonObject();
        }

        /// <summary>Copies the members sent onto the record, except the ones the server owns.</summary>
        public static JsonObject Merge(JsonObject record, JsonObject sent, params string[] owned)
        {
            foreach (var (k, v) in sent.ToList())
                if (!owned.Contains(k) && !(k == "Id" && record.ContainsKey("Id"))) record[k] = v?.DeepClone();
            return record;
        }

        /// <summary>The content type sent with a body, else (or for a form type, which a file body is not) one guessed from the file name.</summary>
        public static string TypeOf(string sent, string fileName) =>
            !string.IsNullOrWhiteSpace(sent) && !sent.StartsWith("application/x-www-form-urlencoded") ? sent : Types.TryGetContentType(fileName ?? "", out var t) ? t : "application/octet-stream";

        public static async Task<List<(string name, string type, byte[] data)>> Files(HttpRequest r)
        {
            var result = new List<(string, string, byte[])>();
            if (!r.HasFormContentType) return result;
            foreach (var f in (await r.ReadFormAsync()).Files)
            {
                using var ms = new MemoryStream();
                await f.CopyToAsync(ms);
                result.Add((f.FileName, TypeOf(f.ContentType, f.FileName), ms.ToArray()));
            }
            return result;
        }

        public static IResult Blob((JsonObject meta, byte[] data)? blob) =>
            blob == null ? Results.NotFound() : Results.Bytes(blob.Value.data, (string)blob.Value.meta["ContentType"]);

        /// <summary>Applies take/skip of the query.</summary>
        public static IEnumerable<T> Page<T>(IEnumerable<T> items, HttpRequest r)
        {
            if (int.TryParse(r.Query["skip"], out var skip)) items = items.Skip(skip);
            return int.TryParse(r.Query["take"], out var take) ? items.Take(take) : items;
        }

        /// <summary>
        /// The listings' search: terms split by ';'; a term with '/' is a content type ("image/*" matches any image), any
        /// other term a part of the name. No search matches all.
        /// </summary>
        public static bool Matches(string search, string contentType, string name)
        {
            if (string.IsNullOrWhiteSpace(search)) return true;
            return search.Split(';', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries).Any(t => t.Contains('/')
                ? Regex.IsMatch(contentType ?? "", "^" + Regex.Escape(t).Replace("\\*", ".*") + "$", RegexOptions.IgnoreCase)
                : (name ?? "").Contains(t, StringComparison.OrdinalIgnoreCase));
        }

        public static JsonArray Array(IEnumerable<JsonNode> items) => new(items.ToArray());
    }
}
