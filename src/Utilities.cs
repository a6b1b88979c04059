using System;

namespace GI
{
    public class Utilities
    {
        // Turns hex digit pairs into bytes from the first element of bArray, and sets lArraySize
        // to the number of bytes written.
        public void Str2Bin(string sHex, ref byte[] bArray, ref int lArraySize)
        {
            byte[] bBytes = Convert.FromHexString(sHex);
            bBytes.CopyTo(bArray, 0);
            lArraySize = bBytes.Length;
        }
    }
}
