/*
 * Provides two lazily created singleton bases. DDOLSingleton attaches each subclass as a component
 * on one shared GameObject that survives scene loads. Singleton builds a plain object with new T()
 * and runs its Init hook.
 */
using System;
using UnityEngine;

namespace FenraTo.UI
{
    /// <summary>
    /// DDOL 单件
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public abstract class DDOLSingleton<T> : MonoBehaviour where T : DDOLSingleton<T>
    {
        protected static T _Instance;

        public static T Instance
        {
            get
            {
                if (null == _Instance)
                {
                    // Every DDOLSingleton subclass reuses the same GameObject named
                    // DDOLGameObject, so several singletons end up as sibling components on it; it
                    // is found by name or created once.
                    GameObject obj = GameObject.Find("DDOLGameObject");
                    if (obj == null)
                    {
                        obj = new GameObject("DDOLGameObject");
                        DontDestroyOnLoad(obj);
                    }
                    _Instance = obj.AddComponent<T>();
                }
                return _Instance;
            }
        }

        /// <summary>
        /// Clearing the static reference at quit means a later Instance read builds a fresh
        /// component rather than returning the one being torn down.
        /// </summary>
        private void OnApplicationQuit()
        {
            _Instance = null;
        }

        protected DDOLSingleton() { }
    }

    public abstract class Singleton<T> where T : class, new()
    {
        protected static T _Instance;

        public static T Instance
        {
            get
            {
                if (null == _Instance)
                {
                    _Instance = new T();
                }
                return _Instance;
            }
        }

        protected Singleton()
        {
            // Constructing a second instance after Instance is set throws. Init runs inside this
            // base constructor, before any subclass constructor body has run.
            if (_Instance != null)
            {
                throw new SingletonException("This " + typeof(T).ToString() + " Singleton Instance is not null !!!");
            }
            Init();
        }

        public virtual void Init()
        {
        }
    }

    public class SingletonException : System.Exception
    {
        public SingletonException(string msg) : base(msg) { }
    }
}
