/*
 * Turns a target id into an instantiated model. It looks up the id in TartgetConfig, loads a
 * prefab from an asset bundle, places it under a parent found in Start and reports the scene name
 * and object through the stored callback. Animal targets need a network check and a model download
 * through ModelsUpdate, with the loading panel shown meanwhile. RedPacket targets load a fixed
 * local bundle directly. An unknown id only logs an error, and the callback is not called.
 */
using Brinofen.Common;
using Brinofen.Network;
using Mx.Res;
using FenraTo.UI;
using UnityEngine;

public delegate void LoadModeCallback(string resName, GameObject go);

public class TargetManager : MonoBehaviour
{
    private Transform parent;

    private LoadModeCallback loadModeCallback;
    void Start () {
        // Instances are parented here, so Start must have run before any load completes.
        parent = GameObject.Find("ModelController").transform.Find("Horizontal/Vertical/Model");
    }
    
    public void LoadModeById(string id, LoadModeCallback callback){

        // Only the latest callback is kept; a second request before the first finishes replaces
        // it. Each load hands its own names on to its completion.
        loadModeCallback = callback;

        TargetImageJson info = MonoSingleton<TartgetConfig>.Instance.GetInfoById(id);
        if(info == null)
        {
            DebugManager.LogError(GetType() + "/LoadModeById/未知错误！本地配置中没有该识别图！");
            return;
        }

        // The Type string is parsed and cast to the enum. A number matching neither Animal nor
        // RedPacket loads nothing, and a non-numeric Type throws FormatException.
        int type = int.Parse(info.Type);
        TargetImageType targetImageType = (TargetImageType)type;
        if(targetImageType == TargetImageType.Animal)
        {
            // When the network check fails, no download starts and the callback is never called.
            if (GetDeviceInformation.CheckNetWokerAndTips())
            {
                ShowLoading();
                // Calls with no error that are not finished are ignored. On finish the bundle load
                // is started and the loading panel is closed at once, before the bundle load
                // itself completes.
                MonoSingleton<ModelsUpdate>.Instance.Download(info.Id, delegate (string error, string modelName, bool finish, double volume, double finishVolume) {
                    if (!string.IsNullOrEmpty(error))
                    {
                        Debug.Log("下载模型出错：" + error);
                        CloseLoding();
                    }else if (finish)
                    {
                        string sceneName = info.Id;
                        // For a model name "m", the bundle is "m/Model.data" and the prefab is
                        // "m.prefab", both under the id as scene name.
                        string abName = modelName + "/Model.data";
                        string assetName = modelName + ".prefab";
                        StartCoroutine(AssetBundleMgr.Instance.LoadAssetBundlePack(sceneName, abName, (loadError, loadCompleteAbName) => DelLoadComplete(loadError, loadCompleteAbName, sceneName, assetName)));
                        CloseLoding();

                    }
                });
            }
        }
        else if(targetImageType == TargetImageType.RedPacket)
        {
            string sceneName = "RedPacket";
            string abName = "RedPacket/Model.data";
            string assetName = "RedPacket.prefab";
            StartCoroutine(AssetBundleMgr.Instance.LoadAssetBundlePack(sceneName, abName, (loadError, loadCompleteAbName) => DelLoadComplete(loadError, loadCompleteAbName, sceneName, assetName)));
        }
    }

    private void ShowLoading()
    {
        Singleton<UIManager>.Instance.OpenUIAnew(EnumUIType.UiPanel_Loading);
    }

    private void CloseLoding()
    {
        // The close is skipped if the panel is not open, for example after an earlier error
        // already closed it.
        if (Singleton<UIManager>.Instance.GetIsOpenUI(EnumUIType.UiPanel_Loading))
        {
            Singleton<UIManager>.Instance.CloseUI(EnumUIType.UiPanel_Loading);
        }

    }

    /// <summary>
    /// The asset is created from the names of the load that completed; a failed load (already
    /// logged by AssetBundleMgr) creates nothing.
    /// </summary>
    private void DelLoadComplete(string error, string loadCompleteAbName, string sceneName, string assetName)
    {
        Debug.Log("loadCompleteAbName:" + loadCompleteAbName);
        if (!string.IsNullOrEmpty(error))
        {
            return;
        }
        // The object is named after sceneName, so an Animal load is named by its id and the
        // callback passes that id as resName. A RedPacket load passes "RedPacket".
        GameObject go = Instantiate(AssetBundleMgr.Instance.LoadAsset(sceneName, loadCompleteAbName, assetName, false), parent) as GameObject;
        go.name = sceneName;
        if (loadModeCallback != null)
        {
            loadModeCallback(sceneName, go);
        }
    }
}
