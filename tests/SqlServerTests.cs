/*
 * Runs the current and the 033 Samples DataBase classes against a server process started from a
 * temporary install tree. It checks logins, passwords, database installs and owners by what the
 * server prints and by whether new connections succeed. SqlInstall builds the tree and registry
 * keys, and SqlServerRunning adds the started server. All SqlServerTests share one
 * SqlServerRunning through the class fixture, so each test must leave the server as it found it;
 * that is why the sa password and the deleted registry key are restored in finally blocks.
 * SqlStartTests builds its own install and has the sample code start the server.
 */
extern alias Samples033;
using System;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

/// <summary>
/// What a SQL Server install leaves for 001's and 033's DataBase: the stand-ins in &lt;root&gt;/sql/Binn, the
/// registry keys that point at them, and the .NET SDK's setup folder with the test data.
/// </summary>
public class SqlInstall : IDisposable
{
    /// <summary>
    /// Every registry key made below lives under SqlKey, so deleting it in Dispose removes them all
    /// at once.
    /// </summary>
    public const string SqlKey = @"SOFTWARE\Microsoft\Microsoft SQL Server", Server = @"(local)\NetSDK";
    public readonly string Root = Path.Combine(Path.GetTempPath(), "sql-" + Guid.NewGuid().ToString("N"));
    public string SetupDirectory => Path.Combine(Root, "sdk", "Samples", "Setup");

    public SqlInstall()
    {
        // The executables and the data folder's scripts are copied from the test output directory,
        // so the install owns copies it can delete.
        string binn = Path.Combine(Root, "sql", "Binn"), tests = AppDomain.CurrentDomain.BaseDirectory;
        Directory.CreateDirectory(binn);
        Directory.CreateDirectory(Path.Combine(Root, "Data"));
        Directory.CreateDirectory(SetupDirectory);
        foreach (string exe in new[] { "sqlservr.exe", "osql.exe" })
            File.Copy(Path.Combine(tests, exe), Path.Combine(binn, exe));
        foreach (string data in Directory.GetFiles(Path.Combine(tests, "data")))
            File.Copy(data, Path.Combine(SetupDirectory, Path.GetFileName(data)));
        // The setup key gives the server's folder and data root, and the ClientSetup key points at
        // the same sql folder. The install test that deletes that key shows InstallDatabase
        // depends on it.
        using (RegistryKey setup = Registry.LocalMachine.CreateSubKey(SqlKey + @"\NetSDK\Setup"))
        {
            setup.SetValue("SQLPath", Path.Combine(Root, "sql"));
            setup.SetValue("SQLDataRoot", Root);
        }
        using (RegistryKey client = Registry.LocalMachine.CreateSubKey(SqlKey + @"\80\Tools\ClientSetup"))
            client.SetValue("SQLPath", Path.Combine(Root, "sql"));
        using (RegistryKey framework = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Microsoft\.NETFramework"))
            framework.SetValue("sdkInstallRoot", Path.Combine(Root, "sdk"));
    }

    public virtual void Dispose()
    {
        // Pooled connections are cleared before the keys and folder are removed, so no pooled
        // connection outlives the install.
        SqlConnection.ClearAllPools();
        Registry.LocalMachine.DeleteSubKeyTree(SqlKey, false);
        Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\Microsoft\.NETFramework", false);
        Directory.Delete(Root, true);
    }

    /// <summary>
    /// The two DataBase types come from different assemblies with no common type, so the result is
    /// dynamic, and older picks the 033 one. Both default to sa with an empty password, the
    /// server's starting state.
    /// </summary>
    public static dynamic DataBase(bool older, string user = "sa", string password = "") =>
        older ? (dynamic)new Samples033::Samples.DataBase(Server, user, password) : new Samples.DataBase(Server, user, password);
}

/// <summary>The install with the SQL Server stand-in running.</summary>
public class SqlServerRunning : SqlInstall
{
    public readonly RunningProgram Process;

