// Stand-in for UnityEngine's WWW: real HTTP, done at construction so frames stay deterministic.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using StandIn;

namespace UnityEngine
{
    /// <summary>
    /// Unlike Unity's WWW, which finishes over later frames while isDone stays false, this
    /// constructor blocks the calling thread, for up to ten seconds on a web request, and texture
    /// gives a blank Texture2D that ignores the downloaded bytes instead of decoding them.
    /// </summary>
    public class WWW
    {
        public WWW(string url) : this(url, null, null)
        {
        }

        // A POST when postData is given; a file:// URL or a plain path reads the file.
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            try
            {
                if (url.StartsWith("file://") || !url.Contains("://"))
                {
                    bytes = File.ReadAllBytes(url.StartsWith("file://") ? url.Substring(7) : url);
                }
                else
                {
                    using (var client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) })
                    using (var request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url))
                    {
                        if (postData != null)
                        {
                            request.Content = new ByteArrayContent(postData);
                            request.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
                        }
                        if (headers != null)
                        {
                            foreach (var h in headers)
                            {
                                if (!request.Headers.TryAddWithoutValidation(h.Key, h.Value) && request.Content != null)
                                {
                                    request.Content.Headers.Remove(h.Key);
                                    request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                                }
                            }
                        }
                        using (var response = client.Send(request))
                        {
                            bytes = response.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
                            if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                error = e.Message;
            }
            isDone = true;
        }

        public string url { get; }
        public bool isDone { get; }
        public string error { get; }
        public byte[] bytes { get; } = new byte[0];
        public string text => Encoding.UTF8.GetString(bytes);
        public Texture2D texture => (Texture2D)Engine.Blank(typeof(Texture2D), url);
    }
}
