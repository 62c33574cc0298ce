/*
 * Lists the preview images of configured targets in a paged horizontal scroller and lets the user
 * pick one. Init finds the parts, hides the content and disables scrolling. The Create coroutine
 * then builds one item per target of type "1", loads its local JPG into a texture, and wires its
 * click to switch the tracked target. Once built, it attaches PageView, jumps to the current
 * target's page, shows the content and enables scrolling 0.3 s later. Page changes arrive as
 * "CurrentPage" events and update the "n/total" label. OnRelease unsubscribes and destroys the
 * textures it created.
 */
using FenraTo.Data;
using FenraTo.UI;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Brinofen.Common;

public class UiPanel_AnimalList : BaseUI
{
    private UserModel mUserModel;

    private Image mask;

    private List<Texture2D> texturesList = new List<Texture2D>();

    public GameObject nullGo;
    private GameObject prefab;
    private Transform parent;
    private int totalingPages;
    private Text textPage;

    private ScrollRect scrollRect;
    private RectTransform content;
    private Dictionary<string, int> dicId = new Dictionary<string, int>();

    public override EnumUIType GetUIType()
    {
        return EnumUIType.UiPanel_AnimalList;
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

    protected override void OnRelease()
    {
        base.OnRelease();
        mUserModel.valueUpdateEvent -= OnValueUpdateEvenArgs;
        if (texturesList != null && texturesList.Count > 0)
        {
            for (int i = 0; i < texturesList.Count; i++)
            {
                Destroy(texturesList[i]);
            }
            texturesList.Clear();
        }
    }

    protected override void OnUpdate(float deltaTime)
    {
        base.OnUpdate(deltaTime);

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Close();
        }
    }

    /// <summary>
    /// 初始化
    /// </summary>
    private void Init()
    {
        mUserModel = ModelMgr.Instance.GetModel<UserModel>();
        mUserModel.valueUpdateEvent += OnValueUpdateEvenArgs;

        mask = transform.Find("Mask").GetComponent<Image>();
        // Setting alpha to 0 instantly first makes the 0.6 fade start from transparent, whatever
        // the prefab's alpha.
        mask.DOFade(0, 0);
        mask.DOFade(0.6f, 0.3f);
        nullGo = transform.Find("Panel/ScorllRect/Items/NullItem").gameObject;
        prefab = transform.Find("Panel/ScorllRect/Items/Item").gameObject;
        parent = transform.Find("Panel/ScorllRect/Items/Viewport");
        textPage = transform.Find("Panel/ScorllRect/Items/Text").GetComponent<Text>();
        textPage.text = null;

        content = transform.Find("Panel/ScorllRect/Items/Viewport").GetComponent<RectTransform>();
        content.gameObject.SetActive(false);
        scrollRect = transform.Find("Panel/ScorllRect/Items").GetComponent<ScrollRect>();
        scrollRect.enabled = false;

        StartCoroutine(Create());
    }

    /// <summary>
    /// 按钮点击事件
    /// </summary>
    private void OnClickButton(GameObject click)
    {
        switch (click.name)
        {
            case "BtnClose":
                Close();
                break;
        }
    }

