/*
 * Turns a string into its UTF-8 bytes in Base64 text and back again; the conversion is reversible
 * without any key.
 */
using System;

namespace MelmeZo
{
    public class Security
    {
        /// <summary>
        /// 암호화 
        /// </summary>
        public static string EnCryptString(string value)
        {
            return Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(value));
        }

        /// <summary>
        /// 복호화 
        /// </summary>
        public static string DeCryptString(string value)
        {
            return System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(value));
        }
    }
}
