// Part of the stand-in of the company's server: its data folder and database.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Mono.Data.Sqlite;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace RenreLioServer
{
    /// <summary>
    /// The data folder: the server database (made at the first start from Data/renrelio.sql and
    /// the templates in Data/templates), calculator.db (from Data/calculator.sql), the app update
    /// and the agents' downloads.
    /// </summary>
    public class ServerData
    {
        public const string DATABASE_NAME = "renrelio-server.db3";
        public const string CALCULATOR_NAME = "calculator.db";
        public const string APP_UPDATE_NAME = "renrelio_update.apk";

        private readonly string _folder;
        private readonly string _databasePath;

        private ServerData(string folder)
        {
            _folder = folder;
            _databasePath = Path.Combine(folder, DATABASE_NAME);
        }

        public string Folder { get { return _folder; } }
        public string DatabasePath { get { return _databasePath; } }
        public string DownloadsFolder { get { return Path.Combine(_folder, "downloads"); } }

        public static ServerData Open(string folder, string sourceFolder)
        {
            Directory.CreateDirectory(folder);
            var data = new ServerData(folder);
            if (!File.Exists(data._databasePath))
                data.CreateDatabase(sourceFolder);
            var calculatorPath = Path.Combine(folder, CALCULATOR_NAME);
            if (!File.Exists(calculatorPath))
                CreateFromSql(calculatorPath, Path.Combine(sourceFolder, "calculator.sql"));
            var updatePath = Path.Combine(folder, APP_UPDATE_NAME);
            if (!File.Exists(updatePath))
                File.WriteAllText(updatePath, "RenreLio app update: a placeholder of the server stand-in, not an Android package.\n");
            Directory.CreateDirectory(data.DownloadsFolder);
            return data;
        }

        private void CreateDatabase(string sourceFolder)
        {
            var temp = _databasePath + ".new";
            CreateFromSql(temp, Path.Combine(sourceFolder, "renrelio.sql"));
            using (var cn = Connect(temp))
                LoadTemplates(cn, Path.Combine(sourceFolder, "templates"));
            SqliteConnection.ClearAllPools();
            File.Move(temp, _databasePath);
        }

        private static void CreateFromSql(string path, string sqlPath)
        {
            if (File.Exists(path))
                File.Delete(path);
            var sql = File.ReadAllText(sqlPath);
            using (var cn = Connect(path))
                cn.Execute(sql);
        }

        /// <summary>
        /// Each file holds {"Name", "Number", "Description", "Json"}, Json being the form itself
        /// ({"controls": [...], "data": {...}}); it is kept as text, as the app stores it.
        /// </summary>
        private static void LoadTemplates(SqliteConnection cn, string folder)
        {
            if (!Directory.Exists(folder))
                return;
            var files = Directory.GetFiles(folder, "*.json");
            Array.Sort(files, StringComparer.Ordinal);
            foreach (var file in files)
            {
                var template = Json.ParseObject(File.ReadAllText(file, Encoding.UTF8));
                var form = template["Json"];
                var formText = form == null ? null : form.Type == JTokenType.String ? (string)form : form.ToString(Formatting.None);
                cn.Execute("INSERT OR REPLACE INTO ApplicationTemplate (Number, Name, Description, Json) VALUES (@Number, @Name, @Description, @Json)",
                    Sql.P("@Number", (string)template["Number"]),
                    Sql.P("@Name", (string)template["Name"]),
                    Sql.P("@Description", (string)template["Description"]),
                    Sql.P("@Json", formText));
            }
        }

        public SqliteConnection Connect()
        {
            return Connect(_databasePath);
        }

        public static SqliteConnection Connect(string path)
        {
            var cn = new SqliteConnection("Data Source=" + path + ";");
            cn.Open();
            return cn;
        }

        public string Setting(SqliteConnection cn, string name)
        {
            return cn.Scalar("SELECT Value FROM Setting WHERE Name = @Name", Sql.P("@Name", name)) as string;
        }

        public string FileInFolder(string name)
        {
            return Path.Combine(_folder, Path.GetFileName(name));
        }
    }

    public static class Sql
    {
        public static SqliteParameter P(string name, object value)
        {
            return new SqliteParameter(name, value ?? DBNull.Value);
        }

        public static int Execute(this SqliteConnection cn, string sql, params SqliteParameter[] parameters)
        {
            using (var cmd = Command(cn, sql, parameters))
                return cmd.ExecuteNonQuery();
        }

        public static object Scalar(this SqliteConnection cn, string sql, params SqliteParameter[] parameters)
        {
            using (var cmd = Command(cn, sql, parameters))
            {
                var value = cmd.ExecuteScalar();
                return value == DBNull.Value ? null : value;
            }
        }

        public static List<Dictionary<string, object>> Rows(this SqliteConnection cn, string sql, params SqliteParameter[] parameters)
        {
            var rows = new List<Dictionary<string, object>>();
            using (var cmd = Command(cn, sql, parameters))
            using (var reader = cmd.ExecuteReader())
            {
                while (reader.Read())
                {
                    var row = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
                    for (int i = 0; i < reader.FieldCount; i++)
                        row[reader.GetName(i)] = reader.IsDBNull(i) ? null : reader.GetValue(i);
                    rows.Add(row);
                }
            }
            return rows;
        }

        /// <summary>
        /// The table's columns in order, with the name of its INTEGER PRIMARY KEY (or null).
        /// </summary>
        public static List<string> Columns(this SqliteConnection cn, string table, out string key)
        {
            key = null;
            var columns = new List<string>();
            foreach (var row in cn.Rows("PRAGMA table_info(" + Quote(table) + ")"))
            {
                var name = (string)row["name"];
                columns.Add(name);
                if (Convert.ToInt32(row["pk"]) == 1)
                    key = name;
            }
            return columns;
        }

        public static string Quote(string identifier)
        {
            return "\"" + identifier.Replace("\"", "\"\"") + "\"";
        }

        private static SqliteCommand Command(SqliteConnection cn, string sql, SqliteParameter[] parameters)
        {
            var cmd = cn.CreateCommand();
            cmd.CommandText = sql;
            foreach (var parameter in parameters)
                cmd.Parameters.Add(parameter);
            return cmd;
        }
    }

    public static class Json
    {
        /// <summary>
        /// Dates stay the text the device sent (DateParseHandling.None), so they are stored as
        /// they came.
        /// </summary>
        public static JObject ParseObject(string text)
        {
            JToken token;
            try
            {
                using (var reader = new JsonTextReader(new StringReader(text)) { DateParseHandling = DateParseHandling.None })
                    token = JToken.ReadFrom(reader);
            }
            catch (JsonException ex)
            {
                throw new ReplyException(400, "not JSON: " + ex.Message);
            }
            var obj = token as JObject;
            if (obj == null)
                throw new ReplyException(400, "a JSON object was expected");
            return obj;
        }

        public static object ToValue(JToken token)
        {
            if (token == null)
                return null;
            switch (token.Type)
            {
                case JTokenType.Null:
                case JTokenType.Undefined:
                    return null;
                case JTokenType.Integer:
                    return (long)token;
                case JTokenType.Float:
                    return (double)token;
                case JTokenType.Boolean:
                    return (bool)token ? 1L : 0L;
                case JTokenType.String:
                    return (string)token;
                case JTokenType.Date:
                    return ((DateTime)token).ToString("s");
                case JTokenType.Object:
                case JTokenType.Array:
                    return token.ToString(Formatting.None);
                default:
                    return token.ToString();
            }
        }

        public static string Text(JToken token)
        {
            var value = ToValue(token);
            return value == null ? null : Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
