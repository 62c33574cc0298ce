/*
 * Message dialog showing the text from the first scene argument. Opening and closing are animated,
 * and Close runs only after the mask has faded out.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using FenraTo.Data;
using FenraTo.UI;

public class UiTips_SystemTwo : BaseUI
{
    private Text infaText;

    private Image mask;
    private UIAnimation uIAnimation;

    public override EnumUIType GetUIType()
    {
        return EnumUIType.UiTips_SystemTwo;
    }

    protected override void OnStart()
    {
        base.OnStart();
        Init();
    }

    protected override void OnClick(GameObject _listener, object _args, object[] _params)
    {
        base.OnClick(_listener, _args, _params);
        OnClickButton(_listener);
    }

    private void Init()
    {
        // The mask is the BtnClose image, so clicking the dimmed backdrop acts as the close
        // button. It starts fully transparent and fades to half opacity after 0.1s.
        mask = transform.Find("BtnClose").GetComponent<Image>();
        mask.DOFade(0, 0);

        infaText = transform.Find("Panel/Info").GetComponent<Text>();
        infaText.text = (string)SceneArgs[0];

        uIAnimation = transform.Find("Panel").gameObject.AddComponent<UIAnimation>();
        uIAnimation.OpenUIAnimation(PanelShouStyle.CenterScaleBigNomal, this.UIChangedEvent);
        mask.DOFade(0.5f, 0.2f).SetDelay(0.1f);
    }

    private void UIChangedEvent(EnumUIAnimationType enumUIAnimationType)
    {
        if (enumUIAnimationType == EnumUIAnimationType.CloseComplete)
        {
            // Close waits for the mask's 0.2s fade-out, which starts only after the panel's close
            // animation completes.
            mask.DOFade(0.0f, 0.2f).OnComplete(() =>
            {
                Close();
            });
        }
    }

    void OnClickButton(GameObject click)
    {
        switch (click.name)
        {
            case "BtnClose":
                uIAnimation.CloseUIAnimation();
                break;
        }
    }
}
