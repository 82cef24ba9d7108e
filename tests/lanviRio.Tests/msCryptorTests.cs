/*
 * Checks that each msCryptor encoding reverses to its input, that the keyed cipher depends on the
 * key, and that the checksum gives a fixed value for a known input.
 */
using lanviRio;
using Xunit;

namespace lanviRio.Tests
{
    public class msCryptorTests
    {
        [Fact]
        public void EncryptDecrypt_RoundTripsWithCallersKey()
        {
            string cipher = msCryptor.Encrypt("Key12345", "加密測試 text");
            Assert.Equal("加密測試 text", msCryptor.Decrypt("Key12345", cipher));
            Assert.NotEqual(cipher, msCryptor.Encrypt("OtherKey", "加密測試 text"));
        }

        [Fact]
        public void DesEncodeDecode_RoundTrips()
        {
            Assert.Equal("加密測試 text", msCryptor.DesDecode(msCryptor.DesEncode("加密測試 text")));
        }

        [Fact]
        public void MSEncodeDecode_XorsReversesAndKeepsNonHex()
        {
            // Three ASCII characters give six hex digits, two per character.
            Assert.Equal("373635", msCryptor.MSEncode("abc"));
            Assert.Equal("Hello 123", msCryptor.MSDecode(msCryptor.MSEncode("Hello 123")));
            // Non-ASCII characters must also survive the round trip.
            Assert.Equal("測試 abc", msCryptor.MSDecode(msCryptor.MSEncode("測試 abc")));
            Assert.Equal("not hex", msCryptor.MSDecode("not hex"));
        }

        [Fact]
        public void CheckSum_XorsTheBytes()
        {
            Assert.Equal("6C", msCryptor.CheckSum("hello"));
            // Changing only the last character must change the checksum.
            Assert.NotEqual(msCryptor.CheckSum("hello"), msCryptor.CheckSum("hellp"));
        }
    }
}
