/*
 * Reacts to tracking and display events posted on the shared UserModel and switches the view
 * controls for the target shown. A recognised image id is looked up in TartgetConfig; animal
 * targets force landscape and, after a short wait, the id is posted back as "OnLoadTarget". When
 * the model is shown, red-packet targets use the scene's GyroController while animal targets use
 * the RotatingZoomObject on this object and fill in the name panel; deleting the target turns both
 * off. Start must run first, since it subscribes and caches every object the handlers use.
 */
using DG.Tweening;
using FenraTo.Data;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 模型控制器，挂在TrackablesEventHandler下or TrackablesEventHandler前面的动画脚本，
/// 将动画按钮赋值给它
/// </summary>
public class ModelController : MonoBehaviour {
    private UserModel mUserModel;
    private GyroController gyroController;
    private RotatingZoomObject rotatingZoomObject;
    private GameObject defaultModelInfo;//动物默认介绍
    private Text cnNameText, enNameText, latinNameText;

    private void Start() {
        mUserModel = ModelMgr.Instance.GetModel<UserModel>();
        mUserModel.valueUpdateEvent += OnValueUpdateEvenArgs;
        gyroController = FindObjectOfType<GyroController>();
        // Both view controllers start off and are enabled only by ShowModelInfo.
        gyroController.enabled = false;
        rotatingZoomObject = gameObject.GetComponent<RotatingZoomObject>();
        rotatingZoomObject.enabled = false;

        defaultModelInfo = transform.Find("Horizontal/Vertical/Model/ModelInfo").gameObject;
        defaultModelInfo.SetActive(false);
        cnNameText = transform.Find("Horizontal/Vertical/Model/ModelInfo/CnName").GetComponent<Text>();
        enNameText = transform.Find("Horizontal/Vertical/Model/ModelInfo/EnName").GetComponent<Text>();
        latinNameText = transform.Find("Horizontal/Vertical/Model/ModelInfo/LatinName").GetComponent<Text>();
    }

    void Update() {
        // Any held key or mouse button hides the name panel, so it disappears on the first press
        // after it is shown.
        if (Input.anyKey && defaultModelInfo != null) {
            defaultModelInfo.SetActive(false);
        }
    }

    /// <summary>
    /// Removes the handler added in Start so the shared model stops calling a destroyed component.
    /// </summary>
    private void OnDestroy() {
        mUserModel.valueUpdateEvent -= OnValueUpdateEvenArgs;
    }

    /// <summary>
    /// 识别到模型回调事件
    /// 由于会多次识别到模型，加个时间间隙
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    System.Collections.IEnumerator OnTrackingFound(string id) {
        TargetImageJson imageJson = TartgetConfig.Instance.GetInfoById(id);

        if (imageJson == null) {
            DebugManager.LogError(GetType() + "/LoadModeById/未知错误！本地配置中没有该识别图！");
            yield break;
        }
        // Type holds the integer value of TargetImageType; int.Parse throws if it is not a number.
        var type = int.Parse(imageJson.Type);

        var targetImageType = (TargetImageType)type;
        if (targetImageType == TargetImageType.Animal) {
            Screen.orientation = ScreenOrientation.LandscapeLeft;
        }

        yield return new WaitForSeconds(0.3f);
        mUserModel.UpdateValue("OnLoadTarget", id);
    }

    /// <summary>
    /// 显示的模型
    /// </summary>
    /// <param name="id"></param>
    private void ShowModelInfo(string id) {
        TargetImageJson imageJson = TartgetConfig.Instance.GetInfoById(id);

        if (imageJson == null) {
            DebugManager.LogError(GetType() + "/LoadModeById/未知错误！本地配置中没有该识别图！");
            return;
        }
        var type = int.Parse(imageJson.Type);

        var targetImageType = (TargetImageType)type;
        // Red-packet view: the gyro steers, and the rotate/zoom object is switched off and reset.
        if (targetImageType == TargetImageType.RedPacket) {
            gyroController.enabled = true;
            rotatingZoomObject.enabled = false;
            rotatingZoomObject.Reset();
        }
        else if (targetImageType == TargetImageType.Animal) {
            // Animal view: the reverse, with the gyro off and rotate/zoom reset and enabled.
            gyroController.enabled = false;
            rotatingZoomObject.enabled = true;
            rotatingZoomObject.Reset();
            //模型介绍

            LocalModelsInfoJson localModelsInfoJson = LocalModelsConfig.Instance.GetInfoById(id);

            // The names shown come from the image config entry.
            cnNameText.text = imageJson.CnName;
            enNameText.text = imageJson.EnName;
            latinNameText.text = imageJson.LaName;
            defaultModelInfo.SetActive(true);
            // The guide opens only the first time an animal is shown; the flag is cleared first so
            // a repeated event cannot open it again.
            if (mUserModel.FirstTimeOpenAnimalScene) {
                mUserModel.FirstTimeOpenAnimalScene = false;
                FenraTo.UI.Singleton<FenraTo.UI.UIManager>.Instance.OpenUI(FenraTo.UI.EnumUIType.UiNotice_Guide);
            }
        }
    }

    /// <summary>
    /// 当识别图删除的时候回调
    /// </summary>
    private void OnDeleteTarget() {
        // Resetting leaves the rotate/zoom object in its start state for the next target.
        gyroController.enabled = false;
        rotatingZoomObject.enabled = false;
        rotatingZoomObject.Reset();
        defaultModelInfo.SetActive(false);
    }

    private void OnValueUpdateEvenArgs(object obj, ValueUpdateEvenArgs value) {
        // Values for these keys are the target id string; any other key is ignored.
        switch (value.key) {
            case "OnTrackingFound":
                StartCoroutine(OnTrackingFound((string)value.newValue));
                break;
            case "ShowModelInfo":
                ShowModelInfo((string)value.newValue);
                break;
            case "OnDeleteTarget":
                OnDeleteTarget();
                break;
        }
    }
}
