using System;
using System.Windows.Forms;
using System.Drawing.Imaging;
using System.Diagnostics;

namespace abrViewer.NET
{
	public class starter
	{
		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		private static void Main(String[] filesToScan)
		{
			// Reads the raw command line, whose first entry is the program path, instead of
			// filesToScan.
			string[] cmdLine = Environment.GetCommandLineArgs();

			foreach(string str in cmdLine)
			{
				// Only the text before the first '=' is matched, ignoring case.
				if(str.Split('=')[0].ToLower()=="/u")
				{
					//a bare /u hands msiexec an empty name
					string pathMsi = (str + "=").Split('=')[1];
					string systempath = Environment.GetFolderPath(Environment.SpecialFolder.System);
					ProcessStartInfo psi = 
						new ProcessStartInfo(systempath + "\\msiexec.exe", "/i \"" + pathMsi.Replace("\"", "") + "\"");
					Process.Start(psi);
					Application.Exit();
					return;
				}
			}

			Application.EnableVisualStyles();
			Application.Run(new MainForm(filesToScan));
		}
	}
}
