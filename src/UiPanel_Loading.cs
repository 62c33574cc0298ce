/*
 * Loading panel with a spinning image. On start it picks the horizontal or vertical layout by
 * comparing screen width with height, activates that layout and keeps its spinner. Each update
 * then turns the spinner about its z axis.
 */
using Brinofen.Util;
using FenraTo.UI;
using UnityEngine;
using UnityEngine.UI;

public class UiPanel_Loading : BaseUI {
    private Transform circularVertical;
    private Transform circularHorizontal;
    private Transform circular;

    /// <summary>
    /// Degrees per frame, not scaled by deltaTime, so the spin rate follows the frame rate: at 60
    /// frames per second it is 300 degrees per second.
    /// </summary>
    private float speed = -5f;

    public override FenraTo.UI.EnumUIType GetUIType()
    {
        return EnumUIType.UiPanel_Loading;
    }

    protected override void OnStart()
    {
        base.OnStart();


        Init();
    }

    protected override void OnUpdate(float deltaTime)
    {
        base.OnUpdate(deltaTime);

        // circular is null until Init has run, so updates before then do nothing.
        if(circular != null)
        {
            circular.Rotate(new Vector3(0f,0f,speed));
        }

    }

    private void Init()
    {
        circularVertical = transform.Find("Panel/Vertical/Image02");
        circularHorizontal = transform.Find("Panel/Horizontal/Image02");
        // Only a wider-than-tall screen uses the horizontal layout; a square screen gets the
        // vertical one.
        if (Screen.width > Screen.height)
        {
            circular = circularHorizontal;
            transform.Find("Panel/Horizontal").gameObject.SetActive(true);

        }
        else
        {
            circular = circularVertical;
            transform.Find("Panel/Vertical").gameObject.SetActive(true);
        }
    }

}
