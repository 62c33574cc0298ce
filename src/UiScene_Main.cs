/*
 * Main scanning screen that switches between QR-code and AR scanning and forwards its buttons to
 * the shared UserModel. BaseUI's OnStart calls Init, which subscribes to UserModel, finds the
 * panels and button states and shows the mode saved in ScanningModel; OnClick routes each button
 * by its GameObject name. Mode buttons post start or pause events only when the mode actually
 * changes, the light button toggles the torch, and photo selection covers the screen with a mask
 * until "OnImageQRcodeEnd" comes back. Escape or BtnHome leaves with per-platform cleanup, and
 * OnRelease drops the subscription.
 */
using FenraTo.UI;
using FenraTo.Data;
using FenraTo.Audio;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class UiScene_Main : BaseUI {
    private UserModel mUserModel;

    /// <summary>
    /// 二维码按钮可用
    /// </summary>
    private GameObject btnQrCodeActivateGo;

    /// <summary>
    /// 二维码按钮不可用
    /// </summary>
    private GameObject btnQrCodeDisableGo;

    /// <summary>
    /// AR扫描按钮可用
    /// </summary>
    private GameObject btnARActivateGo;

    /// <summary>
    /// AR扫描按钮不可用
    /// </summary>
    private GameObject btnARDisableGo;

    /// <summary>
    /// 是否悠闲闪光灯
    /// </summary>
    private bool isTurnLightOn = false;

    /// <summary>
    /// 是否选着了AR扫描
    /// </summary>
    private bool isSelectAr = false;

    /// <summary>
    /// 二维码扫描UI
    /// </summary>
    private GameObject panelQrCode;

    /// <summary>
    /// AR扫描UI
    /// </summary>
    private GameObject panelAr;

    /// <summary>
    /// 遮罩
    /// </summary>
    private GameObject panelMask;

    /// <summary>
    /// 图片二维码
    /// </summary>
    private ImageQRcode imageQRcode;

    public override EnumUIType GetUIType() {
        return EnumUIType.UiScene_Main;
    }

    protected override void OnClick(GameObject _listener, object _args, params object[] _params) {
        base.OnClick(_listener, _args, _params);
        OnClickButton(_listener);
    }

    protected override void OnStart() {
        base.OnStart();
        Init();
    }

    protected override void OnUpdate(float deltaTime) {
        base.OnUpdate(deltaTime);
        // On Android the back button arrives as Escape, so it takes the same path as BtnHome.
        if (Input.GetKeyDown(KeyCode.Escape)) {
            ReturnHome();
        }
    }

    protected override void OnRelease() {
        base.OnRelease();
        // Removes the handler Init added, so the shared model stops calling a released screen.
        mUserModel.valueUpdateEvent -= OnValueUpdateEvenArgs;
    }

    private void Init() {
        mUserModel = ModelMgr.Instance.GetModel<UserModel>();
        mUserModel.valueUpdateEvent += OnValueUpdateEvenArgs;
        panelMask = transform.Find("PanelMask").gameObject;
        panelMask.SetActive(false);
        // 选择模式UI
        btnQrCodeActivateGo = transform.Find("Panel/BtnQrCode/Activate").gameObject;
        btnQrCodeDisableGo = transform.Find("Panel/BtnQrCode/Disable").gameObject;
        btnARActivateGo = transform.Find("Panel/BtnAR/Activate").gameObject;
        btnARDisableGo = transform.Find("Panel/BtnAR/Disable").gameObject;
        panelQrCode = transform.Find("PanelQrCode").gameObject;
        panelAr = transform.Find("PanelAR").gameObject;

        // Reused if already on the object, so it is never added twice.
        imageQRcode = gameObject.GetComponent<ImageQRcode>();
        if (imageQRcode == null) {
            imageQRcode = gameObject.AddComponent<ImageQRcode>();
        }


        // Any other ScanningModel value leaves the buttons and panels as they are in the scene,
        // with isSelectAr false.
        if (mUserModel.ScanningModel == EnumScanningModel.QrCode) {
            UpdateShowUI(false);
        }
        else if (mUserModel.ScanningModel == EnumScanningModel.AR) {
            UpdateShowUI(true);
        }

    }

    /// <summary>
    /// 按钮回调
    /// </summary>
    /// <param name="click"></param>
    private void OnClickButton(GameObject click) {
        // Buttons are matched by GameObject name, so renaming one in the scene stops its case from
        // running.
        switch (click.name) {
            case "BtnHome":
                ReturnHome();
                break;
            case "BtnLight":
                AudioManager.Instance.CreateForResources(EnumAudioType.Effect, "Audio/light").Play();
                // The local flag holds the torch state; each press sends the new value, true, then
                // false, and so on.
                isTurnLightOn = !isTurnLightOn;
                mUserModel.UpdateValue("ToggleTorch", isTurnLightOn);
                break;
            case "BtnAR":
                AudioManager.Instance.CreateForResources(EnumAudioType.Effect, "Audio/ClickButton").Play();
                // Start and mode events are sent only when coming from QR mode; pressing BtnAR
                // while already in AR just refreshes the UI.
                if (!isSelectAr) {
                    mUserModel.UpdateValue("ZalraVikStart", transform.name);
                    mUserModel.UpdateValue("ArModel", transform.name);
                }
                UpdateShowUI(true);
                break;
            case "BtnQrCode":
                AudioManager.Instance.CreateForResources(EnumAudioType.Effect, "Audio/ClickButton").Play();
                // Mirror of BtnAR: the pause and mode events go out only when leaving AR.
                if (isSelectAr) {
                    mUserModel.UpdateValue("ZalraVikPause", transform.name);
                    mUserModel.UpdateValue("QRcodeModel", transform.name);
                }
                UpdateShowUI(false);
                break;
            case "BtnSelectPhoto":
                StartCoroutine(SeleectPhoto());
                break;
        }
    }

    private IEnumerator SeleectPhoto() {
        // A system tip that is still open is closed before the mask goes up.
        if (Singleton<UIManager>.Instance.GetIsOpenUI(EnumUIType.UiTips_SystemOne))
            Singleton<UIManager>.Instance.CloseUI(EnumUIType.UiTips_SystemOne);
        panelMask.SetActive(true);
        // The mask is switched on a fixed-update step before QR scanning is stopped and the photo
        // is requested.
        yield return new WaitForFixedUpdate();

        mUserModel.UpdateValue("StopQRcode", transform.transform.name);
        // The mask stays up until the OnImageQRcodeEnd event handled below.
        imageQRcode.TakePhoto();
    }

    /// <summary>
    /// 返回主菜单
    /// </summary>
    private void ReturnHome() {

        // On Android only the event is posted; on iPhone and the macOS editor the ARManager object
        // is also destroyed and every UI closed; any other platform does nothing.
        switch (Application.platform) {
            case RuntimePlatform.Android:

                mUserModel.UpdateValue("ClickReturnHomeButton", transform.name);
 
                break;
            case RuntimePlatform.IPhonePlayer:
            case RuntimePlatform.OSXEditor:
                mUserModel.UpdateValue("ClickReturnHomeButton", transform.name);
                if(GameObject.Find("ARManager") != null) {
                    Destroy(GameObject.Find("ARManager"));
                }
                Singleton<UIManager>.Instance.CloseUIAll();
                break;
        }
    }

    /// <summary>
    /// 更新UI显示
    /// </summary>
    /// <param name="isShowAR"></param>
    private void UpdateShowUI(bool isShowAR) {

        // Each pair is set to opposite states, so exactly one mode's button and panel show as
        // active.
        isSelectAr = isShowAR;
        btnQrCodeActivateGo.SetActive(!isSelectAr);
        btnQrCodeDisableGo.SetActive(isSelectAr);
        btnARActivateGo.SetActive(isSelectAr);
        btnARDisableGo.SetActive(!isSelectAr);
        panelQrCode.SetActive(!isSelectAr);
        panelAr.SetActive(isSelectAr);
    }

    /// <summary>
    /// UserModel修改监听
    /// </summary>
    /// <param name="obj"></param>
    /// <param name="value"></param>
    private void OnValueUpdateEvenArgs(object obj, ValueUpdateEvenArgs value) {
        // Only this key is handled; it ends the masking begun in SeleectPhoto.
        switch (value.key) {
            case "OnImageQRcodeEnd":
                panelMask.SetActive(false);
                break;
        }
    }
}
