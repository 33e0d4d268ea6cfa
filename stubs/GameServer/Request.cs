// Stand-in for the game's server: one API request, with its account and the data tables the client ships.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public class Request
    {
        public readonly Server Server;
        public readonly JObject Json;
        public Account Account;

        public Request(Server server, JObject json)
        {
            Server = server;
            Json = json;
            if (json["sessionkey"] != null && json["user_oid"] != null)
            {
                Account = server.Store.Find((long)json["user_oid"]);
                if (Account == null || (long)Account.Data["account_tbl"]["sessionkey"] != (long)json["sessionkey"])
                    throw new ApiError(1009, "session expired");
            }
        }

        public string Cmd { get { return (string)Json["CMD"]; } }

        public T Get<T>(string key)
        {
            return Json[key].ToObject<T>();
        }

        /// <summary>The account of a command that needs a session.</summary>
        public Account User
        {
            get
            {
                if (Account == null)
                    throw new ApiError(1009, "no session");
                return Account;
            }
        }

        public JArray Table(string name)
        {
            return Server.Table(name);
        }
    }

    public partial class Server
    {
        private readonly Dictionary<string, JArray> tables = new Dictionary<string, JArray>();

        /// <summary>A data table of the AssetDirJson bundle (src/Bundles/AssetDirJson/NAME.json); a file holding one object
        /// (ExportAppConfigs) is a table of that one row.</summary>
        public JArray Table(string name)
        {
            lock (tables)
            {
                JArray table;
                if (!tables.TryGetValue(name, out table))
                {
                    string file = Path.Combine(Root, "src", "Bundles", "AssetDirJson", name + ".json");
                    string text = File.Exists(file) ? File.ReadAllText(file).Trim() : "[]";
                    tables[name] = table = text.StartsWith("{") ? new JArray(JObject.Parse(text)) : JArray.Parse(text);
                }
                return table;
            }
        }
    }
}
