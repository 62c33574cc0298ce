/*
 * No-internet dialog that opens with a scale animation over a fading mask. BtnRetry closes it with
 * the animation; once CloseComplete fires and the mask has faded out, it closes and raises
 * "BtnRetryNetwork", which the bootstrap handles by checking the network again. BtnClose instead
 * returns home and closes at once, without the retry event.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using FenraTo.Data;
using FenraTo.UI;

public class UiTips_InternetUnavailable : BaseUI
{
    private UserModel mUserModel;

    private Image mask;
    private UIAnimation uIAnimation;

    public override EnumUIType GetUIType()
    {
        return EnumUIType.UiTips_InternetUnavailable;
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
        mUserModel = ModelMgr.Instance.GetModel<UserModel>();
        mask = transform.Find("Mask").GetComponent<Image>();
        // A zero-duration fade hides the mask at once; the fade below takes it to half opacity
        // 0.1s later.
        mask.DOFade(0, 0);
        uIAnimation = transform.Find("Panel").gameObject.AddComponent<UIAnimation>();
        uIAnimation.OpenUIAnimation(PanelShouStyle.CenterScaleBigNomal, this.UIChangedEvent);
        mask.DOFade(0.5f, 0.2f).SetDelay(0.1f);
    }

    private void UIChangedEvent(EnumUIAnimationType enumUIAnimationType)
    {
        if (enumUIAnimationType == EnumUIAnimationType.CloseComplete)
        {
            mask.DOFade(0.0f, 0.2f).OnComplete(() =>
            {
                Close();
                // Raised from the fade's completion callback, after Close, so the retry starts
                // only once this dialog has fully gone.
                mUserModel.UpdateValue("BtnRetryNetwork", true);
            });
        }
    }

    void OnClickButton(GameObject click)
    {
        switch (click.name)
        {
            case "BtnClose":
                // ReturnHome runs before Close; this path never raises "BtnRetryNetwork".
                ReturnHome();
                Close();
                break;
            case "BtnRetry":
                uIAnimation.CloseUIAnimation();
                break;
        }
    }

    /// <summary>
    /// 回到首页
    /// </summary>
    private void ReturnHome()
    {
        // Android only raises "ClickReturnHomeButton". iPhone and the macOS editor also destroy
        // the ARManager object and close every UI. Other platforms do nothing here.
        switch (Application.platform)
        {
            case RuntimePlatform.Android:
                mUserModel.UpdateValue("ClickReturnHomeButton", transform.name);
                break;
            case RuntimePlatform.IPhonePlayer:
            case RuntimePlatform.OSXEditor:
                mUserModel.UpdateValue("ClickReturnHomeButton", transform.name);
                if (GameObject.Find("ARManager") != null)
                {
                    Destroy(GameObject.Find("ARManager"));
                }
                UIManager.Instance.CloseUIAll();
                break;
        }
    }
}
