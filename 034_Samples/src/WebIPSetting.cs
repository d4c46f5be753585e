using System;
using System.Collections;
using System.ComponentModel;
using System.Reflection;
using System.Windows.Forms;
using System.DirectoryServices;
using System.Runtime.InteropServices;

namespace Samples
{
	/// <summary>
	// IISIPSecuirty class for handling the IPSecurity attrubute of the IIS Namespace
	/// </summary>
	public class IIsIPSecurity
	{
		// Directory Entry object for the IIS object to be manipulated
		private DirectoryEntry entry;
		// the IIS IPSecurity object to be manipulated
		private object ipSecurity;
		// type for the IIsIPSecurity
		private Type iisIPSecurity;

		public IIsIPSecurity(System.DirectoryServices.DirectoryEntry Entry)
		{
			// Matching "iisweb" anywhere in the lower-cased schema name accepts both
			// IIsWebVirtualDir and IIsWebDirectory. Any other entry throws before the IPSecurity
			// value is read.
			if (Entry.SchemaClassName.ToLower().IndexOf("iisweb") < 0)
				throw (new ArgumentException("DirectoryEntry must be of SchemaType IIsWebVirtualDir or IIsWebDirectory") );
			
			entry = Entry;
			// get the IIS IPSecurity object
			object entryObject	= entry.Invoke("GetEx", new Object[] {"IPSecurity"});
			// get the IUnknown for the IIS IPSecurity object
			IntPtr IUnk	= Marshal.GetIUnknownForObject(entryObject);
			// IIsIPSecurity CLSID {F3287520-BBA3-11D0-9BDC-00A0C922E703}
			System.Guid	iisIPSec	= new System.Guid("{F3287520-BBA3-11D0-9BDC-00A0C922E703}");
			// get the type for the IIsIPSecurity
			iisIPSecurity	= Type.GetTypeFromCLSID( iisIPSec );
			// recast the IIS IPSecurity object using the new type
			ipSecurity			= Marshal.GetTypedObjectForIUnknown(
				IUnk, iisIPSecurity );
		}
			
		/// <summary>
		/// Put copies the edited IPSecurity object back into the entry's cache, and SetInfo then
		/// commits that cache. Without the Put, the edits made through the properties are never
		/// saved.
		/// </summary>
		public void SetInfo()
		{
			entry.Invoke("Put", new object[] {"IPSecurity", ipSecurity});
			entry.Invoke("SetInfo", new object[0]);
		}

		// returns true if everything is granted by default, false if everything is denied by default
		public bool GrantByDefault
		{
			get
			{
				// The value comes back late-bound as an object, so it is turned back into a bool
				// through its string form, "True" or "False".
				object grantByDefault = iisIPSecurity.InvokeMember(
					"GrantByDefault", BindingFlags.GetProperty, null, ipSecurity, new object[0] );
				
				// since the return type is a boolean, object.ToString() internally casts
				// the object accordingly
				return Boolean.Parse( grantByDefault.ToString() );
			}
			set
			{
				iisIPSecurity.InvokeMember( "GrantByDefault", BindingFlags.SetProperty,
					null, ipSecurity, new object[1] { value } );
			}
		}
		
		// property allowing retrieval/setting of granted IP addresses
		public System.Collections.ArrayList IPGrant
		{
			get
			{
				// get a tab delimited array of granted IP addresses
				object ips = iisIPSecurity.InvokeMember(
					"IPGrant", BindingFlags.GetProperty, null, ipSecurity, new object[0] );
				
				// create an arraylist respresentation of the tab delmited array
				ArrayList	newIPArray	= new ArrayList((ICollection) ips);
				
				// return the arraylist
				return newIPArray;
			}
			// The array is wrapped in another object[] so InvokeMember passes it as the single
			// property value, not as a list of separate arguments.
			set
			{
				// get an objects array to store the contents of the arraylist
				object[] objArr = new object[value.Count];
				value.CopyTo( objArr );
				
				// set the ips this way
				iisIPSecurity.InvokeMember( "IPGrant", BindingFlags.SetProperty, null, 
					ipSecurity, new object[] { objArr } );
			}
		}
		
		//Property used to retrieve and set IPs that are to be denied
		public System.Collections.ArrayList IPDeny
		{
			get
			{
				object deniedIPs = iisIPSecurity.InvokeMember(
					"IPDeny", BindingFlags.GetProperty, null, ipSecurity, new object[0] );
				
				ArrayList	newIPArray	= new ArrayList((ICollection)deniedIPs);
				
				return newIPArray;
			}
			set
			{
				object[] objArr = new object[value.Count];
				value.CopyTo( objArr );
				
				iisIPSecurity.InvokeMember( "IPDeny", BindingFlags.SetProperty, null,
					ipSecurity, new object[] { objArr } );
			}
		}
		
