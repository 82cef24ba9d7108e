/*
 * Builds reply messages, each a code, description and handling text, from two XML files in
 * MsgFilePath or the application folder. initTxDef fills two dictionaries keyed by reply code from
 * the definition file. getProcMethod keeps the handling file in a cached XmlDocument and finds
 * text by code and ProcID. Each file is reloaded when its last-write time changes, and all callers
 * share this static state. GetTxMsg pads the placeholder arguments and takes text from the first
 * file for ProcID 0 and from the second otherwise. It fills placeholders with string.Format and
 * reports any failure inside the returned TXMsg instead of throwing. The XmlNode overloads also
 * write the three values as attributes on the given node.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace lanviRio
{
    /// <summary>
    /// TX規格要求回覆訊息，固定格式
    /// </summary>
    public class TXMsg
    {

        /// <summary>
        /// These are fields rather than properties so GetTxMsg can pass them directly as out
        /// arguments to TryGetValue.
        /// </summary>
        public string ReplyCode = "";
        public string Desc = "";
        public string ProcMethod = "";
        public TXMsg()
        {
            ReplyCode = "";
            Desc = "";
            ProcMethod = "";
        }
    }

    /// <summary>
    /// TX規格要求回覆訊息
    /// </summary>
    public static class msTXMsg
    {
        //要求回覆訊息描述
        private static Dictionary<string, string> DicTxDesc = new Dictionary<string, string>();
        //要求回覆訊息處理方式
        private static Dictionary<string, string> DicTxProc = new Dictionary<string, string>();
        /// <summary>
        /// 要求回覆訊息設定檔名
        /// </summary>
        public static string msMsgDefFN = "msMsgDef.xml";
        /// <summary>
        /// 訊息處理方式訊息設定檔名
        /// </summary>
        public static string msMsgProcFN = "msMsgProc.xml";

        /// <summary>
        /// These start at DateTime's default value, so the first comparison with a real file time
        /// always differs.
        /// </summary>
        private static DateTime msMsgDefDT; //msMsgDefFN.xml最後更新時間
        private static DateTime msMsgProcDT; //msMsgProc.xml最後更新時間
        /// <summary>
        /// 要求回覆訊息路徑
        /// </summary>
        public static string MsgFilePath = "";
        //訊息處理方式設定檔內容
        private static XmlDocument MsgProcxml = null;
        /// <summary>
        /// 初始化要求訊息列表
        /// </summary>
        private static void initTxDef()
        {
            // 檢查檔案交易TXxDef是否有更新
            string msgDefFN = GetMsgDefPath() + msMsgDefFN;
            //檔案最後更新時間
            DateTime dtDefFN = System.IO.File.GetLastWriteTime(msgDefFN);
            // A missing file yields a fixed placeholder time instead of an exception, and the load
            // below then throws, which GetTxMsg catches.
            if (DicTxDesc.Count == 0 || (!dtDefFN.Equals(msMsgDefDT)))
            {
                // Both maps are cleared before loading. Because msMsgDefDT is set only after a
                // full load, a failed or partial load is retried on the next call.
                DicTxDesc.Clear();
                DicTxProc.Clear();
                XmlDocument MsgDefxml = new XmlDocument();
                // With no resolver, external DTDs and entities are not fetched during load.
                MsgDefxml.XmlResolver = null;
                MsgDefxml.LoadXml(shareFileRead(GetMsgDefPath() + msMsgDefFN));
                //取得msMsgDef.xml ReplyCode 訊息代碼與處理方式的對應表
                XmlNode DefRoot = MsgDefxml.SelectSingleNode("PelroLix/ReplyDef");
                foreach (XmlNode xn in DefRoot)//遍歷所有子節點
                {
                    //回覆訊息
                    DicTxDesc.Add(xn.Attributes["ReplyCode"].Value, xn.Attributes["Desc"].Value);
                    //回覆處理方式
                    DicTxProc.Add(xn.Attributes["ReplyCode"].Value, xn.Attributes["ProcMethod"].Value);
                }
                msMsgDefDT = dtDefFN;
            }
        }
        /// <summary>
        /// 由msMsgProc.xml中取得處理方式
        /// </summary>
        /// <param name="ReplyCode">訊息代碼</param>
        /// <param name="ProcID">處理方式代號</param>
        /// <param name="proc">處理需要替代字串</param>
        private static string getProcMethod(string ReplyCode, int ProcID, params string[] proc)
        {
            //預設訊息
            string procDefault = string.Format("處理方式未定義[ProcID={0}]", ProcID);
            //取得msMsgProcFN.xml ReplyCode 訊息代碼與處理方式的對應表
            //檢查檔案交易msMsgProc是否有更新
            string msgProcFN = GetMsgDefPath() + msMsgProcFN;

            //檔案最後更新時間
            DateTime dtProcFN = System.IO.File.GetLastWriteTime(msgProcFN);
            // The same document object is reused, and LoadXml replaces its whole content.
            if (MsgProcxml == null || (!dtProcFN.Equals(msMsgProcDT)))
            {
                if (MsgProcxml == null)
                    MsgProcxml = new XmlDocument();
                MsgProcxml.XmlResolver = null;
                MsgProcxml.LoadXml(shareFileRead(GetMsgDefPath() + msMsgProcFN));
                msMsgProcDT = dtProcFN;
            }
            //找特定訊息代碼的對應處理方式
            XmlNode ProcRoot = MsgProcxml.SelectSingleNode("PelroLix/ReplyCode" + ReplyCode);
            if (ProcRoot != null)
            {
                foreach (XmlNode xn in ProcRoot)
                {
                    // ProcID is compared as text, so an attribute "3" matches ProcID 3 but "03"
                    // does not.
                    if (xn.Attributes["ProcID"].Value.Equals(ProcID.ToString()))
                    {
                        //找到，輸出
                        procDefault = string.Format(xn.Attributes["ProcMethod"].Value, proc);
                        break;
                    }
                }
            }
            // With no node for the code, or no matching ProcID, the "not defined" text built at
            // the start is returned.
            return procDefault;
        }
        /// <summary>
        /// 取得一TX訊息
        /// </summary>
        /// <param name="ReplyCode"></param>
        /// <param name="ProcID"></param>
        /// <param name="proc"></param>
        /// <returns></returns>
        public static TXMsg GetTxMsg(string ReplyCode, int ProcID, params string[] proc)
        {
            //替代字串輸入參數後補5個預設值，確保參數個數足夠
            for (int iCnt = 0; iCnt < 5; iCnt++)
            {
                // Array.Resize assigns a new array to proc, so a caller's own array is never
                // changed. Two arguments become seven, so templates may use up to {6}.
                Array.Resize(ref proc, proc.Length + 1);
                proc[proc.Length - 1] = "[參數未設]";
            }
            TXMsg txMsg = new TXMsg();
            txMsg.ReplyCode = ReplyCode;
            // fileIndex records which file was being processed so the error text names the right
            // one.
            int fileIndex = 0;
            try
            {
                initTxDef();
                // On a miss TryGetValue sets Desc to null, which the next check replaces.
                DicTxDesc.TryGetValue(ReplyCode, out txMsg.Desc);
                if (txMsg.Desc == null)
                    txMsg.Desc = "訊息未定義";
                //處理方式是0定義在msMsgDef.xml
                if (ProcID == 0)
                {
                    DicTxProc.TryGetValue(ReplyCode, out txMsg.ProcMethod);
                    if (txMsg.ProcMethod == null)
                        txMsg.ProcMethod = "處理方式未定義";
                    else
                        txMsg.ProcMethod = string.Format(txMsg.ProcMethod, proc);
                }
                else //處理方式定義在msMsgProc.xml
                {
                    fileIndex = 1;
                    txMsg.ProcMethod = getProcMethod(ReplyCode, ProcID, proc);
                }
            }
            catch (Exception ex)
            {
                // Every exception ends here, including a FormatException from a template, and is
                // reported as a file processing error.
                txMsg.Desc = "訊息資料處理錯誤!";
                if (fileIndex == 0)
                    txMsg.ProcMethod = "處理發生問題檔案:" + GetMsgDefPath() + msMsgDefFN;
                else
                    txMsg.ProcMethod = "處理發生問題檔案:" + GetMsgDefPath() + msMsgProcFN;
                txMsg.ProcMethod = txMsg.ProcMethod + "\n例外錯誤:" + ex.Message;
            }
            return txMsg;
        }
        /// <summary>
        /// 取得一TX訊息
        /// </summary>
        /// <param name="ReplyCode"></param>
        /// <param name="proc"></param>
        /// <returns></returns>
        public static TXMsg GetTxMsg(string ReplyCode, params string[] proc)
        {
            return GetTxMsg(ReplyCode, 0, proc);
        }
        private static void addAttribute(XmlNode ResponseNode, string name, string value)
        {
            // An existing attribute is overwritten, so calling again on the same node replaces
            // earlier values.
            if (ResponseNode.Attributes[name] != null)
            {
                ResponseNode.Attributes[name].Value = value;
            }
            else
            {
                //增加屬性
                XmlAttribute newAtt = ResponseNode.OwnerDocument.CreateAttribute(name);
                newAtt.Value = value;
                ResponseNode.Attributes.Append(newAtt);
            }
        }
        /// <summary>
        /// 增加 TXMsg節點，取得一TX訊息
        /// </summary>
        /// <param name="Node">Response Node節點</param>
        /// <param name="ReplyCode"></param>
        /// <param name="ProcID"></param>
        /// <param name="proc"></param>
        /// <returns></returns>
        public static TXMsg GetTxMsg(XmlNode Node, string ReplyCode, int ProcID, params string[] proc)
        {
            TXMsg txMsg = GetTxMsg(ReplyCode, ProcID, proc);
            try
            {
                addAttribute(Node, "ReplyCode", txMsg.ReplyCode);
                addAttribute(Node, "Desc", txMsg.Desc);
                addAttribute(Node, "ProcMethod", txMsg.ProcMethod);
            }
            catch (Exception e)
            {
                // The attributes are written in order, so after a failure the node may hold only
                // the earlier ones, while txMsg still carries every value.
                txMsg.ProcMethod = txMsg.ProcMethod + "\n 回覆訊息處理錯誤!\n例外錯誤:" + e.Message;
            }
            return txMsg;
        }
        //增加Node TXMsg節點，取得一TX訊息
        public static TXMsg GetTxMsg(XmlNode Node, string ReplyCode, params string[] proc)
        {
            return GetTxMsg(Node, ReplyCode, 0, proc);
        }
        //設定檔路徑
        private static string GetMsgDefPath()
        {
            //有指定路徑以指定路徑為曾
            string rst = MsgFilePath;
            //未指定，以程式執行目錄為準
            if (rst.Equals(""))
                rst = System.AppDomain.CurrentDomain.SetupInformation.ApplicationBase + Path.DirectorySeparatorChar;
            return rst;
        }

        /// <summary>
        /// 讀取共享模式檔案
        /// </summary>
        /// <param name="FName"></param>
        /// <returns></returns>
        public static string shareFileRead(string FName)
        {
            string strTemp;

            // FileShare.ReadWrite lets the file be read while another process has it open for
            // writing.
            FileStream fileStream = new FileStream(FName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);

            using (StreamReader reader = new StreamReader(fileStream))
            {
                strTemp = "";
                while (!reader.EndOfStream)
                {
                    // ReadLine drops line breaks, so lines are joined with no separator: "<a>"
                    // then "<b/>" becomes "<a><b/>".
                    strTemp = strTemp + reader.ReadLine();
                }
                reader.Close();
            }
            fileStream.Close();
            return strTemp;
        }
    }
}