    public SqlServerRunning()
    {
        // The constructor waits until the server reports its instance, so no test connects before
        // the server is up.
        Process = new RunningProgram(Path.Combine(Root, "sql", "Binn", "sqlservr.exe"), "-c -s NetSDK");
        Assert.True(Process.WaitFor("instance NetSDK"), Process.Output);
    }

    public override void Dispose()
    {
        Process.Dispose();
        base.Dispose();
    }

    /// <summary>Runs a stored procedure as sa, as the setup steps do.</summary>
    public static void Procedure(string saPassword, string name, params string[] parameters)
    {
        using (var connection = new SqlConnection("server=" + Server + ";uid=sa;pwd=" + saPassword + ";database=master"))
        using (var command = new SqlCommand(name, connection) { CommandType = CommandType.StoredProcedure })
        {
            // parameters alternate names and values: ("@old", "a", "@new", "b") adds @old = "a"
            // and @new = "b".
            for (int i = 0; i < parameters.Length; i += 2)
                command.Parameters.AddWithValue(parameters[i], parameters[i + 1]);
            connection.Open();
            command.ExecuteNonQuery();
        }
    }
}

public class SqlServerTests : IClassFixture<SqlServerRunning>
{
    readonly SqlServerRunning sql;

    public SqlServerTests(SqlServerRunning sql)
    {
        this.sql = sql;
    }

