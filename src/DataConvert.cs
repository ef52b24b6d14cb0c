/*
 * Converts data for storage and display. It trims strings, encrypts bytes with AES under a
 * password, applies a reversible per-position character shift to text, and turns values into
 * invariant-culture text and back. Encrypted output carries its random IV in front. ToNormalData
 * reads that IV back and derives the same key through GetKey, so both calls need the same
 * password. Failed conversions are rethrown as SoftException with DataConvertError and keep the
 * original exception as the inner one.
 */
using System;
using System.Globalization;
using System.Security.Cryptography;
using LORDELIX.Reflection;

namespace LORDELIX
{
    /// <summary>
    /// 数据转换的工作类。包括文本处理、类型转换、日期转换以及数据的加密和解密。
    /// </summary>
    [CodeHistory("2026-12-13", "开发者")]
    public static class DataConvert
    {
        /// <summary>
        /// 文本转换所用的密码字，决定每个位置上字符的偏移。
        /// </summary>
        private const string textKey = "LORDELIX";

        /// <summary>
        /// 获取去掉首尾空白的字符串，null返回""。
        /// </summary>
        /// <param name="str">字符串。</param>
        /// <returns>去掉首尾空白的字符串。</returns>
        public static string TrimNull(string str)
        {
            // A whitespace-only string also yields "", because Trim removes every character.
            return str == null ? "" : str.Trim();
        }

        /// <summary>
        /// 判断字符串是否为null、""或只含有空白字符。
        /// </summary>
        /// <param name="str">字符串。</param>
        /// <returns>是否为null、""或只含有空白字符。</returns>
        public static bool IsNullOrWhiteSpace(string str)
        {
            // Spaces, tabs and line breaks all count as blank, because the test runs on the
            // trimmed text.
            return TrimNull(str) == "";
        }

        /// <summary>
        /// 使用密码加密数据(AES，密钥由密码和随机的初始向量导出，初始向量存放在结果的前16个字节)。
        /// </summary>
        /// <param name="data">要加密的数据。</param>
        /// <param name="keyCode">密码。</param>
        /// <returns>加密后的数据。</returns>
        public static byte[] ToEncryptData(byte[] data, string keyCode)
        {
            using (Aes aes = Aes.Create())
            {
                // Each call gets a fresh random IV, so the same data and password give different
                // output every time. The IV is also the salt for the key, which ties the key to
                // this ciphertext.
                aes.GenerateIV();
                aes.Key = GetKey(keyCode, aes.IV);
                using (ICryptoTransform encryptor = aes.CreateEncryptor())
                {
                    byte[] cipher = encryptor.TransformFinalBlock(data, 0, data.Length);
                    // With the default PKCS7 padding, 10 data bytes pad to one 16-byte block, so
                    // the result is 16 IV bytes plus 16 = 32. An input of exactly 16 bytes gains a
                    // whole padding block and gives 48.
                    byte[] result = new byte[aes.IV.Length + cipher.Length];
                    aes.IV.CopyTo(result, 0);
                    cipher.CopyTo(result, aes.IV.Length);
                    return result;
                }
            }
        }

        /// <summary>
        /// 使用密码解密由ToEncryptData加密的数据。密码不符时引发异常。
        /// </summary>
        /// <param name="data">加密的数据。</param>
        /// <param name="keyCode">密码。</param>
        /// <returns>解密后的数据。</returns>
        public static byte[] ToNormalData(byte[] data, string keyCode)
        {
            using (Aes aes = Aes.Create())
            {
                // BlockSize is 128 bits, which gives the 16-byte prefix that ToEncryptData wrote.
                // Data shorter than 16 bytes makes Array.Copy throw.
                byte[] iv = new byte[aes.BlockSize / 8];
                Array.Copy(data, iv, iv.Length);
                aes.IV = iv;
                aes.Key = GetKey(keyCode, iv);
                using (ICryptoTransform decryptor = aes.CreateDecryptor())
                {
                    // A wrong password derives a different key, and the padding check then
                    // typically fails with a CryptographicException.
                    return decryptor.TransformFinalBlock(data, iv.Length, data.Length - iv.Length);
                }
            }
        }

        /// <summary>
        /// 由密码和盐导出AES-256的密钥。
        /// </summary>
        private static byte[] GetKey(string keyCode, byte[] salt)
        {
            // The same password and salt always give the same 32 bytes after the 1000 iterations,
            // which is what lets decryption rebuild the key.
            using (Rfc2898DeriveBytes deriveBytes = new Rfc2898DeriveBytes(keyCode, salt, 1000))
            {
                return deriveBytes.GetBytes(32);
            }
        }

        /// <summary>
        /// 对字符串进行特殊的可逆转换。可见的ASCII字符和常用汉字在各自的范围内按位置偏移，
        /// 其他字符不变，所以结果的长度与原串相同，不含换行，并可以按原来的编码写入文本文件。
        /// </summary>
        /// <param name="str">字符串。</param>
        /// <returns>转换后的字符串。</returns>
        public static string GetEncryptString(string str)
        {
            return ShiftString(str, 1);
        }

