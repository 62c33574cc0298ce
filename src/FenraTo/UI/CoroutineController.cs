/*
 * Makes sure an object named EventSystem exists: on Awake, if none is found, one is instantiated
 * from the Resources prefab of that name and parented under this controller.
 */
using UnityEngine;

namespace FenraTo.UI
{
    public class CoroutineController : DDOLSingleton<CoroutineController>
    {
        public void Init()
        {
            MonoBehaviour.print("Init CoroutineController");
        }

        void Awake()
        {
            GameObject eventsystem = GameObject.Find("EventSystem");
            if (eventsystem == null)
            {
                GameObject eventsystemRoot = GameObject.Instantiate(Resources.Load<GameObject>("EventSystem"), this.transform);
                eventsystemRoot.name = "EventSystem";
            }
        }
    }
}
