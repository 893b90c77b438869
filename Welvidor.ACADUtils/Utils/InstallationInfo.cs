using System;
using System.IO;
using System.Reflection;

namespace Welvidor.Utils
{
	/// <summary>
	/// Where the plug-in is installed and which version it is; all its assemblies are installed
	/// together in one folder with one version number.
	/// </summary>
	public class InstallationInfo
	{
		private static InstallationInfo zInstallationInfo;

		private InstallationInfo()
		{
		}

		public static InstallationInfo GetInstance()
		{
			if( zInstallationInfo == null )
			{
				zInstallationInfo = new InstallationInfo();
			}
			return zInstallationInfo;
		}

		/// <summary>
		/// The folder the plug-in's assemblies were loaded from, without a trailing separator.
		/// </summary>
		public string GetInstallationDirectory()
		{
			return Path.GetDirectoryName( Assembly.GetExecutingAssembly().Location );
		}

		public Version GetApplicationVersion()
		{
			return Assembly.GetExecutingAssembly().GetName().Version;
		}
	}
}
