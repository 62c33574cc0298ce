/*
 * Toast that shows the text from the first scene argument at an optional Vector3 local position
 * given as the second. It scales in over 0.4s, then after a 3s delay fades text and background
 * over 0.2s and closes.
 */
using UnityEngine.UI;
using DG.Tweening;
using FenraTo.UI;
using FenraTo.Data;
using UnityEngine;

public class UiTips_SystemOne : BaseUI
{
    private Text info;
    private Image content;

    public override EnumUIType GetUIType()
    {
        return EnumUIType.UiTips_SystemOne;
    }

    protected override void OnStart()
    {
        base.OnStart();
        Init();
    }

    private void Init()
    {
        content = transform.Find("Panel/Content").GetComponent<Image>();
        info = transform.Find("Panel/Content/Text").GetComponent<Text>();
        Vector3 pos = Vector3.zero;

        info.text = (string)SceneArgs[0];
        // With only one argument, the toast sits at its parent's local origin.
        if (SceneArgs.Length >= 2)
        {
            pos = (Vector3)SceneArgs[1];
        }
        content.transform.localPosition = pos;
        content.transform.localScale = Vector3.zero;
        content.transform.DOScale(Vector3.one, 0.4f);
        info.DOFade(0, 0.2f).SetDelay(3);
        // Close hangs on the background fade, which ends about 3.2s after opening.
        content.DOFade(0, 0.2f).SetDelay(3).OnComplete(() => { Close(); });
    }

}
