/*
 * Automates setup of sample web applications and their SQL Server databases. QuickStart is the
 * entry point: it resolves the SDK, samples and setup folders from the registry and reads
 * Setup.xml. From those entries it creates IIS virtual directories, using IIsIPSecurity to allow
 * only local addresses, and creates databases and logins through DataBase. DataBase works against
 * the local NetSDK instance with system stored procedures, osql.exe and the service controller.
 * Most steps log a pass or fail entry through Tools.Log and return a boolean, so one failed step
 * does not stop the next.
 */
using System;
using System.Diagnostics;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Xml;
using System.Xml.XPath;
using System.Security.Cryptography;
using System.Collections;
using System.DirectoryServices;
using System.Runtime.InteropServices;
using System.Reflection;
using System.Windows.Forms;
using System.ServiceProcess;
using Microsoft.Win32;

namespace Samples
{
	#region DataBase class	
	/// <summary>
	/// Wraps administrative work on one SQL Server instance. Each call opens its own connection
	/// from the server name and admin credentials, and closes it in a finally block before
	/// returning.
	/// </summary>
	public class DataBase
	{
		#region public methods
		/// <summary>
		/// The one-argument form passes "sa" as the admin user and an empty password, which the
		/// AdminPassword setter turns into a pair of double quotes.
		/// </summary>
		public DataBase(string ServerName) : 
			this(ServerName, "sa", "")
		{ }		
		public DataBase(string ServerName, string AdminUserID, string AdminPassword) 
		{
			this.ServerName = ServerName;
			this.AdminUserID = AdminUserID;
			this.AdminPassword = AdminPassword;
		}
		#endregion
		#region private members
		string adminUserID;
		string adminPassword;
		string serverName;
		/// <summary>
		/// The string ends in "database=" so that callers append the database name. For example,
		/// server "(local)\NetSDK", user "sa" and password "x" plus "master" give
		/// "server=(local)\NetSDK;uid=sa;pwd=x;database=master".
		/// </summary>
		private string ConnectionString 
		{
			get { return "server=" + serverName +
					";uid=" + adminUserID +
					";pwd=" + adminPassword +
					";database="; }
		}
		#endregion
		#region properties
		public string AdminUserID 
		{
			get { return adminUserID; }
			set { adminUserID = value; }
		}
		/// <summary>
		/// A null or empty value is stored as two double-quote characters. That literal pair then
		/// appears in the connection string and after -P on the osql command line.
		/// </summary>
		public string AdminPassword 
		{
			get { return adminPassword; }
			set { adminPassword = (value!=null && value != "") ? value : "\"\""; }
		}

		public string ServerName 
		{
			get { return serverName; }
			set { serverName = value; }
		}
		#endregion
		#region database interfaces
		/// <summary>
		/// Creates a server login through sp_addlogin in master, with master as its default
		/// database. It returns false only when execution fails with an error other than the one
		/// handled below.
		/// </summary>
		public bool AddUserToSqlServer(string Login, string Password) 
		{
			bool success = true;
			try 
			{
				SqlConnection sqlConnection = new SqlConnection(ConnectionString + "master");

				SqlCommand sqlCommand = new SqlCommand("sp_addlogin", sqlConnection); 
				sqlCommand.CommandType = CommandType.StoredProcedure;
				// Logins and passwords are sized as sysname (128 characters), so they are sent whole.
				sqlCommand.Parameters.Add(new SqlParameter("@loginame", SqlDbType.NVarChar, 128));
				sqlCommand.Parameters.Add(new SqlParameter("@passwd", SqlDbType.NVarChar, 128));
				sqlCommand.Parameters.Add(new SqlParameter("@defdb", SqlDbType.NVarChar, 10));
				sqlCommand.Parameters["@loginame"].Value = Login;
				sqlCommand.Parameters["@passwd"].Value = Password;
				sqlCommand.Parameters["@defdb"].Value = "master";

				try
				{
					sqlConnection.Open();
					sqlCommand.ExecuteNonQuery();
					Tools.Log("SQL_User_Pass", Login);
				}
				catch(Exception e) 
				{
					// SqlException number 15025 is logged as information rather than failure, so
					// the method still returns true.
					if ((e is SqlException && ((SqlException) e).Number == 15025))
						Tools.Log("SQL_User_Info", Login, e);
					else 
					{
						Tools.Log("SQL_User_Fail", Login, e);
						success = false;
					}
				}
				finally { if (sqlConnection.State != ConnectionState.Closed) sqlConnection.Close(); }
			} 
			catch {}
			return success;
		}

