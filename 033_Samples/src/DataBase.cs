/*
 * Sets up sample databases on a local SQL Server, using ADO.NET calls to system stored procedures
 * and by starting osql and sqlservr as child processes. Each instance holds a server name and
 * admin credentials, and every SqlConnection it opens is built from these through
 * ConnectionString. Each instance method opens its own connection to master or to a named
 * database, logs its outcome through Tools.Log to the setup directory, and reports failure as a
 * false return. SqlStop and SqlStart are static and act on the service and on processes, not on
 * the stored credentials. The class itself enforces no call order.
 */
using System;
using System.Resources;
using System.Data.SqlClient;
using System.Diagnostics;
using Microsoft.Win32;
using System.ServiceProcess;
using System.Threading;

namespace Samples
{
	//used to perform operations against the local sql server.
	public class DataBase
	{
		/// <summary>
		/// Admin credentials used in every connection string and for the osql login in
		/// InstallDatabase.
		/// </summary>
		private string adminUserID,adminPassword;
		private string serverName;

		//Localhost sql server will be used to setup the database
		public DataBase(string ServerName) : this(ServerName,"sa","")
		{
		}
		/// <summary>
		/// Assigns through the property setters, so a null or empty AdminPassword is stored as a
		/// pair of literal double-quote characters.
		/// </summary>
		public DataBase(string ServerName, string AdminUserID, string AdminPassword)
		{
			this.ServerName = ServerName;
			this.AdminUserID = AdminUserID;
			this.AdminPassword = AdminPassword;
		}
		/// <summary>
		/// Ends with "database=" so callers append a database name, e.g. appending "master" yields
		/// "...;database=master".
		/// </summary>
		private string ConnectionString
		{
			get
			{
				return "server="+this.serverName+";uid="+this.adminUserID+";pwd="+this.adminPassword+";database=";
			}
		}
		public string AdminUserID
		{
			get {return this.adminUserID;}
			set {this.adminUserID = value;}
		}
		public string AdminPassword
		{
			get  {return this.adminPassword;}
			// Null or empty becomes a two-character string of double quotes, which then reaches
			// both the connection string and the osql -P argument.
			set {this.adminPassword = ((value == null) || (value == ""))?"\"\"":value;}
		}
		public string ServerName
		{
			get  {return this.serverName;}
			set {this.serverName= value;}
		}
		/// <summary>
		/// Creates a server login through sp_addlogin on master, with master as its default
		/// database. Returns true on success and also on error 15025, which is logged as the login
		/// already existing. Other errors from opening or executing are logged and return false.
		/// Exceptions thrown before the inner try are swallowed by the outer catch, and the method
		/// then returns true.
		/// </summary>
		public bool AddUserToSqlServer(string Login, string Password)
		{
			bool ok = true;
			try
			{
				//Add to SQL Server user list
				SqlConnection Cnn = new SqlConnection(ConnectionString +"master");
				SqlCommand Cmd  = new SqlCommand("sp_addlogin",Cnn);
				Cmd.CommandType = System.Data.CommandType.StoredProcedure;
				// Login names and passwords are declared as sysname (128 characters), so they are
				// sent whole.
				Cmd.Parameters.Add(new SqlParameter("@loginame", System.Data.SqlDbType.NVarChar, 128));
				Cmd.Parameters.Add(new SqlParameter("@passwd", System.Data.SqlDbType.NVarChar, 128));
				// @defdb is declared with size 10, which fits the value "master".
				Cmd.Parameters.Add(new SqlParameter("@defdb", System.Data.SqlDbType.NVarChar, 10));
				Cmd.Parameters["@loginame"].Value = Login;
				Cmd.Parameters["@passwd"].Value = Password;
				Cmd.Parameters["@defdb"].Value = "master";
				try
				{
					Cnn.Open();
					Cmd.ExecuteNonQuery();
					Tools.Log("Added samples database user " + Login, QuickStart.SetupDirectory);
				}
				catch(Exception e)
				{
					if((e is SqlException) && (((SqlException)e).Number == 15025)){
						Tools.Log("User " + Login + " already exists.\n " + e.Message, QuickStart.SetupDirectory);
					}
					else{
						Tools.Log("Could not add samples database login/password.\n " + e.Message, QuickStart.SetupDirectory);
						ok = false;
					}
				}
				finally
				{					
					// Closing in finally releases the connection on both the success and the error
					// path.
					if (Cnn.State != System.Data.ConnectionState.Closed)
						Cnn.Close();
				}
			}
			catch{}
			return ok;
		}
		/// <summary>
		/// Sets the sa password, passing an empty string as the old password. Any failure,
		/// including a wrong old password, ends without a log entry and returns false.
		/// </summary>
		public bool ChangeSAPassword(string Password)
		{
			bool ok = true;
			try
			{
				// Change the "SA" password.
				SqlConnection Cnn = new SqlConnection(ConnectionString + "master");
				SqlCommand Cmd = new SqlCommand("sp_password", Cnn);
				Cmd.CommandType = System.Data.CommandType.StoredProcedure;
				Cmd.Parameters.Add(new SqlParameter("@old", System.Data.SqlDbType.NVarChar, 10));
				Cmd.Parameters.Add(new SqlParameter("@new", System.Data.SqlDbType.NVarChar, 128));
				Cmd.Parameters.Add(new SqlParameter("@loginame", System.Data.SqlDbType.NVarChar, 10));
				Cmd.Parameters["@old"].Value = "";
				Cmd.Parameters["@new"].Value = Password;
				Cmd.Parameters["@loginame"].Value = "sa";
				try
				{
					Cnn.Open();
					Cmd.ExecuteNonQuery();
					Tools.Log("Modified sa password.", QuickStart.SetupDirectory);
				}
				catch (Exception ex)
				{
					throw ex;
				}
				finally
				{
					if (Cnn.State != System.Data.ConnectionState.Closed)
						Cnn.Close();
				}
			}
			catch{ok = false;}
			return ok;
		}
		/// <summary>
		/// Grants a login access to the named database with sp_grantdbaccess, then adds it to
		/// db_owner with sp_addrolemember, both on one connection to that database. Returns false
		/// when the grant fails with any number other than 15023, or when the role step fails.
		/// Exceptions outside the inner try are swallowed and give true.
		/// </summary>
		public bool AddUserToDatabase(string login, string dbase)
		{
			bool ok = true;
			try
			{
				//add user to samples database.
				SqlConnection Cnn = new SqlConnection(ConnectionString + dbase);
			
				SqlCommand Cmd  = new SqlCommand("sp_grantdbaccess",Cnn);
				Cmd.CommandType = System.Data.CommandType.StoredProcedure;
				Cmd.Parameters.Add(new SqlParameter("@loginame", System.Data.SqlDbType.NVarChar, 128));
				Cmd.Parameters["@loginame"].Value = login;
			
				SqlCommand Cmd2  = new SqlCommand("sp_addrolemember",Cnn);
				Cmd2.CommandType = System.Data.CommandType.StoredProcedure;
				Cmd2.Parameters.Add(new SqlParameter("@rolename", System.Data.SqlDbType.NVarChar, 10));
				Cmd2.Parameters.Add(new SqlParameter("@membername", System.Data.SqlDbType.NVarChar, 128));
				Cmd2.Parameters["@rolename"].Value = "db_owner";
				Cmd2.Parameters["@membername"].Value = login;
			
				try
				{
					Cnn.Open();
					Cmd.ExecuteNonQuery() ;
					// Runs only if the grant succeeded; if it throws, the catch below handles it
					// like a grant error, keyed on its error number.
					Cmd2.ExecuteNonQuery() ;
					Tools.Log("Added user " + login + " to database " + dbase + ".", QuickStart.SetupDirectory);
				}
				catch(Exception e)
				{
					// Error 15023 means the user already exists in this database. The role
					// membership step is then still run, and success rests on it.
					if((e is SqlException) && (((SqlException)e).Number == 15023)){
						Tools.Log("User " + login + " already exists in database " + dbase + ".\n " + e.Message, QuickStart.SetupDirectory);
						// The connection is still open here because the finally block has not yet
						// run.
						try{Cmd2.ExecuteNonQuery();}
						catch{ok = false;}
					}
					else{
						Tools.Log("Could not add user " + login + " to database " + dbase + ".\n" + e.Message, QuickStart.SetupDirectory);
						ok = false;
					}
				}
				finally
				{					
					if (Cnn.State != System.Data.ConnectionState.Closed)
						Cnn.Close();
				}
			}
			catch{}
			return ok;
		}
		
