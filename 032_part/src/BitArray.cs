/*
 * Stores a fixed count of true/false flags packed eight per byte, read and written through one
 * indexer. The getter and setter both reject an index outside 0 to numBits-1, then find bit n in
 * byte n/8 using the mask 2^(n%8).
 */
using System;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;

internal class BitArray
{
    private int numBits;     // holds the number of bits
    private byte[] bytearray; // holds the underlying byte array
    public BitArray(int numBits)
    {
        // constructor      

        this.numBits = numBits;
        // Sizes the buffer by rounding (numBits+7)/8 and adding one byte. For 14 bits, 21/8 =
        // 2.625 rounds to 3, so 4 bytes.
        bytearray = new byte[(int)Math.Round((numBits + 7) / 8d) + 1];
    }
    public bool this[int bit]
    {
        get
        {
            // get a bit property      
            if ((bit < 0) | (bit >= numBits))
                throw new System.ArgumentOutOfRangeException("bit must be between 0 and " + StringType.FromInteger(numBits));

            // Bit 10 reads byte Fix(1.25) = 1 with mask 2^2 = 4.
            return (bytearray[(int)Math.Round(Conversion.Fix(bit / 8d))] & (int)Math.Round(Math.Pow(2d, bit % 8))) != 0;
        }
        set // set a bit property  
        {
            if ((bit < 0) | (bit >= numBits))
                throw new System.ArgumentOutOfRangeException("bit must be between 0 and " + StringType.FromInteger(numBits));

            if (value)
            {
                bytearray[(int) Math.Round(Conversion.Fix(bit / 8d))] |= (byte) Math.Round(Math.Pow(2d, bit % 8));
            }
            else
            {
                // Inverting the mask and keeping the low 8 bits clears only this bit. For mask 4,
                // that is 0xFB.
                bytearray[(int)Math.Round(Conversion.Fix(bit / 8d))] &= (byte) (~(int)Math.Round(Math.Pow(2d, bit % 8)) & 0xFF);
            }
        }
    }
}
