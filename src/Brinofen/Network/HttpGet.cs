/*
 * Runs one GET request as a coroutine. Get waits for the WWW download, counts the received bytes
 * and logs a warning on error. It then passes the error text (null on success), progress, byte
 * count, the caller's key and the WWW object to the callback.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Brinofen.Network
{
    public class HttpGet
    {
        private string url;
        private string key;
        private HttpCallBack hb;

        public HttpGet(string key, string url, HttpCallBack hb)
        {
            this.url = url;
            this.hb = hb;
            this.key = key;
        }

        public IEnumerator Get()
        {
            double finishVolume = 0;

            // The using block disposes the WWW once the callback returns, so a callback must read
            // what it needs from it before returning.
            using (WWW www = new WWW(this.url))
            {
                yield return www;
                finishVolume += www.bytes.Length;
                if (www.error != null)
                {
                    DebugManager.LogWarning("www get error! url:" + url + " error:" + www.error);

                    if (this.hb != null)
                    {
                        this.hb(www.error, www.progress, finishVolume, key, www);
                    }
                }
                else
                {
                    if (this.hb != null)
                    {
                        this.hb(null, www.progress, finishVolume, key, www);
                    }
                }
            }
        }
    }
}
