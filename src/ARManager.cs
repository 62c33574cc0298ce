/*
 * Reacts to string-keyed value updates on the shared UserModel and routes four keys to handlers
 * for tracking found, tracking lost, load and delete. A found target plays the scan sound, hides
 * the main scene UI and records its name as TargetId. A load request goes to a TargetManager on
 * the same object. Its callback keeps the created object, opens the AR scene UI and posts
 * "ShowModelInfo". A load is refused while a previous target is held, and a delete clears it so
 * the next load can proceed.
 */
using System;
using DG.Tweening;
using FenraTo.Audio;
using FenraTo.Data;
using FenraTo.UI;
using Brinofen.Network;
using Mx.Res;
using Brinofen.Util;
using UnityEngine;


public class ARManager : MonoBehaviour
{
    private UserModel mUserModel;



    private TargetManager targetManager;

    private GameObject target;

    private string nowtargetName;

    private void Start()
    {
        // Reuses a TargetManager already on this object or adds one, so OnLoadTarget has a loader
        // to call.
        targetManager = transform.GetComponent<TargetManager>();
        if (targetManager == null) { 
            targetManager = gameObject.AddComponent<TargetManager>();
        }

        // The subscription made here is removed in OnDestroy; both must use the same model
        // instance.
        mUserModel = ModelMgr.Instance.GetModel<UserModel>();
        mUserModel.valueUpdateEvent += OnValueUpdateEvenArgs;
    }

    private void OnDestroy()
    {
        mUserModel.valueUpdateEvent -= OnValueUpdateEvenArgs;
    }

    private void OnTrackingFound(string targetName)
    {
        DebugManager.Log(GetType() + "/OnTrackingFound/Name:" + targetName);
        //播放声音
        AudioManager.Instance.CreateForResources(EnumAudioType.Effect, "Audio/Scanning").Play();

        Singleton<UIManager>.Instance.HideUI(EnumUIType.UiScene_Main);


        // The RedPacket branch of LoadModeCallback reads this value back, so it must be set before
        // that load completes.
        mUserModel.TargetId = targetName;

    }

    private void OnTrackingLost(string targetName)
    {
        DebugManager.Log(GetType() + "/OnTrackingLost/Name:" + targetName);
    }

    /// <summary>
    /// 加载目标模型
    /// </summary>
    /// <param name="id"></param>
    private void OnLoadTarget(string id)
    {
        // A held target blocks new loads until OnDeleteTarget sets the field back to null.
        if(target != null)
        {
            return;
        }

        targetManager.LoadModeById(id, LoadModeCallback);
        DebugManager.Log(GetType() + "/OnLoadTarget/targetName:" + id);
    }


    private void LoadModeCallback(string resName, GameObject go)
    {
        nowtargetName = resName;
        target = go;
        DebugManager.Log(GetType() + "/LoadModeCallback/resName:" + resName);
        Debug.Log("resName:" + resName);

        // The RedPacket branch opens the AR UI from a custom vertical path and sends TargetId (the
        // recognized name), not resName. Other models get a PlayerStateManager if they lack one,
        // use horizontal orientation and send resName.
        if (resName.Equals("RedPacket"))
        {
            string uiPath = "Ui/Scene/UIScene_ARVertical";
            if (!Singleton<UIManager>.Instance.GetIsOpenUI(EnumUIType.UiScene_AR))
            {
                Singleton<UIManager>.Instance.OpenUiCustomPath(EnumUIType.UiScene_AR, uiPath, EnumScreenOrientType.Vertical);
            }
            mUserModel.UpdateValue("ShowModelInfo", mUserModel.TargetId);
        }
        else
        {


            if (go.GetComponent<PlayerStateManager>() == null)
            {
                go.AddComponent<PlayerStateManager>();
            }

            if (!Singleton<UIManager>.Instance.GetIsOpenUI(EnumUIType.UiScene_AR))
            {
                Singleton<UIManager>.Instance.OpenUI(EnumUIType.UiScene_AR, EnumScreenOrientType.Horizontal);
            }

            mUserModel.UpdateValue("ShowModelInfo", resName);
        }
    }
    private void OnDeleteTarget()
    {
        if (target == null)
            return;

        Destroy(target);
        // Destroy takes effect at the end of the frame, so the field is cleared here for a load
        // request that follows in the same frame.
        target = null;
        nowtargetName = null;
        // Clearing TargetId along with the object leaves no stale name for the next RedPacket load
        // to report.
        mUserModel.TargetId = null;

    }
    private void OnValueUpdateEvenArgs(object obj, ValueUpdateEvenArgs value)
    {
        // Keys other than these four are ignored. For the three keys carrying a name, newValue is
        // cast to string, and a value of another type throws InvalidCastException.
        switch (value.key)
        {
            case "OnTrackingFound":
                OnTrackingFound((string)value.newValue);
                break;
            case "OnTrackingLost":
                OnTrackingLost((string)value.newValue);
                break;
            case "OnDeleteTarget":
                OnDeleteTarget();
                break;
            case "OnLoadTarget":
                OnLoadTarget((string)value.newValue);
                break;
        }
    }

}
