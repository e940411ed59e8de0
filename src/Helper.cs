/*
 * Extension and utility helpers: a transform's scale accumulated up its parents, and an MD5 hex
 * digest of a string's UTF-8 bytes.
 */
using UnityEngine;
using System.Security.Cryptography;
using System.Text;

public static class Helper
{
    /// <summary>
    /// Multiplies local scales up the parent chain and ignores rotation; a local scale of 2 under a
    /// parent of 3 gives 6.
    /// </summary>
    public static Vector3 Scale(this Transform t)
    {
        if (t.parent == null)
            return t.localScale;
        return Vector3.Scale(t.localScale, Scale(t.parent));
    }

    public static string Md5Sum(string strToEncrypt)
    {
        UTF8Encoding ue = new UTF8Encoding();
        byte[] bytes = ue.GetBytes(strToEncrypt);

        // hash bytes
        using MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
        byte[] hashBytes = md5.ComputeHash(bytes);

        // Convert the hashed bytes to a string (base 16) and pad with 0
        string hashString = string.Empty;

        // Each byte becomes lowercase hex, so 10 gives "0a"; 16 bytes give 32 characters.
        for (int i = 0; i < hashBytes.Length; i++)
        {
            hashString += System.Convert.ToString(hashBytes[i], 16).PadLeft(2, '0');
        }

        return hashString.PadLeft(32, '0');
    }
}
