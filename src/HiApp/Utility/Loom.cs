/*
 * RunAsync starts a new background thread for each call and logs any exception through Unity.
 * QueueOnMainThread appends to a shared, locked static list, which the one Loom component empties
 * in its Update. Initialize creates a GameObject, so it has to run on the main thread first.
 * RunAsync calls it, but QueueOnMainThread does not, so queued actions wait until some Loom
 * exists.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;

namespace HiApp.Utility
{
    /// <summary>
    /// 线程工具：RunAsync 在工作线程执行，QueueOnMainThread 交回主线程（由 Loom 组件的 Update 执行）。
    /// </summary>
    public class Loom : MonoBehaviour
    {
        private static Loom current;
        private static readonly List<Action> actions = new List<Action>();

        /// <summary>
        /// 在主线程上创建 Loom 组件
        /// </summary>
        public static void Initialize()
        {
            if (current == null)
            {
                GameObject go = new GameObject("Loom");
                // The object survives scene loads, so queued work keeps running across scenes.
                DontDestroyOnLoad(go);
                current = go.AddComponent<Loom>();
            }
        }

        public static void RunAsync(Action action)
        {
            Initialize();
            Thread thread = new Thread(() =>
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            });
            // A background thread does not keep the process alive when the app quits.
            thread.IsBackground = true;
            thread.Start();
        }

        public static void QueueOnMainThread(Action action)
        {
            lock (actions)
            {
                actions.Add(action);
            }
        }

        private void Update()
        {
            Action[] pending;
            lock (actions)
            {
                // The list is copied and cleared under the lock and then run outside it. An action
                // can therefore queue more work without blocking, and that work runs on the next
                // frame.
                pending = actions.ToArray();
                actions.Clear();
            }
            foreach (Action action in pending)
            {
                action();
            }
        }
    }
}