		/// <summary>
		/// Sets the sa password through sp_password, passing an empty old password. The inner catch
		/// rethrows, so any open or execute error reaches the outer catch and makes the result
		/// false.
		/// </summary>
		public bool ChangeSAPassword(string Password)
		{
			bool success = true;
			try
			{
				SqlConnection sqlConnection = new SqlConnection(ConnectionString + "master");

				SqlCommand sqlCommand = new SqlCommand("sp_password", sqlConnection); 
				sqlCommand.CommandType = CommandType.StoredProcedure;
				sqlCommand.Parameters.Add(new SqlParameter("@old", SqlDbType.NVarChar, 10));
				sqlCommand.Parameters.Add(new SqlParameter("@new", SqlDbType.NVarChar, 128));
				sqlCommand.Parameters.Add(new SqlParameter("@loginame", SqlDbType.NVarChar, 10));
				sqlCommand.Parameters["@old"].Value = "";
				sqlCommand.Parameters["@new"].Value = Password;
				sqlCommand.Parameters["@loginame"].Value = "sa";

				try
				{
					sqlConnection.Open();
					sqlCommand.ExecuteNonQuery();
				}
				catch(Exception e) 
				{ throw e; }
				finally { if (sqlConnection.State != ConnectionState.Closed) sqlConnection.Close(); }
			} 
			catch { success = false; }
			return success;
		}

		/// <summary>
		/// Connects straight to the target database, grants the login access with sp_grantdbaccess,
		/// then adds it to db_owner with sp_addrolemember. The two calls must run in that order
		/// because the role grant needs the database user.
		/// </summary>
		public bool AddUserToDatabase(string login, string dbase) 
		{
			bool success = true;
			try 
			{
				SqlConnection sqlConnection = new SqlConnection(ConnectionString + dbase);

				SqlCommand sqlCommand = new SqlCommand("sp_grantdbaccess", sqlConnection); 
				sqlCommand.CommandType = CommandType.StoredProcedure;
				sqlCommand.Parameters.Add(new SqlParameter("@loginame", SqlDbType.NVarChar, 128));
				sqlCommand.Parameters["@loginame"].Value = login;

				// Both commands share one connection, so the role command can still run inside the
				// catch while the connection is open.
				SqlCommand roleCommand = new SqlCommand("sp_addrolemember", sqlConnection); 
				roleCommand.CommandType = CommandType.StoredProcedure;
				roleCommand.Parameters.Add(new SqlParameter("@rolename", SqlDbType.NVarChar, 10));
				roleCommand.Parameters.Add(new SqlParameter("@membername", SqlDbType.NVarChar, 128));
				roleCommand.Parameters["@rolename"].Value = "db_owner";
				roleCommand.Parameters["@membername"].Value = login;

				try
				{
					sqlConnection.Open();
					sqlCommand.ExecuteNonQuery();
					roleCommand.ExecuteNonQuery();
					Tools.Log("Database_User_Pass", dbase);
				}
				catch(Exception e) 
				{
					// Error 15023 is logged as information, and the role grant that the shared try
					// skipped is still made; success then rests on it.
					if ((e  is SqlException && ((SqlException) e).Number == 15023))
					{
						Tools.Log("Database_User_Info", dbase, e);
						try { roleCommand.ExecuteNonQuery(); }
						catch { success = false; }
					}
					else 
					{
						Tools.Log("Database_User_Fail", dbase, e);
						success = false;
					}
				}
				finally { if (sqlConnection.State != ConnectionState.Closed) sqlConnection.Close(); }
			} 
			catch { }
			return success;
		}

		/// <summary>
		/// Treats the presence of the NetSDK\Setup registry key under HKLM as proof that the
		/// instance is installed. A missing key and a registry error are logged under different
		/// entries.
		/// </summary>
		public bool SQLExists() 
		{
			try
			{
				RegistryKey rk = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Microsoft SQL Server\NetSDK\Setup");
				if (rk == null) 
				{
					Tools.Log("SQL_Detect_Fail_0");
					return false;
				}
				rk.Close();
				Tools.Log("SQL_Detect_Pass");
				return true;
			}
			catch (Exception e)
			{
				Tools.Log("SQL_Detect_Fail_1", e);
				return false;
			}
		}

		/// <summary>
		/// Reads every name in master's sysdatabases and reports a match. A connection or query
		/// error leaves found false, so an unreachable server looks the same as a missing database.
		/// </summary>
		public bool DataBaseExists(string Name) 
		{
			bool found = false;
			try 
			{
				SqlConnection sqlConnection = new SqlConnection(ConnectionString + "master");
				SqlCommand sqlCommand = new SqlCommand("select name from sysdatabases", sqlConnection); 
				try 
				{
					sqlConnection.Open();
					SqlDataReader dataDatabases = sqlCommand.ExecuteReader();
					while (dataDatabases.Read()) 
					{
						// The comparison ignores case, so "Pubs" matches "pubs".
						if (dataDatabases.GetString(0).ToLower() == Name.ToLower()) 
							found = true;
					}
				}
				catch { found = false; }
				finally { if (sqlConnection.State != ConnectionState.Closed) sqlConnection.Close(); }
			} 
			catch { }
			if (found)
				Tools.Log("Database_Found_Info", Name);
			return found;
		}

