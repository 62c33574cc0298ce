/*
 * AR scanning screen. Its buttons toggle the camera, open the guide, animal list and rules pages,
 * request the story for the current target, or take a photo combined from the AR and model
 * cameras. Leaving by BtnClose or Escape goes through ReturnSceneMain, which switches to portrait,
 * raises "ZalraVikStart" and "OnDeleteTarget", shows the main scene and restores the back camera
 * before closing. Most actions go out as UserModel events for other components to handle.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using FenraTo.Audio;
using FenraTo.Data;
using FenraTo.UI;


public class UiScene_AR : BaseUI
{

    private UserModel mUserModel;
    private GameObject panel;
    private EnumScreenOrientType screenOrientType;

    /// <summary>
    /// Tracks which camera is active. It starts true, BtnSwitchCamera toggles it, and the new value
    /// is sent with "OnSwitchCamera".
    /// </summary>
    private bool isbackCamera = true;

    /// <summary>
    /// Index 0 is the AR camera and index 1 the model camera, so the photo layers both views.
    /// </summary>
    private Camera[] screenShotCamera = new Camera[2];

    public override EnumUIType GetUIType()
    {
        return EnumUIType.UiScene_AR;
    }

    protected override void OnClick(GameObject _listener, object _args, object[] _params)
    {
        base.OnClick(_listener, _args, _params);
        OnClickButton(_listener);
    }

    protected override void OnStart()
    {
        base.OnStart();
        Init();
    }

    protected override void OnUpdate(float deltaTime)
    {
        base.OnUpdate(deltaTime);
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // Escape is ignored while any of these four overlays is open, leaving it to them.
            if (UIManager.Instance.GetIsOpenUI(EnumUIType.UiNotice_Guide))
            {
                return;
            }
            else if (UIManager.Instance.GetIsOpenUI(EnumUIType.UiPanel_Photo))
            {
                return;
            }
            else if (UIManager.Instance.GetIsOpenUI(EnumUIType.UiPanel_Share))
            {
                return;
            }
            else if (UIManager.Instance.GetIsOpenUI(EnumUIType.UiPanel_AnimalList))
            {
                return;
            }
            else
            {
                StartCoroutine(ReturnSceneMain());
            }
        }
    }

    private void Init()
    {
        mUserModel = ModelMgr.Instance.GetModel<UserModel>();
        panel = transform.Find("Panel").gameObject;

        // In the editor the cameras and orientation are not set, so screenOrientType keeps its
        // default value and the screenshot cameras stay null.
        if (!Application.isEditor)
        {
            screenShotCamera[0] = GameObject.Find("ARCamera").GetComponent<Camera>();
            screenShotCamera[1] = GameObject.Find("ModelCamera").GetComponent<Camera>();
            screenOrientType = (EnumScreenOrientType)SceneArgs[0];
        }
    }

    void OnClickButton(GameObject click)
    {
        switch (click.name)
        {
            case "BtnClose":
                StartCoroutine(ReturnSceneMain());
                break;
            case "BtnAnimalList":
                AnimalList();
                break;
            case "BtnSwitchCamera":
                isbackCamera = !isbackCamera;
                mUserModel.UpdateValue("OnSwitchCamera", isbackCamera);
                break;
            case "BtnPictures":
                Photograph();
                break;
            case "BtnListenStory":
                // Sends the model's current TargetId.
                mUserModel.UpdateValue("OnCLickListenStory", mUserModel.TargetId);
                break;
            case "BtnHelp":
                UIManager.Instance.OpenUI(EnumUIType.UiNotice_Guide);
                break;
            case "BtnActivityRules":
                // CheckNetWokerAndTips gates the rules page, as it does the animal list.
                if (GetDeviceInformation.CheckNetWokerAndTips())
                {
                    mUserModel.UpdateValue("OnOpenWebview", OpenWebViewType.ActivityRules);
                }
                break;
        }
    }

    IEnumerator ReturnSceneMain()
    {
        panel.SetActive(false);
        Screen.orientation = ScreenOrientation.Portrait;
        yield return new WaitForSeconds(0.1f);//[说明：添加协程是为了应对屏幕方向改变。]
        mUserModel.UpdateValue("ZalraVikStart", transform.name);
        mUserModel.UpdateValue("OnDeleteTarget", transform.name);
        UIManager.Instance.ShowUI(EnumUIType.UiScene_Main);
        // If the front camera was active, this switches back so the main scene starts with the
        // back camera.
        if (!isbackCamera)
        {
            mUserModel.UpdateValue("OnSwitchCamera", true);
        }
        Close();
    }
    void AnimalList()
    {
        if (GetDeviceInformation.CheckNetWokerAndTips())
        {
            UIManager.Instance.OpenUI(EnumUIType.UiPanel_AnimalList);
        }

    }

    void Photograph()
    {
        AudioPlay photoAudio = AudioManager.Instance.CreateForResources(EnumAudioType.Effect, "Audio/Camera");
        photoAudio.Play();
        Texture2D image = Screenshot.Shot(screenShotCamera);

        // Horizontal uses the default Photo prefab; any other orientation loads the vertical
        // prefab. Both receive the image and the orientation as scene arguments.
        if (screenOrientType == EnumScreenOrientType.Horizontal)
        {
            UIManager.Instance.OpenUI(EnumUIType.UiPanel_Photo, image, screenOrientType);
        }
        else
        {
            // For a vertical screen, the same panel type is loaded from a different prefab path.
            UIManager.Instance.OpenUiCustomPath(EnumUIType.UiPanel_Photo, "Ui/Panel/UiPanel_PhotoVertical", image, screenOrientType);
        }
    }
}
