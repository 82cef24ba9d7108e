/*
 * Provides reversible string encodings and a checksum. Encrypt/Decrypt run DES with a
 * caller-supplied key, using the provider's default mode and padding, and return or accept Base64
 * text. DesEncode/DesDecode do the same with a key literal built into the code. All four use the
 * shared static strIV as the IV, so any string encrypted with one IV can only be decrypted with
 * that same IV. MSEncode/MSDecode reverse the bytes, XOR each with 84 and write them as hex.
 * CheckSum XORs every UTF-8 byte of the input plus a fixed suffix into a single byte.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace lanviRio
{
    /// <summary>
    /// 加解密類別
    /// </summary>
    public static class msCryptor
    {
        /// <summary>
        /// IV
        /// </summary>
        public static string strIV = "PelroLix";

        /// <summary>
        /// 字串加密
        /// </summary>
        /// <param name="Key">轉換Key，Des Key為8個字母</param>
        /// <param name="Data"></param>
        /// <returns>加密後字串</returns>
        public static string Encrypt(string Key, string Data)
        {
            // Encoding.UTF8.GetBytes throws ArgumentNullException when Data is null, before any
            // crypto object is created.
            byte[] bytes = Encoding.UTF8.GetBytes(Data);

            // 準備操作對象
            MemoryStream memStream = new MemoryStream();
            DESCryptoServiceProvider descsp = new DESCryptoServiceProvider();
            // DES needs an 8-byte key and an 8-byte IV, so Key must be exactly 8 bytes in UTF-8. A
            // non-ASCII character takes several bytes and changes that count. CreateEncryptor
            // throws for any other length. strIV is subject to the same rule.
            CryptoStream encStream = new CryptoStream(memStream, descsp.CreateEncryptor(Encoding.UTF8.GetBytes(Key), Encoding.UTF8.GetBytes(strIV)), CryptoStreamMode.Write);

            //作DES加密
            encStream.Write(bytes, 0, bytes.Length);
            // FlushFinalBlock pads and writes the last block; without it the final partial block
            // never reaches memStream. The output is a whole number of 8-byte blocks, so a 5-byte
            // input gives 8 bytes, which is 12 Base64 characters.
            encStream.FlushFinalBlock();

            //返回加密結果
            return Convert.ToBase64String(memStream.ToArray());
        }
        /// <summary>
        /// 字串解密
        /// </summary>
        /// <param name="Key"></param>
        /// <param name="Data"></param>
        /// <returns>解密後字串</returns>
        public static string Decrypt(string Key, string Data)
        {
            // FromBase64String throws FormatException on text that is not valid Base64, such as
            // output from MSEncode.
            byte[] bytes = Convert.FromBase64String(Data);

            // 準備操作對象
            MemoryStream memStream = new MemoryStream();
            DESCryptoServiceProvider descsp = new DESCryptoServiceProvider();
            // Key and strIV must match the values used when encrypting, or the output is garbage.
            CryptoStream decStream = new CryptoStream(memStream, descsp.CreateDecryptor(Encoding.UTF8.GetBytes(Key), Encoding.UTF8.GetBytes(strIV)), CryptoStreamMode.Write);

            //作DES解密
            decStream.Write(bytes, 0, bytes.Length);
            // FlushFinalBlock strips the padding. A wrong key or damaged data can fail the padding
            // check here and throw CryptographicException.
            decStream.FlushFinalBlock();

            //返回解密結果
            return Encoding.UTF8.GetString(memStream.ToArray());
        }
        /// <summary>
        /// 字串DES加密
        /// </summary>
        /// <param name="Data"></param>
        /// <returns></returns>
        public static string DesEncode(string Data)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(Data);

            // 準備操作對象
            MemoryStream memStream = new MemoryStream();
            DESCryptoServiceProvider descsp = new DESCryptoServiceProvider();
            // The built-in 8-character key means only DesDecode, or Decrypt given the same
            // literal, can reverse this output.
            CryptoStream encStream = new CryptoStream(memStream, descsp.CreateEncryptor(Encoding.UTF8.GetBytes("CHANGEME"), Encoding.UTF8.GetBytes(strIV)), CryptoStreamMode.Write);

            //作DES加密
            encStream.Write(bytes, 0, bytes.Length);
            encStream.FlushFinalBlock();

            //返回加密結果
            return Convert.ToBase64String(memStream.ToArray());
        }
        /// <summary>
        /// 字串DES解密
        /// </summary>
        /// <param name="Data"></param>
        /// <returns></returns>
        public static string DesDecode(string Data)
        {
            byte[] bytes = Convert.FromBase64String(Data);

            // 準備操作對象
            MemoryStream memStream = new MemoryStream();
            DESCryptoServiceProvider descsp = new DESCryptoServiceProvider();
            CryptoStream decStream = new CryptoStream(memStream, descsp.CreateDecryptor(Encoding.UTF8.GetBytes("CHANGEME"), Encoding.UTF8.GetBytes(strIV)), CryptoStreamMode.Write);

            //作DES解密
            decStream.Write(bytes, 0, bytes.Length);
            decStream.FlushFinalBlock();

            //返回解密結果
            return Encoding.UTF8.GetString(memStream.ToArray());
        }
        /// <summary>
        /// 字串加密
        /// </summary>
        /// <param name="Data"></param>
        /// <returns></returns>
        public static string MSEncode(string Data)
        {
            // Encoding.Default depends on the runtime and the machine's code page, so MSDecode
            // must run under the same encoding to get the original text back.
            Encoding encoder = Encoding.Default;
            byte[] sources = encoder.GetBytes(Data);
            // Encoding again only yields a second array of the same length; every element is
            // overwritten by the loop.
            byte[] results = encoder.GetBytes(Data);

            for (int i = 0; i < sources.Length; ++i)
            {
                // The bytes are reversed and XORed. For example "AB" (0x41 0x42) becomes
                // results[1]=0x41^0x54=0x15 and results[0]=0x42^0x54=0x16, giving "1615".
                results[(sources.Length - i - 1)] = (byte)(sources[i] ^ 84);
            }

            // BitConverter writes uppercase hex pairs joined by hyphens, and removing them leaves
            // two characters per byte.
            return BitConverter.ToString(results).Replace("-", "");
        }
        /// <summary>
        /// 字串解密
        /// </summary>
        /// <param name="Data"></param>
        /// <returns></returns>
        public static string MSDecode(string Data)
        {
            string s = "";
            try
            {
                // Integer division drops a trailing odd character.
                byte[] results = new byte[Data.Length / 2];
                for (int i = 0; i < Data.Length / 2; ++i)
                {
                    // Convert.ToByte(...,16) throws FormatException on a non-hex pair, which lands
                    // in the catch.
                    byte b = Convert.ToByte(Data.Substring(i * 2, 2), 16);
                    b ^= 84;
                    // This mirrors MSEncode: XOR with the same constant undoes it, and writing
                    // from the end undoes the reversal.
                    results[results.Length - i - 1] = b;
                }
                s = Encoding.Default.GetString(results);
            }
            catch
            {
                // Any failure, including null Data, returns the input unchanged, so the result
                // cannot by itself show whether decoding happened.
                s = Data;
            }
            return s;
        }
        /// <summary>
        /// 字串校驗和
        /// </summary>
        /// <param name="Data"></param>
        /// <returns></returns>
        public static string CheckSum(string Data)
        {
            // The fixed suffix is appended before summing, so the result differs from a plain XOR
            // of Data.
            byte[] bytes = Encoding.UTF8.GetBytes(Data + "CHANGEME");
            byte sum = 0;
            // 8位异或校验码生成算法
            foreach (byte b in bytes)
            {
                // XOR is order-independent, so swapping two characters gives the same checksum.
                // The result is always one byte, shown as two uppercase hex digits by X2.
                sum ^= b;
            }
            return string.Format("{0:X2}", sum);
        }
    }
}
