/*
 * Provides one lazily resolved instance of component type T, which must derive from this class.
 * The first read of Instance reuses a T already in the scene, creates a GameObject named "_" plus
 * T's name only when none exists, and then calls Init.
 */
using UnityEngine;

namespace Brinofen.Common
{
    /// <summary>
    /// 单例模式MonoBehaviour基类
    /// </summary>
    public class MonoSingleton<T> : MonoBehaviour where T : MonoSingleton<T>
    {

        private static T instance;
        public static T Instance
        {
            get
            {
                if (MonoSingleton<T>.instance == null)
                {
                    MonoSingleton<T>.instance = FindObjectOfType<T>();
                    if(MonoSingleton<T>.instance == null)
                    {
                        MonoSingleton<T>.instance = new GameObject("_" + typeof(T).Name).AddComponent<T>(); ;
                    }
                    // Init runs only on the read that resolves the instance, for found and created
                    // objects alike. While the cached object stays alive, later reads return it
                    // without calling Init again.
                    MonoSingleton<T>.instance.Init();
                }
                return MonoSingleton<T>.instance;
            }
        }

        /// <summary>
        /// 初始化工作，由子类在创建后调用
        /// </summary>
        public virtual void Init() { }

    }
}
