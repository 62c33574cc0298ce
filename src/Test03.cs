/*
 * Requests the target-image list from the server path plus the Encryption.Get suffix under key
 * "CheckResoucresUpdate", then logs either the error or the response text.
 */
using Mx;
using Brinofen.Network;
using UnityEngine;


public class Test03 : MonoBehaviour
{
    /// <summary>
    /// Initialised from the static constant, then suffixed once in Start.
    /// </summary>
    string serverResPath = UserModel.SERVER_TARGET_Images_LIST_PATH;
    // Use this for initialization
    void Start()
    {
        serverResPath += Encryption.Get();
        Debug.Log(serverResPath);
        HttpManage.Instance.Get("CheckResoucresUpdate", serverResPath, (error, progress, finishVolume, key, www) =>
        {
            
            if (!string.IsNullOrEmpty(error))
            {
                DebugManager.LogError(GetType() + "/CheckRes/检测识别图更新失败！ error：" + error, true);
               
                return;
            }
            Debug.Log(www.text);

        });
    }
}