		/// <summary>
		/// Runs a setup script with osql.exe against (local)\NetSDK and waits for it to finish. The
		/// script path is joined to the short setup directory, and the result depends on the
		/// process exit code.
		/// </summary>
		public bool InstallDatabase(string sqlScript) 
		{
			bool success = true;
			string sqlServerPath = String.Empty;
			try 
			{
				using (RegistryKey cs = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Microsoft SQL Server\80\Tools\ClientSetup", true)) 
				{
					// The osql.exe folder is the SQLPath registry value plus "\Binn". It is
					// shortened so the command line carries no spaces.
					sqlServerPath = cs.GetValue("SQLPath").ToString() + "\\Binn";
				}
								
				sqlServerPath = Tools.GetShortPathName(sqlServerPath);
				string setupDirectory = QuickStart.ShortSetupDirectory;
				string commandArgs;
				// With an admin user, osql gets -U and -P. Only a null user switches to -E, which
				// uses the Windows identity. Both constructors set a user, so -E needs an explicit
				// null.
				if (AdminUserID != null) 
				{
					commandArgs = @"-S (local)\NetSDK -U " + AdminUserID + " -P " + AdminPassword +
							" -i " + Path.Combine(setupDirectory, sqlScript);
				}
				else 
					commandArgs = @"-S (local)\NetSDK -E -i " + 
						Path.Combine(setupDirectory, sqlScript);
                
                ProcessStartInfo commandInfo = new ProcessStartInfo(sqlServerPath +
						@"\osql.exe", commandArgs);
				commandInfo.WindowStyle = ProcessWindowStyle.Minimized;
				
				Process sqlScriptProc = Process.Start(commandInfo);
				sqlScriptProc.WaitForExit();
				
				// Any nonzero exit code is a failure and is logged next to the script name, for
				// example "instpubs.sql/1".
				if (sqlScriptProc.ExitCode == 0)
					Tools.Log("Install_Database_Pass", sqlScript);
				else 
				{
					Tools.Log("Install_Database_Fail_0", sqlScript +
							"/" + sqlScriptProc.ExitCode);
					success = false;
				}
				sqlScriptProc.Close();
			}
			catch(Exception e)
			{
				Tools.Log("Install_Database_Fail_1", sqlScript, e);
				success = false;
			}
			return success;
		}

		/// <summary>
		/// Requests a stop of the MSSQLServer service unless it is already stopped. It then polls
		/// until it sees Stopped or gives up.
		/// </summary>
		public static void SqlStop() 
		{
			ServiceController svc = new ServiceController("MSSQLServer");
			if (svc.Status != ServiceControllerStatus.Stopped) 
				svc.Stop();
			// Up to 120 polls at 250 ms each bound the wait to about 30 seconds. Refresh is needed
			// because the Status property does not update on its own.
			for (int i = 0; (svc.Status != ServiceControllerStatus.Stopped && i < 120); i++) 
			{
				svc.Refresh();
				System.Threading.Thread.Sleep(250);	
			}
			Tools.Log("SQL_Stop_Info");
		}


		/// <summary>
		/// Launches sqlservr.exe from the NetSDK Binn folder as a console process for the named
		/// instance and returns that process. It returns null when the key, the executable or the
		/// start is missing or fails.
		/// </summary>
		public static Process SqlStart(string InstanceName) 
		{
			Process proc = null;
			RegistryKey sqlKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Microsoft SQL Server\NetSDK\Setup");
			if (sqlKey != null) 
			{
				string sqlServerPath = Path.Combine(sqlKey.GetValue("SQLPath").ToString(), "Binn");
				if (File.Exists(sqlServerPath + "\\sqlservr.exe")) 
				{
					try 
					{
						ProcessStartInfo pinfo = new ProcessStartInfo();
						pinfo.FileName = Tools.GetShortPathName(sqlServerPath) + "\\sqlservr.exe";
						pinfo.Arguments = "-c -s " + InstanceName;
						pinfo.WindowStyle = ProcessWindowStyle.Minimized;
						proc = Process.Start(pinfo);
						Tools.Log("SQL_Start_Pass");
	
					}
					catch (Exception e) 
					{
						Tools.Log("SQL_Start_Fail_0", e);
					}
				}
				else 
					Tools.Log("SQL_Start_Fail_1");
			}
			// This 10-second pause runs on every path, including when nothing was started, giving
			// the server time to accept connections before the caller uses it.
			System.Threading.Thread.Sleep(10000); 
			return proc;
		}
		#endregion
	}
		#endregion
	#region IIsIPSecurity class
	/// <summary>
	/// Late-bound wrapper over the IPSecurity object of an IIS web directory. Reads and writes go
	/// through reflection on the COM type, and nothing reaches the metabase until SetInfo is
	/// called.
	/// </summary>
	public class IIsIPSecurity 
	{
		DirectoryEntry	entry;
		object			ipSecurity;
		readonly Type	iisIPSecurity;

