using System;
using System.Reflection;

namespace SOLNOTEC.License
{
	/// <summary>
	/// Reads licensing details from driver assemblies.
	/// </summary>
	public static class SOLNOTECLicenseFiles
	{
		/// <summary>
		/// The assembly's version text; empty for a null or bad assembly.
		/// </summary>
		public static string driverVersion(Assembly assembly)
		{
			try { return assembly?.GetName().Version?.ToString() ?? string.Empty; }
			catch (Exception) { return string.Empty; }
		}
	}
}
