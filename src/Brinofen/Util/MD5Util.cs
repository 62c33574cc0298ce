/*
 * Turns a file's bytes, or a string's UTF-8 bytes, into an MD5 digest written as 32 lowercase
 * hexadecimal characters; the two methods share no state.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Brinofen.Util
{
    public class MD5Util
    {
        /// <summary>
        /// 生成文件md5值
        /// </summary>
        public static string Get(string filePath)
        {
            try
            {
                // The whole file is read into memory before hashing; it is opened for reading only,
                // so read-only files and files another program writes can be hashed.
                FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                int len = (int)fs.Length;
                byte[] data = new byte[len];
                fs.Read(data, 0, len);
                fs.Close();

                MD5 md5 = new MD5CryptoServiceProvider();
                byte[] result = md5.ComputeHash(data);
                string fileMD5 = "";
                foreach (byte b in result)
                {
                    // Each byte becomes two digits: 10 gives "a", padded to "0a", so 16 bytes give
                    // 32 characters.
                    fileMD5 += Convert.ToString(b, 16).PadLeft(2, '0'); //2位16进制数
                }
                return fileMD5;
            }
            catch (FileNotFoundException e)
            {
                // Only a missing file is caught and turned into an empty string; other I/O errors,
                // such as a missing directory, reach the caller.
                Console.WriteLine(e.Message);
                return string.Empty;
            }
        }
        /// <summary>
        /// 生成字符串md5值
        /// </summary>
        public static string Md5Func(string source)
        {
            MD5CryptoServiceProvider md5Hash = new MD5CryptoServiceProvider();
            // The text is hashed as UTF-8 bytes, so the result depends on that encoding.
            byte[] bytes = Encoding.UTF8.GetBytes(source);
            byte[] outbytes = md5Hash.ComputeHash(bytes, 0, bytes.Length);
            md5Hash.Clear();
            string str = string.Empty;
            for (int i = 0; i < outbytes.Length; i++)
            {
                str = str + Convert.ToString(outbytes[i], 16).PadLeft(2, '0');
            }
            str = str.PadLeft(32, '0');
            return str;
        }
    }
}
