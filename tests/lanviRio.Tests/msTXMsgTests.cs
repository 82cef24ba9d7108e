/*
 * Tests msTXMsg, which looks up a reply code's description and handling text in message XML files
 * and fills in a field name. It also gives fixed fallback texts for undefined codes, undefined
 * ProcIDs and missing files, and offers a shared-read helper, which is tested too.
 */
using System;
using System.IO;
using System.Xml;
using lanviRio;
using Xunit;

namespace lanviRio.Tests
{
    public class msTXMsgTests
    {
        [Fact]
        public void GetTxMsg_TakesDescAndProcMethodFromMsgDef()
        {
            TXMsg txMsg = msTXMsg.GetTxMsg("0001", "Name");
            Assert.Equal("0001", txMsg.ReplyCode);
            Assert.Equal("資料格式錯誤", txMsg.Desc);
            Assert.Equal("請檢查欄位Name的資料格式", txMsg.ProcMethod);
            // Without a field argument, the placeholder [參數未設] goes where the field name would be.
            Assert.Equal("請檢查欄位[參數未設]的資料格式", msTXMsg.GetTxMsg("0001").ProcMethod);

            TXMsg undefined = msTXMsg.GetTxMsg("1234");
            Assert.Equal("訊息未定義", undefined.Desc);
            Assert.Equal("處理方式未定義", undefined.ProcMethod);
        }

        [Fact]
        public void GetTxMsg_WithProcID_TakesProcMethodFromMsgProc()
        {
            Assert.Equal("請修正欄位Name後重新送出", msTXMsg.GetTxMsg("0001", 1, "Name").ProcMethod);
            // An undefined ProcID gives the fallback handling text with the id appended in
            // brackets.
            Assert.Equal("處理方式未定義[ProcID=2]", msTXMsg.GetTxMsg("0001", 2).ProcMethod);
        }

        [Fact]
        public void GetTxMsg_WithNode_SetsItsAttributes()
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml("<Response ReplyCode=\"old\" />");
            // The three values are written as attributes of the given element, replacing the old
            // ReplyCode.
            msTXMsg.GetTxMsg(doc.DocumentElement, "0000");
            Assert.Equal("0000", doc.DocumentElement.GetAttribute("ReplyCode"));
            Assert.Equal("處理成功", doc.DocumentElement.GetAttribute("Desc"));
            Assert.Equal("無需處理", doc.DocumentElement.GetAttribute("ProcMethod"));
        }

        [Fact]
        public void GetTxMsg_WithoutMsgFiles_NamesTheMissingFile()
        {
            string dir = Path.GetTempPath() + "msTXMsgTests" + Guid.NewGuid().ToString("N") + Path.DirectorySeparatorChar;
            // Points at a folder that does not exist; MsgFilePath is static, so it is reset in
            // finally for the other tests.
            msTXMsg.MsgFilePath = dir;
            try
            {
                TXMsg txMsg = msTXMsg.GetTxMsg("0000");
                Assert.Equal("訊息資料處理錯誤!", txMsg.Desc);
                // ProcMethod starts with a fixed prefix followed by the full path of the missing
                // msMsgDef.xml.
                Assert.StartsWith("處理發生問題檔案:" + dir + "msMsgDef.xml", txMsg.ProcMethod);
            }
            finally
            {
                msTXMsg.MsgFilePath = "";
            }
        }

        [Fact]
        public void shareFileRead_ReadsFileHeldOpenForWriting()
        {
            string file = Path.GetTempFileName();
            try
            {
                File.WriteAllText(file, "<a>\n<b />\n</a>\n");
                // Another stream holds the file open for writing with FileShare.ReadWrite. The
                // read must still succeed and return the content with its line breaks removed.
                using (new FileStream(file, FileMode.Open, FileAccess.Write, FileShare.ReadWrite))
                    Assert.Equal("<a><b /></a>", msTXMsg.shareFileRead(file));
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}
