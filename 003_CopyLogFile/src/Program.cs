using System;
using System.IO;
using Microsoft.Win32;

/// Copies the device description manager log file from windows folder to
/// an Velledex\AMS device Configurator\Logs directory in the ProgramFilesX86 folder.
/// If the destination directory does not exist, it is created.
/// This log file contains the device description install history.
namespace CopyLogFile
{
	class Program
	{
		static void Main(string[] args)
		{
			var ddLogFileName = "AMS Device Library.log";
			var ddLogFilePath = System.Environment.GetFolderPath(Environment.SpecialFolder.Windows);
			var ddLogFileDestDirectory = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86);


			/// Create the AMS Device Configurator\Logs folder if it does not exist.
			if(Directory.Exists(ddLogFileDestDirectory))
			{
				// The Logs subfolder is only appended when the program files folder exists;
				// otherwise the destination stays that folder's path as returned.
				ddLogFileDestDirectory = Path.Combine(ddLogFileDestDirectory, @"Velledex\AMS Device Configurator\Logs");

				/// No need to check if the folder already exists; CreateDirectory does nothing in that case.
				Directory.CreateDirectory(ddLogFileDestDirectory);
			}

			var sourceFullFilePath = Path.Combine(ddLogFilePath, ddLogFileName);
			var destFullFilePath = Path.Combine(ddLogFileDestDirectory, ddLogFileName);


			// Any I/O failure ends the run quietly, leaving the source in place.
			try 
			{
				// Delete the destination file if it already exists.
				if(File.Exists(destFullFilePath))
				{
					// File.Copy without the overwrite flag throws when the target exists, so any
					// earlier copy is removed first.
					File.Delete(destFullFilePath);
				}

				File.Copy(sourceFullFilePath, destFullFilePath);

				// The source is deleted only once the copy exists, so a failed copy never loses
				// the only log.
				if (File.Exists(destFullFilePath))
				{
					File.Delete(sourceFullFilePath);
				}
			}
			catch(Exception)
			{

			}
		}

		private static string GetTargetFolderPath()
		{
			var retVal = string.Empty;

			var uninstallKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{8BEE20B2-F980-4A8A-83F9-149680322022}");
			if (uninstallKey != null)
			{
				retVal = uninstallKey.GetValue("InstallLocation")?.ToString() ?? string.Empty;
			}

			return retVal;
		}
	}
}