		/// <summary>
		/// The schema check accepts any class name containing "iisweb", ignoring case. The
		/// IPSecurity value is fetched with GetEx and re-wrapped through its IUnknown as the COM
		/// type found from the CLSID, so InvokeMember can reach its properties.
		/// </summary>
		public IIsIPSecurity(DirectoryEntry Entry) 
		{
			if (Entry.SchemaClassName.ToLower().IndexOf("iisweb") < 0)
				throw new ArgumentException("DirectoryEntry must be of SchemaType IIsWebVirtualDir or IIsWebDirectory");
			this.entry = Entry;
			object ipSec = entry.Invoke("GetEx", new object[] {"IPSecurity"});
			IntPtr iUnknownForObject = Marshal.GetIUnknownForObject(ipSec);
			Guid iIsIPSecurityGuid =new Guid("{F3287520-BBA3-11D0-9BDC-00A0C922E703}");
			iisIPSecurity = Type.GetTypeFromCLSID(iIsIPSecurityGuid);
			ipSecurity = Marshal.GetTypedObjectForIUnknown(iUnknownForObject,iisIPSecurity);
		}

		/// <summary>
		/// Writes the changed IPSecurity object back into the entry with Put, then commits it with
		/// SetInfo. Property setters alone change only the in-memory COM object.
		/// </summary>
		public void SetInfo() 
		{            
			entry.Invoke("Put",new object[] {"IPSecurity",ipSecurity});
			entry.Invoke("SetInfo",new object[] {} );
		}
		
