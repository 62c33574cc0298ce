/*
 * Builds and serves a lookup from each UI enum value to its prefab resource path. Awake fills the
 * table from the enum names: the name's prefix picks the folder, and the name itself becomes the
 * file name. GetUIScriptByType separately resolves a script Type from the same name.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace FenraTo.UI
{
    public class UIPathDefines : MonoBehaviour
    {
        private static UIPathDefines instance = null;
        public static UIPathDefines Instance
        {
            get
            {
                // AddComponent runs Awake at once, so the path table is already filled when the
                // new instance is returned. The created object is not marked to survive scene
                // loads.
                if (instance == null)
                {
                    GameObject obj = new GameObject("_UIPathDefines");
                    instance = obj.AddComponent<UIPathDefines>();
                }
                return instance;
            }
        }

        /// <summary>
        /// UI预制路径
        /// </summary>
        private Dictionary<EnumUIType, string> uiPathDic = new Dictionary<EnumUIType, string>();

        public const string Ui_Panel = "Ui/Panel/";

        public const string Ui_Scene = "Ui/Scene/";

        public const string Ui_Notice = "Ui/Notice/";

        public const string Ui_Tips = "Ui/Tips/";

        void Awake()
        {
            instance = this;
            SetPrefabPath();
        }

        /// <summary>
        /// 设置预制路径到Dic，读取枚举与之匹配，遍历自动添加自所在文件夹的路径
        /// </summary>
        public void SetPrefabPath()
        {
            // Each enum name is tested against all four prefixes. A value matching none gets no
            // entry, and GetPrefabPathByType then returns null for it. For example, UiPanel_Login
            // maps to Ui/Panel/UiPanel_Login.
            var uiTypes = Enum.GetValues(typeof(EnumUIType));
            foreach (EnumUIType uiType in uiTypes)
            {
                //将UI显示类型分类统一处理
                if (uiType.ToString().StartsWith("UiScene_"))
                {
                    SetPrefabPath(EnumLayerType.scene, uiType);
                }
                if (uiType.ToString().StartsWith("UiPanel_"))
                {
                    SetPrefabPath(EnumLayerType.panel, uiType);
                }
                if (uiType.ToString().StartsWith("UiNotice_"))
                {
                    SetPrefabPath(EnumLayerType.Notice, uiType);
                }
                if (uiType.ToString().StartsWith("UiTips_"))
                {
                    SetPrefabPath(EnumLayerType.Tips, uiType);
                }
            }
        }

        /// <summary>
        /// 遍历参数自动添加路径
        /// </summary>
        /// <param name="enumLayerType"></param>
        /// <param name="_uiType"></param>
        public void SetPrefabPath(EnumLayerType enumLayerType, EnumUIType _uiType)
        {
            // Layer types other than these four add nothing to the table.
            switch (enumLayerType)
            {
                case EnumLayerType.Notice: SetPrefabPath(_uiType, Ui_Notice + _uiType.ToString()); break;
                case EnumLayerType.panel: SetPrefabPath(_uiType, Ui_Panel + _uiType.ToString()); break;
                case EnumLayerType.scene: SetPrefabPath(_uiType, Ui_Scene + _uiType.ToString()); break;
                case EnumLayerType.Tips: SetPrefabPath(_uiType, Ui_Tips + _uiType.ToString()); break;
            }
        }

        public void SetPrefabPath(EnumUIType _uiType, string uiPsth)
        {
            // Registering the same type again replaces its earlier path instead of throwing, so
            // callers can override the defaults built in Awake.
            if (uiPathDic.ContainsKey(_uiType))
            {
                uiPathDic[_uiType] = uiPsth;
            }
            else
            {
                uiPathDic.Add(_uiType, uiPsth);
            }
        }

        public string GetPrefabPathByType(EnumUIType _uiType)
        {
            if (uiPathDic.ContainsKey(_uiType))
            {
                return uiPathDic[_uiType];
            }
            // Unknown types are only logged, so callers must handle the null result.
            Debug.Log("Not Find EnumUIType! type: " + _uiType.ToString());
            return null;
        }

        public static Type GetUIScriptByType(EnumUIType _uiType)
        {
            // An unqualified name is searched only in the calling assembly and the core library.
            // The script class must therefore carry a full name exactly equal to the enum name,
            // which means no namespace.
            Type ty = Type.GetType(_uiType.ToString());

            if (ty == null)
            {
                Debug.LogError("添加UI脚本失败！Ui类型：" + _uiType.ToString());
            }
            return ty;
        }
    }
}
