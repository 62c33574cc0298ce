/*
 * Bridges Unity and a native host library. Awake keeps the object across scene loads and
 * subscribes to the UserModel value-update event. Outside the editor it also registers two static
 * callbacks with the native side and keeps the returned handle. SetSceneID and returnToAR forward
 * to the live instance: one sets the scanning mode and creates the ARManager prefab on demand, the
 * other shows the main UI. Model events keyed by Define constants become native calls. In the
 * editor every native call is skipped and the handle stays zero.
 */
using System;
using FenraTo.UI;
using UnityEngine;
using FenraTo.Data;
using Brinofen.Common;
public class DataInteraction : MonoBehaviour
{
    UserModel mUserModel;

    System.IntPtr nativeHandle;
    void Awake()
    {
        DontDestroyOnLoad(gameObject);

        mUserModel = ModelMgr.Instance.GetModel<UserModel>();

        mUserModel.valueUpdateEvent += OnValueUpdateEvenArgs;

        if (!Application.isEditor)
        {
            // The handle is passed to every later native call and released in OnDestroy.
            nativeHandle = NativeData.InitNative(SetSceneID, returnToAR);
        }

        DebugManager.Log("DataInteraction Awake 191015");

    }

    void Start()
    {
        DebugManager.Log("DataInteraction Start 191015");
    }

    void OnDestroy()
    {
        DebugManager.Log("DataInteraction OnDestroy 191015");
        // The model outlives this object, so its event must not keep calling it.
        mUserModel.valueUpdateEvent -= OnValueUpdateEvenArgs;
        if (!Application.isEditor)
        {
            NativeData.ReleaseNative(nativeHandle);
        }
    }

    /// <summary>
    /// 设置场景ID
    /// </summary>
    [AOT.MonoPInvokeCallback(typeof(Action<string>))]
    public static void SetSceneID(string sceneID)
    {
        DebugManager.Log("DataInteraction SetSceneID : " + sceneID);
        // Native callbacks are static, so they reach the component through FindObjectOfType.
        FindObjectOfType<DataInteraction>().Initialize(sceneID);
    }

    [AOT.MonoPInvokeCallback(typeof(Action))]
    public static void returnToAR()
    {
        DebugManager.Log("DataInteraction returnToAR");
        FindObjectOfType<DataInteraction>().OnReturnQRcodePanel();
    }

    /// <summary>
    /// 初始化器件
    /// </summary>
    /// <param name="sceneID">场景id。 1：二维码扫描模式；2：AR 模式</param>
    public void Initialize(string sceneID)
    {
        DebugManager.Log(GetType() + "/Initialize/sceneID:" + sceneID);

        // An empty id falls back to QR-code mode and returns before the ARManager check, so no
        // prefab is created.
        if (string.IsNullOrEmpty(sceneID))
        {
            DebugManager.LogWarning(GetType() + "/Initialize/sceneID:参数为空！");
            mUserModel.ScanningModel = EnumScanningModel.QrCode;
            return;
        }
        else
        {
            // "1" selects QR code and "2" selects AR. Any other value logs a warning, falls back
            // to QR code, and still goes on to the ARManager check.
            if (sceneID.Equals("1"))
            {
                mUserModel.ScanningModel = EnumScanningModel.QrCode;
            }
            else if (sceneID.Equals("2"))
            {
                mUserModel.ScanningModel = EnumScanningModel.AR;
            }
            else
            {
                DebugManager.LogWarning(GetType() + "/Initialize/sceneID:参数非法！");
                mUserModel.ScanningModel = EnumScanningModel.QrCode;
            }
        }

        // ARManager is created only once, and the name set below is what this Find looks for.
        if (GameObject.Find("ARManager") == null)
        {
            // The webcam permission is checked only once FirstTimeOpenApp is 1. On the first run
            // the value is 0, so the prefab is created anyway and the flag is then set to 1.
            if (mUserModel.FirstTimeOpenApp == 1 && !GetDeviceInformation.GetUserAuthorization(UserAuthorization.WebCam))
            {
                UIManager.Instance.OpenUI(EnumUIType.UiNotice_CameraJurisdictionVertical);
                return;
            }
            else
            {
                var obj = Instantiate(Resources.Load("Prefabs/ARManager")) as GameObject;
                obj.name = "ARManager";
                mUserModel.FirstTimeOpenApp = 1;
            }
        }

        DebugManager.Log("DataInteraction Initialize 190127");
    }

