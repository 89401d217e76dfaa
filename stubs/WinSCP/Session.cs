// Stands in for the WinSCP .NET assembly: an SFTP session over SSH.NET's SftpClient.
using System;
using System.IO;
using System.Linq;
using Renci.SshNet;

namespace WinSCP
{
    public class Session : IDisposable
    {
        private SftpClient _client;

        /// <summary>
        /// Connects on the SFTP port and refuses, with nothing opened, a server whose host key
        /// does not match SshHostKeyFingerprint.
        /// </summary>
        public void Open(SessionOptions sessionOptions)
        {
            string expected = (sessionOptions.SshHostKeyFingerprint ?? string.Empty).Trim().Split(' ').Last();
            var client = new SftpClient(sessionOptions.HostName, sessionOptions.UserName, sessionOptions.Password);
            client.HostKeyReceived += (sender, e) =>
            {
                string md5 = BitConverter.ToString(e.FingerPrint).Replace('-', ':');
                e.CanTrust = expected.Contains(":")
                    ? string.Equals(md5, expected, StringComparison.OrdinalIgnoreCase)
                    : e.FingerPrintSHA256 == expected.TrimEnd('=');
            };
            try
            {
                client.Connect();
            }
            catch
            {
                client.Dispose();
                throw;
            }
            _client = client;
        }

        /// <summary>
        /// Uploads localPath to remotePath, relative to the session's remote directory, and
        /// deletes the local file only when remove is true.
        /// </summary>
        public void PutFiles(string localPath, string remotePath, bool remove, TransferOptions options)
        {
            using (var stream = File.OpenRead(localPath))
            {
                _client.UploadFile(stream, remotePath);
            }
            if (remove)
            {
                File.Delete(localPath);
            }
        }

        public void Dispose()
        {
            if (_client != null)
            {
                _client.Dispose();
                _client = null;
            }
        }
    }
}
