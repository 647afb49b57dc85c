using System;
using System.Text;

namespace System
{
    /// <summary>
    /// Calculates CRC64 hash values for various data types
    /// </summary>
    public static class CRC64Helper
    {
        /// <summary>
        /// Reflected polynomial, used with right shifts in the table build and the update step.
        /// </summary>
        const ulong crc_poly = 0x95AC9329AC4BC9B5UL;
        const ulong crc_seed = 0xFFFFFFFFFFFFFFFFUL;

        /// <summary>
        /// Default CRC64 seed
        /// </summary>
        public static readonly Int64 CRC64_Seed;

        /// <summary>
        /// 256 entries, one per byte value, filled once by the static constructor.
        /// </summary>
        static readonly UInt64[] CRCtable;

        static CRC64Helper()
        {
            CRCtable = new UInt64[256];
            // All bits set; unchecked, so the signed seed is -1.
            CRC64_Seed = unchecked((Int64)crc_seed);

            // Each entry is the byte value shifted right eight times, XOR-ing in the polynomial
            // whenever the low bit was set.
            for (int i = 0; i < 256; i++)
            {
                UInt64 item = Convert.ToUInt64( i );
                for (int j = 0; j < 8; j++)
                {
                    if ((item & 1) != 0)
                    {
                        item = (item >> 1) ^ crc_poly;
                    }
                    else
                    {
                        item >>= 1;
                    }
                }

                CRCtable[i] = item;
            }
        }

        /// <summary>
        /// Calculates the CRC64 value for the specified byte collection
        /// </summary>
        /// <param name="bytes">Bytes to cacluate</param>
        public static Int64 GetCRC64( Byte[] bytes )
        {
            return GetCRC64( bytes, CRC64_Seed );
        }

        /// <summary>
        /// Calculates the CRC64 value for the specified byte collection using a 
        /// user defined seed
        /// </summary>
        /// <param name="bytes">Bytes to cacluate</param>
        /// <param name="seed">User defined seed value</param>
        public static Int64 GetCRC64( Byte[] bytes, Int64 seed )
        {
            // The seed is reinterpreted bit for bit, so negative seeds are valid.
            var value = (UInt64)seed;
            // An empty array returns the seed unchanged; a null array throws.
            var count = bytes.Length;

            for (int i = 0; i < count; i++)
            {
                // Low byte of the running value XOR the input byte selects the table entry,
                // combined with the value shifted down one byte.
                value = CRCtable[((value ^ bytes[i])) & 0xff] ^ (value >> 8);
            }

            // No final XOR is applied; the result is the raw register reinterpreted as signed.
            return (Int64)value;
        }

        /// <summary>
        /// Calculates the CRC64 value for the specified integer
        /// </summary>
        /// <param name="l">Integer value to hash</param>
        public static Int64 GetCRC64( Int32 l )
        {
            return GetCRC64( l, CRC64_Seed );
        }

        /// <summary>
        /// Calculates the CRC64 value for the specified integer
        /// </summary>
        /// <param name="l">Integer value to hash</param>
        /// <param name="seed">User defined seed value</param>
        public static Int64 GetCRC64( Int32 l, Int64 seed )
        {
            var value = (UInt64)seed;
            // Four bytes, least significant first, so hashing 0x01020304 feeds 04, 03, 02, 01.
            const int count = 4;
            var data = (UInt32)l;

            for (int i = 0; i < count; i++)
            {
                // Only the low byte of the XOR matters after masking, so the upper bits of data do
                // not leak in.
                value = CRCtable[((value ^ data)) & 0xff] ^ (value >> 8);
                data >>= 8;
            }

            return (Int64)value;
        }

        /// <summary>
        /// Calculates the CRC64 value for the specified array of ints
        /// </summary>
        /// <param name="integers">array of integers</param>
        public static Int64 GetCRC64( Int32[] integers )
        {
            return GetCRC64( integers, CRC64_Seed );
        }

