/*
 * Scans the live camera image for barcodes every 2 seconds while scanning is enabled, and reports
 * a hit. Start sets the enabled flag from the model's scanning mode and starts the repeating
 * check. TimingCheckQRCode takes pixels from the camera texture of the ZalraVikController on the
 * same object and passes them to CheckQRCode. A hit plays a sound, turns scanning off and, half a
 * second later, hides the main scene and posts "OnQrCode". Scanning stays off until a model event
 * such as "PlayQRcode" or "QRcodeModel" turns it back on. "ToggleTorch" switches the Android
 * flashlight.
 */
using FenraTo.Audio;
using FenraTo.Data;
using FenraTo.UI;
using Brinofen.Common;
using UnityEngine;
using ZXing;

/// <summary>
/// 二维码
/// </summary>
public class QRcode : MonoBehaviour
{
    /// <summary>
    /// 定时检查间隔
    /// </summary>
    private float delayTime = 2f;

    /// <summary>
    /// 二维码
    /// </summary>
    private string result;

    /// <summary>
    /// 二维码识别
    /// </summary>
    private bool isIdentify;

    private BarcodeReader barcodeReader = new BarcodeReader();

    private ZalraVikController zalraVikController;

    private UserModel mUserModel;

    private void Start()
    {
        mUserModel = ModelMgr.Instance.GetModel<UserModel>();
        mUserModel.valueUpdateEvent += OnValueUpdateEvenArgs;
        // Any scanning mode other than QrCode or AR leaves the flag at its default of false.
        if (mUserModel.ScanningModel == EnumScanningModel.QrCode)
        {
            isIdentify = true;
        }
        else if (mUserModel.ScanningModel == EnumScanningModel.AR)
        {
            isIdentify = false;
        }

        zalraVikController = gameObject.GetComponent<ZalraVikController>();

        // The first check runs at once, then every delayTime seconds. Checks keep firing while
        // scanning is off but return early.
        InvokeRepeating("TimingCheckQRCode", 0, delayTime);
    }

    private void OnDestroy()
    {
        mUserModel.valueUpdateEvent -= OnValueUpdateEvenArgs;
    }

    /// <summary>
    /// 定时检查
    /// </summary>
    private void TimingCheckQRCode()
    {
        if (!isIdentify || zalraVikController == null)
        {          
            return;
        }
        Color32[] colors = zalraVikController.webcamVideoManager.texture.GetPixels32();
        // Frames of 10000 pixels or fewer are skipped, so 100x100 is ignored while 101x100 = 10100
        // is decoded.
        if (colors.Length > 10000)
        {
            CheckQRCode(colors, zalraVikController.webcamVideoManager.texture.width,
                zalraVikController.webcamVideoManager.texture.height);
        }
            
    }

    /// <summary>
    /// 检查二维码
    /// </summary>
    private void CheckQRCode(Color32[] colors, int width, int height)
    {
        if (!isIdentify)
        {         
            return;
        }
        Result result = barcodeReader.Decode(colors, width, height);
        if (result != null)
        {
           AudioManager.Instance.CreateForResources(EnumAudioType.Effect, "Audio/Scanning", null, false, true, null).Play();
            // The flag is cleared at once, not in Message, so checks in the half-second before
            // Message runs cannot report a second code.
            isIdentify = false;
            this.result = result.Text;
            Invoke("Message", 0.5f);
        }
    }

    private void Message()
    {
        UIManager.Instance.HideUI(EnumUIType.UiScene_Main);
        mUserModel.UpdateValue("OnQrCode", result);
    }

    /// <summary>
    /// 重置
    /// </summary>
    private void Reset()
    {
        // Reset is also a Unity editor message, so the editor calls it as well when the component
        // is reset.
        isIdentify = true;
    }

    /// <summary>
    /// 停止
    /// </summary>
    private void Stop()
    {
        isIdentify = false;
    }

    /// <summary>
    /// 开始
    /// </summary>
    private void Play()
    {
        isIdentify = true;
    }

    /// <summary>
    /// 切换闪光灯
    /// </summary>
    private void ToggleTorch(bool isOpen)
    {
        if (Application.platform != RuntimePlatform.Android)
        {
            return;
        }
        // 通过 Android 的 CameraManager 切换后置摄像头（第一个摄像头）的闪光灯
        var jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        var cameraManager = jc.GetStatic<AndroidJavaObject>("currentActivity").Call<AndroidJavaObject>("getSystemService", "camera");
        cameraManager.Call("setTorchMode", cameraManager.Call<string[]>("getCameraIdList")[0], isOpen);
    }

    private void OnValueUpdateEvenArgs(object obj, ValueUpdateEvenArgs value)
    {
        switch (value.key)
        {
            case "ToggleTorch":
                // The event value must be a boxed bool, or this cast throws.
                bool isOpen = (bool)value.newValue;
                ToggleTorch(isOpen);
                break;
            case "QRcodeModel":
                Play();//继续
                break;
            case "ArModel":
                Stop();//停止
                break;
            case "StopQRcode":
                Stop();//停止
                break;
            case "PlayQRcode":
                Play();
                break;
        }
    }
}
