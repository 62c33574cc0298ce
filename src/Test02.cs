/*
 * Test driver that logs the persistent data path, sets the user model's target id from the
 * inspector field, and reopens the animal list panel on A.
 */
using FenraTo.Data;
using FenraTo.UI;

using UnityEngine;

public class Test02 : MonoBehaviour
{

    UserModel mUserModel;

    public string ID = "10001";

    private void Awake()
    {
        DebugManager.Log(Application.persistentDataPath, false);

        mUserModel = ModelMgr.Instance.GetModel<UserModel>();

        mUserModel.TargetId = ID;

        Debug.LogFormat("当前识别的动物ID:{0}", mUserModel.TargetId);

    }

    // Update is called once per frame
    void Update ()
    {
        if(Input.GetKeyDown(KeyCode.A))
        {
            UIManager.Instance.OpenUIAnew(EnumUIType.UiPanel_AnimalList);

        }
    }
}
