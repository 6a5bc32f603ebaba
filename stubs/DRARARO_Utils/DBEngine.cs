// Stand-in for DBEngine of the maker's DRARARO_Utils library (not served by any registry).
// SQL Server is not available on Linux, MariaDB stands in: every command text is rewritten from the
// given T-SQL into MariaDB's dialect and run through MySqlConnector. SqlCommand only carries text and
// parameters here; it is never opened on SqlClient.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using MySqlConnector;

namespace DRARARO_Utils
{
    public static class DBEngine
    {
        /// <summary>The error code every SqlException reports.</summary>
        const int SqlErrorCode = -2146232060;

        public static string connectionString;

        /// <summary>The database error of the last ExecCommand, or null when it succeeded.</summary>
        public static ExternalException LastException { get; private set; }

        static readonly KeyValuePair<string, string>[] Rewrites =
        {
            Rule(@"([\w.]+)\.value\s*\(\s*'\((.*?)\)\[1\]'\s*,\s*'(.*?)'\s*\)", "cast(nullif(dbo.XmlDecode(ExtractValue($1, '$2[1]')), '') as $3)"),
            Rule(@"([\w.]+)\.query\s*\(\s*'\((.*?)\)'\s*\)", "dbo.XmlDecode(ExtractValue($1, '$2'))"),
            Rule(@"set\s+(\w+)\.modify\s*\(\s*'replace value of \((\w+)\[1\]/text\(\)\)\[1\] with sql:variable\(""(@\w+)""\)'\s*\)",
                "set $1 = UpdateXML($1, '$2[1]', concat('<$2>', $3, '</$2>'))"),
            Rule(@"\[(\w+)\]\.\[(\w+)\]\.\[(\w+)\]", "$2.$3"),
            Rule(@"\[([A-Za-z_]\w*)\]", "$1"),
            Rule(@"\bas\s+varchar\b", "as char"),
            Rule(@"\bas\s+float\b", "as double"),
            Rule(@"with\s*\(\s*UPDLOCK\s*\)", ""),
            Rule(@"\+(?=\s*')|(?<='\s*)\+", "||"),
            Rule(@"^\s*(usp\w+)\s+(@\w+(?:\s*,\s*@\w+)*)\s*$", "call dbo.$1($2)"),
        };

        static KeyValuePair<string, string> Rule(string pattern, string replacement)
        {
            return new KeyValuePair<string, string>(pattern, replacement);
        }

        public static DataTable GetDataTable(string query)
        {
            return GetDataTable(CommandType.Text, query);
        }

        public static DataTable GetDataTable(CommandType type, string query)
        {
            return GetDataTable(type, query, null, null);
        }

        public static DataTable GetDataTable(CommandType type, string query, string[] names, object[] values)
        {
            return Fill(CreateCommand(type, query, names, values)).Tables[0];
        }

        public static DataSet ExecQuery(string query)
        {
            return Fill(CreateCommand(CommandType.Text, query));
        }

        public static int ExecCommand(string query)
        {
            return ExecCommand(CommandType.Text, query, null, null);
        }

        /// <summary>Returns the rows affected; a database error is kept in LastException, not thrown.</summary>
        public static int ExecCommand(CommandType type, string query, string[] names, object[] values)
        {
            LastException = null;
            try
            {
                using (MySqlConnection connection = Open())
                using (MySqlCommand command = ToMySql(CreateCommand(type, query, names, values), connection, null))
                    return command.ExecuteNonQuery();
            }
            catch (MySqlException ex)
            {
                LastException = new ExternalException(ex.Message, SqlErrorCode);
                return 0;
            }
        }

        public static SqlCommand CreateCommand(CommandType type, string query)
        {
            return CreateCommand(type, query, null, null);
        }

        public static SqlCommand CreateCommand(CommandType type, string query, string[] names, object[] values)
        {
            names = (names ?? new string[0]).Select(n => "@" + n.TrimStart('@')).ToArray();
            SqlCommand command = new SqlCommand(type == CommandType.StoredProcedure
                ? "call dbo." + query + "(" + string.Join(", ", names) + ")" : Translate(query));
            for (int i = 0; i < names.Length; i++)
                command.Parameters.AddWithValue(names[i], values[i] ?? DBNull.Value);
            return command;
        }

        /// <summary>Runs the commands in one transaction; on a failure it is rolled back and the error thrown.</summary>
        public static void ExecTran(List<SqlCommand> commands)
        {
            using (MySqlConnection connection = Open())
            using (MySqlTransaction transaction = connection.BeginTransaction())
            {
                foreach (SqlCommand command in commands)
                    using (MySqlCommand mysqlCommand = ToMySql(command, connection, transaction))
                        mysqlCommand.ExecuteNonQuery();
                transaction.Commit();
            }
        }

        public static string GetCurrentIdentity(string table)
        {
            return GetDataTable(CommandType.Text, "select IDENT_CURRENT(@table)", new[] { "table" }, new object[] { table })
                .Rows[0][0].ToString();
        }

        static string Translate(string query)
        {
            foreach (KeyValuePair<string, string> rule in Rewrites)
                query = Regex.Replace(query, rule.Key, rule.Value, RegexOptions.IgnoreCase);
            return RewriteTop(query);
        }

        /// <summary>select top N … becomes (select … limit N), ending at its closing parenthesis or before union all.</summary>
        static string RewriteTop(string query)
        {
            Match top;
            while ((top = Regex.Match(query, @"select\s+top\s+(\d+)\s+", RegexOptions.IgnoreCase)).Success)
            {
                bool inParentheses = query.Substring(0, top.Index).TrimEnd().EndsWith("(");
                int end = top.Index + top.Length, depth = 0;
                for (; end < query.Length; end++)
                {
                    if (query[end] == '(') depth++;
                    else if (query[end] == ')' && depth-- == 0) break;
                    else if (depth == 0 && Regex.IsMatch(query.Substring(end), @"^\s+union\s+all\b", RegexOptions.IgnoreCase)) break;
                }
                string select = "select " + query.Substring(top.Index + top.Length, end - top.Index - top.Length).TrimEnd()
                    + " limit " + top.Groups[1].Value;
                query = query.Substring(0, top.Index) + (inParentheses ? select : "(" + select + ")") + query.Substring(end);
            }
            return query;
        }

        static MySqlConnection Open()
        {
            MySqlConnection connection = new MySqlConnection(connectionString);
            connection.Open();
            using (MySqlCommand mode = new MySqlCommand("set session sql_mode = concat(@@sql_mode, ',PIPES_AS_CONCAT')", connection))
                mode.ExecuteNonQuery();
            return connection;
        }

        static MySqlCommand ToMySql(SqlCommand command, MySqlConnection connection, MySqlTransaction transaction)
        {
            MySqlCommand result = new MySqlCommand(command.CommandText, connection, transaction);
            foreach (SqlParameter parameter in command.Parameters)
                result.Parameters.AddWithValue(parameter.ParameterName, parameter.Value);
            return result;
        }

        static DataSet Fill(SqlCommand command)
        {
            DataSet result = new DataSet();
            using (MySqlConnection connection = Open())
            using (MySqlCommand mysqlCommand = ToMySql(command, connection, null))
                new MySqlDataAdapter(mysqlCommand).Fill(result);
            return result;
        }
    }
}
