/*
 * Exposes two fixed strings, an install subdirectory name and a startup-path prefix, through
 * static read-only properties; the constructor does nothing.
 */
namespace abrViewer.NET
{	
	public class GlobalConstants
	{
		private const string _myInstallSubDirectory = "abrViewer";
		private const string _myStartupPathPrefix = "StartupPath";
		
		public GlobalConstants()
		{
		}
		
		public static string InstallSubDirectory
		{
			get{ return _myInstallSubDirectory; }
		}
		
		public static string StartupPathPrefix
		{
			get{ return _myStartupPathPrefix; }
		}
		
	}
}
