/*
 * Enlarges a list item as it nears the centre of the view, and shows its highlight when its page
 * is current. Each frame it reads the x of the object named Viewport, which UiPanel_AnimalList
 * uses as the content that PageView moves. The size is recomputed only when that x changed. ID is
 * the item's zero-based position, set by the list panel. The one-based "CurrentPage" event toggles
 * the child named Highlight.
 */
using FenraTo.Data;
using System;
using UnityEngine;

public class ScorllRectUISelect : MonoBehaviour
{
    private UserModel mUserModel;
    /// <summary>
    /// 视窗
    /// </summary>
    private Transform viewport;
    private RectTransform rect;
    /// <summary>
    /// 初始大小
    /// </summary>
    private Vector2 normalSize = Vector2.zero;
    /// <summary>
    /// 间距
    /// </summary>
    private float spacing = 10;
    /// <summary>
    /// 当前大小
    /// </summary>
    private Vector2 currentSize = Vector2.zero;
    /// <summary>
    /// 视窗中间
    /// </summary>
    private float startPs = -640;//初始位置
    /// <summary>
    /// 放大程度
    /// </summary>
    private float enlarge = 100f;
    private float oldX;
    private float currentX;
    private GameObject highlight;

    public int ID { get; set; }
    void Start()
    {
        mUserModel = ModelMgr.Instance.GetModel<UserModel>();
        mUserModel.valueUpdateEvent += OnValueUpdateEvenArgs;
        highlight = transform.Find("Highlight").gameObject;
        viewport = GameObject.Find("Viewport").transform;
        rect = gameObject.GetComponent<RectTransform>();
        normalSize = rect.sizeDelta;
        currentSize = normalSize;
    }

    private void OnDestroy()
    {
        mUserModel.valueUpdateEvent -= OnValueUpdateEvenArgs;
    }

    void Update()
    {
        currentX = viewport.localPosition.x;
        if (currentX != oldX)
        {
            rect.sizeDelta = CalculationSize();
        }
    }

    private Vector2 CalculationSize()
    {
        // The offset is 0 when the item is centred. For an item 310 wide (pitch 320) with ID 1, x
        // = -960 gives -640 - 320 + 960 = 0, so the item grows by 100. x = -810 gives -150, so it
        // grows by 100/300 * 150 = 50. At ±300 or beyond, the normal size is used.
        float offsetPs = startPs - (normalSize.x + spacing) * ID - currentX;
        if (offsetPs > -300 && offsetPs < 300)
        {
            float currentOffset = enlarge / 300 * (300 - Math.Abs(offsetPs));//计算放大值
            currentSize = new Vector2(normalSize.x + currentOffset, normalSize.y + currentOffset);
        }
        else
        {
            currentSize = normalSize;
        }
        oldX = currentX;

        return currentSize;
    }

    private void OnValueUpdateEvenArgs(object obj, ValueUpdateEvenArgs value)
    {
        switch (value.key)
        {
            case "CurrentPage":
                int CurrentPage = (int)value.newValue;
                // ID is zero-based and the page is one-based, so item 0 lights up on page 1. Every
                // other item turns its highlight off.
                if (ID + 1 == CurrentPage)
                {
                   highlight.SetActive(true);
                }
                else if (highlight.active)
                {
                    highlight.SetActive(false);
                }
                break;
        }
    }
}
