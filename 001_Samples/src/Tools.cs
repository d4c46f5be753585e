using System;
using System.IO;
using System.Xml.XPath;
using Microsoft.Win32;

namespace Samples
{
	/// <summary>
	/// Helpers of the setup steps: the log, paths, the setup's XML lists and environment variables.
	/// </summary>
	public sealed class Tools
	{
		private Tools()
		{ }

		public static void Log(string id)
		{
			Log(id, null, null);
		}

		public static void Log(string id, string detail)
		{
			Log(id, detail, null);
		}

		public static void Log(string id, Exception e)
		{
			Log(id, null, e);
		}

		/// <summary>
		/// One line on standard output: the message id, then the detail and the exception's
		/// message where given.
		/// </summary>
		public static void Log(string id, string detail, Exception e)
		{
			Console.WriteLine(id + (detail == null ? "" : ": " + detail) + (e == null ? "" : " (" + e.Message + ")"));
		}

		/// <summary>
		/// This file system has no short names, so the full path of an existing file or folder;
		/// a missing one throws.
		/// </summary>
		public static string GetShortPathName(string path)
		{
			if (!File.Exists(path) && !Directory.Exists(path))
				throw new FileNotFoundException("No such file or folder: " + path, path);
			return Path.GetFullPath(path);
		}

		public static XPathNodeIterator ReadXmlIni(string file, string xpath)
		{
			using (FileStream stream = File.OpenRead(file))
				return new XPathDocument(stream).CreateNavigator().Select(xpath);
		}

		private const string EnvironmentKey = @"SYSTEM\CurrentControlSet\Control\Session Manager\Environment";

		/// <summary>
		/// Sets the machine-wide variable and this process's own.
		/// </summary>
		public static void SetEnvironmentVariable(string name, string value)
		{
			using (RegistryKey key = Registry.LocalMachine.CreateSubKey(EnvironmentKey))
				key.SetValue(name, value);
			Environment.SetEnvironmentVariable(name, value);
		}

		public static void DeleteEnvironmentVariable(string name)
		{
			using (RegistryKey key = Registry.LocalMachine.CreateSubKey(EnvironmentKey))
				key.DeleteValue(name, false);
			Environment.SetEnvironmentVariable(name, null);
		}
	}
}
