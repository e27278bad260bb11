/*
 * Hashes a string's UTF-8 bytes with MD5 and returns the 16 hash bytes as 32 lowercase hex
 * characters.
 */
using System;
using System.Text;
using System.Security.Cryptography;

// MD5でハッシュ化
public class MD5
{
    public static string Generate(string strToEncrypt)
    {
        UTF8Encoding ue = new UTF8Encoding();
        byte[] bytes = ue.GetBytes(strToEncrypt);

        MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
        byte[] hashBytes = md5.ComputeHash(bytes);

        string hashString = "";

        for (int i = 0; i < hashBytes.Length; i++)
        {
            // Each byte becomes two digits; e.g. 10 gives "a", which is padded to "0a".
            hashString += Convert.ToString(hashBytes[i], 16).PadLeft(2, '0');
        }

        return hashString.PadLeft(32, '0');
    }
}
