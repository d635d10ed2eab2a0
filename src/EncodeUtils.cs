/*
 * Hashing for the login and logout request signatures: MD5Hash gives the MD5 of the UTF-8 text as
 * 32 lowercase hex digits.
 */
using System.Security.Cryptography;
using System.Text;

public static class EncodeUtils
{
    public static string MD5Hash(string input)
    {
        byte[] bytes = Encoding.UTF8.GetBytes(input ?? string.Empty);
        byte[] hash;
        using (MD5 md5 = MD5.Create())
        {
            hash = md5.ComputeHash(bytes);
        }
        StringBuilder builder = new StringBuilder(hash.Length * 2);
        for (int i = 0; i < hash.Length; i++)
        {
            builder.Append(hash[i].ToString("x2"));
        }
        return builder.ToString();
    }
}
