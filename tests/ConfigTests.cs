/*
 * Exercises the configuration reader, the coded exception type and the text cryptor against the
 * test project's app settings. The reader tests depend on fixed keys whose values the assertions
 * pin down: present text, an empty value, integers, boolean spellings and an absent key. A shared
 * helper checks the error raised when a mandatory key is missing. The exception tests check the
 * code, source, text layout and a binary-formatter round trip. The cryptor tests check that each
 * mode decrypts its own output and that one mode matches a TripleDES encryption done here.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Cryptography;
using System.Text;
using BraveNor.Utilities;
using Xunit;

namespace DralaNo.Tests
{
    public class ConfigTests
    {
        /// <summary>
        /// Shared check for the overloads without a default: a missing key must surface as
        /// BVException with code EBVE990 and a message naming the key in parentheses.
        /// </summary>
        private static void AssertMandatoryMissing(Action read)
        {
            var ex = Assert.Throws<BVException>(read);
            Assert.Equal("EBVE990", ex.ErrorCode);
            Assert.Contains("(ConfigAbsent)", ex.Message);
        }

        [Fact]
        public void StringSettings()
        {
            // ConfigText must hold 'some text' in the test config; with the key present, the
            // default is ignored.
            Assert.Equal("some text", BVConfigReader.getAppConfigSetting("ConfigText"));
            Assert.Equal("some text", BVConfigReader.getAppConfigSetting("ConfigText", "default"));
            Assert.Equal("default", BVConfigReader.getAppConfigSetting("ConfigAbsent", "default"));
            // An empty value counts as present, so the default is not used and an empty string
            // comes back.
            Assert.Equal("", BVConfigReader.getAppConfigSetting("ConfigEmpty", "default"));
            AssertMandatoryMissing(() => BVConfigReader.getAppConfigSetting("ConfigAbsent"));
            // Null and empty keys are argument errors, distinct from a missing key; the integer
            // reader checks an empty key the same way.
            Assert.Throws<ArgumentNullException>(() => BVConfigReader.getAppConfigSetting(null, "default"));
            Assert.Throws<ArgumentOutOfRangeException>(() => BVConfigReader.getAppConfigSetting("", "default"));
            Assert.Throws<ArgumentOutOfRangeException>(() => BVConfigReader.getSettingInt(""));
        }

        [Fact]
        public void IntSettings()
        {
            // ConfigInt must hold 42; the default 7 applies only when the key is absent.
            Assert.Equal(42, BVConfigReader.getSettingInt("ConfigInt"));
            Assert.Equal(42, BVConfigReader.getSettingInt("ConfigInt", 7));
            Assert.Equal(-7, BVConfigReader.getSettingInt("ConfigAbsent", -7));
            AssertMandatoryMissing(() => BVConfigReader.getSettingInt("ConfigAbsent"));
            // A value that does not parse throws FormatException even when a default is given, so
            // the default covers absence only.
            Assert.Throws<FormatException>(() => BVConfigReader.getSettingInt("ConfigBadInt", 7));
        }

        [Fact]
        public void BoolSettings()
        {
            foreach (var key in new[] { "ConfigYes", "ConfigT", "ConfigOne" })
            {
                // The key is passed as the assertion message so a failure reports which spelling
                // did not read as true.
                Assert.True(BVConfigReader.getSettingbool(key), key);
            }
            foreach (var key in new[] { "ConfigNo", "ConfigF", "ConfigZero" })
            {
                // Passing true as the default proves these read false from the stored value rather
                // than from the default.
                Assert.False(BVConfigReader.getSettingbool(key, true), key);
            }
            Assert.True(BVConfigReader.getSettingbool("ConfigAbsent", true));
            Assert.False(BVConfigReader.getSettingbool("ConfigAbsent", false));
            AssertMandatoryMissing(() => BVConfigReader.getSettingbool("ConfigAbsent"));
            // An unparsable boolean names the offending key, in single quotes, in the message.
            Assert.Contains("'ConfigBadBool'", Assert.Throws<FormatException>(() => BVConfigReader.getSettingbool("ConfigBadBool")).Message);
            // Unlike the string reader, an empty value does not fall back to the default here; it
            // fails to parse.
            Assert.Throws<FormatException>(() => BVConfigReader.getSettingbool("ConfigEmpty", true));
        }

        [Fact]
        public void BVExceptionCodeSourceAndText()
        {
            var inner = new InvalidOperationException("inner");
            // The exception is never thrown, yet Source must be DralaNoTests, so the constructor
            // has to set it.
            var ex = new BVException("EABC123", "went wrong", inner);
            Assert.Equal("EABC123", ex.ErrorCode);
            Assert.Equal("went wrong", ex.Message);
            Assert.Same(inner, ex.InnerException);
            Assert.Equal("DralaNoTests", ex.Source);
            // ToString puts the source and the bracketed code before the usual type, message and
            // inner-exception chain.
            Assert.StartsWith("DralaNoTests: [EABC123] - BraveNor.Utilities.BVException: went wrong ---> System.InvalidOperationException: inner", ex.ToString());

            // A null or empty code falls back to Exxx000.
            Assert.Equal("Exxx000", new BVException(null, "m").ErrorCode);
            Assert.Equal("Exxx000", new BVException("", "m").ErrorCode);
        }

        [Fact]
        public void BVExceptionSerializationRoundTrip()
        {
            // ErrorCode survives only if the type stores it during serialization; message, source
            // and inner exception come back from the base exception data.
            var formatter = new BinaryFormatter();
            using (var stream = new MemoryStream())
            {
                formatter.Serialize(stream, new BVException("EXYZ042", "kept", new ArgumentException("arg")));
                // Rewind so Deserialize reads from the start of what was just written.
                stream.Position = 0;
                var copy = (BVException)formatter.Deserialize(stream);
                Assert.Equal("EXYZ042", copy.ErrorCode);
                Assert.Equal("kept", copy.Message);
                Assert.Equal("DralaNoTests", copy.Source);
                Assert.Equal("arg", copy.InnerException.Message);
            }
        }

        [Fact]
        public void CryptorRoundTrip()
        {
            const string text = "Pässword 123 with a longer tail!";
            // The flag selects between two modes that give different cipher text for the same
            // input; each mode must decrypt its own output.
            var hashed = BVCryptorEngine.Encrypt(text, true);
            var plain = BVCryptorEngine.Encrypt(text, false);
            Assert.NotEqual(hashed, plain);
            Assert.Equal(text, BVCryptorEngine.Decrypt(hashed, true));
            Assert.Equal(text, BVCryptorEngine.Decrypt(plain, false));
            // Empty input survives a round trip in the true mode.
            Assert.Equal("", BVCryptorEngine.Decrypt(BVCryptorEngine.Encrypt("", true), true));
        }

        [Fact]
        public void CryptorUsesTheConfiguredKey()
        {
            // tests/App.config sets CryptoSecurityKey; text encrypted with it must decrypt here.
            var key = Encoding.UTF8.GetBytes("DralaNoTestKey16");
            // ECB with PKCS7 uses no IV, so equal plain text gives equal cipher text and the
            // engine's output can be compared directly; 16 UTF-8 bytes make a two-key TripleDES
            // key.
            var tdes = new TripleDESCryptoServiceProvider { Key = key, Mode = CipherMode.ECB, Padding = PaddingMode.PKCS7 };
            var text = Encoding.UTF8.GetBytes("configured key");
            var cipher = Convert.ToBase64String(tdes.CreateEncryptor().TransformFinalBlock(text, 0, text.Length));
            // Equality shows the false mode is TripleDES-ECB over UTF-8 text with Base64 output.
            Assert.Equal(cipher, BVCryptorEngine.Encrypt("configured key", false));
            Assert.Equal("configured key", BVCryptorEngine.Decrypt(cipher, false));
        }
    }
}
