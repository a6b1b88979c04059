/*
 * Lists smart-card readers and opens the one named by the reader list minus its first two
 * characters. It then reads the card status, selects one applet and reads data from it, selects a
 * second applet and fetches card identifiers. Each step runs only when the open, select or read
 * before it returned 0. On full success the card id and the read data go to the console and to
 * giout.txt. CloseReader is called at the end on every path.
 */
using System;
using Microsoft.VisualBasic;

namespace GI
{
    internal static class Module1
    {
        [STAThread]
        public static void Main()
        {
            System.IO.StreamWriter colWriter;
            string sReaderList;
            int iRetVal = 99;
            int lSAMslot = -99;
            // Filled with 1000 spaces so a buffer of that length is passed by ref for the list;
            // the trailing padding is trimmed afterward.
            sReaderList = Strings.Space(1000);

            iRetVal = SCAPI.ListReader(ref sReaderList, ref lSAMslot);
            sReaderList = sReaderList.Trim();
            if (sReaderList.Length > 0)
            {
                string sReaderName;
                // Skips the first two characters of the trimmed list; a list of length 1 makes
                // Substring throw, and length 2 gives an empty name.
                sReaderName = sReaderList.Substring(2);
                Console.Write(sReaderName);
                // The return code and slot are reset to sentinels before each call, so a stale
                // value from an earlier call can't pass for the new one.
                iRetVal = 99;
                lSAMslot = -99;

                iRetVal = SCAPI.OpenReader(ref sReaderName, ref lSAMslot);
                if (iRetVal == 0)
                {
                    iRetVal = 99;
                    lSAMslot = -99;
                    string sStatusList;
                    int iColSize;
                    int iUsedSize;
                    int iErrorCode;
                    // The status buffer is 100 spaces, and iUsedSize passes that same length by
                    // value.
                    sStatusList = Strings.Space(100);
                    iColSize = 0;
                    iUsedSize = 100;
                    iErrorCode = -999;

                    iRetVal = SCAPI.GetCardStatus(ref sStatusList, ref iColSize, iUsedSize, ref iErrorCode, ref lSAMslot);
                    iRetVal = 99;
                    lSAMslot = -99;
                    byte[] bAppletArray;
                    int lArraySize = 0;

                    // This 65-byte buffer receives the bytes Str2Bin produces from the string, and
                    // lArraySize gets their count; the same buffer is reused for the second
                    // applet.
                    bAppletArray = new byte[65];
                    var myUtil = new Utilities();
                    myUtil.Str2Bin("A000000054480001", ref bAppletArray, ref lArraySize);

                    // Passing bAppletArray[0] by ref hands over the start of the array along with
                    // the byte count.
                    iRetVal = SCAPI.SelectApplet(ref bAppletArray[0], lArraySize, ref lSAMslot);
                    if (iRetVal == 0)
                    {
                        iRetVal = 99;
                        lSAMslot = -99;
                        int iOffset;
                        int iLen;
                        int iDataSize;
                        string bData;
                        iOffset = 0;
                        iLen = 4;
                        iDataSize = 13;
                        // The read asks for offset 0 and length 4, into a 13-character
                        // space-filled string.
                        bData = Strings.Space(iDataSize);

                        iRetVal = SCAPI.ReadData(iOffset, iLen, iDataSize, ref bData, ref lSAMslot);
                        if (iRetVal == 0)
                        {
                            myUtil.Str2Bin("A000000084060002", ref bAppletArray, ref lArraySize);

                            iRetVal = SCAPI.SelectApplet(ref bAppletArray[0], lArraySize, ref lSAMslot);
                            string scid;
                            string sCSN;
                            string sICCID;
                            string sIMSI;
                            string sPhoneNo;
                            scid = Strings.Space(16);
                            sCSN = Strings.Space(20);
                            sICCID = Strings.Space(20);
                            sIMSI = Strings.Space(20);
                            sPhoneNo = Strings.Space(20);

                            iRetVal = SCAPI.GetCardInfo(ref scid, ref sIMSI, ref sPhoneNo, ref sCSN, ref sICCID, ref lSAMslot);
                            if (iRetVal == 0)
                            {
                                Console.WriteLine(scid);
                                Console.WriteLine(bData);
                                // The old file is deleted because the writer below opens in append
                                // mode; without this, each run would add to the previous output.
                                if (System.IO.File.Exists("giout.txt"))
                                    System.IO.File.Delete("giout.txt");
                                // Passing false leaves out the UTF-8 byte order mark.
                                var Myencoding = new System.Text.UTF8Encoding(false);
                                colWriter = Microsoft.VisualBasic.FileIO.FileSystem.OpenTextFileWriter("giout.txt", true, Myencoding);
                                colWriter.WriteLine(scid);
                                // Write rather than WriteLine, so the file ends right after the
                                // data with no trailing newline.
                                colWriter.Write(bData);
                                colWriter.Close();
                            }
                        }
                    }
                }
                else
                {
                    // Reached only when OpenReader returns nonzero; prints that code in brackets,
                    // then the slot value.
                    Console.WriteLine(Environment.NewLine + "[" + iRetVal.ToString() + "] " + lSAMslot.ToString());
                }
            }

            // Also runs when no reader was listed or the open failed.
            SCAPI.CloseReader();
        }
    }
}
