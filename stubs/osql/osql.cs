// Stand-in for SQL Server's script tool osql.exe, which can't be had here:
// `osql -S server (-U user -P password | -E) -i file` runs the file's batches, split at lines of GO,
// through SqlClient, prints each error, and exits non-zero when a batch or the login failed.
// Mono drops the backslash of (local)\Instance from the arguments, so (local)Instance is read as it.
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Text;

static class Osql
{
    static int Main(string[] args)
    {
        var connection = new SqlConnectionStringBuilder();
        string file = null;
        for (int i = 0; i < args.Length; i++)
        {
            string value = i + 1 < args.Length ? args[i + 1] : null;
            switch (args[i])
            {
                case "-S": connection.DataSource = Server(value); i++; break;
                case "-U": connection.UserID = value; i++; break;
                case "-P": connection.Password = value; i++; break;
                case "-E": connection.IntegratedSecurity = true; break;
                case "-i": file = value; i++; break;
                default: file = null; i = args.Length; break;
            }
        }
        if (file == null)
        {
            Console.WriteLine("usage: osql -S server (-U login -P password | -E) -i inputfile");
            return 1;
        }
        bool failed = false;
        try
        {
            using (var sql = new SqlConnection(connection.ConnectionString))
            {
                sql.Open();
                foreach (string batch in Batches(File.ReadAllText(file)))
                {
                    try { new SqlCommand(batch, sql).ExecuteNonQuery(); }
                    catch (SqlException e) { Print(e); failed = true; }
                }
            }
        }
        catch (SqlException e)
        {
            Print(e);
            return 1;
        }
        return failed ? 1 : 0;
    }

    static string Server(string name)
    {
        if (name != null && name.StartsWith("(local)") && name.Length > 7 && name[7] != '\\')
            return @"(local)\" + name.Substring(7);
        return name;
    }

    static IEnumerable<string> Batches(string script)
    {
        var batch = new StringBuilder();
        foreach (string line in script.Split('\n'))
        {
            if (line.Trim().Equals("GO", StringComparison.OrdinalIgnoreCase))
            {
                if (batch.ToString().Trim().Length > 0)
                    yield return batch.ToString();
                batch.Clear();
            }
            else
                batch.Append(line).Append('\n');
        }
        if (batch.ToString().Trim().Length > 0)
            yield return batch.ToString();
    }

    static void Print(SqlException e)
    {
        foreach (SqlError error in e.Errors)
            Console.WriteLine("Msg {0}, Level {1}, State {2}, Server {3}, Line {4}{5}{6}",
                error.Number, error.Class, error.State, error.Server, error.LineNumber, Environment.NewLine, error.Message);
    }
}
