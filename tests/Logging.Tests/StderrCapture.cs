/*
 * Points file descriptor 2 at a temporary file through libc dup, dup2, open and close, so output
 * written natively to stderr can be read back. The constructor keeps a duplicate of the real
 * descriptor. Whichever comes first, Text or Dispose, restores it and reads the file once. Dispose
 * then deletes the file.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace Logging.Tests
{
    /// <summary>Points file descriptor 2 at a temporary file while alive, so native writes to stderr can be read back.</summary>
    internal sealed class StderrCapture : IDisposable
    {
        private const int Stderr = 2;
        private readonly int _saved;
        private readonly string _path = Path.GetTempFileName();
        private string _text;

        public StderrCapture()
        {
            // A duplicate of the real stderr, kept so it can be put back later.
            _saved = dup(Stderr);
            var fd = open(_path, 0x241 /* O_WRONLY | O_CREAT | O_TRUNC */, 0x180);
            dup2(fd, Stderr);
            // After dup2, descriptor 2 refers to the file itself, so the descriptor from open is
            // no longer needed.
            close(fd);
        }

        public string Text
        {
            get
            {
                Restore();
                return _text;
            }
        }

        public void Dispose()
        {
            Restore();
            File.Delete(_path);
        }

        private void Restore()
        {
            // A null _text means not yet restored. Running this twice would dup2 from a descriptor
            // that was already closed.
            if (_text == null)
            {
                dup2(_saved, Stderr);
                close(_saved);
                _text = File.ReadAllText(_path);
            }
        }

        [DllImport("libc", SetLastError = true)] private static extern int dup(int fd);
        [DllImport("libc", SetLastError = true)] private static extern int dup2(int fd, int fd2);
        [DllImport("libc", SetLastError = true)] private static extern int close(int fd);
        [DllImport("libc", SetLastError = true)] private static extern int open(string path, int flags, int mode);
    }
}
