using System.Security.Cryptography;
using System.Text;

/// <summary>Hashes a key (UTF-8) to its MD5 digest in lower-case hex, so it is not kept as plain text.</summary>
public static class __MD5Code
{
    public static string Encode(string text)
    {
        byte[] hash = MD5.HashData(Encoding.UTF8.GetBytes(text));
        StringBuilder sb = new StringBuilder();
        foreach (byte b in hash)
            sb.Append(b.ToString("x2"));
        return sb.ToString();
    }
}
