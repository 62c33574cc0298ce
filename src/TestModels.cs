/*
 * Pressing 1 sends an OnTrackingFound update carrying the inspector ID, which defaults to "10001",
 * to the user model.
 */
using FenraTo;
using FenraTo.Data;
using UnityEngine;

public class TestModels : MonoBehaviour
{
    UserModel mUserModel;

    public string ID = "10001";

    private void Awake()
    {
        mUserModel = ModelMgr.Instance.GetModel<UserModel>();
    }

    // Update is called once per frame
    void Update ()
    {
        if (Input.GetKeyDown(KeyCode.Alpha1))
        {
            mUserModel.UpdateValue("OnTrackingFound", ID);
        }
    }
}
