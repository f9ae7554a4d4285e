/*
 * Static helpers for byte arrays used by the socket code. They cover joining and slicing arrays,
 * an all-zero test, and conversions between integers and bytes. The writeX methods never change
 * their input: each returns a new array, grown where the written value would run past the end. The
 * 16- and 32-bit read and write helpers are big-endian and go through intToBytes2 and bytesToInt2,
 * while intToBytes and bytesToInt are their little-endian counterparts.
 */
using System;
using UnityEngine;

namespace AssemblyCSharp
{
    public class UtilArray
    {
        public UtilArray()
        { 
        
        }

        /// <summary>
        /// Returns true when every byte is zero, and also for an empty array.
        /// </summary>
        public static bool checkEmpty(byte[] revbuffer)
        {
            int len = revbuffer.Length;

            for(int i = 0; i < len;i++)
            {
                if(revbuffer[i] != 0)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// When one side is null, the other array itself is returned rather than a copy. When both
        /// are null, the result is null.
        /// </summary>
        public static byte[] comBinArr(byte[] a, byte[] b)
        {
            if (a == null){
                return b;
            }
            if (b == null){
                return a;
            }

            byte[] c = new byte[a.Length + b.Length];
			
			a.CopyTo(c,0);
			
			b.CopyTo(c,a.Length);
			
			return c;
			
        }

        /// <summary>
        /// Array.Copy throws when starta plus len runs past the end of a.
        /// </summary>
        public static byte[] getArray( byte[] a,int starta,int len)
        {


            byte[] b = new byte[len];

			System.Array.Copy( a, starta,b, 0, len );

            return b;
        }

        

        public static byte[] writeUInt16(byte[] bytes, ushort val, int idx = 0)
        {
            // Takes the low two bytes of the big-endian form; for example, 0x1234 becomes
            // [00,00,12,34], which gives [12,34].
            byte[] valarr = getArray(intToBytes2(val), 2, 2);

            // This is how far the array must grow for the value to fit at idx. For example, with a
            // length of 3 and idx 2, 2+2=4 exceeds 3, so the array grows by 1.
            int lenSub = (idx + valarr.Length) > bytes.Length ? (idx + valarr.Length) - bytes.Length : 0;

            byte[] tmp = addBufferLen(bytes, lenSub);

            System.Array.Copy(bytes,tmp, 0);

            System.Array.Copy(valarr,0, tmp, idx, valarr.Length);

            return tmp;
        }

        public static byte[] writeUInt32(byte[] bytes, uint val, int idx = 0)
        {
            byte[] valarr = intToBytes2((int)val);

            int lenSub = (idx + valarr.Length) > bytes.Length ? (idx + valarr.Length) - bytes.Length : 0;

            byte[] tmp = addBufferLen(bytes, lenSub);

            System.Array.Copy(bytes, tmp, 0);

            System.Array.Copy(valarr, 0, tmp, idx, valarr.Length);

            return tmp;
        }

        /// <summary>
        /// Big-endian: [12,34] reads as 0x1234.
        /// </summary>
        public static ushort readUInt16(byte[] bytes, int idx = 0)
        {
             return  (ushort)(((bytes[idx] & 0xFF) << 8) | (bytes[idx + 1] & 0xFF));
        }

        public static uint readUInt32(byte[] bytes, int idx = 0)
        {
            return  (uint)bytesToInt2(bytes, idx);
        }


        /// <summary>
        /// Always grows the array by one byte, whatever idx is, and then sets tmp[idx]. To append a
        /// byte, pass the old length as idx.
        /// </summary>
        public static byte[] writeByte(byte[] bytes, byte val,int idx = 0)
        {
            byte[] tmp = addBufferLen(bytes, 1);

            System.Array.Copy(bytes, tmp,0);

            tmp[idx] = val;

            return tmp;
        }

        /// <summary>
        /// Joins the same way as comBinArr, but has no null handling.
        /// </summary>
        public static byte[] writeByteArr(byte[] bytes1,byte[] bytes2)
        {

            byte[] tmp = new byte[bytes1.Length + bytes2.Length];

            bytes1.CopyTo(tmp,0);

            bytes2.CopyTo(tmp,bytes1.Length);

            return tmp;
        }

        public static byte[] addBufferLen(byte[] bytes, int len)
        {
            int cur_len = bytes.Length;

            byte[] tmp = new byte[len + cur_len];

            bytes.CopyTo(tmp, 0);

            return tmp;
        }

        /// <summary>
        /// Little-endian: 0x01020304 becomes [04,03,02,01].
        /// </summary>
        public static byte[] intToBytes(int value)
        {
            byte[] src = new byte[4];
            src[3] = (byte) ((value>>24) & 0xFF);
            src[2] = (byte) ((value>>16) & 0xFF);
            src[1] = (byte) ((value>>8) & 0xFF);
            src[0] = (byte) (value & 0xFF);
            return src;
        }

        /// <summary>
        /// Big-endian: 0x01020304 becomes [01,02,03,04].
        /// </summary>
        public static byte[] intToBytes2(int value)
        {
            byte[] src = new byte[4];
            src[0] = (byte) ((value>>24) & 0xFF);
            src[1] = (byte) ((value>>16) & 0xFF);
            src[2] = (byte) ((value>>8) & 0xFF);
            src[3] = (byte) (value & 0xFF);
            return src;
        }

        /// <summary>
        /// This is the inverse of intToBytes.
        /// </summary>
        public static int bytesToInt(byte[] src, int offset) {
			int value;
			value = (int) ((src[offset] & 0xFF)
					| ((src[offset+1] & 0xFF)<<8)
					| ((src[offset+2] & 0xFF)<<16)
					| ((src[offset+3] & 0xFF)<<24));
			return value;
		}

        /// <summary>
        /// This is the inverse of intToBytes2, and it is used by readUInt32.
        /// </summary>
        public static int bytesToInt2(byte[] src, int offset)
        {
            int value;
            value = (int)(((src[offset] & 0xFF) << 24)
                    | ((src[offset + 1] & 0xFF) << 16)
                    | ((src[offset + 2] & 0xFF) << 8)
                    | (src[offset + 3] & 0xFF));
            return value;
        }


    }
    
}
