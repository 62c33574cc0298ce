/*
 * Base for UI screens. Start hooks every child Button to OnClick, inactive ones included, and then
 * calls OnStart. Update passes the frame time to OnUpdate, and OnDestroy calls OnRelease.
 * Subclasses override only these virtual hooks and GetUIType.
 */
using UnityEngine;
using UnityEngine.UI;

namespace FenraTo.UI
{
    /// <summary>
    /// 界面基类：UIManager 打开界面时添加，参数在 Start 之前交给 SceneArgs；界面上的按钮点击都进入 OnClick。
    /// </summary>
    public abstract class BaseUI : MonoBehaviour
    {
        private object[] sceneArgs = new object[0];

        /// <summary>
        /// 打开界面时传入的参数
        /// </summary>
        public object[] SceneArgs
        {
            get { return sceneArgs; }
            // A null value becomes an empty array, so subclasses can read Length without a null
            // check.
            set { sceneArgs = value ?? new object[0]; }
        }

        public abstract EnumUIType GetUIType();

        private void Start()
        {
            foreach (Button button in GetComponentsInChildren<Button>(true))
            {
                GameObject listener = button.gameObject;
                // listener is copied on each pass, so each lambda sends its own button. The args
                // value is always null here.
                button.onClick.AddListener(() => OnClick(listener, null));
            }
            OnStart();
        }

        private void Update()
        {
            OnUpdate(Time.deltaTime);
        }

        private void OnDestroy()
        {
            OnRelease();
        }

        protected virtual void OnStart() { }

        protected virtual void OnUpdate(float deltaTime) { }

        protected virtual void OnRelease() { }

        protected virtual void OnClick(GameObject _listener, object _args, params object[] _params) { }

        /// <summary>
        /// 关闭本界面
        /// </summary>
        public void Close()
        {
            // The manager compares this instance with the one it has registered, so an instance
            // that has been replaced only destroys itself.
            UIManager.Instance.CloseUI(this);
        }
    }
}