		//Domain Grant: granted ip addresses by domain (DNS only, not WINS)
		public System.Collections.ArrayList DomainGrant
		{
			get
			{
				object grantedDomains = iisIPSecurity.InvokeMember(
					"DomainGrant", BindingFlags.GetProperty, null, ipSecurity, new Object[0] );
				
				ArrayList	newIPArray	= new ArrayList((ICollection)grantedDomains);
				
				return newIPArray;				
			}
			set
			{
				object[] objArr = new object[value.Count];
				value.CopyTo( objArr );
				
				iisIPSecurity.InvokeMember( "DomainGrant", BindingFlags.SetProperty, 
					null, ipSecurity, new object[] { objArr } );
			}
		}
		
		//DomainDeny: denied ip addresses by domain (DNS only, not WINS)
		public System.Collections.ArrayList DomainDeny
		{
			get
			{
				object deniedDomains = iisIPSecurity.InvokeMember(
					"DomainDeny", BindingFlags.GetProperty, null, ipSecurity, new object[0] );
				
				ArrayList	newIPArray	= new ArrayList((ICollection)deniedDomains);
				
				return newIPArray;
			}
			set
			{
				object[] objArr = new object[value.Count];
				value.CopyTo( objArr );
				
				iisIPSecurity.InvokeMember( "DomainDeny", BindingFlags.SetProperty,
					null, ipSecurity, new object[] { objArr } );
			}
		}
	}
}

namespace WebIPSetting
{
	using System.DirectoryServices;
	using Samples;

	public partial class Form1 : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Button button2;
		private System.Windows.Forms.Button button1;
		private System.Windows.Forms.Button button3;
		private System.Windows.Forms.TextBox urlBox;
		private System.Windows.Forms.RadioButton denyAll;
		private System.Windows.Forms.RadioButton grantAll;
	
