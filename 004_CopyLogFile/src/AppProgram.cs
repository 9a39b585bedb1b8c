/*
 * Moves a log file from the Windows folder into a Logs subfolder under an install location read
 * from the registry, deleting the source only after the copy; any exception is silently swallowed.
 */
using System;
using System.IO;
using Microsoft.Win32;

namespace CopyLogFile
{
	internal class AppProgram
	{
		private static void Main(string[] args)
		{

			string logFileName = "AMS Device Configurator.log";

			// Get the Windows folder
			string windowsFolderPath = Environment.GetFolderPath(Environment.SpecialFolder.Windows);

			// Source file path
			string sourceFilePath = Path.Combine(windowsFolderPath, logFileName);

			string targetFolderPath = GetTargetFolderPath();

			// With no registry value the path stays empty, so the copy goes to the bare file name
			// in the working directory.
			if (Directory.Exists(targetFolderPath))
			{
				targetFolderPath = Path.Combine(targetFolderPath, @"Velledex\AMS Device Configurator\Logs");
				Directory.CreateDirectory(targetFolderPath);
			}

			string targetFilePath = Path.Combine(targetFolderPath, logFileName);

			// File.Copy here does not overwrite, so an existing target is deleted first.
			try
			{
				// Check if the target file exists and delete it
				if (File.Exists(targetFilePath))
				{
					// The file exists, delete it
					File.Delete(targetFilePath);
				}

				File.Copy(sourceFilePath, targetFilePath);

				// A failed copy throws before this point, leaving the source in place.
				if (File.Exists(targetFilePath))
				{
					// The copy exists, delete the source
					File.Delete(sourceFilePath);
				}

			}
			catch (Exception)
			{
			}
		}

		private static string GetTargetFolderPath()
        {
			string targetFolderPath = String.Empty;
			
			RegistryKey registryKeyLM = Registry.LocalMachine;
			registryKeyLM = registryKeyLM.OpenSubKey(@"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{5C8F6FC6-D5A2-4E2D-83F3-363CDE900401}");
			
			if (registryKeyLM != null)
			{
				// A missing value yields an empty string rather than null.
				targetFolderPath = registryKeyLM.GetValue("InstallLocation")?.ToString() ?? String.Empty;
			}
			return targetFolderPath;
		}
	}
}
