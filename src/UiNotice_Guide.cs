/*
 * Shows a guide panel that scales in from the centre and closes through its own animation. Init
 * runs from OnStart, adds a UIAnimation to the child Panel and starts the open animation. When
 * that completes, the close button fades to 70% alpha. The close button and the Escape key both
 * fade the button out and start the close animation. Close is called only when the CloseComplete
 * callback arrives, so the panel is not removed mid-animation.
 */
using FenraTo.UI;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class UiNotice_Guide : BaseUI
{
    private UIAnimation uIAnimation;
    private GameObject panel;

    /// <summary>
    /// 关闭按钮
    /// </summary>
    private Image btnCloseImage;

    public override EnumUIType GetUIType()
    {
        return EnumUIType.UiNotice_Guide;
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
            // Escape follows exactly the same path as the close button.
            btnCloseImage.DOFade(0, 0.3f);
            uIAnimation.CloseUIAnimation();
        }
    }

    /// <summary>
    /// 初始化
    /// </summary>
    private void Init()
    {
        panel = transform.Find("Panel").gameObject;
        btnCloseImage = transform.Find("BtnClose").GetComponent<Image>();

        uIAnimation = panel.AddComponent<UIAnimation>();
        uIAnimation.OpenUIAnimation(PanelShouStyle.CenterScaleBigNomal, UIChangedEvent);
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
                btnCloseImage.DOFade(0, 0.3f);
                uIAnimation.CloseUIAnimation();
                break;
        }
    }
}
