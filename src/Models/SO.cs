/*
 * Maps a JSON-RPC login response and its context. Currencies uses JsonProperty to map the numeric
 * JSON keys "12", "37" and "2" to properties, since C# names cannot start with a digit. Each of
 * the three currency classes has the same symbol, position and digits fields.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace BOSSDashboard.Models
{
    public class Currencies
    {
        [JsonProperty("12")]
        public _12 _12 { get; set; }

        [JsonProperty("37")]
        public _37 _37 { get; set; }

        [JsonProperty("2")]
        public _2 _2 { get; set; }
    }

    public class _12
    {
        public string symbol { get; set; }
        public string position { get; set; }
        public List<int> digits { get; set; }
    }

    public class _2
    {
        public string symbol { get; set; }
        public string position { get; set; }
        public List<int> digits { get; set; }
    }

    public class _37
    {
        public string symbol { get; set; }
        public string position { get; set; }
        public List<int> digits { get; set; }
    }

    /// <summary>
    /// The id is typed object, so it accepts whatever JSON type the server sends.
    /// </summary>
    public class OdooLoginRespon
    {
        public string jsonrpc { get; set; }
        public object id { get; set; }
        public Result result { get; set; }
    }

    public class UserCompanies
    {
        /// <summary>
        /// Lists of object are used because each JSON array mixes numbers and strings, and
        /// allowed_companies nests one such array per company.
        /// </summary>
        public List<object> current_company { get; set; }
        public List<List<object>> allowed_companies { get; set; }
    }

    public class UserContext
    {
        public string lang { get; set; }
        /// <summary>
        /// object, since the server sends false when no timezone is set and its name otherwise.
        /// </summary>
        public object tz { get; set; }
        public int uid { get; set; }
    }
}
