// Stand-in for the FreeSql ORM, which no registry here serves: what FreeSqlRepository calls, over SQLite.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

using Microsoft.Data.Sqlite;

public interface IFreeSql
{
    bool CreateTable(Type type);
    long Count<T>(Func<T, bool> predicate);
    int Insert<T>(List<T> items);
}

namespace FreeSql
{
    public enum DataType
    {
        Sqlite
    }

    public class FreeSqlBuilder : IFreeSql
    {
        private string connectionString;

        /// <summary>
        /// Ignores dataType and providerType and always uses SQLite, whereas FreeSql picks its
        /// provider from dataType.
        /// </summary>
        public FreeSqlBuilder UseConnectionString(DataType dataType, string connectionString, Type providerType)
        {
            this.connectionString = connectionString;
            return this;
        }

        public IFreeSql Build()
        {
            // Returns the builder itself, whereas FreeSql's Build returns a separate IFreeSql
            // instance.
            return this;
        }

        public bool CreateTable(Type type)
        {
            return Run("SELECT name FROM sqlite_master WHERE name = $p", type.Name).Count == 0 && Run($"CREATE TABLE {type.Name} (Json TEXT)") != null;
        }

        public long Count<T>(Func<T, bool> predicate)
        {
            return Run($"SELECT Json FROM {typeof(T).Name}").Count(x => predicate(JsonSerializer.Deserialize<T>(x)));
        }

        public int Insert<T>(List<T> items)
        {
            items.ForEach(x => Run($"INSERT INTO {typeof(T).Name} VALUES ($p)", JsonSerializer.Serialize(x)));
            return items.Count;
        }

        private List<string> Run(string sql, string value = null)
        {
            using var connection = new SqliteConnection(connectionString);
            connection.Open();
            using var command = new SqliteCommand(sql, connection);
            command.Parameters.AddWithValue("$p", value);
            using var reader = command.ExecuteReader();
            var rows = new List<string>();
            while (reader.Read())
            {
                rows.Add(reader.GetString(0));
            }
            return rows;
        }
    }
}
