/*
 * Returns the GameObject's existing component of type T, attaching a new one only when
 * GetComponent finds none, so callers always receive a component.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace FenraTo.UI
{
    public static class MethodExtension
    {
        public static T GetOrAddComponent<T>(this GameObject go) where T : Component
        {
            T t = go.GetComponent<T>();
            if (null == t)
            {
                t = go.AddComponent<T>();
            }
            return t;
        }
    }
}
