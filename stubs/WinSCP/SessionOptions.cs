// Stands in for the WinSCP .NET assembly: the options of an SFTP session.
namespace WinSCP
{
    public enum Protocol
    {
        Sftp
    }

    public class SessionOptions
    {
        public Protocol Protocol { get; set; }

        public string HostName { get; set; }

        public string UserName { get; set; }

        public string Password { get; set; }

        /// <summary>
        /// As WinSCP writes it: key type, size and fingerprint, the SHA-256 one in base64 or the
        /// MD5 one as colon-separated hex, for example "ssh-ed25519 255 AbC...".
        /// </summary>
        public string SshHostKeyFingerprint { get; set; }
    }
}
