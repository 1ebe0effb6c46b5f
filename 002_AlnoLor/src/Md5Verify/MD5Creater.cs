using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using UnityEngine;

namespace Md5Verify
{
    /// <summary>
    /// Checks a config asset against the MD5 digest kept for it by name in the digest table
    /// (Resources/config/Md5Verify: one "name=hex digest" a line). An asset without a digest fails.
    /// </summary>
    public static class MD5Creater
    {
        static Dictionary<string, string> digests;

        public static bool MD5EncryptCheck(byte[] data, string name)
        {
            if (digests == null)
            {
                digests = new Dictionary<string, string>();
                TextAsset table = Resources.Load<TextAsset>("config/Md5Verify");
                if (table != null)
                {
                    foreach (string line in table.text.Split('\n'))
                    {
                        string[] pair = line.Trim().Split('=');
                        if (pair.Length == 2)
                            digests[pair[0]] = pair[1];
                    }
                }
            }
            string expected;
            if (!digests.TryGetValue(name, out expected))
                return false;
            return string.Equals(Convert.ToHexString(MD5.HashData(data)), expected, StringComparison.OrdinalIgnoreCase);
        }
    }
}