        /// <summary>
        /// Calculates the CRC64 value for the specified array of ints
        /// </summary>
        /// <param name="integers">array of integers</param>
        /// <param name="seed">User defined seed value</param>
        public static Int64 GetCRC64( Int32[] integers, Int64 seed )
        {
            var value = (UInt64)seed;
            const int count = 4;

            // Elements are chained through one running value, so [1,2] differs from [2,1] and
            // continues where the previous element left off.
            for (int j = 0; j < integers.Length; j++)
            {
                var data = (UInt32)integers[j];
                for (int i = 0; i < count; i++)
                {
                    value = CRCtable[((value ^ data)) & 0xff] ^ (value >> 8);
                    data >>= 8;
                }
            }
            return (Int64)value;
        }

        /// <summary>
        /// Calculates the CRC64 value for the specified 64 bit integer
        /// </summary>
        /// <param name="l">Int64 value to hash</param>
        public static Int64 GetCRC64( Int64 l )
        {
            return GetCRC64( l, CRC64_Seed );
        }

        /// <summary>
        /// Calculates the CRC64 value for the specified 64 bit integer
        /// </summary>
        /// <param name="l">Int64 value to hash</param>
        /// <param name="seed">User defined seed value</param>
        public static Int64 GetCRC64( Int64 l, Int64 seed )
        {
            var value = (UInt64)seed;
            var data = (UInt64)l;
            // Eight bytes, least significant first, as in the 32-bit overload.
            const int count = 8;

            for (int i = 0; i < count; i++)
            {
                value = CRCtable[((value ^ data)) & 0xff] ^ (value >> 8);
                data >>= 8;
            }

            return (Int64)value;
        }


        /// <summary>
        /// Calculates the CRC64 value for the specified array of 64 bit ints
        /// </summary>
        /// <param name="longs">Array of 64 bit integers</param>
        public static Int64 GetCRC64( Int64[] longs )
        {
            return GetCRC64( longs, CRC64_Seed );
        }

        /// <summary>
        /// Calculates the CRC64 value for the specified array of 64 bit ints
        /// </summary>
        /// <param name="longs">Array of 64 bit integers</param>
        /// <param name="seed">User defined seed value</param>
        public static Int64 GetCRC64( Int64[] longs, Int64 seed )
        {
            var value = (UInt64)seed;
            const int count = 8;

            // As with the Int32 array, all elements feed one running value in order.
            for (int j = 0; j < longs.Length; j++)
            {
                var data = (UInt64)longs[j];
                for (int i = 0; i < count; i++)
                {
                    value = CRCtable[((value ^ data)) & 0xff] ^ (value >> 8);
                    data >>= 8;
                }

            }
            return (Int64)value;
        }


        /// <summary>
        /// Calculates the CRC64 value for the specified string
        /// </summary>
        /// <param name="s">String to hash</param>
        public static Int64 GetCRC64( String s )
        {
            return GetCRC64( s, CRC64_Seed );
        }

        /// <summary>
        /// Calculates the CRC64 value for the specified string
        /// </summary>
        /// <param name="s">String to hash</param>
        /// <param name="seed">User defined seed value</param>
        public static Int64 GetCRC64( String s, Int64 seed )
        {
            // Strings hash as their UTF-8 bytes, so "A" matches new byte[]{0x41}; a null string
            // throws.
            return GetCRC64( Encoding.UTF8.GetBytes( s ), seed );
        }

        /// <summary>
        /// Calculates the CRC64 value for the specified character array
        /// </summary>
        /// <param name="chars">Character array to hash</param>
        public static Int64 GetCRC64( Char[] chars )
        {
            return GetCRC64( chars, CRC64_Seed );
        }

        /// <summary>
        /// Calculates the CRC64 value for the specified character array
        /// </summary>
        /// <param name="chars">Character array to hash</param>
        /// <param name="seed">User defined seed value</param>
        public static Int64 GetCRC64( Char[] chars, Int64 seed )
        {
            // Same UTF-8 encoding as the string overload, so a char array and the equal string
            // give the same hash.
            return GetCRC64( Encoding.UTF8.GetBytes( chars ), seed );

        }
    }
}
