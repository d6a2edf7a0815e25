using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;

/// <summary>
/// AES-CBC (PKCS7) for the server protocol and the save files.
/// </summary>
public static class SecurityHelper
{
    static readonly byte[] Salt = Encoding.UTF8.GetBytes("k7Qm2Vx9Lp4Tz8Rw");

    /// <summary>
    /// The text of an encrypted request: {"user","counter","iv","enc"}, enc being the body in
    /// base64, encrypted with the session key and iv as UTF-8 bytes.
    /// </summary>
    public static string EncryptRequestData(string userName, string key, int counter, byte[] body)
    {
        string iv = Convert.ToBase64String(RandomNumberGenerator.GetBytes(12));
        byte[] enc = Encrypt(body, Encoding.UTF8.GetBytes(key), Encoding.UTF8.GetBytes(iv));
        Dictionary<string, object> request = new Dictionary<string, object>();
        request["user"] = userName;
        request["counter"] = counter;
        request["iv"] = iv;
        request["enc"] = Convert.ToBase64String(enc);
        return JsonConvert.SerializeObject(request);
    }

    public static byte[] Encrypt(byte[] data, byte[] key, byte[] iv)
    {
        using (Aes aes = Aes.Create())
        {
            aes.Key = key;
            return aes.EncryptCbc(data, iv);
        }
    }

    public static byte[] Decrypt(byte[] data, byte[] key, byte[] iv)
    {
        using (Aes aes = Aes.Create())
        {
            aes.Key = key;
            return aes.DecryptCbc(data, iv);
        }
    }

    /// <summary>
    /// Save-file form: random iv, ciphertext, then an HMAC-SHA256 of both. Keys come from the
    /// password.
    /// </summary>
    public static byte[] Encrypt(byte[] data, string password)
    {
        byte[] keys = DeriveKeys(password);
        byte[] iv = RandomNumberGenerator.GetBytes(16);
        byte[] body = Concat(iv, Encrypt(data, keys[..32], iv));
        return Concat(body, HMACSHA256.HashData(keys[32..], body));
    }

    // Throws CryptographicException for a wrong password or altered data.
    public static byte[] Decrypt(byte[] data, string password)
    {
        byte[] keys = DeriveKeys(password);
        if (data.Length < 48 || !CryptographicOperations.FixedTimeEquals(HMACSHA256.HashData(keys[32..], data[..^32]), data[^32..]))
            throw new CryptographicException("Wrong password or damaged data");
        return Decrypt(data[16..^32], keys[..32], data[..16]);
    }

    static byte[] DeriveKeys(string password)
    {
        return Rfc2898DeriveBytes.Pbkdf2(password, Salt, 1000, HashAlgorithmName.SHA256, 64);
    }

    static byte[] Concat(byte[] a, byte[] b)
    {
        byte[] result = new byte[a.Length + b.Length];
        a.CopyTo(result, 0);
        b.CopyTo(result, a.Length);
        return result;
    }
}
