/*
 * Turns strings into hash digests or DES ciphertext through static methods whose only shared state
 * is a fixed key and IV. The MD5 and SHA methods hash the UTF-8 bytes of the input and render the
 * digest as hex or Base64, and cannot be reversed. DESEncrypt and DESDecrypt form one pair that
 * uses the class-wide key and IV and exchanges Base64 text. Encrypt and Decrypt form another pair
 * that takes an eight-character key from the caller and exchanges hex text. The keyed pair returns
 * an empty string on any failure, while the first pair lets exceptions reach the caller.
 */
using System;
using System.Linq;
using System.Text;
using System.Security.Cryptography;
using System.IO;

namespace SybeTec.Code.Common
{
	/// <summary>
	/// 对字符串进行加密处理。
	/// </summary>
	public class Encryption
	{
		/// <summary>
		/// Eight ASCII bytes, the length DES requires for both key and IV. Only DESEncrypt and
		/// DESDecrypt use these fields, so changing either value makes all earlier DESEncrypt
		/// output unreadable.
		/// </summary>
		private static byte[] Keys = Encoding.ASCII.GetBytes("KEYPLACE");
		private static byte[] IVS = Encoding.ASCII.GetBytes("IVPLACEH");

		/// <summary>
		/// MD5加密，不可逆，常用于数据验证
		/// </summary>
		/// <param name="myString">需加密的字符串</param>
		/// <returns>加密后字符串</returns>
		public static string GetMD5(string myString)
        {
            MD5 md5 = new MD5CryptoServiceProvider();
            byte[] fromData = Encoding.UTF8.GetBytes(myString);
            byte[] targetData = md5.ComputeHash(fromData);
            string byte2String = null;

            for (var i = 0; i < targetData.Length; i++)
            {
                // The "X" format gives no leading zero, so byte 0x0A becomes "A" rather than "0A",
                // and the result ranges from 16 to 32 uppercase characters instead of a fixed
                // width. Starting from null works because string concatenation treats null as
                // empty, and the 16-byte digest means null is never returned.
                byte2String += targetData[i].ToString("X");
            }

            return byte2String;
        }

