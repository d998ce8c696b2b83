/*
 * Encodes text by turning it into GBK bytes, encrypting them with DES in ECB mode with PKCS7
 * padding under a fixed key, and writing the result as hex.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace Com.Tornenor.Net.Utilities
{
    /// <summary>
    /// 行情登录密码编码: GBK 文本经 DES(ECB, PKCS7) 加密后转为大写十六进制.
    /// </summary>
    public class HsDes
    {
        private static readonly byte[] Key = Encoding.ASCII.GetBytes("HsDesKey");

        public string encode(string text)
        {
            using (var des = DES.Create())
            {
                des.Key = Key;
                var data = Encoding.GetEncoding("GBK").GetBytes(text ?? string.Empty);
                // Null counts as empty text. PKCS7 pads to whole 8-byte blocks, so 5 bytes become
                // 8 bytes and 16 hex digits, and empty text still gives 16.
                return Convert.ToHexString(des.EncryptEcb(data, PaddingMode.PKCS7));
            }
        }
    }
}