		#region properties
		/// <summary>
		/// The COM value comes back as an object and is parsed from its string form, for example
		/// "False" gives false.
		/// </summary>
		public bool GrantByDefault 
		{
			get 
			{
				return Boolean.Parse(iisIPSecurity.InvokeMember("GrantByDefault", BindingFlags.GetProperty, null, ipSecurity, new object[] {}).ToString());
			}
			set 
			{
				iisIPSecurity.InvokeMember("GrantByDefault", BindingFlags.SetProperty,null, ipSecurity, new object[] {value});            
			}        
		}
		/// <summary>
		/// Each getter returns a new ArrayList copy. Adding to it changes nothing until the list is
		/// assigned back through the setter, as CreateVRoot does.
		/// </summary>
		public ArrayList IPGrant 
		{
			get 
			{
				return new ArrayList((ICollection) iisIPSecurity.InvokeMember("IPGrant", BindingFlags.GetProperty, null, ipSecurity, new object[] {}));
			}

			set 
			{
				// The setters pass the COM property a plain object array built from the list, in
				// the same order.
				object[] sArray = new object[value.Count];
				value.CopyTo(sArray);
				iisIPSecurity.InvokeMember("IPGrant", BindingFlags.SetProperty,null, ipSecurity, new object[] { sArray } );
			}
		}
		public ArrayList IPDeny 
		{
			get 
			{
				return new ArrayList((ICollection) iisIPSecurity.InvokeMember("IPDeny", BindingFlags.GetProperty, null, ipSecurity, new object[] {}));
			}
			set 
			{
				object[] sArray = new object[value.Count];
				value.CopyTo(sArray);
				iisIPSecurity.InvokeMember("IPDeny", BindingFlags.SetProperty,null, ipSecurity, new object[] { sArray } );
			}
		}
		public ArrayList DomainGrant 
		{
			get 
			{
				return new ArrayList((ICollection) iisIPSecurity.InvokeMember("DomainGrant", BindingFlags.GetProperty, null, ipSecurity, new object[] {}));
			}
			set 
			{
				object[] sArray = new object[value.Count];
				value.CopyTo(sArray);
				iisIPSecurity.InvokeMember("DomainGrant", BindingFlags.SetProperty,null, ipSecurity, new object[] { sArray } );
			}
		} 
		public ArrayList DomainDeny 
		{
			get 
			{
				return new ArrayList((ICollection) iisIPSecurity.InvokeMember("DomainDeny", BindingFlags.GetProperty, null, ipSecurity, new object[] {}));
			}
			set 
			{
				object[] sArray = new object[value.Count];
				value.CopyTo(sArray);
				iisIPSecurity.InvokeMember("DomainDeny", BindingFlags.SetProperty,null, ipSecurity, new object[] { sArray } );
			}
		}
		#endregion
	}
	#endregion
	#region QuickStart class	
	/// <summary>
	/// Holds only static setup steps and path lookups. The private constructor prevents instances.
	/// </summary>
	public sealed class QuickStart 
	{
		private QuickStart() 
		{ }
		/// <summary>
		/// Writes four DWORD values into the .NETFramework\Switches key under HKLM, opening the key
		/// if it already exists.
		/// </summary>
		public static bool AddSwitchesRegKey() 
		{
			bool success = true;
			try 
			{
 				using (RegistryKey frameworkKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\.NETFramework", true)) 
				{
					using (RegistryKey switchesKey = frameworkKey.CreateSubKey("Switches")) 
					{
						switchesKey.SetValue("ABooleanSwitch", 1, RegistryValueKind.DWord);
						switchesKey.SetValue("ATraceSwitch", 4, RegistryValueKind.DWord); 				
						switchesKey.SetValue("TraceMethods", 1, RegistryValueKind.DWord);						
						switchesKey.SetValue("Arithmetic", 4, RegistryValueKind.DWord);						
					}
				}
				Tools.Log("QS_Registry_Add_Pass");
			}
			catch(Exception e) 
			{
				Tools.Log("QS_Registry_Add_Fail", e);
				success = false;
			}
			return success;
		}

		/// <summary>
		/// Removes the Switches key created by AddSwitchesRegKey. A failure, such as a missing key,
		/// is logged.
		/// </summary>
		public static bool DeleteSwitchesRegKey() 
		{
			bool success = true;
			try 
			{
 				using (RegistryKey frameworkKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\.NETFramework", true)) 
				{
					frameworkKey.DeleteSubKey("Switches");
				} 
				Tools.Log("QS_Registry_Remove_Pass");
			}
			catch(Exception e) 
			{ 
				Tools.Log("QS_Registry_Remove_Fail", e);
			}
			return success;
		}

		/// <summary>
		/// Points the sourceview setting in the QuickStart web.config at the long QuickStart path.
		/// The file is loaded and saved through the short path.
		/// </summary>
		public static bool SourceView() 
		{
			bool success = true;
			try 
			{
				XmlDocument xDoc = new XmlDocument();
				xDoc.Load(ShortQuickStartDirectory + "\\web.config");
				// Only the first matching add element is changed. If none exists, the null node
				// throws and the step is logged as failed.
				XmlNode xNodeToChange = xDoc.SelectSingleNode("descendant::system.web/sourceview/add");
				xNodeToChange.Attributes["value"].Value = QuickStartDirectory;
				xDoc.Save(ShortQuickStartDirectory + "\\web.config");
				Tools.Log("QS_Web_Config_Pass", ShortQuickStartDirectory + "\\web.config");
			}
			catch (Exception e) 
			{
				Tools.Log("QS_Web_Config_Fail", ShortQuickStartDirectory + "\\web.config", e);
				success = false;
			}
			return success;
		}

		private static string GetNetSamplePath() 
		{
			return Environment.GetEnvironmentVariable("NetSamplePath");
		}

		/// <summary>
		/// Deletes the QuickStart virtual directory under the first web site's root. It returns
		/// false when IIS is not detected or the lookup or delete throws.
		/// </summary>
		public static bool DeleteVirtualDirectories() 
		{
			if (!IISExists())
				return false;
			bool success = true;
			try 
			{
				DirectoryEntry rootEntry = new DirectoryEntry("IIS://localhost/w3svc/1/root");
				DirectoryEntry mDir = rootEntry.Children.Find("QuickStart", "IIsWebVirtualDir");
				rootEntry.Invoke("Delete", new object[] { "IIsWebVirtualDir", "QuickStart" });
				Tools.Log("IIS_VRoot_Remove_Pass", "QuickStart");
			}
			catch(Exception e) 
			{
				Tools.Log("IIS_VRoot_Remove_Fail", "QuickStart", e);
				success = false;
			}
			return success;
		}

		/// <summary>
		/// Detects IIS by checking whether the root of web site 1 exists in the IIS metabase.
		/// </summary>
		public static bool IISExists() 
		{
			bool exists = DirectoryEntry.Exists("IIS://localhost/w3svc/1/root");
			if (!exists)
				Tools.Log("IIS_Detect_Fail");
			return exists;
		}
	

		/// <summary>
		/// Creates one virtual directory for each VirtualDirectory item in Setup.xml and moves the
		/// optional progress meter. It returns false if any directory fails or the list cannot be
		/// read.
		/// </summary>
		public static bool CreateVirtualDirectories(WaitWindow waitWindow)
		{
			if (!IISExists())
				return false;
			bool success = true;
			string vRootPhysicalPath = String.Empty;
			try 
			{				
				XPathNodeIterator tIterator = Tools.ReadXmlIni(ShortSetupDirectory + "\\Setup.xml",
						"Setup/VirtualDirectory/Item");
				int c = 0;
				while (tIterator.MoveNext()) 
				{
					vRootPhysicalPath = tIterator.Current.GetAttribute("Path", tIterator.Current.NamespaceURI);
					// An item whose Path lacks "quickstart" is named after its last segment, so
					// "Tutorials\Hello" becomes "Hello". A QuickStart path such as
					// "QuickStart\aspplus" keeps its full value. This value becomes the virtual
					// directory name, while the physical path is the full Path under the samples
					// directory.
					if (vRootPhysicalPath.ToLower().IndexOf("quickstart") == -1)
						vRootPhysicalPath = vRootPhysicalPath.Substring(vRootPhysicalPath.LastIndexOf("\\")+1);
					if (waitWindow != null)
					{
						// Invoke marshals the update onto the window's UI thread. The integer
						// division c / 2 gives 20, 20, 21, 21 and so on for the items.
						waitWindow.Invoke(new WaitWindow.ChangeProgressMeter(
								waitWindow.ChangeProgressMeterStatus), new object[] { 20 + c / 2 });
						c += 1;
					}
					// CreateVRoot is evaluated first, so every remaining item is still created
					// after an earlier failure.
					success = CreateVRoot(tIterator.Current.GetAttribute("FriendlyName", tIterator.Current.NamespaceURI), 
							vRootPhysicalPath, SamplesDirectory + "\\" +
							tIterator.Current.GetAttribute("Path", tIterator.Current.NamespaceURI)) && success;
				}
			}
			catch(Exception e) 
			{
				// A failure to read the list fails the whole step.
				Tools.Log("IIS_VRoot_Create_Global_Fail", e);
				success = false;
			}
			return success;
		}

		/// <summary>
		/// Replaces any existing virtual directory of the given name with a new one, sets its
		/// access and authentication flags, applies IP limits, and marks it as an application.
		/// </summary>
		private static bool CreateVRoot(string Name, string VRootVirtualPath, string VRootPhysicalPath) 
		{
			bool success = true;
			try 
			{
				DirectoryEntry rootEntry = new DirectoryEntry("IIS://localhost/w3svc/1/root");
				try 
				{
					// Attempt to find existing virtual directory.
					DirectoryEntry oldMDir = rootEntry.Children.Find(VRootVirtualPath, "IIsWebVirtualDir");
					rootEntry.Invoke("Delete", new object[] { "IIsWebVirtualDir", VRootVirtualPath });
				}
				catch // No path by that name...
				{}
				// Create new virtual directory.
				DirectoryEntry mDir = rootEntry.Children.Add(VRootVirtualPath, "IIsWebVirtualDir");
				// The new entry is committed before its properties are written, and committed
				// again afterwards.
				mDir.CommitChanges();

				mDir.Properties["Path"][0] = VRootPhysicalPath;
				mDir.Properties["AccessWrite"][0] = false; // Security Policy: disable create, modify, and delete
				mDir.Properties["AccessRead"][0] = true;
				mDir.Properties["ContentIndexed"][0] = false;
				mDir.Properties["EnableDefaultDoc"][0] = true;
				mDir.Properties["AccessScript"][0] = true;
				mDir.Properties["KeyType"][0] = "IIsWebVirtualDir";
				mDir.Properties["EnableDirBrowsing"][0] = false;
				mDir.Properties["AppFriendlyName"][0] = Name;
				
				// A name containing "windowsauth", ignoring case, turns anonymous access off.
				// Every other directory allows anonymous, Basic and NTLM access.
				if (VRootVirtualPath.ToLower().IndexOf("windowsauth") >= 0)
				{
					mDir.Properties["AuthAnonymous"][0] = false;
					mDir.Properties["AuthBasic"][0] = true;
					mDir.Properties["AuthNTLM"][0] = true;
				}
				else
				{
					mDir.Properties["AuthAnonymous"][0] = true; 
					mDir.Properties["AuthBasic"][0] = true;
					mDir.Properties["AuthNTLM"][0] = true;
				}
			
				mDir.CommitChanges();

				// Every directory except those whose name contains "quickstart\" gets its IP
				// security restricted to the loopback address.
				if (VRootVirtualPath.ToLower().IndexOf("quickstart\\") == -1) 
				{
					// Set IP security so that only local machine can debug.
					IIsIPSecurity ipsec = new IIsIPSecurity(mDir);
					ipsec.GrantByDefault = false;
					ArrayList iplist = ipsec.IPGrant;
					string ipString = "127.0.0.1, 255.255.255.255";
					// Both the spaced and unspaced forms of the address entry are checked, so
					// running setup again does not add a duplicate grant.
					if (!iplist.Contains(ipString) && !iplist.Contains(ipString.Replace(" ", "")))
						iplist.Add(ipString);
					ipsec.IPGrant = iplist;
					ipsec.SetInfo();
				}

				// Create the application.
				mDir.Invoke("AppCreate", new object[] { true });
				mDir.CommitChanges();

				mDir.CommitChanges();
				Tools.Log("IIS_VRoot_Create_Pass",VRootVirtualPath);
			}
			catch(Exception e) 
			{
				Tools.Log("IIS_VRoot_Create_Fail", VRootVirtualPath, e);
				success = false;
			}
			return success;
		}

		/// <summary>
		/// Runs RegQS.bat from the setup directory with the short samples path as its argument,
		/// only if the file exists. Errors are logged.
		/// </summary>
		public static void RunRegisterBatch() 
		{
			string regBatch = ShortSetupDirectory + "\\RegQS.bat";
			if (File.Exists(regBatch)) {
				try 
				{
					ProcessStartInfo pinfo = new ProcessStartInfo(regBatch);
					pinfo.Arguments = ShortSamplesDirectory;
					pinfo.WindowStyle = ProcessWindowStyle.Minimized;
					using (Process proc = Process.Start(pinfo)) 
					{
						// Waits at most 20 seconds, and the pass entry follows that wait.
						proc.WaitForExit(20000);
						Tools.Log("QS_Register_Bat_Pass");
					}
				}
				catch(Exception e)
				{ 
					Tools.Log("QS_Register_Bat_Fail", e);
				}
			}
		}

		/// <summary>
		/// Creates the QuickStart login, then each database listed in Setup.xml, and grants the
		/// login db_owner in each. Progress and status text go to the optional wait window.
		/// </summary>
		public static bool AddQuickStartDataBases(string AdminUserID, string AdminPassword, 
				WaitWindow waitWindow)
		{
			bool success = true;
			string qsUserName = "QSUser";
			string qsUserPassword = "QSPassword";
			DataBase db = new DataBase(@"(local)\NetSDK", AdminUserID, AdminPassword);
			try 
			{
				XPathNodeIterator uIterator = Tools.ReadXmlIni(ShortSetupDirectory + "\\Setup.xml",
						"Setup/QSSqlLogin/Item");
				// Only the last QSSqlLogin item survives this loop. With no items, the built-in
				// user name and password are used.
				while (uIterator.MoveNext()) 
				{
					qsUserName = uIterator.Current.GetAttribute("UserID", uIterator.Current.NamespaceURI);
					qsUserPassword = uIterator.Current.GetAttribute("Password", uIterator.Current.NamespaceURI);
				}
				// The login is created before any database, because AddUserToDatabase grants
				// access to an existing login.
				success = db.AddUserToSqlServer(qsUserName, qsUserPassword) && success;
				
				using (RegistryKey sqlKey = Registry.LocalMachine.OpenSubKey(
						@"SOFTWARE\Microsoft\Microsoft SQL Server\NetSDK\Setup"))
				{
					// Data and log files are looked for in the Data folder under the instance's
					// SQLDataRoot registry value.
					string sqlDataPath = Path.Combine((string)sqlKey.GetValue("SQLDataRoot"), "Data");

					XPathNodeIterator dbIterator = Tools.ReadXmlIni(ShortSetupDirectory + "\\Setup.xml",
							"Setup/DataBase/Item");
					int b = 0;
					while (dbIterator.MoveNext()) 
					{
						if (waitWindow != null)
						{
							waitWindow.Invoke(new WaitWindow.ChangeLabelText(
									waitWindow.ChangeStatusLabelText), new object[] {
											"Creating SQL Databases: " +
											dbIterator.Current.GetAttribute("Name", 
											dbIterator.Current.NamespaceURI)});
							// The progress meter moves in steps of ten from 50, so the first
							// database shows 50 and the third shows 70.
							waitWindow.Invoke(new WaitWindow.ChangeProgressMeter(
									waitWindow.ChangeProgressMeterStatus), new object[] { 50 + 10 * b });
							b += 1;
						}
						// A database that already exists is not reinstalled, but the login is
						// still granted access to it below.
						if (!db.DataBaseExists(dbIterator.Current.GetAttribute("Name",
								dbIterator.Current.NamespaceURI))) 
						{
							// A data or log file already present blocks the install, and the
							// database counts as a failure.
							if (!File.Exists(Path.Combine(sqlDataPath, 
									dbIterator.Current.GetAttribute("DefaultData",
									dbIterator.Current.NamespaceURI))) &&
									!File.Exists(Path.Combine(sqlDataPath,
									dbIterator.Current.GetAttribute("DefaultLog",
									dbIterator.Current.NamespaceURI))))
							{
								success = db.InstallDatabase(
									dbIterator.Current.GetAttribute("Script", 
									dbIterator.Current.NamespaceURI)) &&
									success;
							}
							else 
							{
								Tools.Log("QS_Database_File_Exists", 
									"The database " + 
									dbIterator.Current.GetAttribute("Name",
									dbIterator.Current.NamespaceURI) + 
									" will not be created.");
								success = false;
							}
						}
						// The access grant runs for every listed database, whether it was just
						// created, already existed or failed to install.
						success = db.AddUserToDatabase(qsUserName,
								dbIterator.Current.GetAttribute("Name",
								dbIterator.Current.NamespaceURI)) && success;
					}
				}
			}
			catch(Exception e) 
			{
				Tools.Log("QS_Database_Global_Fail", e);
				success = false;
			}
			return success;
		}

		/// <summary>
		/// Sets NetSamplePath to the short samples directory only when its current value differs.
		/// </summary>
		public static bool AddNetSamplePath() 
		{
			bool success = true;
			try 
			{
				string qsPath = GetNetSamplePath();
				if (qsPath != ShortSamplesDirectory) 
				{
					Tools.SetEnvironmentVariable("NetSamplePath", ShortSamplesDirectory);
				}
				Tools.Log("QS_NetSamplePath_Add_Pass");
			}
			catch(Exception e) 
			{
				Tools.Log("QS_NetSamplePath_Add_Fail", e);
				success = false;
			}
			return success;
		}

		/// <summary>
		/// Deletes NetSamplePath only when it holds a value. A failure returns false without a log
		/// entry.
		/// </summary>
		public static bool DeleteNetSamplePath() 
		{
			bool success = true;
			try 
			{
				string qsPath = GetNetSamplePath();
				if ( qsPath != "" && qsPath != null) 
				{
					Tools.DeleteEnvironmentVariable("NetSamplePath");
				}		
				Tools.Log("QS_NetSamplePath_Remove_Pass", SetupDirectory);
			}
			catch 
			{ 
				success = false;
			}
	        return success;
		}

		/// <summary>
		/// Copies one page over another inside the short samples directory, overwriting the
		/// destination.
		/// </summary>
		public static bool SwapScaffoldingPage(string SourceFile, string DestinationFile) 
		{
			bool success = true;
			try 
			{
				string src = Path.Combine(ShortSamplesDirectory, SourceFile);
				string dest = Path.Combine(ShortSamplesDirectory, DestinationFile);
				File.Copy(src, dest, true);
				Tools.Log("SDK_Scaffolding_Pass", DestinationFile + "/" + SourceFile);
			}
			catch(Exception e) 
			{
				Tools.Log("SDK_Scaffolding_Fail", DestinationFile + "/" + SourceFile, e);
				success = false;
			}
			return success;
		}
		#region public properties
		/// <summary>
		/// Every read opens the .NETFramework key and reads sdkInstallRoot again. Samples,
		/// QuickStart and Setup are derived as nested folders beneath it.
		/// </summary>
		public static string SDKDirectory 
		{
			get {
				using (RegistryKey sdkKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\.NETFramework", true)) 
				{
					return sdkKey.GetValue("sdkInstallRoot").ToString();
				}
			}
		}

		public static string SamplesDirectory 
		{
			get { return Path.Combine(SDKDirectory, "Samples"); }
		}

		public static string QuickStartDirectory
		{
			get { return Path.Combine(SamplesDirectory, "QuickStart"); }
		}

		public static string SetupDirectory
		{
			get { return Path.Combine(SamplesDirectory, "Setup"); }
		}

		/// <summary>
		/// The short-path properties log the failure under their own name before rethrowing, so a
		/// caller's catch still sees the error.
		/// </summary>
		public static string ShortSDKDirectory
		{
			get 
			{
				try { return Tools.GetShortPathName(SDKDirectory); }
				catch (Exception e)
				{
					Tools.Log("SDK_Directory_Fail", "ShortSDKDirectory", e);
					throw e;
				}
			}
		}

		public static string ShortSamplesDirectory 
		{
			get 
			{
				try { return Tools.GetShortPathName(SamplesDirectory); }
				catch (Exception e)
				{
					Tools.Log("SDK_Directory_Fail", "ShortSamplesDirectory", e);
					throw e;
				}
			}
		}

		public static string ShortQuickStartDirectory 
		{
			get 
			{ 
				try { return Tools.GetShortPathName(QuickStartDirectory); }
				catch (Exception e)
				{
					Tools.Log("SDK_Directory_Fail", "ShortQuickStartDirectory", e);
					throw e;
				}
			}
		}

		public static string ShortSetupDirectory
		{
			get 
			{ 
				try { return Tools.GetShortPathName(SetupDirectory); }
				catch (Exception e)
				{
					Tools.Log("SDK_Directory_Fail", "ShortSetupDirectory", e);
					throw e;
				}
			}
		}
		#endregion
	}
	#endregion
}
