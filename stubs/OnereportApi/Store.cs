using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;

namespace OnereportApi
{
    /// <summary>
    /// Named tables of JSON rows, with one generic set of list, get, insert, update and delete.
    /// Field names match without regard to case. In the data file, "{today}", "{today-1}" and the
    /// like stand for dates (yyyy-MM-dd) counted from the day the store is loaded, and {utc} for
    /// this machine's offset from UTC in hours.
    /// </summary>
    public class Store
    {
        public static readonly JsonNodeOptions Options = new JsonNodeOptions { PropertyNameCaseInsensitive = true };
        private readonly JsonObject _tables;
        private readonly Dictionary<string, string> _tokens = new Dictionary<string, string>();
        private readonly object _gate = new object();

        public Store(string json)
        {
            json = Regex.Replace(json, @"\{today([+-]\d+)?\}", m => DateTime.Today.AddDays(m.Groups[1].Success ? int.Parse(m.Groups[1].Value) : 0).ToString("yyyy-MM-dd"));
            json = json.Replace("{utc}", ((int)TimeZoneInfo.Local.GetUtcOffset(DateTime.Now).TotalHours).ToString(System.Globalization.CultureInfo.InvariantCulture));
            _tables = JsonNode.Parse(json, Options).AsObject();
        }

        private JsonArray Table(string name)
        {
            if (_tables[name] is not JsonArray table)
            {
                _tables[name] = table = new JsonArray();
            }
            return table;
        }

        /// <summary>
        /// Copies of the rows of a table that pass the test (all rows without one).
        /// </summary>
        public List<JsonObject> List(string table, Func<JsonObject, bool> where = null)
        {
            lock (_gate)
            {
                return Table(table).OfType<JsonObject>().Where(where ?? (_ => true)).Select(r => (JsonObject)r.DeepClone()).ToList();
            }
        }

        public JsonObject Get(string table, long id) => List(table, r => Num(r, "id") == id).FirstOrDefault();

        /// <summary>
        /// Adds a copy of the row under the next free id and returns it.
        /// </summary>
        public JsonObject Insert(string table, JsonObject row)
        {
            lock (_gate)
            {
                var rows = Table(table);
                row = (JsonObject)row.DeepClone();
                row["id"] = rows.OfType<JsonObject>().Select(r => (long)Num(r, "id")).DefaultIfEmpty(0).Max() + 1;
                rows.Add(row);
                return (JsonObject)row.DeepClone();
            }
        }

        /// <summary>
        /// Sets the given fields on the rows whose key field equals the row's; false if none has it.
        /// </summary>
        public bool Update(string table, JsonObject row, string key = "id")
        {
            lock (_gate)
            {
                var hits = Table(table).OfType<JsonObject>().Where(r => Text(r, key) == Text(row, key)).ToList();
                foreach (var hit in hits)
                {
                    foreach (var field in row)
                    {
                        hit[field.Key] = field.Value?.DeepClone();
                    }
                }
                return hits.Count > 0;
            }
        }

        public bool Delete(string table, long id)
        {
            lock (_gate)
            {
                var rows = Table(table);
                var hit = rows.OfType<JsonObject>().FirstOrDefault(r => Num(r, "id") == id);
                return hit != null && rows.Remove(hit);
            }
        }

        /// <summary>
        /// A new bearer token for a site; SiteOf gives the site back for requests that carry it.
        /// </summary>
        public string IssueToken(string site)
        {
            var token = Guid.NewGuid().ToString("N");
            lock (_gate)
            {
                _tokens[token] = site;
            }
            return token;
        }

        public string SiteOf(HttpRequest request)
        {
            var token = request.Headers.Authorization.ToString().Replace("Bearer ", "");
            lock (_gate)
            {
                return _tokens.TryGetValue(token, out var site) ? site : null;
            }
        }

        /// <summary>
        /// Whether a row belongs to a report filter (Site, BizDate, Shift, endofday): same site and
        /// business date, and the same shiftworkday unless the filter's Shift is 0 or endofday is set.
        /// </summary>
        public static bool InFilter(JsonObject row, JsonObject filter)
        {
            return Text(row, "site") == Text(filter, "site")
                && Text(row, "bizdate")?.Substring(0, 10) == Text(filter, "bizdate")?.Substring(0, 10)
                && (Num(filter, "shift") == 0 || filter["endofday"]?.GetValue<bool>() == true || Num(row, "shiftworkday") == Num(filter, "shift"));
        }

        /// <summary>
        /// The sales of a report filter: its transactions, terra (calibration) deliveries left out.
        /// </summary>
        public List<JsonObject> Sales(JsonObject filter) => List("transactions", r => InFilter(r, filter) && Text(r, "transactiontype") != "terra");

        /// <summary>
        /// The deposits of a report filter that are not deleted.
        /// </summary>
        public List<JsonObject> Deposits(JsonObject filter) => List("deposits", r => InFilter(r, filter) && Num(r, "deleted") == 0);

        public static string Text(JsonObject row, string field) => row[field]?.ToString();

        public static double Num(JsonObject row, string field) => double.TryParse(row[field]?.ToString(), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out var n) ? n : 0;

        public static async Task<JsonObject> Body(HttpRequest request)
        {
            var text = await new StreamReader(request.Body).ReadToEndAsync();
            return string.IsNullOrWhiteSpace(text) ? new JsonObject(Options) : JsonNode.Parse(text, Options).AsObject();
        }

        /// <summary>
        /// A JSON reply of the node as it is (a row, an array of rows, or an envelope).
        /// </summary>
        public static IResult Reply(JsonNode node, int status = 200) => Results.Text(node?.ToJsonString() ?? "", "application/json", null, status);

        /// <summary>
        /// The row as a reply, or 404 where there is none, with the message as its body where given.
        /// </summary>
        public static IResult One(JsonObject row, string missing = null) => row == null ? Results.NotFound(missing) : Reply(row);

        /// <summary>
        /// The rows as a reply, bare or in a {"data": [...]} envelope, or 404 with a message where
        /// there are none.
        /// </summary>
        public static IResult Rows(IEnumerable<JsonObject> rows, bool envelope = false)
        {
            var array = Array(rows);
            return array.Count == 0 ? Reply(new JsonObject { ["message"] = "Data tidak ditemukan" }, 404) : Reply(envelope ? new JsonObject { ["data"] = array } : array);
        }

        public static JsonArray Array(IEnumerable<JsonObject> rows) => new JsonArray(rows.Cast<JsonNode>().ToArray());
    }
}
