using System;
using System.IO;
using System.Text;
using System.Runtime.InteropServices;

namespace BUFRTools
{
    /// <summary>
    /// Readers for the numbers of a BUFR message. Each reads from the stream's current position
    /// and moves it on; a read past the end of the stream throws EndOfStreamException.
    /// </summary>
    [ComVisible(false)]
    public class BUFRNumbers
    {
        /// <summary>
        /// One unsigned byte.
        /// </summary>
        public static int int1(FileStream raf)
        {
            int b = raf.ReadByte();
            if (b < 0) throw new EndOfStreamException();
            return b;
        }

        /// <summary>
        /// 2 bytes, big-endian, the top bit a sign (sign and magnitude).
        /// </summary>
        public static int int2(FileStream raf)
        {
            int b1 = int1(raf);
            int b2 = int1(raf);
            int value = ((b1 & 0x7F) << 8) | b2;
            return (b1 & 0x80) != 0 ? -value : value;
        }

        /// <summary>
        /// 3 bytes, big-endian, the top bit a sign (sign and magnitude).
        /// </summary>
        public static int int3(FileStream raf)
        {
            int b1 = int1(raf);
            int value = ((b1 & 0x7F) << 16) | uint2(raf);
            return (b1 & 0x80) != 0 ? -value : value;
        }

        /// <summary>
        /// 3 bytes, big-endian, unsigned.
        /// </summary>
        public static int uint3(FileStream raf)
        {
            return (int1(raf) << 16) | uint2(raf);
        }

        private static int uint2(FileStream raf)
        {
            return (int1(raf) << 8) | int1(raf);
        }

        /// <summary>
        /// A table descriptor of aBytes bytes: F is the top 2 bits, X the next 6 and Y the rest,
        /// returned as "F XX YYY", for example 0x01 0x01 gives "0 01 001".
        /// </summary>
        public static string Read_F_X_Y(FileStream raf, int aBytes)
        {
            int value = 0;
            for (int i = 0; i < aBytes; i++)
            {
                value = (value << 8) | int1(raf);
            }
            int yBits = aBytes * 8 - 8;
            int f = value >> (yBits + 6);
            int x = (value >> yBits) & 0x3F;
            int y = value & ((1 << yBits) - 1);
            return String.Format("{0} {1:00} {2:000}", f, x, y);
        }

        /// <summary>
        /// aBytes bytes as a string of '0' and '1', eight a byte, most significant bit first.
        /// </summary>
        public static string ReadBits(FileStream raf, int aBytes)
        {
            StringBuilder bits = new StringBuilder(aBytes * 8);
            for (int i = 0; i < aBytes; i++)
            {
                bits.Append(Convert.ToString(int1(raf), 2).PadLeft(8, '0'));
            }
            return bits.ToString();
        }
    }
}
