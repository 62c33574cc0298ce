using UnityEngine;


using FenraTo;
using FenraTo.UI;

public class TestSceneAr : MonoBehaviour
{

	// Use this for initialization
    void Start()
    {
        // Opens the AR scene screen on start.
        UIManager.Instance.OpenUI(EnumUIType.UiScene_AR);
    }
}
