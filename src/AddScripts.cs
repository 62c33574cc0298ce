/*
 * Bootstraps the app's scanning scene. Awake subscribes to the shared UserModel, adds a
 * ZalraVikController if the scene has none, and copies bundle files from streaming assets into the
 * model's local folder; Start then checks the network. When offline it shows the no-internet tip,
 * whose retry raises "BtnRetryNetwork" on the model and so leads back to CheckNetwork. When online
 * it shows loading and downloads recognition images. Once the download reports finish, it sets
 * "ZalraVikInit", adds the manager components, hides loading and opens the main scene.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Brinofen.Common;
using Mx.Res;
using FenraTo.Audio;
using FenraTo.UI;
using FenraTo.Data;

/// <summary>
/// Bootstrap component. It makes sure a ZalraVikController exists, copies bundles to local storage,
/// downloads recognition images, then adds the managers and opens the main UI.
/// </summary>
public class AddScripts : MonoBehaviour
{

    /// <summary>
    /// Shared model that serves both as a source of paths and scanning mode and as the event bus;
    /// subscribed in Awake and unsubscribed in OnDestroy.
    /// </summary>
    private UserModel mUserModel;

    private void Awake()
    {
        mUserModel = ModelMgr.Instance.GetModel<UserModel>();
        mUserModel.valueUpdateEvent += this.OnValueUpdateEvenArgs;

        //创建HiAR API
        if (FindObjectOfType<ZalraVikController>() == null)
        {
            this.gameObject.AddComponent<ZalraVikController>();
        }

        //拷贝Bundle文件
        CopyFile();
    }

    void Start()
    {
        // Runs in Start, after Awake has subscribed to the model, so a retry event raised later by
        // the tip panel always reaches this component.
        CheckNetwork();
    }

    void OnDestroy()
    {
        mUserModel.valueUpdateEvent -= this.OnValueUpdateEvenArgs;
    }

    /// <summary>
    /// 检查网络
    /// </summary>
    void CheckNetwork()
    {
        // Both None and No count as offline; every other status goes on to the download.
        EnumNetworkStatus mEnumNetworkStatu = GetDeviceInformation.GetNetWoker();
        if (mEnumNetworkStatu == EnumNetworkStatus.None || mEnumNetworkStatu == EnumNetworkStatus.No)
        {
            // CloseLoding checks GetIsOpenUI first, so this does nothing when no loading panel is
            // open.
            CloseLoding();
            UIManager.Instance.OpenUIAnew(EnumUIType.UiTips_InternetUnavailable);
        }
        else
        {
            ShowLoading();
            DownloadTargetImage();
        }
    }

    void ShowLoading()
    {
        UIManager.Instance.OpenUIAnew(EnumUIType.UiPanel_Loading);
    }

    void CloseLoding()
    {
        if (UIManager.Instance.GetIsOpenUI(EnumUIType.UiPanel_Loading))
            UIManager.Instance.CloseUI(EnumUIType.UiPanel_Loading);
    }

    /// <summary>
    /// 拷贝Bundle到外部
    /// </summary>
    private void CopyFile()
    {
        // Sources live under StreamingAssets/AssetsBundles/P, where P is the platform name: file P
        // goes to <local>/P, and redpacket/model.data and its .manifest go to <local>/redpacket/.
        // Each copy runs only when its target file is absent, so existing local files are never
        // overwritten.
        string bundlePath = Application.streamingAssetsPath + "/" + "AssetsBundles/" + AssetDefine.GetPlatformName();
        string buildTargetPath = mUserModel.LocalModelsPath();
        string localModelAssetsBundlePath = buildTargetPath + "/" + AssetDefine.GetPlatformName();
        string fullPath = buildTargetPath + "/redpacket/" + "model.data";
        string fullManifestPath = buildTargetPath + "/redpacket/" + "model.data.manifest";
        if (!File.Exists(localModelAssetsBundlePath))
        {
            CopyFiles.Copy(bundlePath + "/" + AssetDefine.GetPlatformName(), localModelAssetsBundlePath);
        }
        if (!File.Exists(fullPath))
        {
            CopyFiles.Copy(bundlePath + "/redpacket/" + "model.data", fullPath);
        }
        if (!File.Exists(fullManifestPath))
        {
            CopyFiles.Copy(bundlePath + "/redpacket/" + "model.data.manifest", fullManifestPath);
        }
    }

    /// <summary>
    /// 下载更新识别图
    /// </summary>
    void DownloadTargetImage()
    {
        // The callback receives error text, an error count, a finish flag and volumes. Only the
        // finish flag drives the next steps; errors are just logged, so startup continues even
        // when some images failed.
        TargetImageUpdate.Instance.Download(
            (error, errorCount, finish, volume, finishVolume) =>
            {
                if (finish == true)
                {
                    DebugManager.Log("下载识别图更新完成！");
                    mUserModel.UpdateValue("ZalraVikInit", true);
                    CreateManagerScripts();
                    CloseLoding();
                    OpenUi();
                }
                if (errorCount != 0)
                {
                    DebugManager.LogWarning(this.GetType() + "/有 " + errorCount + " 识别图下载出错！");
                }
            }
        );
    }

    /// <summary>
    /// Each component is added only if missing, so a second run after a network retry does not
    /// duplicate managers. Children named ModelCamera and ModelController must exist, because Find
    /// results are used without a null check.
    /// </summary>
    void CreateManagerScripts()
    {
        if (this.gameObject.GetComponent<AssetBundleMgr>() == null)
        {
            this.gameObject.AddComponent<AssetBundleMgr>();
        }
        if (this.gameObject.GetComponent<BaseAudio>() == null)
        {
            this.gameObject.AddComponent<BaseAudio>();
        }
        if (this.gameObject.GetComponent<AudioManager>() == null)
        {
            this.gameObject.AddComponent<AudioManager>();
        }
        
        if (this.transform.Find("ModelCamera").GetComponent<GyroController>() == null)
        {
            this.transform.Find("ModelCamera").gameObject.AddComponent<GyroController>();
        }
        if (this.gameObject.GetComponent<ARManager>() == null)
        {
            this.gameObject.AddComponent<ARManager>();
        }
        if (this.gameObject.GetComponent<QRcode>() == null)
        {
            this.gameObject.AddComponent<QRcode>();
        }
        if (this.transform.Find("ModelCamera").GetComponent<ClickModelManager>() == null)
        {
            this.transform.Find("ModelCamera").gameObject.AddComponent<ClickModelManager>();
        }
        if (this.gameObject.GetComponent<TargetManager>() == null)
        {
            this.gameObject.AddComponent<TargetManager>();
        }
        if (transform.Find("ModelController").GetComponent<ModelController>() == null)
        {
            transform.Find("ModelController").gameObject.AddComponent<ModelController>();
        }
        if (transform.Find("ModelController").GetComponent<RotatingZoomObject>() == null)
        {
            transform.Find("ModelController").gameObject.AddComponent<RotatingZoomObject>();
        }
    }

    /// <summary>
    /// Passes "AR" or "QrCode" to the main scene according to the scanning mode; any other mode
    /// opens no UI.
    /// </summary>
    void OpenUi()
    {
        if (mUserModel.ScanningModel == EnumScanningModel.AR)
        {
            UIManager.Instance.OpenUI(EnumUIType.UiScene_Main, "AR");
        }
        else if (mUserModel.ScanningModel == EnumScanningModel.QrCode)
        {
            UIManager.Instance.OpenUI(EnumUIType.UiScene_Main, "QrCode");
        }
    }

    /// <summary>
    /// Only "BtnRetryNetwork" is handled. The no-internet tip raises it after its retry close
    /// animation, and it restarts the network check.
    /// </summary>
    private void OnValueUpdateEvenArgs(object obj, ValueUpdateEvenArgs value)
    {
        switch (value.key)
        {
            case "BtnRetryNetwork":
                CheckNetwork();
                break;
        }
    }

}