    #region  >WebAPI<

    public void OnShare(EnumSharePlatform sharePlatform, string shareImagePath)
    {
        DebugManager.Log(GetType() + "/OnShare/sharePlatform:" + sharePlatform + "    shareImagePath:" + shareImagePath);

        if (!Application.isEditor)
        {
            NativeData.OnShare(nativeHandle, sharePlatform, shareImagePath);
        }
    }

    public void OnQrCode(string qrCode)
    {
        DebugManager.Log(GetType() + "/OnQrCode/qrCode:" + qrCode);

        if (!Application.isEditor)
        {

            NativeData.OnQrCode(nativeHandle, qrCode);
        }
    }
    public void OnReturnQRcodePanel() 
    {
        UIManager.Instance.ShowUI(EnumUIType.UiScene_Main);
        // Publishes the "PlayQRcode" key, the same string as Define.PLATQRCODE, with this object's
        // name through the model's value-update dispatch.
        mUserModel.UpdateValue("PlayQRcode", transform.name);

    }

    public void OnClickReturnHomeButton()
    {
        DebugManager.Log(GetType() + "/OnClickReturnHomeButton");

        if (!Application.isEditor)
        {

            NativeData.OnClickReturnHomeButton(nativeHandle);
        }
    }

    public void OnClickRedEnvelopes(string id)
    {
        DebugManager.Log(GetType() + "/OnClickRedEnvelopes/活动ID：" + id);
        if (!Application.isEditor)
        {
            NativeData.OnClickRedEnvelopes(nativeHandle, id);
        }

    }


    public void OnOpenWebview(OpenWebViewType openWebViewType)
    {
        DebugManager.Log( GetType() + "/OnOpenWebview/openWebViewType:" + openWebViewType);

        if (!Application.isEditor)
        {
            NativeData.OnOpenWebview(nativeHandle, (int)openWebViewType);
        }
    }

    public void OnCLickListenStory(string cnName)
    {
        DebugManager.Log(GetType() + "/OnCLickListenStory/动物中文名称:" + cnName);
        if (!Application.isEditor)
        {
            NativeData.OnCLickListenStory(nativeHandle, cnName);
        }
    }
    #endregion
    /// <summary>
    /// Maps model keys to native calls. Each case casts newValue to the type its sender must
    /// supply: a string for ONQRCODE, EnumSharePlatform for ONSHAREIMAGE, and OpenWebViewType for
    /// ONOPENWEBVIEW.
    /// </summary>
    void OnValueUpdateEvenArgs(System.Object obj, ValueUpdateEvenArgs value)
    {
        switch (value.key)
        {
            case Define.CLICKRETUREHOMEBUTTON:
                OnClickReturnHomeButton();
                break;

            case Define.ONQRCODE:
                var qrCode = (string)value.newValue;
                OnQrCode(qrCode);
                break;

            case Define.ONSHAREIMAGE:
                var p = (EnumSharePlatform)value.newValue;
                OnShare(p, mUserModel.ShareImage());
                break;

            case Define.ONOPENWEBVIEW:
                OnOpenWebview((OpenWebViewType)value.newValue);
                break;
            //红包
            case Define.ONCLICKREDENVELOPES:
                // The red-envelope and story cases both look up the config entry for the current
                // TargetId. On a miss they log an error and send nothing.
                var redEnvelopeInfo = TartgetConfig.Instance.GetInfoById(mUserModel.TargetId);
                if (redEnvelopeInfo == null)
                {
                    DebugManager.LogError(GetType() + "/获取配置表失败! TargetId:" + mUserModel.TargetId);
                    return;
                }

                OnClickRedEnvelopes(redEnvelopeInfo.Id);
                break;
            case Define.ONCLICKLISTENSTORY:
                var storyInfo = TartgetConfig.Instance.GetInfoById(mUserModel.TargetId);
                if (storyInfo == null)
                {
                    DebugManager.LogError(GetType() + "/获取配置表失败! TargetId:" + mUserModel.TargetId);
                    return;
                }
                OnCLickListenStory(storyInfo.CnName);
                break;
        }
    }
}
