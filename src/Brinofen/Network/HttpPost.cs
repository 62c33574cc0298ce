/*
 * Runs one POST request as a coroutine, with the WWWForm as the body. When the response arrives,
 * the byte count, progress, error text (null on success) and caller's key go to the callback with
 * the WWW object. Errors are logged at error level, and the WWW is disposed last.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

namespace Brinofen.Network
{
    /// <summary>
    /// http Post方式访问
    /// </summary>
    public class HttpPost
    {
        private string url;
        private string key;
        private WWWForm data;
        private HttpCallBack hb;
        /// <summary>
        /// Kept as a field and added to, so it grows if Post runs twice on one instance. HttpManage
        /// builds a new instance per request, so there it equals one response's length.
        /// </summary>
        private double finishVolume;

        public HttpPost(string key, string url, WWWForm data, HttpCallBack hb)
        {
            this.url = url;
            this.hb = hb;
            this.key = key;
            this.data = data;
        }

        public IEnumerator Post()
        {
            WWW www = new WWW(this.url, this.data);
            yield return www;
            this.finishVolume += www.bytes.Length;
            if (String.IsNullOrEmpty(www.error))
            {
                if (hb != null)
                {
                    hb(null, www.progress, finishVolume, key, www);
                }
            }
            else
            {
                DebugManager.LogError("www post error! url:" + url + "  error:" + www.error);
                if (hb != null)
                {
                    hb(www.error, www.progress, finishVolume, key, www);
                }
            }
            // Disposed after the callback returns, as the GET path does.
            www.Dispose();
        }

    }

}
