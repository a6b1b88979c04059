// Stand-in for the smart card reader's vendor library SCAPI, and for the reader with its card:
// the one reader and its card are read from the card file that the environment variable
// SCAPI_CARD names (see README.md). Each call returns 0 on success, a negative code on failure.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

namespace GI
{
    internal static class SCAPI
    {
        private static Dictionary<string, string> colReader;
        private static Dictionary<string, string> colCard;
        private static string sApplet;

        public static int ListReader(ref string sReaderList, ref int lSAMslot)
        {
            colReader = new Dictionary<string, string>();
            string sFile = Environment.GetEnvironmentVariable("SCAPI_CARD");
            if (File.Exists(sFile))
            {
                foreach (string sLine in File.ReadAllLines(sFile))
                {
                    string[] sItem = sLine.Trim().Split('=', 2);
                    if (sItem.Length == 2)
                        colReader[sItem[0]] = sItem[1];
                }
            }
            string sReader;
            if (!colReader.TryGetValue("reader", out sReader))
            {
                sReaderList = "";
                return -1;
            }
            sReaderList = "0:" + sReader;
            return 0;
        }

        public static int OpenReader(ref string sReaderName, ref int lSAMslot)
        {
            string sReader;
            if (colReader == null || !colReader.TryGetValue("reader", out sReader) || sReader != sReaderName)
                return -2;
            if (!colReader.Keys.Any(sKey => sKey.StartsWith("applet ")))
                return -3;
            colCard = colReader;
            lSAMslot = 0;
            return 0;
        }

        public static int GetCardStatus(ref string sStatusList, ref int iColSize, int iUsedSize, ref int iErrorCode, ref int lSAMslot)
        {
            sStatusList = "Card present";
            iColSize = sStatusList.Length;
            iErrorCode = 0;
            return 0;
        }

        public static int SelectApplet(ref byte bApplet, int lArraySize, ref int lSAMslot)
        {
            string sID = Convert.ToHexString(MemoryMarshal.CreateReadOnlySpan(ref bApplet, lArraySize));
            sApplet = null;
            if (colCard == null || !colCard.TryGetValue("applet " + sID, out sApplet))
                return -4;
            return 0;
        }

        public static int ReadData(int iOffset, int iLen, int iDataSize, ref string bData, ref int lSAMslot)
        {
            if (sApplet == null)
                return -5;
            if (iOffset + iLen > sApplet.Length)
                return -6;
            bData = sApplet.Substring(iOffset, iLen);
            return 0;
        }

        public static int GetCardInfo(ref string scid, ref string sIMSI, ref string sPhoneNo, ref string sCSN, ref string sICCID, ref int lSAMslot)
        {
            if (sApplet == null)
                return -5;
            string sCid;
            if (!colCard.TryGetValue("cid", out sCid))
                return -7;
            scid = sCid;
            sIMSI = colCard.GetValueOrDefault("imsi", "");
            sPhoneNo = colCard.GetValueOrDefault("phone", "");
            sCSN = colCard.GetValueOrDefault("csn", "");
            sICCID = colCard.GetValueOrDefault("iccid", "");
            return 0;
        }

        public static int CloseReader()
        {
            colReader = null;
            colCard = null;
            sApplet = null;
            return 0;
        }
    }
}
