/*
 * Snaps a horizontally scrolling list to pages 320 units apart, with page 1 at x = -640, and
 * reports the page under the view. The drag callbacks pause Update and reset a timer. For 2
 * unscaled seconds after release, the ScrollRect's own inertia runs while Update tracks the page.
 * After that, Update stops the inertia and eases the content onto that page's slot. "CurrentPage"
 * is posted to the UserModel whenever the page number changes, and the list panel and each item
 * react to it.
 */
using FenraTo.Data;
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class PageView : MonoBehaviour,IBeginDragHandler, IEndDragHandler
{
    private UserModel mUserModel;
    /// <summary>
    /// 当前页数
    /// </summary>
    private int currentPageIndex = -1;
    /// <summary>
    /// 惯性运行时间
    /// </summary>
    private float inertiaMaxTime = 2;
    /// <summary>
    ///容器组
    /// </summary>
    public RectTransform content;
    private ScrollRect rect;
    /// <summary>
    /// 当前X轴位置
    /// </summary>
    private float currentLength = -640f;
    /// <summary>
    /// 是否拖拽
    /// </summary>
    private bool isDrag;
    /// <summary>
    /// 移动时间
    /// </summary>
    private float scrolledTime;
    /// <summary>
    ///  限制调用
    /// </summary>
    private bool stopMove = true;
    /// <summary>
    /// 是否停止
    /// </summary>
    private bool isStop = true;
    /// <summary>
    /// 上一帧长度
    /// </summary>
    private float oldLength;
    /// <summary>
    /// 临时
    /// </summary>
    private float tempLength;
    /// <summary>
    /// 当前ID
    /// </summary>
    private int currentId;
    /// <summary>
    /// 前一个Id
    /// </summary>
    private int oldId;

    void Start()
    {
        mUserModel = ModelMgr.Instance.GetModel<UserModel>();
        rect = transform.GetComponent<ScrollRect>();     
    }

    void Update()
    {
        if (isDrag)
        {
            return;
        }
        if (scrolledTime >= inertiaMaxTime && !isStop)
        {
            rect.StopMovement();
            Vector3 content_pos = content.localPosition;
            Vector3 target_pos = new Vector3(-640 - (currentId - 1) * 320, content_pos.y, content_pos.z);
            // Each frame Lerp closes 2*deltaTime of the remaining gap, so the snap slows as it
            // nears the target. It ends once the content is within 0.01, after which page tracking
            // resumes.
            content.localPosition = new Vector3(Mathf.Lerp(content_pos.x, target_pos.x, 2 * Time.deltaTime),
                content_pos.y, content_pos.z);
            if (Vector3.Distance(content_pos, target_pos) < 0.01f)
            {
                isStop = true;
            }
            return;
        }
        currentLength = content.localPosition.x;
        tempLength = Math.Abs(currentLength) - 640;
        // Example: x = -1000 gives 1000 - 640 = 360, and 360 / 320 = 1.125 rounds to 1, so the
        // page is 2. Its snap target is -640 - 320 = -960. Because oldId starts at 0, a first page
        // of 1 or more is posted at once.
        currentId = (int)(Mathf.Round(tempLength / 320)) + 1;
        if (oldId != currentId)
        {
            mUserModel.UpdateValue("CurrentPage", currentId);
            oldId = currentId;
        }

        oldLength = currentLength;
        scrolledTime += Time.unscaledDeltaTime;
    }

    /// <summary>
    /// 开始拖拽
    /// </summary>
    public void OnBeginDrag(PointerEventData eventData)
    {
        isDrag = true;
        isStop = false;
        scrolledTime = 0;
    }


    /// <summary>
    /// 结束拖拽，重置变量
    /// </summary>
    public void OnEndDrag(PointerEventData eventData)
    {
        isDrag = false;  
        scrolledTime = 0;
    }
}