        /// <summary>
        /// 还原由GetEncryptString转换的字符串。
        /// </summary>
        /// <param name="str">转换后的字符串。</param>
        /// <returns>原字符串。</returns>
        public static string GetDecryptString(string str)
        {
            return ShiftString(str, -1);
        }

        /// <summary>
        /// 按位置偏移字符串中的字符，direction为1时转换，为-1时还原。
        /// </summary>
        private static string ShiftString(string str, int direction)
        {
            char[] cs = str.ToCharArray();
            for (int i = 0; i < cs.Length; i++)
            {
                // For example, at i = 0 the key character 'L' (76) gives shift 76. 'A' (65)
                // becomes (65 − 32 + 76) % 95 = 14, that is '.', and restoring with −76 maps '.'
                // back to 'A'.
                int shift = (textKey[i % textKey.Length] + i) * direction;
                // Printable ASCII covers 95 characters, so results stay printable and contain no
                // line breaks.
                if (cs[i] >= 0x20 && cs[i] <= 0x7E)
                {
                    cs[i] = ShiftChar(cs[i], 0x20, 0x7E - 0x20 + 1, shift);
                }
                else if (cs[i] >= 0x4E00 && cs[i] <= 0x9FA5)
                {
                    // The CJK ideograph block used here holds 20902 characters, and shifted
                    // ideographs stay inside it.
                    cs[i] = ShiftChar(cs[i], 0x4E00, 0x9FA5 - 0x4E00 + 1, shift);
                }
            }
            return new string(cs);
        }

        /// <summary>
        /// 在从first开始、共count个字符的范围内循环偏移字符。
        /// </summary>
        private static char ShiftChar(char c, int first, int count, int shift)
        {
            // The C# remainder keeps the sign of the dividend, so a negative shift during
            // restoring can give a negative offset that is wrapped back into the range.
            int offset = (c - first + shift) % count;
            if (offset < 0)
            {
                offset += count;
            }
            return (char)(first + offset);
        }

        /// <summary>
        /// 将值(通常是保存的文本)转换为指定的类型。支持文本、数值、布尔、日期和枚举等类型。
        /// </summary>
        /// <param name="type">目标类型。</param>
        /// <param name="value">值。</param>
        /// <returns>转换后的值。</returns>
        public static object GetTypeValue(Type type, object value)
        {
            // Null values and values that already have the target type are returned unchanged,
            // without conversion.
            if ((value == null) || type.IsInstanceOfType(value))
            {
                return value;
            }
            try
            {
                if (type.IsEnum)
                {
                    if (value is string)
                    {
                        // Names are parsed without regard to case, so "day" matches a member named
                        // Day.
                        return Enum.Parse(type, (string)value, true);
                    }
                    // Numeric values are taken as the underlying value, with no check that a
                    // member with that value exists.
                    return Enum.ToObject(type, value);
                }
                return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
            }
            catch (Exception ex)
            {
                // The value cannot be null here, because null returned earlier.
                throw new SoftException(ex, SoftError.DataConvertError, value.GetType().FullName, value, type.FullName, ex.Message);
            }
        }

        /// <summary>
        /// 获取值用于保存的文本，GetTypeValue可以将其还原为相等的值。
        /// </summary>
        /// <param name="value">值。</param>
        /// <returns>文本，null返回""。</returns>
        public static string GetString(object value)
        {
            if (value is DateTime)
            {
                // Trailing zeros of the fraction are dropped, so 500 ms is written as
                // "…08:00:00.5". Up to seven digits keep full tick precision.
                return ((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss.FFFFFFF", CultureInfo.InvariantCulture);
            }
            if ((value is double) || (value is float))
            {
                // The "R" format writes a text that parses back to the same double, for example
                // 0.1 gives "0.1".
                return ((IFormattable)value).ToString("R", CultureInfo.InvariantCulture);
            }
            // Convert.ToString returns "" for null.
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// 将紧凑格式的日期文本(yyyyMMddHHmmss的前length位，例如14位为yyyyMMddHHmmss，8位为yyyyMMdd)转换为日期。
        /// </summary>
        /// <param name="text">日期文本。</param>
        /// <param name="length">日期文本的位数。</param>
        /// <returns>日期。</returns>
        public static DateTime ToDateTime(string text, int length)
        {
            try
            {
                // Length 8 gives the pattern "yyyyMMdd", so "20110315" becomes 2011-03-15 00:00. A
                // length above 14 makes Substring throw inside the try, which is also reported as
                // SoftException.
                return DateTime.ParseExact(text, "yyyyMMddHHmmss".Substring(0, length), CultureInfo.InvariantCulture);
            }
            catch (Exception ex)
            {
                throw new SoftException(ex, SoftError.DataConvertError, "String", text, "DateTime", ex.Message);
            }
        }
    }
}
