/*
 * Camera permission notice screen. On start it hides the iOS panel and shows the Android panel,
 * and the close button shuts the screen.
 */
using Brinofen.Util;
using FenraTo.UI;
using UnityEngine;

public class UiNotice_CameraJurisdictionVertical : BaseUI {
    public override EnumUIType GetUIType()
    {
        return EnumUIType.UiNotice_CameraJurisdictionVertical;
    }

    protected override void OnStart()
    {
        base.OnStart();


        Init();
    }

    protected override void OnClick(GameObject _listener, object _args, params object[] _params)
    {
        base.OnClick(_listener, _args, _params);
        OnClickButton(_listener);
    }

    private void Init() {
        // The Android panel is shown whatever platform the app runs on.
        transform.Find("PanelIos").gameObject.SetActive(false);
        transform.Find("PanelAndroid").gameObject.SetActive(true);
    }

    private void OnClickButton(GameObject click)
    {
        // Clicks are told apart by the clicked object's name. Names other than "BtnClose" are
        // ignored.
        switch (click.name)
        {
            case "BtnClose":
                Close();

                break;
        }
    }
}
