/*
 * Runs each library helper once and prints the results: the three encode/decode pairs and the
 * checksum on the same text, a journal line, this machine's network details, and the texts for one
 * reply code.
 */
using System;
using lanviRio;

namespace lanviRio.Example
{
    /// <summary>
    /// lanviRio 使用範例
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            // Command-line arguments are joined with spaces into one text; with no arguments, a
            // fixed sample text is used.
            string text = args.Length > 0 ? string.Join(" ", args) : "測試文字";
            // Decrypt needs the same key string that Encrypt was given.
            string cipher = msCryptor.Encrypt("Key12345", text);
            Console.WriteLine("Encrypt: {0} -> Decrypt: {1}", cipher, msCryptor.Decrypt("Key12345", cipher));
            string des = msCryptor.DesEncode(text);
            Console.WriteLine("DesEncode: {0} -> DesDecode: {1}", des, msCryptor.DesDecode(des));
            string ms = msCryptor.MSEncode("abc");
            Console.WriteLine("MSEncode: {0} -> MSDecode: {1}", ms, msCryptor.MSDecode(ms));
            Console.WriteLine("CheckSum: {0}", msCryptor.CheckSum(text));

            msLog.Journal("範例執行", text);
            Console.WriteLine("Journal written to the Log folder beside the program");

            Console.WriteLine("PcName: {0}, PcIP: {1}, User: {2}", msNetInfo.GetPcName(), msNetInfo.GetPcIP(), msNetInfo.GetPcUserName());
            Console.WriteLine("PcMAC: {0}, ProcessId: {1}", msNetInfo.GetPcMAC(), msNetInfo.GetCurrentProcessId());

            TXMsg txMsg = msTXMsg.GetTxMsg("0001", "Name");
            Console.WriteLine("TXMsg: {0} {1} {2}", txMsg.ReplyCode, txMsg.Desc, txMsg.ProcMethod);
        }
    }
}