    /// <summary>
    /// Each version gets its own login and database names, so the two runs on the shared server
    /// never collide.
    /// </summary>
    static string Suffix(bool older) => older ? "033" : "001";

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void AddUserToSqlServerAddsTheLoginOnce(bool older)
    {
        // Both longer than ten characters, so neither may be cut short.
        string login = "samplelogin" + Suffix(older);
        Assert.True(SqlInstall.DataBase(older).AddUserToSqlServer(login, "secretpassword"));
        // The trailing newline stops a longer login that begins with the same text from matching.
        Assert.True(sql.Process.WaitFor("Login added: " + login + Environment.NewLine), sql.Process.Output);
        Assert.True(SqlInstall.DataBase(older, login, "secretpassword").DataBaseExists("master"));

        // Adding the same login again still returns true but logs that it exists.
        string log = RunningProgram.Capture(() => Assert.True(SqlInstall.DataBase(older).AddUserToSqlServer(login, "other")));
        Assert.Contains("already exists", log);
        // A wrong sa password makes the add fail outright.
        Assert.False(SqlInstall.DataBase(older, "sa", "wrong").AddUserToSqlServer(login + "x", "secret"));
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void ChangeSAPasswordSetsTheNewPassword(bool older)
    {
        string password = "sapassword" + Suffix(older);
        Assert.True(SqlInstall.DataBase(older).ChangeSAPassword(password));
        try
        {
            Assert.True(SqlInstall.DataBase(older, "sa", password).DataBaseExists("master"));
            Assert.False(SqlInstall.DataBase(older, "sa", "wrong").DataBaseExists("master"));
            // Its old password is no longer empty, so a second change is refused, and says so.
            Assert.False(SqlInstall.DataBase(older, "sa", password).ChangeSAPassword("again"));
            Assert.False(SqlInstall.DataBase(older, "sa", "again").DataBaseExists("master"));
        }
        finally { SqlServerRunning.Procedure(password, "sp_password", "@old", password, "@new", "", "@loginame", "sa"); }
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void AddUserToDatabaseMakesTheUserItsOwner(bool older)
    {
        string login = "user" + Suffix(older), database = "db" + Suffix(older);
        // The login is made directly by stored procedure, so only AddUserToDatabase is under test
        // here.
        SqlServerRunning.Procedure("", "sp_addlogin", "@loginame", login, "@passwd", "x");
        // A one-batch script ended by GO, written into the setup folder where InstallDatabase
        // looks for scripts.
        File.WriteAllText(Path.Combine(sql.SetupDirectory, database + ".sql"), "CREATE DATABASE " + database + "\nGO\n");
        Assert.True(SqlInstall.DataBase(older).InstallDatabase(database + ".sql"));
        // The upper-case name still matches, so the lookup ignores case.
        Assert.True(SqlInstall.DataBase(older).DataBaseExists(database.ToUpper()));

        Assert.True(SqlInstall.DataBase(older).AddUserToDatabase(login, database));
        Assert.True(sql.Process.WaitFor("db_owner of " + database + ": " + login), sql.Process.Output);
        Assert.True(SqlInstall.DataBase(older, login, "x").DataBaseExists("master"));
        // Adding the same user again still returns true but logs that it exists.
        Assert.Contains("already exists", RunningProgram.Capture(() => Assert.True(SqlInstall.DataBase(older).AddUserToDatabase(login, database))));
        Assert.False(SqlInstall.DataBase(older).AddUserToDatabase(login, "nosuchdb"));
        Assert.False(SqlInstall.DataBase(older).DataBaseExists("nosuchdb"));
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void InstallDatabaseFailsWhenTheScriptOrOsqlFails(bool older)
    {
        // Dropping a table that does not exist makes the script fail, and InstallDatabase must
        // report that.
        File.WriteAllText(Path.Combine(sql.SetupDirectory, "bad.sql"), "DROP TABLE nothing\nGO\n");
        Assert.False(SqlInstall.DataBase(older).InstallDatabase("bad.sql"));
        // Without the client tools key the install cannot run, and the key is restored because the
        // fixture's install is shared.
        Registry.LocalMachine.DeleteSubKeyTree(SqlInstall.SqlKey + @"\80");
        try { Assert.False(SqlInstall.DataBase(older).InstallDatabase("pubs.sql")); }
        finally { Registry.LocalMachine.CreateSubKey(SqlInstall.SqlKey + @"\80\Tools\ClientSetup").SetValue("SQLPath", Path.Combine(sql.Root, "sql")); }
    }

    [Fact]
    public void AddQuickStartDataBasesCreatesTheListedDatabasesForItsLogin()
    {
        // Without a window the step only creates things, and the server's printed lines confirm
        // the login, each database and each owner.
        Assert.True(Samples.QuickStart.AddQuickStartDataBases("sa", "", null));
        foreach (string line in new[] { "Login added: QSUser", "Database created: pubs", "Database created: Northwind", "db_owner of pubs: QSUser", "db_owner of Northwind: QSUser" })
            Assert.True(sql.Process.WaitFor(line), sql.Process.Output);

        using (var window = new Samples.WaitWindow())
        {
            window.Show();
            // The second run still returns true while the login and databases already exist, and
            // this time it reports progress to the window.
            Assert.True(Samples.QuickStart.AddQuickStartDataBases("sa", "", window));
            // After the last database the meter stands at 60 and the label names Northwind.
            Assert.Equal(60, WindowsFormsTests.Field<ProgressBar>(window, "progressMeter").Value);
            Assert.Equal("Creating SQL Databases: Northwind", WindowsFormsTests.Field<Label>(window, "statusLabel").Text);
        }
    }
}

public class SqlStartTests
{
    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void SqlStartRunsTheServerNamedInTheRegistry(bool older)
    {
        // Each case gets a fresh install, so SqlStart must start the server from the registry path
        // rather than use a fixture's process.
        using (var install = new SqlInstall())
        {
            Func<Process> start = () => older ? Samples033::Samples.DataBase.SqlStart("NetSDK") : Samples.DataBase.SqlStart("NetSDK");
            Process server = start();
            Assert.NotNull(server);
            // The server is killed in finally, so a failed check does not leave it running into
            // the next case.
            try { Assert.True(SqlInstall.DataBase(older).DataBaseExists("master")); }
            finally { server.Kill(); server.WaitForExit(); }

            // With the instance's key deleted, SqlStart finds nothing to start and returns null.
            Registry.LocalMachine.DeleteSubKeyTree(SqlInstall.SqlKey + @"\NetSDK");
            Assert.Null(start());
        }
    }
}
