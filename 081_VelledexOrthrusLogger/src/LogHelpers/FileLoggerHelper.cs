/*
 * Checks a log directory and file name and joins them into one path with the platform's directory
 * separator. Bad input throws ArgumentException instead of returning a partial path.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Velledex.Orthrus.Logger.LogHelpers
{
    public static class FileLoggerHelper
    {
        public static string EnsureTrailingSlash(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                throw new ArgumentException("Path cannot be null or empty");
            }

            // Example on Unix: "/var/log" becomes "/var/log/", while "/var/log/" is returned
            // unchanged.
            if (path.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                return path;
            }
            else
            {
                return $"{path}{Path.DirectorySeparatorChar}";
            }
        }

        public static string GetFullLoggingPathFromParts(string baseLoggingDirectory, string logFileName)
        {
            if (string.IsNullOrEmpty(baseLoggingDirectory))
            {
                throw new ArgumentException($"{nameof(baseLoggingDirectory)} cannot be null or empty");
            }

            if (string.IsNullOrEmpty(logFileName))
            {
                throw new ArgumentException($"{nameof(logFileName)} cannot be null or empty");
            }

            // The name needs an extension, because FileLoggerConfig picks the layout from it:
            // "app" fails and "app.txt" passes.
            if (string.IsNullOrEmpty(Path.GetExtension(logFileName)))
            {
                throw new ArgumentException($"{nameof(logFileName)} has no file extension specified. Log file name should contain an extension.");
            }

            var invalidFileSystemChars = Path.GetInvalidFileNameChars();
            // A set is used, so each bad character is listed once in the message even if it
            // repeats.
            var wrongChars =new HashSet<char>();
            foreach (var ch in logFileName)
            {
                if (invalidFileSystemChars.Contains(ch))
                {
                    wrongChars.Add(ch);
                }
            }

            if (wrongChars.Count>0)
            {
                throw new ArgumentException($"{logFileName} contains characters which are not allowed in the file name. Wrong characters: {string.Join(", ", wrongChars)}");
            }

            // For "/data/logs" and "app.txt" on Unix this gives "/data/logs/app.txt". The
            // directory itself is not checked for invalid characters.
            return EnsureTrailingSlash(baseLoggingDirectory) + logFileName;
        }
    }
}
