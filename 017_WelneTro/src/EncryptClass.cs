/*
 * Turns strings into Base64-encoded DES ciphertext and back, using the key string and IV held in
 * the static fields, and decrypts one file into another the same way. Each string method pushes
 * bytes through a CryptoStream that writes into a MemoryStream, then flushes the final block
 * before reading the buffer. When anything throws, the string methods hand back the input text
 * instead of raising the error.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;
using System.Security.Cryptography;
using System.Windows;

namespace WelneTro
{
    public class EncryptClass
    {
        #region DES加密解密方法
        /// <summary>
        /// IV bytes shared by every encrypt and decrypt call in this class.
        /// </summary>
        private static byte[] s_Keys = new byte[] { 0, 0, 0, 0, 0, 0, 0, 0 };
        private static string s_keyStr = "KEY_HERE"; 
        #endregion

        /// <summary>
        /// 加密字符串
        /// </summary>
        /// <param name="pToEncrypt"></param>
        /// <returns></returns>
        public static string Encrypt(string pToEncrypt)
        {
            try
            {
                // DES needs an 8-byte key, so only the first eight characters are used; a shorter
                // key string makes Substring throw, which lands in the catch.
                byte[] rgbKey = Encoding.UTF8.GetBytes(s_keyStr.Substring(0, 8));
                byte[] rgbIV = s_Keys;

                byte[] inputByteArray = Encoding.UTF8.GetBytes(pToEncrypt);

                DESCryptoServiceProvider dCSP = new DESCryptoServiceProvider();

                MemoryStream mStream = new MemoryStream();

                CryptoStream cStream = new CryptoStream(mStream, dCSP.CreateEncryptor(rgbKey, rgbIV), CryptoStreamMode.Write);
                cStream.Write(inputByteArray, 0, inputByteArray.Count());
                // Emits the padded last block; without it a trailing partial block is lost.
                // Example: 5 input bytes become one 8-byte block, giving 12 Base64 characters.
                cStream.FlushFinalBlock();

                return Convert.ToBase64String(mStream.ToArray());
            }
            catch (Exception)
            {
                // Null input, a bad key or any other error returns the input unchanged.
                return pToEncrypt;
            }
        }
        /// <summary>
        /// 解密数据
        /// </summary>
        /// <param name="pToDecrypt"></param>
        /// <param name="returnSourceStrIfFailed"></param>
        /// <returns></returns>
        public static string Decrypt(string pToDecrypt, bool returnSourceStrIfFailed = true)
        {
            // With returnSourceStrIfFailed false, this initial value is what a failed call
            // returns.
            string decryptStr = "";
            try
            {
                byte[] rgbKey = Encoding.UTF8.GetBytes(s_keyStr);
                byte[] rgbIV = s_Keys;

                // Text that is not valid Base64 throws here and goes to the catch.
                byte[] inputByteArray = Convert.FromBase64String(pToDecrypt);

                DESCryptoServiceProvider dCSP = new DESCryptoServiceProvider();

                MemoryStream mStream = new MemoryStream();

                CryptoStream cStream = new CryptoStream(mStream, dCSP.CreateDecryptor(rgbKey, rgbIV), CryptoStreamMode.Write);
                cStream.Write(inputByteArray, 0, inputByteArray.Length);
                // A wrong key or corrupted ciphertext usually fails here, when the padding is
                // checked.
                cStream.FlushFinalBlock();

                decryptStr = Encoding.UTF8.GetString(mStream.ToArray());
            }
            catch (Exception)
            {
                if (returnSourceStrIfFailed)
                {
                    decryptStr = pToDecrypt;
                }
            }
            return decryptStr;
        }
        /// <summary>
        /// 解密数据
        /// </summary>
        /// <param name="pToDecrypt"></param>
        /// <returns></returns>
        public static string Decrypt(string pToDecrypt)
        {
            // Uses the lenient behaviour, so failures give back the input.
            return Decrypt(pToDecrypt, true);
        }

        private static void DecryptData(string inName, string outName)
        {
            byte[] rgbKey = Encoding.UTF8.GetBytes(s_keyStr);
            byte[] rgbIV = s_Keys;

            FileStream fin = new FileStream(inName, FileMode.Open, FileAccess.Read);
            FileStream fout = new FileStream(outName, FileMode.OpenOrCreate, FileAccess.Write);
            // OpenOrCreate keeps existing bytes, so truncating stops a longer old file from
            // leaving stale data after the plaintext.
            fout.SetLength(0);

            byte[] bin = new byte[100];

            long readPos = 0;

            int bReadCount;
            long nBytesLength = fin.Length;

            DESCryptoServiceProvider dCSP = new DESCryptoServiceProvider();
            CryptoStream cStream = new CryptoStream(fout, dCSP.CreateDecryptor(rgbKey, rgbIV), CryptoStreamMode.Write);

            // Reads 100-byte chunks until the byte count taken at the start is reached.
            while (readPos < nBytesLength)
            {
                bReadCount = fin.Read(bin, 0, 100);
                cStream.Write(bin, 0, bReadCount);
                readPos += bReadCount;
            }
            // Strips the padding and writes the final plaintext block before the output file is
            // closed.
            cStream.FlushFinalBlock();
            Convert.ToBase64String(bin);

            fout.Close();
            fin.Close();
        }
    }

}
