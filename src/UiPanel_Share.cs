/*
 * Share sheet that slides in from the top. Each platform button maps to an EnumSharePlatform and
 * raises "OnSavaShareImage" on the model, so the photo panel writes the share image. Every exit,
 * whether a platform button, BtnClose or Escape, goes through the close animation, and Close runs
 * only when that animation reports CloseComplete.
 */
using UnityEngine;
using UnityEngine.UI;
using FenraTo.Data;
using FenraTo.UI;

public class UiPanel_Share : BaseUI
{
    private UserModel mUserModel;
    private UIAnimation uIAnimation;
    private Texture2D texture;

    public override EnumUIType GetUIType()
    {
        return EnumUIType.UiPanel_Share;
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
            uIAnimation.CloseUIAnimation();
        }
    }

    private void Init()
    {
        // The first scene argument must be a Texture2D; a missing argument throws here.
        texture = (Texture2D)SceneArgs[0];
        mUserModel = ModelMgr.Instance.GetModel<UserModel>();
        uIAnimation = transform.Find("Panel").gameObject.AddComponent<UIAnimation>();
        uIAnimation.OpenUIAnimation(PanelShouStyle.TopToSlide, UIChangedEvent);
    }

    private void UIChangedEvent(EnumUIAnimationType enumUIAnimationType)
    {
        if (enumUIAnimationType == EnumUIAnimationType.CloseComplete)
        {
            Close();
        }
    }

    void OnClickButton(GameObject click)
    {
        switch (click.name)
        {
            case "BtnClose":
                uIAnimation.CloseUIAnimation();
                break;
            case "BtnQQ":
                SaveShareImage(EnumSharePlatform.QQ);
                break;
            case "BtnQzone":
                SaveShareImage(EnumSharePlatform.qzone);
                break;
            case "BtnWechat":
                SaveShareImage(EnumSharePlatform.wechat);
                break;
            case "BtnWechatMoments":
                SaveShareImage(EnumSharePlatform.wechatmoments);
                break;
            case "BtnSinaweibo":
                SaveShareImage(EnumSharePlatform.sinaweibo);
                break;
        }
    }

    void SaveShareImage(EnumSharePlatform sharePlatform)
    {
        // The event is raised before the close animation starts, so the image is written while
        // this panel is still open.
        mUserModel.UpdateValue("OnSavaShareImage", sharePlatform);
        uIAnimation.CloseUIAnimation();
    }
}
