/*
 * Shows the text of a QR code scan result, passed as the first scene argument. Closing it shows
 * the main scene UI again, posts "PlayQRcode" with this object's name on the user model and then
 * closes the panel.
 */
using Brinofen.Util;
using FenraTo.Data;
using FenraTo.UI;
using UnityEngine;
using UnityEngine.UI;

public class UiPanel_QrCodeResults : BaseUI {
    private UserModel mUserModel;

    private Text info;

    public override EnumUIType GetUIType()
    {
        return EnumUIType.UiPanel_QrCodeResults;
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
    private void Init()
    {
        mUserModel = FenraTo.Data.ModelMgr.Instance.GetModel<UserModel>();
        info = transform.Find("Info").GetComponent<Text>();
        // SceneArgs must hold at least one element, and the first must be a string, or this line
        // throws.
        info.text = (string)SceneArgs[0];
    }

    private void OnClickButton(GameObject click)
    {
        switch (click.name)
        {
            case "BtnClose":
                // The main UI is shown and the event posted before Close, while this object and
                // its name are still available.
                Singleton<UIManager>.Instance.ShowUI(EnumUIType.UiScene_Main);
                mUserModel.UpdateValue("PlayQRcode", transform.name);
                Close();
                break;
        }
    }
}
