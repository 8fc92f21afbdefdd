/*
 * JSON-RPC request envelope. JsonProperty maps each property to its lowercase wire name, and the
 * params object carries the database, login and password.
 */
using Newtonsoft.Json;

namespace BOSSDashboard.Models
{
    public class JsonRequest
    {
        [JsonProperty("jsonrpc")]
        public string JsonRpc { get; set; }
        [JsonProperty("method")]
        public string Method { get; set; }
        [JsonProperty("params")]
        public Params Parameters { get; set; }
    }

    public class Params
    {
        [JsonProperty("db")]
        public string Database { get; set; }
        [JsonProperty("login")]
        public string Login { get; set; }
        [JsonProperty("password")]
        public string Password { get; set; }
    }
}
