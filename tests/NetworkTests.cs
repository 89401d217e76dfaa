/*
 * Checks BVCommon's file and SFTP helpers and DocumentStorageUtil against a per-test temporary
 * folder that Dispose deletes. The SFTP tests take the server's host, user, password, fingerprint
 * and home folder from environment variables. They read the uploaded files straight from that home
 * folder on the local disk.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using BraveNor.Utilities;
using Xunit;

namespace DralaNo.Tests
{
    public class NetworkTests : IDisposable
    {
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "dralano-net-" + Guid.NewGuid().ToString("N"));

        public NetworkTests()
        {
            Directory.CreateDirectory(_dir);
        }

        public void Dispose()
        {
            Directory.Delete(_dir, true);
        }

        [Fact]
        public void DocumentStorageUtil_WriteDocument_CreatesFolderAndWrites()
        {
            var folder = Path.Combine(_dir, "a", "b");
            // The bytes include 0 and 255, which any text conversion would change.
            var bytes = new byte[] { 1, 2, 3, 0, 255 };
            // The target folder is two levels deep and does not exist yet; WriteDocument is
            // expected to create it and report the combined path.
            Assert.True(DocumentStorageUtil.WriteDocument(bytes, folder, "doc.bin", out var fullPath));
            Assert.Equal(Path.Combine(folder, "doc.bin"), fullPath);
            Assert.Equal(bytes, File.ReadAllBytes(fullPath));
        }

        [Fact]
        public void WriteToFileAndOpenFile_ThroughNetworkConnection()
        {
            var credentials = new NetworkCredential("user", "secret", "DOMAIN");
            var path = Path.Combine(_dir, "share.bin");
            var bytes = new byte[] { 9, 8, 7, 0, 6 };
            // The path is local, so the credential overloads run without a real network share.
            BVCommon.WriteToFile(path, bytes, credentials);

            using (var stream = BVCommon.OpenFile(path, credentials))
            {
                var read = new MemoryStream();
                stream.CopyTo(read);
                Assert.Equal(bytes, read.ToArray());
            }

            // For a file that does not exist, OpenFile is expected to return null rather than
            // throw.
            Assert.Null(BVCommon.OpenFile(Path.Combine(_dir, "missing.bin"), credentials));
        }

        // The sshd and its test user come from tests/run.sh.
        private static string Env(string name)
        {
            var value = Environment.GetEnvironmentVariable(name);
            // A missing or empty variable fails the test with a clear message rather than a
            // confusing connection error.
            Assert.False(string.IsNullOrEmpty(value), name + " is not set; run the tests through tests/run.sh");
            return value;
        }

        [Fact]
        public void SFTPSendWinSCP_UploadsPresentAndFlagsMissing()
        {
            var present = Path.Combine(_dir, "sftp-" + Guid.NewGuid().ToString("N") + ".bin");
            var missing = Path.Combine(_dir, "sftp-missing.bin");
            // CR, LF and high bytes would reveal any text-mode change during transfer.
            var bytes = new byte[] { 0, 1, 2, 254, 255, 10, 13 };
            File.WriteAllBytes(present, bytes);
            // The values are result flags. The present file starts false and the missing one true,
            // so the asserts show that each flag is overwritten with its file's outcome.
            var files = new Dictionary<string, bool> { { present, false }, { missing, true } };
            var remote = Path.Combine(Env("SFTP_HOME"), Path.GetFileName(present));
            try
            {
                BVCommon.SFTPSendWinSCP(files, Env("SFTP_HOST"), Env("SFTP_USER"), Env("SFTP_PASSWORD"), Env("SFTP_FINGERPRINT"));

                Assert.True(files[present]);
                Assert.False(files[missing]);
                Assert.Equal(bytes, File.ReadAllBytes(remote));
                // Uploading leaves the local file in place.
                Assert.True(File.Exists(present));
            }
            finally
            {
                // File.Delete does nothing when the file is absent, so this cleanup also works
                // after a failed upload.
                File.Delete(remote);
            }
        }

        [Fact]
        public void SFTPSendWinSCP_WrongHostKeyThrowsAndUploadsNothing()
        {
            var present = Path.Combine(_dir, "sftp-" + Guid.NewGuid().ToString("N") + ".bin");
            File.WriteAllBytes(present, new byte[] { 1 });
            var files = new Dictionary<string, bool> { { present, false } };
            var remote = Path.Combine(Env("SFTP_HOME"), Path.GetFileName(present));
            // The fingerprint is assembled from fixed bytes instead of being read from the server,
            // and the test expects the connection to be refused because of it.
            var wrong = "ssh-ed25519 255 " + Convert.ToBase64String(new byte[32]).TrimEnd('=');

            var ex = Assert.ThrowsAny<Exception>(() =>
                BVCommon.SFTPSendWinSCP(files, Env("SFTP_HOST"), Env("SFTP_USER"), Env("SFTP_PASSWORD"), wrong));
            // ThrowsAny accepts any exception type; only the message, the absent remote file and
            // the unchanged flag are checked.
            Assert.Contains("Host key", ex.Message);
            Assert.False(File.Exists(remote));
            Assert.False(files[present]);
        }
    }
}
