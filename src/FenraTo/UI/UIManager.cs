/*
 * Tracks at most one open instance per EnumUIType. Open takes the prefab path from UIPathDefines
 * unless a custom path is given. It instantiates the prefab under a layer child of a root Canvas,
 * which is built on first use and picked by the prefix of the enum name. It then adds or reuses
 * the mapped BaseUI script, hands it the parameters and stores it. Closing removes the entry and
 * destroys the GameObject. GetIsOpenUI drops entries whose objects Unity has already destroyed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace FenraTo.UI
{
    /// <summary>
    /// 界面管理：按类型加载界面预制，实例化到对应层级下，添加界面脚本并传入参数。
    /// </summary>
    public class UIManager : Singleton<UIManager>
    {
        /// <summary>
        /// 已打开的界面
        /// </summary>
        private Dictionary<EnumUIType, BaseUI> openUIs = new Dictionary<EnumUIType, BaseUI>();

        private Transform uiRoot;

        public override void Init()
        {
            // Only the coroutine runner is set up here. uiRoot is built on the first open.
            CoroutineController.Instance.Init();
        }

        public void OpenUI(EnumUIType uiType, params object[] uiParams)
        {
            Open(uiType, null, false, uiParams);
        }

        /// <summary>
        /// 重新打开：已打开的先关闭
        /// </summary>
        public void OpenUIAnew(EnumUIType uiType, params object[] uiParams)
        {
            Open(uiType, null, true, uiParams);
        }

        public void OpenUiCustomPath(EnumUIType uiType, string path, params object[] uiParams)
        {
            Open(uiType, path, false, uiParams);
        }

        public void OpenUIAnewCustomPath(EnumUIType uiType, string path, params object[] uiParams)
        {
            Open(uiType, path, true, uiParams);
        }

        private void Open(EnumUIType uiType, string path, bool anew, object[] uiParams)
        {
            // Without anew, opening a type that is already open does nothing and the new
            // parameters are dropped. With anew, the old instance is closed first.
            if (GetIsOpenUI(uiType))
            {
                if (!anew)
                {
                    return;
                }
                CloseUI(uiType);
            }

            if (string.IsNullOrEmpty(path))
            {
                path = UIPathDefines.Instance.GetPrefabPathByType(uiType);
            }
            GameObject prefab = Resources.Load<GameObject>(path);
            Type script = UIPathDefines.GetUIScriptByType(uiType);
            // A missing prefab or an unmapped script type stops the call before anything is
            // created, so openUIs stays unchanged.
            if (prefab == null || script == null)
            {
                Debug.LogError("打开UI失败！Ui类型：" + uiType + " path:" + path);
                return;
            }

            GameObject go = Object.Instantiate(prefab, GetLayer(uiType));
            go.name = prefab.name;
            // A script already on the prefab is reused, otherwise one is added. SceneArgs is set
            // right after, before Unity calls the component's Start.
            BaseUI ui = (go.GetComponent(script) ?? go.AddComponent(script)) as BaseUI;
            ui.SceneArgs = uiParams;
            openUIs[uiType] = ui;
        }

        public void CloseUI(EnumUIType uiType)
        {
            BaseUI ui;
            if (openUIs.TryGetValue(uiType, out ui))
            {
                // The entry is removed first. Destroy completes at the end of the frame, so the
                // UI's OnRelease runs later and finds its type already closed.
                openUIs.Remove(uiType);
                if (ui != null)
                {
                    Object.Destroy(ui.gameObject);
                }
            }
        }

        /// <summary>
        /// 关闭指定界面实例；已被重新打开替换的旧实例只销毁自身
        /// </summary>
        public void CloseUI(BaseUI ui)
        {
            BaseUI open;
            // The check is by reference. Only the instance stored for its type clears the entry,
            // so a newer instance of the same type stays open.
            if (openUIs.TryGetValue(ui.GetUIType(), out open) && open == ui)
            {
                CloseUI(ui.GetUIType());
            }
            else if (ui != null)
            {
                Object.Destroy(ui.gameObject);
            }
        }

        public void CloseUIAll()
        {
            // The keys are copied to a list because CloseUI removes from openUIs while the loop
            // runs.
            foreach (EnumUIType uiType in new List<EnumUIType>(openUIs.Keys))
            {
                CloseUI(uiType);
            }
        }

        public bool GetIsOpenUI(EnumUIType uiType)
        {
            BaseUI ui;
            // Unity's overloaded == makes a destroyed component equal to null. An entry whose
            // GameObject was destroyed outside CloseUI is dropped here and reported as closed.
            if (openUIs.TryGetValue(uiType, out ui) && ui == null)
            {
                openUIs.Remove(uiType);
                return false;
            }
            return ui != null;
        }

        public void ShowUI(EnumUIType uiType)
        {
            // GetIsOpenUI runs first, so the indexer below never meets a missing or destroyed
            // entry.
            if (GetIsOpenUI(uiType))
            {
                openUIs[uiType].gameObject.SetActive(true);
            }
        }

        public void HideUI(EnumUIType uiType)
        {
            if (GetIsOpenUI(uiType))
            {
                openUIs[uiType].gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// 按类型名前缀取得层级节点（scene、panel、Tips、Notice 依次在上）
        /// </summary>
        private Transform GetLayer(EnumUIType uiType)
        {
            // The root is built once, with one child per EnumLayerType in declaration order. Later
            // children draw over earlier ones in the Canvas. If the root has been destroyed, it is
            // rebuilt.
            if (uiRoot == null)
            {
                uiRoot = new GameObject("UIRoot", typeof(RectTransform)).transform;
                uiRoot.gameObject.AddComponent<Canvas>();
                foreach (EnumLayerType layer in Enum.GetValues(typeof(EnumLayerType)))
                {
                    new GameObject(layer.ToString(), typeof(RectTransform)).transform.SetParent(uiRoot, false);
                }
            }

            string name = uiType.ToString();
            // For example, a value named UiTips_X goes to Tips. Any name without one of the three
            // prefixes goes to panel.
            EnumLayerType layerType = name.StartsWith("UiScene_") ? EnumLayerType.scene
                : name.StartsWith("UiNotice_") ? EnumLayerType.Notice
                : name.StartsWith("UiTips_") ? EnumLayerType.Tips
                : EnumLayerType.panel;
            // Find matches the child names given from layer.ToString() when the root was built.
            return uiRoot.Find(layerType.ToString());
        }
    }
}