		private System.Windows.Forms.StatusBar statusBar;
		private System.Windows.Forms.Label ipLabel;
		private System.Windows.Forms.TextBox ipBox;
	
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		public Form1()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}
		
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		public new void Dispose()
		{
			base.Dispose();
			if(components != null)
				components.Dispose();
		}

		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		public static void Main(string[] args) 
		{
			Application.Run(new Form1());
		}
			
		bool IISExists()
		{
			// detects if the local IIS server is running
			return (DirectoryEntry.Exists( "IIS://localhost/w3svc/1/root") );
		}

		/// <summary>
		// updates the status bar based on the information in the URLBox
		/// </summary>
		private void UpdateStatusBar()
		{
			try
			{
				// change to lower case
				string Url = urlBox.Text;
				Url	= Url.ToLower();

				// replace http:// to IIS://
				string absPath = Url.Replace("http://","IIS://");

				// remove right slash from statusbar
				absPath = absPath.TrimEnd(new Char[] {'/'});

				// replace localhost/... with localhost/w3svc/1/root/...
				int slashIndex = absPath.IndexOf( "/" , 6 );
				if (slashIndex == -1)
					slashIndex = absPath.Length;
				
				absPath = absPath.Insert( slashIndex, "/w3svc/1/root" );
				
				// set that value to the statusbar's text
				statusBar.Text = absPath;
			}
			catch
			{
				statusBar.Text = "Invalid URL";
			}
		}

		/// <summary>
		// updates the form with the information stored at the specified URL
		/// </summary>
		/// <param name="adPath"></param>
		private void UpdateForm(string adPath)
		{
			try
			{
				// get the IIsIPSecurity object for this Active Directory path
				IIsIPSecurity ipSecurity	= GetSecurityObject( adPath );

				ArrayList ipArray;
				// update the form based on the information in the Active Directory
				if (ipSecurity.GrantByDefault)
				{
					// Setting Checked raises CheckedChanged, which clears ipBox. The box must
					// therefore be filled after the radio button is set, never before.
					grantAll.Checked	= true;						
					ipArray				= ipSecurity.IPDeny;
				}
				else
				{
					denyAll.Checked		= true;
					ipArray				= ipSecurity.IPGrant;
				}

				// get the IParray and store it in the box
				ipBox.Text			= "";
				string[] sArr		= new string[ipArray.Count];
				for (int i = 0; i < ipArray.Count; i++)
					sArr[i]			= ipArray[i].ToString();
			
				ipBox.Lines			= sArr;
			}
			catch
			{
				MessageBox.Show("Could not get Active Directory object for\n" +
					adPath + "\nPlease confirm it is a valid URL on the local web server");
			}
		}

		/// <summary>
		// insures that the URL path specified by the user is valid, reports error if not
		/// </summary>
		/// <param name="Path"></param>
		/// <returns></returns>
		private bool VerifyPath(string Path)
		{
			if (Path.ToLower().IndexOf("iis://") != -1)
				return true;

			MessageBox.Show("The URL specified is invalid.\nPlease verify the URL and try again.\nValid URLs " +
				"are of the form:\nhttp://localhost/QuickStart");
			
			return false;			
		}

		private Samples.IIsIPSecurity GetSecurityObject(string Path)
		{
			DirectoryEntry entry		= new DirectoryEntry(Path);
			Samples.IIsIPSecurity	ipSecurity	= new Samples.IIsIPSecurity(entry);

			return ipSecurity;
		}

		private void button1_Click(object sender, System.EventArgs e)
		{
			Close();
		}

		private void grantAll_CheckedChanged(object sender, System.EventArgs e)
		{
			if (grantAll.Checked)
				ipLabel.Text = "Denied IP Addresses";
			ipBox.Text = "";
		}

		private void denyAll_CheckedChanged(object sender, System.EventArgs e)
		{
			if (denyAll.Checked)
				ipLabel.Text = "Granted IP Addresses";
			ipBox.Text = "";
		}

		private void urlBox_TextChanged(object sender, System.EventArgs e)
		{
			UpdateStatusBar();	
		}

		private void Form1_Load(object sender, System.EventArgs e)
		{
			UpdateStatusBar();
			// Only site 1's root is probed. If it is missing, the form stays empty even when the
			// URL names some other site.
			if (IISExists())
				UpdateForm( statusBar.Text );
			else
				MessageBox.Show( "Could not detect local IIS server.\n" + 
					"Please verify that the IIS web service is running." );
		}

		private void button3_Click(object sender, System.EventArgs e)
		{
			// store the URL before retrieval
			string Path				= statusBar.Text;
			
			// notify the user that something is happening
			statusBar.Text			= "Retrieving virtual directory IP setting...";			
			if (VerifyPath(Path))
				UpdateForm( Path );

			UpdateStatusBar();
		}

		private void button2_Click(object sender, System.EventArgs e)
		{
			string Path			= statusBar.Text;
			
			statusBar.Text		= "Updating virtual directory IP setting...";
			if (VerifyPath(Path))
			{
				try
				{
					// get the Samples.IIsIPSecurity object for the QuickStart
					// virtual directory
					Samples.IIsIPSecurity ipSecurity;
					
					try
					{
						ipSecurity = GetSecurityObject( Path );
					}
					catch
					{
						MessageBox.Show("Could not get Active Directory object for\n" +
							Path + "\nPlease confirm it is a valid URL on the local web server");
						UpdateStatusBar();
						return;
					}

					// The default is written first, so it is saved even when the list below is
					// empty and nothing is written to it.
					ipSecurity.GrantByDefault	= grantAll.Checked;
					
					ArrayList ipArray			= new ArrayList( ipBox.Lines );

					// An empty box leaves the stored IPDeny or IPGrant list as it was, and SetInfo
					// still commits the new default.
					if (ipArray.Count != 0)
					{						
						for (int i = 0; i < ipArray.Count; i++)
						{
							ipArray[i]			= ipArray[i].ToString().Trim();
							ipArray[i]			= ipArray[i].ToString().Replace(" ", "");
						}

						// Each pass blanks every other copy of entry i, then removes entry i if it
						// is blank. For example, {"a","","a"} becomes {"a","",""}, which becomes
						// {"a"}. The first copy is kept and the original order is preserved.
						for (int i = 0; i < ipArray.Count; i++)
						{
							for (int j = 0; j < ipArray.Count; j++)
							{
								if (ipArray[i].ToString() == ipArray[j].ToString() && i != j)
									ipArray[j]	= "";
							}
							if ( ipArray[i].ToString() == "" )
							{
								ipArray.RemoveAt( i );
								// Stepping back one re-checks the entry that moved into slot i
								// after RemoveAt.
								i--;
							}
						}
					
						// set the IP Addresses in the IIS database
						if (grantAll.Checked)
							ipSecurity.IPDeny	= ipArray;
						else
							ipSecurity.IPGrant	= ipArray;
					}
					
					// update the ActiveDirectory
					ipSecurity.SetInfo();
				
					MessageBox.Show("Updated virtual directory " + Path );
				}
				catch
				{
					// Errors from setting the list or from SetInfo all end up here. This includes
					// addresses that IIS rejects, such as a malformed IP or mask.
					MessageBox.Show( "The IP list is not valid.\nIPs must " + 
						"be listed in the form <IP>,<Mask>" +
						"\ne.g. 127.0.0.1,255.255.255.255" + 
						"\n\nDuplicate IP addresses are also invalid." +
						"\nVerify the subnet masks for IP overlap.");
				}

				// update the form based on the new Active Directory information
				UpdateForm( Path );
			}	
	
			UpdateStatusBar();
		}

	}
}