		/// <summary>
		/// MD516位加密，不可逆，常用于密码类加密
		/// </summary>
		/// <param name="password">需加密的字符串</param>
		/// <returns>加密后字符串长度为16</returns>
		public static string Encrypt16Bit(string password)
        {

            MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
            // With offset 4 and count 8, BitConverter.ToString takes the middle eight bytes of the
            // 16-byte digest as "XX-XX-…" pairs. Removing the hyphens leaves 16 uppercase hex
            // characters, equal to characters 9 to 24 of the zero-padded 32-character hex digest.
            string strTemp = BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(password)), 4, 8);
            strTemp = strTemp.Replace("-", "");
            return strTemp;

           
        }
		/// <summary>
		/// MD532位加密，不可逆，常用于密码类加密
		/// </summary>
		/// <param name="password">需加密的字符串</param>
		/// <returns>加密后字符串</returns>
		public static string Encrypt32Bit(string password)
        {
            string cl = password;
            string pwd = "";
            MD5 md5 = MD5.Create();
            byte[] s = md5.ComputeHash(Encoding.UTF8.GetBytes(cl));
            for(int i = 0; i < s.Length; i++)
            {
                // For the same input, this produces the same string as GetMD5, including
                // single-digit bytes that have no leading zero.
                pwd = pwd + s[i].ToString("X");
            }
            return pwd;
        }

		/// <summary>
		/// MD564位加密，不可逆，常用于密码类加密
		/// </summary>
		/// <param name="password">需加密的字符串</param>
		/// <returns>加密后的Base64字符串，长度为24</returns>
		public static string Encrypt64Bit(string password)
        {
             MD5 md5 = MD5.Create();
             byte[] originalByte = md5.ComputeHash(Encoding.UTF8.GetBytes(password));
             // A 16-byte digest encodes to 24 Base64 characters ending in "==", since 16 bytes
             // make five full 3-byte groups plus one leftover byte.
             string encodeResult = Convert.ToBase64String(originalByte);
             return encodeResult;
        }

		/// <summary>
		/// DES加密,加密方式为可逆加密
		/// </summary>
		/// <param name="inputString">需加密的字符串</param>
		/// <returns>加密后的Base64字符串</returns>
		public static string DESEncrypt(string inputString)
		{
			MemoryStream mStream = null;
			CryptoStream cStream = null;
			StreamWriter sWriter = null;
			// A fresh provider is created per call, but the key and IV come from the static
			// fields, so equal input always gives equal output.
			DESCryptoServiceProvider dp = new DESCryptoServiceProvider();

			try
			{
				mStream = new MemoryStream();
				sWriter = new StreamWriter(cStream = new CryptoStream(mStream, dp.CreateEncryptor(Encryption.Keys, Encryption.IVS), CryptoStreamMode.Write));
				sWriter.Write(inputString);
				// Flush pushes the writer's buffered characters into the CryptoStream, and
				// FlushFinalBlock then pads and encrypts the last partial block. Without both
				// steps, the trailing bytes would be missing from mStream.
				sWriter.Flush();
				cStream.FlushFinalBlock();
				// GetBuffer returns the whole internal array, which can be longer than the data,
				// so the stream length limits the Base64 to the ciphertext actually written. This
				// value is computed before the finally block closes the streams.
				return Convert.ToBase64String(mStream.GetBuffer(), 0, (int)mStream.Length);
			}
			finally
			{
				if (sWriter != null) sWriter.Close();
				if (cStream != null) cStream.Close();
				if (mStream != null) mStream.Close();
			}
		}

		/// <summary>
		/// 解密数据，该方法与DESEncrypt(string)宿主，对DESEncrypt产生结果进行逆向解密。
		/// </summary>
		/// <param name="inputString">需解码的字符串</param>
		/// <returns>解密过后字符串</returns>
		public static string DESDecrypt(string inputString)
		{
			MemoryStream mStream = null;
			CryptoStream cStream = null;
			StreamReader sReader = null;
			DESCryptoServiceProvider dp = new DESCryptoServiceProvider();
			try
			{
				// Convert.FromBase64String throws a FormatException on text that is not Base64.
				// There is no catch, so that error and any decryption error reach the caller.
				mStream = new MemoryStream(Convert.FromBase64String(inputString));
				sReader = new StreamReader(cStream = new CryptoStream(mStream, dp.CreateDecryptor(Encryption.Keys, Encryption.IVS), CryptoStreamMode.Read));
				// ReadToEnd pulls the data through the decryptor, which strips the padding, and
				// decodes the bytes as text. The reader's default UTF-8 matches the default
				// encoding of the writer in DESEncrypt.
				return sReader.ReadToEnd();

			}
			finally
			{
				if (sReader != null) sReader.Close();
				if (cStream != null) cStream.Close();
				if (mStream != null) mStream.Close();
			}
		}

		/// <summary>
		/// DES加密,加密方式为可逆加密
		/// </summary>
		/// <param name="pToEncrypt">需加密的字符串</param>
		/// <param name="sKey">加密字符，需为8位</param>
		/// <returns>加密后的十六进制字符串</returns>
		public static string Encrypt(string pToEncrypt, string sKey)
		{
			try
			{
				DESCryptoServiceProvider des = new DESCryptoServiceProvider();
				//把字符串放进字节数组中
				byte[] inputByteArray = Encoding.UTF8.GetBytes(pToEncrypt);
				// Both the key and the IV come from sKey's ASCII bytes, so sKey must yield exactly
				// eight bytes. Any other length makes the setter throw, and the method then
				// returns an empty string. Non-ASCII characters become '?', so each counts as one
				// byte.
				des.Key = Encoding.ASCII.GetBytes(sKey);

				des.IV = Encoding.ASCII.GetBytes(sKey);
				MemoryStream ms = new MemoryStream();
				CryptoStream cs = new CryptoStream(ms, des.CreateEncryptor(),
				CryptoStreamMode.Write);
				cs.Write(inputByteArray, 0, inputByteArray.Length);
				cs.FlushFinalBlock();
				StringBuilder ret = new StringBuilder();
				foreach (byte b in ms.ToArray())
				{
					// "X2" keeps two digits per byte, so the hex text is exactly twice the
					// ciphertext length. Padding rounds the ciphertext up to the next multiple of
					// eight bytes: a 5-byte input gives 8 bytes and 16 characters, and an 8-byte
					// input gives 16 bytes and 32 characters.
					ret.AppendFormat("{0:X2}", b);
				}
				ret.ToString();
				return ret.ToString();
			}
			catch
			{
				// Any exception, such as a null input or a key of the wrong length, is swallowed
				// and an empty string is returned. A successful call never returns an empty
				// string, since even empty input encrypts to one padded 8-byte block.
				return "";
			}
		}

		/// <summary>
		/// 解密数据，该方法与Encrypt(string,string)宿主，对Encrypt产生结果进行逆向解密。
		/// </summary>
		/// <param name="pToDecrypt">加密后的数据</param>
		/// <param name="sKey">加密时使用的加密字符，需为8位</param>
		/// <returns>解密过后字符串</returns>
		public static string Decrypt(string pToDecrypt, string sKey)
		{
			try
			{
				DESCryptoServiceProvider des = new DESCryptoServiceProvider();
				// Each pair of characters is parsed as one base-16 byte, and the integer division
				// drops a trailing odd character. A non-hex pair throws, which the catch turns
				// into an empty string. For "0AFF", the loop yields bytes 10 and 255.
				byte[] inputByteArray = new byte[pToDecrypt.Length / 2];
				for (int x = 0; x < pToDecrypt.Length / 2; x++)
				{
					int i = (Convert.ToInt32(pToDecrypt.Substring(x * 2, 2), 16));
					inputByteArray[x] = (byte)i;
				}
				// The key must be the same eight-character key given to Encrypt, since both the
				// key and the IV are derived from it. A different key normally fails the padding
				// check in FlushFinalBlock and ends in the catch.
				des.Key = Encoding.ASCII.GetBytes(sKey);
				des.IV = Encoding.ASCII.GetBytes(sKey);
				MemoryStream ms = new MemoryStream();
				CryptoStream cs = new CryptoStream(ms, des.CreateDecryptor(), CryptoStreamMode.Write);
				cs.Write(inputByteArray, 0, inputByteArray.Length);
				cs.FlushFinalBlock();
				StringBuilder ret = new StringBuilder();
				// The decrypted bytes are read back as UTF-8, matching how Encrypt turned the
				// plain text into bytes.
				return Encoding.UTF8.GetString(ms.ToArray());
			}
			catch
			{
				return "";
			}
		}



        #region SHA系列加密算法

        /// <summary>
        /// SHA1加密，字符串长度为40位
        /// </summary>
        /// <param name="str">需加密的字符串</param>
        /// <returns>加密后字符串长度为40</returns>
        public static string SHA_1(string str)
        {
            var sha = new SHA1CryptoServiceProvider();
            byte[] b1;
            byte[] b2;

            bool t1;
            bool t2;
            long l;
            string returnStr;
            string includeStr;
            char tempChar;
            //Encoding.UTF8.GetBytes方法返回字符串的UTF-8字节。
            b1 = Encoding.UTF8.GetBytes(str);
            // The SHA-1 digest is 20 bytes, so the two-characters-per-byte loop below yields 40
            // characters. A null str throws from GetBytes, because nothing here catches it.
            b2 = sha.ComputeHash(b1);
            sha.Clear();
            returnStr = "";
            includeStr = "";
            for (int i = 0; i < b2.Count(); i++)
            {
                // Each byte is split into its high nibble (b / 16) and low nibble (b % 16), and
                // each nibble becomes one uppercase hex digit. Values 10 to 15 map to (l - 10) +
                // 65, the characters 'A' to 'F', and values 0 to 9 map to l + 48, the characters
                // '0' to '9'. Byte 175 has nibbles 10 and 15, giving "AF". Byte 5 has nibbles 0
                // and 5, giving "05", so leading zeros are kept and the length is fixed.
                l = b2[i] / 16;
                if (l > 9)
                {
                    t1 = true;
                }
                else
                {
                    t1 = false;
                }
                if (t1)
                {
                    tempChar = (char)((l - 10) + 65);
                    // Plain assignment here restarts includeStr for every byte, so only this
                    // byte's two digits are appended to returnStr.
                    includeStr = tempChar.ToString();
                }
                else
                {
                    tempChar = (char)(l + 48);
                    includeStr = tempChar.ToString();
                }
                l = b2[i] % 16;
                if (l > 9)
                {
                    t2 = true;
                }
                else
                {
                    t2 = false;
                }
                if (t2)
                {
                    tempChar = (char)((l - 10) + 65);
                    includeStr += tempChar;
                }
                else
                {
                    tempChar = (char)(l + 48);
                    includeStr += tempChar;
                }
                returnStr += includeStr;
            }
            return returnStr;
        }

        /// <summary>
        /// SHA256加密，加密后字符串长度为64位
        /// </summary>
        /// <param name="str">需加密的字符串</param>
        /// <returns>加密后字符串长度为64</returns>
        public static string SHA_256(string str)
        {
            var sha = new SHA256CryptoServiceProvider();
            byte[] b1;
            byte[] b2;

            bool t1;
            bool t2;
            long l;
            string returnStr;
            string includeStr;
            char tempChar;
            //Encoding.UTF8.GetBytes方法返回字符串的UTF-8字节。
            b1 = Encoding.UTF8.GetBytes(str);
            // Uses the same digit conversion as SHA_1, and the 32-byte digest gives 64 characters.
            b2 = sha.ComputeHash(b1);
            sha.Clear();
            returnStr = "";
            includeStr = "";
            for (int i = 0; i < b2.Count(); i++)
            {
                l = b2[i] / 16;
                if (l > 9)
                {
                    t1 = true;
                }
                else
                {
                    t1 = false;
                }
                if (t1)
                {
                    tempChar = (char)((l - 10) + 65);
                    includeStr = tempChar.ToString();
                }
                else
                {
                    tempChar = (char)(l + 48);
                    includeStr = tempChar.ToString();
                }
                l = b2[i] % 16;
                if (l > 9)
                {
                    t2 = true;
                }
                else
                {
                    t2 = false;
                }
                if (t2)
                {
                    tempChar = (char)((l - 10) + 65);
                    includeStr += tempChar;
                }
                else
                {
                    tempChar = (char)(l + 48);
                    includeStr += tempChar;
                }
                returnStr += includeStr;
            }
            return returnStr;
        }

        /// <summary>
        /// SHA384加密，加密后字符串长度为96位
        /// </summary>
        /// <param name="str">需加密的字符串</param>
        /// <returns>加密后字符串长度为96</returns>
        public static string SHA_384(string str)
        {
            var sha = new SHA384CryptoServiceProvider();
            byte[] b1;
            byte[] b2;

            bool t1;
            bool t2;
            long l;
            string returnStr;
            string includeStr;
            char tempChar;
            //Encoding.UTF8.GetBytes方法返回字符串的UTF-8字节。
            b1 = Encoding.UTF8.GetBytes(str);
            // The 48-byte digest gives 96 characters, converted exactly as in SHA_1.
            b2 = sha.ComputeHash(b1);
            sha.Clear();
            returnStr = "";
            includeStr = "";
            for (int i = 0; i < b2.Count(); i++)
            {
                l = b2[i] / 16;
                if (l > 9)
                {
                    t1 = true;
                }
                else
                {
                    t1 = false;
                }
                if (t1)
                {
                    tempChar = (char)((l - 10) + 65);
                    includeStr = tempChar.ToString();
                }
                else
                {
                    tempChar = (char)(l + 48);
                    includeStr = tempChar.ToString();
                }
                l = b2[i] % 16;
                if (l > 9)
                {
                    t2 = true;
                }
                else
                {
                    t2 = false;
                }
                if (t2)
                {
                    tempChar = (char)((l - 10) + 65);
                    includeStr += tempChar;
                }
                else
                {
                    tempChar = (char)(l + 48);
                    includeStr += tempChar;
                }
                returnStr += includeStr;
            }
            return returnStr;
        }

        /// <summary>
        /// SHA512加密，加密后字符串长度为128位
        /// </summary>
        /// <param name="str">需加密的字符串</param>
        /// <returns>加密后字符串长度为128</returns>
        public static string SHA_512(string str)
        {
            var sha = new SHA512CryptoServiceProvider();
            byte[] b1;
            byte[] b2;

            bool t1;
            bool t2;
            long l;
            string returnStr;
            string includeStr;
            char tempChar;
            //Encoding.UTF8.GetBytes方法返回字符串的UTF-8字节。
            b1 = Encoding.UTF8.GetBytes(str);
            // The 64-byte digest gives 128 characters, converted exactly as in SHA_1.
            b2 = sha.ComputeHash(b1);
            sha.Clear();
            returnStr = "";
            includeStr = "";
            for (int i = 0; i < b2.Count(); i++)
            {
                l = b2[i] / 16;
                if (l > 9)
                {
                    t1 = true;
                }
                else
                {
                    t1 = false;
                }
                if (t1)
                {
                    tempChar = (char)((l - 10) + 65);
                    includeStr = tempChar.ToString();
                }
                else
                {
                    tempChar = (char)(l + 48);
                    includeStr = tempChar.ToString();
                }
                l = b2[i] % 16;
                if (l > 9)
                {
                    t2 = true;
                }
                else
                {
                    t2 = false;
                }
                if (t2)
                {
                    tempChar = (char)((l - 10) + 65);
                    includeStr += tempChar;
                }
                else
                {
                    tempChar = (char)(l + 48);
                    includeStr += tempChar;
                }
                returnStr += includeStr;
            }
            return returnStr;
        }

        #endregion
        }
}