		/// <summary>
		/// Reports only whether the NetSDK registry key exists under HKLM; it does not check that
		/// the server is running. Registry errors are logged and return false.
		/// </summary>
		public bool SQLExists()
		{
			//Detect presence of NetSDK instance of SQL server			
			try{
				RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Microsoft SQL Server\NetSDK");
				if(key == null){
					Tools.Log("Could not detect NetSDK instance of SQL server.  Databases will not be installed.", QuickStart.SetupDirectory);	
					return false;
				}
				Tools.Log("Detected NetSDK instance of SQL server.", QuickStart.SetupDirectory);
				return true;
			}
			catch(Exception ex)
			{
				Tools.Log("Failed to open the registry during SQL server detection. " + ex.ToString(), QuickStart.SetupDirectory);
				return false;
			}
		}
		
		/// <summary>
		/// Compares names case-insensitively by lowercasing both, e.g. "Pubs" matches "pubs". Any
		/// connection or query error gives false, so an unreachable server looks the same as a
		/// missing database. Only a found database is logged.
		/// </summary>
		public bool DataBaseExists(string Name)
		{
			//Check for existance of QuickStart database
			bool exists = false;
			try
			{
				SqlConnection Cnn = new SqlConnection(ConnectionString +"master");
				SqlCommand Cmd = new SqlCommand("select name from sysdatabases",Cnn);
				try
				{
					Cnn.Open();
					SqlDataReader rdr = Cmd.ExecuteReader();
					// The loop keeps reading after a match; once exists is true it is never reset.
					while (rdr.Read())
						if (rdr.GetString(0).ToLower() == Name.ToLower())
						exists = true;
				}
				catch
				{
					exists=false;
				}
				finally
				{
					if (Cnn.State != System.Data.ConnectionState.Closed)
						Cnn.Close();
				}
			}
			catch{}
			if (exists)
				Tools.Log("Database " + Name + " already exists.", QuickStart.SetupDirectory);
			return exists;
		}

