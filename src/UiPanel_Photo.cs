/*
 * Shows a captured photo with save and share actions. Init takes the texture and screen
 * orientation from SceneArgs, shows the texture as a sprite, starts the open animation and opens
 * the save panel with the same texture. The close button and Escape close the save panel and leave
 * through the close animation, whose CloseComplete callback calls Close. Saving posts
 * "OnSavaImage" and closes at once. Sharing opens the share panel in a layout chosen by the
 * orientation.
 */
using DG.Tweening;
using FenraTo.Data;
using FenraTo.UI;
using UnityEngine;
using UnityEngine.UI;

public class UiPanel_Photo : BaseUI
{
    private UserModel mUserModel;
    private Image photo;
    private GameObject panel;
    private UIAnimation uIAnimation;
    private Texture2D texture;
    /// <summary>
    /// 关闭按钮
    /// </summary>
    private Image btnCloseImage;

    private EnumScreenOrientType screenOrientType;

    public override EnumUIType GetUIType()
    {
        return EnumUIType.UiPanel_Photo;
    }

    protected override void OnClick(GameObject _listener, object _args, params object[] _params)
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
            // While the share panel is open, Escape does nothing here, so this panel and the save
            // panel both stay up.
            if (UIManager.Instance.GetIsOpenUI(EnumUIType.UiPanel_Share))
            {
                return;
            }
            // As with the close button, the save panel is closed so it does not outlive this panel.
            if (UIManager.Instance.GetIsOpenUI(EnumUIType.UiPanel_SavePhoto))
            {
                UIManager.Instance.CloseUI(EnumUIType.UiPanel_SavePhoto);
            }
            btnCloseImage.DOFade(0, 0.3f);
            uIAnimation.CloseUIAnimation();
        }
    }

    /// <summary>
    /// 初始化
    /// </summary>
    private void Init()
    {
        mUserModel = ModelMgr.Instance.GetModel<UserModel>();
        photo = transform.Find("Panel/Photo").GetComponent<Image>();
        btnCloseImage = transform.Find("BtnClose").GetComponent<Image>();

        // SceneArgs is expected to hold the texture first and an EnumScreenOrientType second. With
        // no args, the photo keeps its prefab sprite and texture stays null.
        if (SceneArgs.Length > 0)
        {
            texture = (Texture2D)SceneArgs[0];
            screenOrientType = (EnumScreenOrientType)SceneArgs[1];
            // The rect covers the whole texture, and the (0,0) pivot is the bottom-left corner.
            Sprite sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0, 0));//根据当前图片生成顶点的精灵图片
            photo.sprite = sprite;
        }

        panel = transform.Find("Panel").gameObject;
        uIAnimation = panel.AddComponent<UIAnimation>();
        uIAnimation.OpenUIAnimation(PanelShouStyle.CenterScaleBigNomal, UIChangedEvent);
        // The save panel opens alongside this panel rather than after the animation, so each
        // animated close path closes it first.
        UIManager.Instance.OpenUI(EnumUIType.UiPanel_SavePhoto, texture);
    }

    private void UIChangedEvent(EnumUIAnimationType enumUIAnimationType)
    {
        if (enumUIAnimationType == EnumUIAnimationType.OpenComplete)
        {
            btnCloseImage.DOFade(0.7f, 0.3f);
        }

        if (enumUIAnimationType == EnumUIAnimationType.CloseComplete)
        {
            Close();
        }
    }

    /// <summary>
    /// 按钮点击事件
    /// </summary>
    private void OnClickButton(GameObject click)
    {
        switch (click.name)
        {
            case "BtnClose":
                {
                    if (UIManager.Instance.GetIsOpenUI(EnumUIType.UiPanel_SavePhoto))
                    {
                        UIManager.Instance.CloseUI(EnumUIType.UiPanel_SavePhoto);
                    }
                    btnCloseImage.DOFade(0, 0.3f);
                    uIAnimation.CloseUIAnimation();
                }
                break;
            case "BtnSava":
                {
                    // Posts this object's name under "OnSavaImage" and calls Close directly,
                    // skipping the close animation.
                    mUserModel.UpdateValue("OnSavaImage", this.transform.name);
                    Close();
                }
                break;
            case "BtnShare":
                {
                    // Horizontal uses the default share prefab. Any other orientation loads the
                    // vertical prefab from a custom path. Both get the same texture.
                    if(screenOrientType == EnumScreenOrientType.Horizontal)
                    {
                        UIManager.Instance.OpenUI(EnumUIType.UiPanel_Share, texture);
                    }
                    else
                    {
                        UIManager.Instance.OpenUiCustomPath(EnumUIType.UiPanel_Share, "Ui/Panel/UiPanel_ShareVertical", texture);
                    }
                }
                break;
        }
    }
}
