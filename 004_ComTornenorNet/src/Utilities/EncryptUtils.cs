/*
 * Byte substitution in both directions: each byte is split into nibbles, and each nibble is
 * replaced through one 16-entry row of Dictionary. Row 0 is used for Encrypt and row 1 for
 * Decrypt. The static constructor expands each row once into a 256-entry table, so each call is
 * one lookup per byte into a new array of the same length.
 */
using System.Collections.Generic;

namespace Com.Tornenor.Net.Utilities
{
    /// <summary>
    /// 加解密工具
    /// </summary>
    public class EncryptUtils
    {
        static readonly byte[][] Dictionary =
        {
            new byte[]{0,1,2,3,4,5,6,7,8,9,10,11,12,13,14,15},
            new byte[]{0,1,2,3,4,5,6,7,8,9,10,11,12,13,14,15}
        };
        static readonly byte[] EncryptDictionary;
        static readonly byte[] DecryptDictionary;
        static EncryptUtils()
        {
            EncryptDictionary = new byte[256];
            DecryptDictionary = new byte[256];
            for (int i = 0; i < EncryptDictionary.Length; i++)
            {
                // For a byte with high nibble h and low nibble l, the entry is row[h] << 4 |
                // row[l]; for example, 0x3A becomes row[3] << 4 | row[0xA].
                EncryptDictionary[i] = (byte)((Dictionary[0][(i & 0xf)] | (Dictionary[0][(i >> 4) & 0xf] << 4)));
            }
            for (int i = 0; i < DecryptDictionary.Length; i++)
            {
                DecryptDictionary[i] = (byte)((Dictionary[1][(i & 0xf)] | (Dictionary[1][(i >> 4) & 0xf] << 4)));
            }
        }
        /// <summary>
        /// 加密
        /// </summary>
        /// <param name="bytes"></param>
        /// <returns></returns>
        public static byte[] Encrypt(byte[] bytes)
        {
            // A null input throws on Length, and an empty input returns an empty array.
            byte[] buff = new byte[bytes.Length];
            for (int i = 0; i < bytes.Length; i++)
            {
                int b_buff = bytes[i];
                buff[i] = EncryptDictionary[b_buff];
            }
            return buff;

        }
        /// <summary>
        /// 解密
        /// </summary>
        /// <param name="bytes"></param>
        /// <returns></returns>
        public static byte[] Decrypt(byte[] bytes)
        {
            // Decrypt inverts Encrypt only if row 1 reverses row 0 nibble by nibble.
            byte[] buff = new byte[bytes.Length];
            for (int i = 0; i < bytes.Length; i++)
            {
                int b_buff = bytes[i];
                buff[i] = DecryptDictionary[b_buff];
            }
            return buff;

        }
    }

}