		/// <summary>
		/// Runs a script file, resolved against QuickStart.ShortSetupDirectory, through osql.exe in
		/// the Binn folder under the client tools SQLPath read from the registry. When AdminUserID
		/// is set it logs in with -U and -P; when it is null it uses -E. Success means osql exited
		/// with code 0. Any exception, such as a missing registry key or value, is logged and
		/// returns false.
		/// </summary>
		public bool InstallDatabase(string sqlScript)
		{
			bool ok= true;
			try
			{
				string realSqlScript = System.IO.Path.Combine(QuickStart.ShortSetupDirectory, sqlScript);
				string SQLPath = string.Empty;

				using (RegistryKey ClientSetup = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Microsoft SQL Server\80\Tools\ClientSetup", true))
				{
					SQLPath = ClientSetup.GetValue("SQLPath").ToString() + @"\Binn";
				}
				SQLPath = Tools.GetShortPathName(SQLPath);

				string sqlCmd;
				// No argument is quoted, so a value containing spaces would split into separate
				// osql arguments.
				if(AdminUserID != null)
					sqlCmd = "-S (local)\\NetSDK -U " + AdminUserID + " -P " + AdminPassword + " -i " + realSqlScript;
				else
					sqlCmd = "-S (local)\\NetSDK -E -i " + realSqlScript;
				
				ProcessStartInfo processStartInfo = new ProcessStartInfo(SQLPath + @"\osql.exe", sqlCmd);
				processStartInfo.WindowStyle = ProcessWindowStyle.Hidden;
				Process osqlProcess = Process.Start(processStartInfo);
				// Waits without a timeout until osql finishes, so ExitCode can be read.
				osqlProcess.WaitForExit();
				if(osqlProcess.ExitCode == 0)
					Tools.Log("Executed script " + sqlScript, QuickStart.SetupDirectory);
				else
				{
					Tools.Log("Error executing script " + sqlScript + ". ExitCode returned was " + osqlProcess.ExitCode, QuickStart.SetupDirectory);	
					ok = false;
				}
				osqlProcess.Close();
			}
			catch(System.Exception ex)
			{
				Tools.Log("Could not install database.\n" + ex.Message, QuickStart.SetupDirectory);
				ok = false;
			}
			return ok;
		}
		/// <summary>
		/// Stops the MSSQLServer service if it is not already stopped, then polls every 250 ms for
		/// up to 120 rounds, about 30 seconds. Refresh is needed because ServiceController caches
		/// Status. The log line is written even if the service has not reached Stopped.
		/// </summary>
		public static void SqlStop()
		{
			// Stop SQL Server first.
			ServiceController SQLServer = new ServiceController("MSSQLServer");  
			if (SQLServer.Status != ServiceControllerStatus.Stopped )
				SQLServer.Stop();  
			for (int i=0; (SQLServer.Status != ServiceControllerStatus.Stopped) && (i < 120); i++)
			{
				SQLServer.Refresh();
				Thread.Sleep(250);
			}
			Tools.Log("Stopped " + SQLServer.ServiceName + " service.", QuickStart.SetupDirectory);
		}
		/// <summary>
		/// Starts sqlservr.exe for the given instance as a hidden process with -c, from the Binn
		/// folder under the NetSDK Setup SQLPath. Returns the Process, or null when the key is
		/// missing, the executable is absent or Start throws. It sleeps 10 seconds before returning
		/// on every path.
		/// </summary>
		public static Process SqlStart(string InstanceName)
		{
			//Start the NetSDK instance

			Process sqlProcess=null;
			// Start NetSDK SQL Server instance.
			RegistryKey NetSDKSetup = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Microsoft SQL Server\NetSDK\Setup");
			
			if(NetSDKSetup != null)
			{
				string SQLPath = System.IO.Path.Combine(NetSDKSetup.GetValue("SQLPath").ToString(), "Binn");
				if(System.IO.File.Exists(SQLPath + @"\sqlservr.exe"))
				{
					try
					{
						ProcessStartInfo processStartInfo = new ProcessStartInfo();
						processStartInfo.FileName = Tools.GetShortPathName(SQLPath) + @"\sqlservr.exe";
						processStartInfo.Arguments = "-c -s " + InstanceName;
						processStartInfo.WindowStyle = ProcessWindowStyle.Hidden;
						sqlProcess = Process.Start(processStartInfo);
					}
					catch(Exception e)
					{
						Tools.Log("Could not start NetSDK instance of SQL server.  Databases will not be installed." + e.ToString(), QuickStart.SetupDirectory);
					}
				}
				else
				{
					Tools.Log("Could not start NetSDK instance of SQL server.  Databases will not be installed.", QuickStart.SetupDirectory);
					// Shows the Binn path that was checked in a message box, which blocks until it
					// is dismissed.
					System.Windows.Forms.MessageBox.Show(Tools.GetShortPathName(SQLPath));
				}
			}
			Thread.Sleep(10000);		
			return sqlProcess;
		}
	}
}
