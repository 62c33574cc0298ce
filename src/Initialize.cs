/*
 * Picks a startup path from the static isNative flag. The native path only logs the platform and
 * creates a DataInteraction object if none exists. The Unity path loads the ARManager prefab if it
 * is absent, sets AR scanning mode and raises "ZalraVikStart" with this object's name.
 */
using UnityEngine;
using FenraTo.Data;
using FenraTo.UI;

public class Initialize : MonoBehaviour
{
    private UserModel mUserModel;

    #region 下载原生数据(原生工程或Unity工程)
    /// <summary>
    /// Static and initialised to true, so Awake takes the native branch unless this value is
    /// changed in code.
    /// </summary>
    static bool isNative = true;
    void Awake()
    {
        if (isNative)
        {
            BuidAndroidAndIos();

        }
        else
        {
            BuidUnity();
        }
    }

    #region 原生工程
    /// <summary>
    /// Android或者IOS打包
    /// </summary>
    void BuidAndroidAndIos()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            DebugManager.Log("打包的Android原生工程！");
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            DebugManager.Log("打包的Ios原生工程！");
        }
        //创建和原生交互数据
        if (FindObjectOfType<DataInteraction>() == null)
        {
            new GameObject("DataInteraction").AddComponent<DataInteraction>();
        }
    }
    #endregion

    #region Unity工程
    /// <summary>
    /// Unity打包
    /// </summary>
    void BuidUnity()
    {
        Debug.Log("打包的是Unity工程！");
        //创建AR管理器
        if (GameObject.Find("ARManager") == null)
        {
            // Renamed so that the GameObject.Find check above matches on later runs, instead of
            // the "(Clone)" name Instantiate gives.
            GameObject ARManager = Instantiate(Resources.Load("Prefabs/ARManager")) as GameObject;
            ARManager.name = "ARManager";
        }

        //开启AR扫描
        mUserModel = ModelMgr.Instance.GetModel<UserModel>();
        mUserModel.ScanningModel = EnumScanningModel.AR;
        // The scanning mode has to be set before ZalraVikStart is raised.
        mUserModel.UpdateValue("ZalraVikStart", gameObject.transform.name);
    }
    #endregion
    #endregion
}
