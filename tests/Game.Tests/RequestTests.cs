/*
 * Checks the encrypted request flow of CheckForHasAccount against a server that answers from
 * queued replies. In the first test a key is fetched, the request goes out sealed with AES-CBC
 * under that key, and Answer opens it, checks the body, and seals a reply that the client must
 * open. In the second test every request gets an error, so the client must drop its key, fetch
 * another one and send again. Both tests start with removeKey so that the key fetch is part of
 * what is checked.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using StandIn;
using UnityEngine;
using Xunit;

public class RequestTests : GameTest
{
    /// <summary>
    /// 32 ASCII characters give a 32-byte key, so the session cipher is AES-256.
    /// </summary>
    const string Key = "0123456789abcdef0123456789abcdef";
    const string HasAccountRoute = "Highwayracerusers/hasAccount";

    static Aes SessionAes()
    {
        Aes aes = Aes.Create();
        aes.Key = Encoding.UTF8.GetBytes(Key);
        return aes;
    }

    // What the server does with an encrypted request: opens it with the session key and answers
    // sealed the same way.
    static string Answer(string request, string reply)
    {
        Dictionary<string, string> sealedRequest = JsonConvert.DeserializeObject<Dictionary<string, string>>(request);
        // The request is JSON with iv and enc. enc is base64 ciphertext and iv is used as UTF-8
        // text, so it must be 16 characters, one AES block. DecryptCbc defaults to PKCS7 padding.
        string body = Encoding.UTF8.GetString(SessionAes().DecryptCbc(Convert.FromBase64String(sealedRequest["enc"]), Encoding.UTF8.GetBytes(sealedRequest["iv"])));
        Assert.Equal("hasData=1", body);
        // The reply gets its own 16-character IV, sent beside the ciphertext so that the client
        // can open it.
        string iv = "fedcba9876543210";
        byte[] enc = SessionAes().EncryptCbc(Encoding.UTF8.GetBytes(reply), Encoding.UTF8.GetBytes(iv));
        return JsonConvert.SerializeObject(new Dictionary<string, string> { { "iv", iv }, { "enc", Convert.ToBase64String(enc) } });
    }

    [Fact]
    public void A_key_is_fetched_then_the_request_goes_encrypted_and_the_reply_is_opened()
    {
        HashData.Instance.removeKey();
        GameServer.Reply("Highwayracerusers/getKey", "{\"key\":\"" + Key + "\"}");
        GameServer.Reply(HasAccountRoute, request => Answer(request, "{\"fileExist\":\"True\",\"ok\":1}"));
        new GameObject("CheckForHasAccount").AddComponent<CheckForHasAccount>();

        Assert.True(RunUntil(() => CheckForHasAccount.IsValidated));
        Assert.True(CheckForHasAccount.HasAccount);
        Assert.Equal(Key, HashData.Instance.Key);
        // One sealed exchange leaves the counter at 1 and LockLevel at 0.
        Assert.Equal(1, HashData.Instance.GetCounter());
        Assert.Equal(0, SplashController.LockLevel);
    }

    [Fact]
    public void An_error_reply_drops_the_key_fetches_a_new_one_and_sends_again()
    {
        HashData.Instance.removeKey();
        GameServer.Reply("Highwayracerusers/getKey", "{\"key\":\"" + Key + "\"}");
        GameServer.Reply(HasAccountRoute, "{\"error\":1}");
        new GameObject("CheckForHasAccount").AddComponent<CheckForHasAccount>();

        // With every reply an error, the test waits until a second send has gone out and checks
        // that the key was fetched again; LockLevel is then 1.
        Assert.True(RunUntil(() => Sent(HasAccountRoute) >= 2));
        Assert.True(Sent("Highwayracerusers/getKey") >= 2);
        Assert.Equal(1, SplashController.LockLevel);
    }
}
