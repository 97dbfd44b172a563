/*
 * Encrypts a UTF-8 string with DES in CBC mode and returns Base64. The key string's first eight
 * characters are the key and its last eight are the IV.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace Garretor.User.Extensions
{
    public static class EncryptExtension
    {
        public static string DesEncrypt(string source, string key)
        {
            using var des = DES.Create();
            // A key shorter than eight characters throws from the range. Non-ASCII characters
            // yield more than eight bytes, which DES rejects.
            des.Key = Encoding.UTF8.GetBytes(key[..8]);
            return Convert.ToBase64String(des.EncryptCbc(Encoding.UTF8.GetBytes(source), Encoding.UTF8.GetBytes(key[^8..])));
        }
    }
}