    /// <summary>
    /// 创建图片
    /// </summary>
    /// <returns></returns>
    private IEnumerator Create()
    {
        int index = 0;//记录存在的数量
        // A missing or empty config ends the coroutine at once. The content stays hidden,
        // scrolling stays off and the page label stays empty.
        List<TargetImageJson> list = MonoSingleton<TartgetConfig>.Instance.GetAllData();//读配置表数据
        if (list == null || list.Count < 1)
        {
            yield break;
        }

        Instantiate(nullGo, parent);//null占位
        for (int i = 0; i < list.Count; i++)
        {
            // Waits one frame per config entry, skipped entries included, so file loading is
            // spread across frames.
            yield return 0;
            TargetImageJson data = list[i];
            string path = mUserModel.LocalPreviewImagePath() + "/" + data.Id + ".jpg";
            if (data.Type.Equals("1"))
            {
                GameObject go = Instantiate(prefab, parent);//实例化克隆对象
                go.name = data.Id;
                go.SetActive(true);//激活克隆对象
                byte[] bytes = LoadImage.LoadByIO(path);
                // LoadImage replaces the 300x532 size with the JPG's own size. Each texture is
                // recorded so OnRelease can destroy it, because textures created at runtime are
                // not freed along with the UI.
                Texture2D texture2D = new Texture2D(300, 532);
                texturesList.Add(texture2D);
                texture2D.LoadImage(bytes);
                go.transform.Find("Mask/RawImage").GetComponent<RawImage>().texture = texture2D;//通过设置画布的texture设置显示图片
                ScorllRectUISelect rectUI = go.GetComponent<ScorllRectUISelect>();
                if (go.GetComponent<ScorllRectUISelect>() == null)
                {
                    rectUI = go.AddComponent<ScorllRectUISelect>();
                }
                Button button = go.GetComponent<Button>();
                if (button == null)
                {
                    button = go.AddComponent<Button>();
                }
                // data is declared inside the loop, so each listener captures its own entry.
                // Clicking the current target only closes the panel. Clicking another target first
                // posts "OnDeleteTarget", then "OnTrackingFound" with the new id.
                button.onClick.AddListener(() =>
                {
                    if (!data.Id.Equals(mUserModel.TargetId))
                    {
                        mUserModel.UpdateValue("OnDeleteTarget", transform.name);//删除之前显示的模型
                        mUserModel.UpdateValue("OnTrackingFound", data.Id);
                    }
                    Close();
                });
                // index counts only shown items, so it equals the page number minus one in
                // PageView even when config entries are skipped. For a duplicate Id, the first
                // index stays in dicId.
                rectUI.ID = index;
                if (!dicId.ContainsKey(data.Id))
                {
                    dicId.Add(data.Id, index);
                }
                index++;
            }
        }

        Instantiate(nullGo, parent);//null占位
        // With no entries of type "1", this is 0 and UpdatePage shows "0/0".
        totalingPages = index;
        UpdatePage(1);
        CreatePageView();
        content.gameObject.SetActive(true);//创建完成后才显示出来
        yield return new WaitForSeconds(0.3f);
        scrollRect.enabled = true;
    }

    /// <summary>
    /// 管理分页
    /// </summary>
    private void CreatePageView()
    {
        PageView pageView = scrollRect.transform.GetComponent<PageView>();
        if (pageView == null)
        {
            // An existing PageView on the scroll object is reused. Its content is the same
            // Viewport that the items are parented to.
            pageView = scrollRect.gameObject.AddComponent<PageView>();
        }
        pageView.content = content;
        SetInitPos(content);
    }

    /// <summary>
    /// 设置初始位置
    /// </summary>
    /// <param name="content"></param>
    private void SetInitPos(RectTransform content)
    {
        int id = -1;
        if (!dicId.TryGetValue(mUserModel.TargetId, out id))
        {
            id = -1;
        }
        // A TargetId with no item only logs a warning and leaves the content where it is.
        if (id == -1)
        {
            DebugManager.LogWarning("UiPanel_AnimalList/SetInitPos()/设置初始化出错！");
            return;
        }
        // Uses PageView's slot formula with page = id + 1. For id 2 this gives -640 - 640 = -1280,
        // which PageView reads back as (1280 - 640) / 320 + 1 = page 3, highlighting the item
        // whose ID is 2.
        Vector3 pos = new Vector3(-640 - (id * 320), content.localPosition.y, content.localPosition.z);
        content.localPosition = pos;
    }

    private void UpdatePage(int currentpage)
    {
        if (currentpage < 1)
        {
            currentpage = 1;
        }

        // The upper clamp runs last, so a total of 0 turns any page into 0.
        if (currentpage > totalingPages)
        {
            currentpage = totalingPages;
        }

        textPage.text = $"{currentpage}/{totalingPages}";
    }

    /// <summary>
    /// 属性值改变完更新
    /// </summary>
    /// <param name="value">值的改变</param>
    private void OnValueUpdateEvenArgs(object obj, ValueUpdateEvenArgs value)
    {
        switch (value.key)
        {
            case "CurrentPage":
               var currentPage= (int)value.newValue;
                UpdatePage(currentPage);
                break;
        }
    }
}
