/*
 * Editor-only test driver. On start it creates the ARManager prefab if none exists and opens the
 * camera-permission notice when webcam access is not granted. Number keys then send tracking-found
 * events with fixed target ids, A sends a delete event, and C wipes PlayerPrefs.
 */
using Studio;
using UnityEngine;
using UnityEngine.UI;

using FenraTo;
using FenraTo.Data;
using FenraTo.UI;


public class Test : MonoBehaviour
{
    private UserModel mUserModel;
    // Use this for initialization
    void Start()
    {
        // Outside the editor, Start returns before mUserModel is set, and Update returns early
        // too, so the model is never touched there.
        if (!Application.isEditor)
            return;
        if (GameObject.Find("ARManager") == null )
        {
            //生成实例对象
            GameObject arManager = Instantiate(Resources.Load("Prefabs/ARManager")) as GameObject;
            // Renamed so the GameObject.Find check above matches it on later loads instead of the
            // default "(Clone)" name.
            arManager.name = "ARManager";
        }

       
        if (!GetDeviceInformation.GetUserAuthorization(UnityEngine.UserAuthorization.WebCam))
        {
            //没有授权
            UIManager.Instance.OpenUI(EnumUIType.UiNotice_CameraJurisdictionVertical);
        }
        mUserModel  = ModelMgr.Instance.GetModel<UserModel>();

    
    }
	// Update is called once per frame
	void Update ()
    {
        if (!Application.isEditor)
            return;

        if (Input.GetKeyDown(KeyCode.Alpha1))
        {
            
            mUserModel.UpdateValue("OnTrackingFound", "B0095");
        }

        if (Input.GetKeyDown(KeyCode.Alpha2))
        {
            mUserModel.UpdateValue("OnTrackingFound", "10002");
        }

        if (Input.GetKeyDown(KeyCode.Alpha3))
        {
            mUserModel.UpdateValue("OnTrackingFound", "10007");
        }

       
        if (Input.GetKeyDown(KeyCode.A))
        {
            mUserModel.UpdateValue("OnDeleteTarget", this.transform.name);
        }

        if (Input.GetKeyDown(KeyCode.C) )
        {
            PlayerPrefs.DeleteAll();
            Debug.Log("删除了所有钥匙");
        }
    
    }
}
