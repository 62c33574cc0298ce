/*
 * 功能：场景加载管理类
 * 时间：2019-01-09
 */

using UnityEngine;
using System.Collections;

namespace FenraTo.UI
{
    public class SceneManager : MonoBehaviour
    {

        #region"静态单例"
        /// <summary>
        /// Creates a new GameObject holding the component on first access; Awake also stores the
        /// component, so one already in a scene becomes the instance when it wakes.
        /// </summary>
        public static SceneManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new GameObject("_SceneManager").AddComponent<SceneManager>();
                }
                return instance;
            }
        }

        private static SceneManager instance = null;
        #endregion

        UnityEngine.AsyncOperation async;
        float progress = 0;
        LoadprogressEvent loadprogressEvent;

        private void Awake()
        {
            instance = this;
        }

        private void Update()
        {
            if (async == null)
            {
                return;
            }

            // With activation held back, Unity stops a loading scene's progress at 0.9, so
            // reaching 0.9 counts as loaded: the callback gets 1 and activation is switched on.
            if (async.progress < 0.9f)
            {
                progress = async.progress;
                if (loadprogressEvent != null)
                    loadprogressEvent(progress);
            }
            else
            {
                progress = 1;
                if (loadprogressEvent != null)
                    loadprogressEvent(progress);
            }

            if (progress >= 1)
            {
                print("LoadSceneSucceed");
                async.allowSceneActivation = true;
            }
        }

        public void LoadScene(string sceneName)
        {
            UnityEngine.SceneManagement.SceneManager.LoadScene(sceneName);
        }
        /// <summary>
        /// A second call replaces both the stored callback and the tracked operation.
        /// </summary>
        public void LoadSceneAsync(string sceneName,LoadprogressEvent loadprogressEvent)
        {
            this.loadprogressEvent = loadprogressEvent;
            StartCoroutine(StartLoadScene(sceneName));    //加载场景  
        }
        IEnumerator StartLoadScene(string sceneName)
        {
            async = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(sceneName);
            // Activation is held back so the scene does not switch until Update sees progress
            // reach 0.9.
            async.allowSceneActivation = false;
            yield return async;  //异步加载场景  
        }
    }
}
