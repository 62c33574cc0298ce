/*
 *Http访问
*/
using UnityEngine;

namespace Brinofen.Network
{
    /// <summary>
    /// 访问方式管理
    /// </summary>
    public class HttpManage : MonoBehaviour
    {
        /// <summary>
        /// Created on demand on a new GameObject named _HttpManage. Nothing else assigns this
        /// field, so a HttpManage added any other way is not the one Instance returns.
        /// </summary>
        private static HttpManage instance;
        public static HttpManage Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new GameObject("_HttpManage").AddComponent<HttpManage>();
                }

                return instance;
            }
        }

        /// <summary>
        /// Get访问
        /// </summary>
        /// <param name="key">访问数据表示</param>
        /// <param name="url">访问路径</param>
        /// <param name="hb">HttpCallBack回调</param>
        public void Get(string key, string url, HttpCallBack hb)
        {
            // Each call builds a fresh HttpGet, so the key and callback belong to that request
            // alone. The coroutine runs on this component, and Unity stops it if this GameObject
            // is destroyed.
            HttpGet get = new HttpGet(key, url, hb);
            StartCoroutine(get.Get());
        }

        /// <summary>
        /// Post访问
        /// </summary>
        /// <param name="key">访问数据表示</param>
        /// <param name="url">访问路径</param>
        /// <param name="data">WWWForm访问需要带的数据</param>
        /// <param name="hb">HttpCallBack回调</param>
        public void Post(string key, string url, WWWForm data, HttpCallBack hb)
        {
            // Works like Get, but HttpPost sends the WWWForm as the request body.
            HttpPost post = new HttpPost(key, url, data, hb);
            StartCoroutine(post.Post());
        }
    }
}
