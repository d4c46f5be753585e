// Stand-in for SQL Server (sqlservr.exe), which can't be had here: a small server of its own, started as
// `sqlservr.exe -c -s <instance>`. It speaks TDS 7.4 on a loopback TCP port as SqlClient needs it (PRELOGIN
// without encryption, LOGIN7, SQL batches and RPC) and answers the SQL Server Resolution Protocol on UDP
// 1434 so that (local)\<instance> finds that port. While it runs it keeps logins (sa with an empty password
// at the start), databases (master and each one created), their users and db_owner members, and prints
// each change. It does what the setup steps send: sp_addlogin, sp_password, sp_grantdbaccess,
// sp_addrolemember, `select name from sysdatabases` and `CREATE DATABASE <name>`; anything else answers
// an error.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace SqlServer
{
    class Database
    {
        public readonly string Name;
        public readonly HashSet<string> Users = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        public readonly HashSet<string> Owners = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        public Database(string name)
        {
            Name = name;
        }
    }

    /// <summary>An error the server answers with: its number, class and message.</summary>
    class SqlError : Exception
    {
        public readonly int Number;
        public readonly byte Class;

        public SqlError(int number, byte errorClass, string message) : base(message)
        {
            Number = number;
            Class = errorClass;
        }
    }

    static class Server
    {
        static readonly object state = new object();
        static readonly Dictionary<string, string> logins = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase) { { "sa", "" } };
        static readonly Dictionary<string, Database> databases = new Dictionary<string, Database>(StringComparer.OrdinalIgnoreCase);

        static void Main(string[] args)
        {
            string instance = "MSSQLSERVER";
            for (int i = 0; i < args.Length - 1; i++)
                if (args[i] == "-s")
                    instance = args[i + 1];
            databases["master"] = new Database("master");

            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            // The resolution responder binds only to loopback, unlike SQL Server Browser, which
            // listens on all interfaces.
            var browser = new UdpClient(new IPEndPoint(IPAddress.Loopback, 1434));
            new Thread(() => Resolve(browser, instance, port)) { IsBackground = true }.Start();
            Console.WriteLine("SQL Server stand-in: instance " + instance + " on 127.0.0.1:" + port);
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                new Thread(() => Serve(client)) { IsBackground = true }.Start();
            }
        }

        /// <summary>SQL Server Resolution Protocol: an instance's name (CLNT_UCAST_INST) or all (CLNT_BCAST_EX, CLNT_UCAST_EX) give its TCP port.</summary>
        static void Resolve(UdpClient browser, string instance, int port)
        {
            byte[] answer = Encoding.ASCII.GetBytes("ServerName;" + Environment.MachineName + ";InstanceName;" + instance +
                ";IsClustered;No;Version;8.00.194;tcp;" + port + ";;");
            byte[] response = new byte[answer.Length + 3];
            response[0] = 0x05;
            BitConverter.GetBytes((ushort)answer.Length).CopyTo(response, 1);
            answer.CopyTo(response, 3);
            while (true)
            {
                var client = new IPEndPoint(IPAddress.Any, 0);
                byte[] request = browser.Receive(ref client);
                bool asked = request.Length > 0 && (request[0] == 0x02 || request[0] == 0x03);
                if (request.Length > 1 && request[0] == 0x04)
                    asked = Encoding.ASCII.GetString(request, 1, request.Length - 1).TrimEnd('\0').Equals(instance, StringComparison.OrdinalIgnoreCase);
                if (asked)
                    browser.Send(response, response.Length, client);
            }
        }

        static void Serve(TcpClient client)
        {
            using (client)
            using (NetworkStream stream = client.GetStream())
            {
                var session = new Session(stream);
                try { session.Run(); }
                catch (IOException) { }
            }
        }

        static Database Find(string name)
        {
            Database database;
            if (!databases.TryGetValue(name, out database))
                throw new SqlError(4060, 11, "Cannot open database \"" + name + "\" requested by the login. The login failed.");
            return database;
        }

        /// <summary>Checks a login and its database; the database it opens.</summary>
        public static string Login(string user, string password, string database)
        {
            lock (state)
            {
                string known;
                if (!logins.TryGetValue(user, out known) || known != password)
                    throw new SqlError(18456, 14, "Login failed for user '" + user + "'.");
                Database opened = Find(database.Length == 0 ? "master" : database);
                if (!user.Equals("sa", StringComparison.OrdinalIgnoreCase) && opened.Name != "master" && !opened.Users.Contains(user))
                    throw new SqlError(4060, 11, "Cannot open database \"" + opened.Name + "\" requested by the login. The login failed.");
                return opened.Name;
            }
        }

        /// <summary>Runs a batch: the names of the databases as rows, or none.</summary>
        public static List<string> Batch(string text)
        {
            text = text.Trim().TrimEnd(';').Trim();
            lock (state)
            {
                if (Regex.IsMatch(text, @"^select\s+name\s+from\s+(master\.dbo\.)?sysdatabases$", RegexOptions.IgnoreCase))
                    return new List<string>(databases.Keys);
                Match create = Regex.Match(text, @"^create\s+database\s+\[?(\w+)\]?$", RegexOptions.IgnoreCase);
                if (!create.Success)
                    throw new SqlError(50000, 16, "The SQL Server stand-in does not run this batch: " + text);
                string name = create.Groups[1].Value;
                if (databases.ContainsKey(name))
                    throw new SqlError(1801, 16, "Database '" + name + "' already exists. Choose a different database name.");
                databases[name] = new Database(name);
                Console.WriteLine("Database created: " + name);
                return null;
            }
        }

        /// <summary>Runs a stored procedure in the session's database with its named parameters.</summary>
        public static void Procedure(string name, Dictionary<string, string> parameters, string user, string database)
        {
            Func<string, string> parameter = key => parameters.TryGetValue(key, out string value) ? value : null;
            lock (state)
            {
                switch (Regex.Replace(name, @"^(\[?\w*\]?\.)*|[\[\]]", "").ToLowerInvariant())
                {
                    case "sp_addlogin":
                        // No permission check runs, so any login that got in can add logins,
                        // whereas SQL Server requires ALTER ANY LOGIN permission.
                        string login = parameter("@loginame");
                        if (logins.ContainsKey(login))
                            throw new SqlError(15025, 16, "The server principal '" + login + "' already exists.");
                        logins[login] = parameter("@passwd") ?? "";
                        Console.WriteLine("Login added: " + login);
                        break;
                    case "sp_password":
                        login = parameter("@loginame") ?? user;
                        if (!logins.ContainsKey(login))
                            throw new SqlError(15151, 16, "Cannot alter the login '" + login + "', because it does not exist or you do not have permission.");
                        // @old must match even for sa, whereas SQL Server lets a sysadmin reset a
                        // password without giving the old one.
                        if (logins[login] != (parameter("@old") ?? ""))
                            throw new SqlError(15211, 16, "Old (current) password incorrect for user. The password was not changed.");
                        logins[login] = parameter("@new") ?? "";
                        Console.WriteLine("Password changed: " + login);
                        break;
                    case "sp_grantdbaccess":
                        // The database user is always named after the login; @name_in_db, which
                        // SQL Server's sp_grantdbaccess accepts, is never read.
                        login = parameter("@loginame");
                        Database current = Find(database);
                        if (!logins.ContainsKey(login))
                            throw new SqlError(15007, 16, "'" + login + "' is not a valid login or you do not have permission.");
                        if (current.Users.Contains(login))
                            throw new SqlError(15023, 16, "User, group, or role '" + login + "' already exists in the current database.");
                        current.Users.Add(login);
                        Console.WriteLine("User added to " + current.Name + ": " + login);
                        break;
                    case "sp_addrolemember":
                        string role = parameter("@rolename"), member = parameter("@membername");
                        current = Find(database);
                        // db_owner is the only role known here, so fixed roles such as
                        // db_datareader, which SQL Server has in every database, give error 15014.
                        if (!"db_owner".Equals(role, StringComparison.OrdinalIgnoreCase))
                            throw new SqlError(15014, 16, "The role '" + role + "' does not exist in the current database.");
                        if (!current.Users.Contains(member))
                            throw new SqlError(15410, 11, "User or role '" + member + "' does not exist in this database.");
                        // Membership is only recorded; nothing here reads Owners, so being
                        // db_owner grants no extra rights, unlike in SQL Server.
                        current.Owners.Add(member);
                        Console.WriteLine("db_owner of " + current.Name + ": " + member);
                        break;
                    default:
                        throw new SqlError(2812, 16, "Could not find stored procedure '" + name + "'.");
                }
            }
        }
    }
}
