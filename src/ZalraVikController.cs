/*
 * Shows the camera feed as the background and feeds its frames to the ZalraVik recognizer. Init
 * and dispose requests wait in a queue, and Update runs at most one of them per frame, and only
 * when no background job is running. Init builds the recognizer off the main thread from the
 * target images that exist on disk. A recognition posts events on the shared UserModel, and events
 * from that model switch recognition on or off, switch cameras or restart it.
 */
using LitJson;
using Mx.Data;
using FenraTo.Audio;
using FenraTo.Data;
using FenraTo.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Feeds camera frames to the ZalraVik recognizer and runs init and dispose one at a time on the main
/// thread.
/// </summary>
public class ZalraVikController : MonoBehaviour {

    public WebcamVideoManager webcamVideoManager { get; set; }

    private UserModel mUserModel;

    private SlamPtrHandler slamPtrHandler;
    private string[] keyfiles;

    /// <summary>
    /// Requested camera resolution, used for both the first camera and any switched camera.
    /// </summary>
    private int width = 640;
    private int height = 480;

    /// <summary>
    /// Gates all of Update. It is set in Start in AR scanning mode and toggled by the ZalraVikStart
    /// and ZalraVikPause events.
    /// </summary>
    private bool isStartZalravik = false;

    Queue<Action> actions = new Queue<Action>();
    private Color32[] pixels;

    /// <summary>
    /// Volatile because the background init job clears it while the main thread reads it.
    /// </summary>
    private volatile bool isRunning = false;

    private void Awake()
    {


        mUserModel = ModelMgr.Instance.GetModel<UserModel>();
        mUserModel.valueUpdateEvent += OnValueUpdateEvenArgs;
    }

    void Start () { 
        ShowCameraBackGround();
        

        if (mUserModel.ScanningModel == EnumScanningModel.AR)
        {
            isStartZalravik = true;
        }
    }
	
	void Update () {
        if (!isStartZalravik)
        {
            return;
        }

        if (webcamVideoManager != null){
			// A queued action waits while a background job runs. For example, a dispose queued
			// right after an init starts only after the init job has finished.
			if(actions.Count>0 && isRunning == false){
				Action action = actions.Dequeue();
				action();
			}
			pixels = webcamVideoManager.texture.GetPixels32();
			// Textures with 10000 pixels or fewer are skipped. A 640 by 480 frame has 307200
			// pixels and is passed on.
			if (pixels.Length > 10000 && slamPtrHandler != null) { 
            	slamPtrHandler.m_UpdateSlamPorcess (pixels);
			}
        }
    }

    void OnDestroy () {
        // Updates stop first, then the event subscription and camera are released, and the loop
        // waits out any running init before the recognizer is disposed directly, since no further
        // Update will drain the queue.
        isStartZalravik = false;

        mUserModel.valueUpdateEvent -= OnValueUpdateEvenArgs;

        if (webcamVideoManager!=null){
			webcamVideoManager.Dispose();
		}
        
        while (isRunning) {
			//等待 
		}
		ZalraVikDisposeInside();
    }

	/// <summary>
	/// 相机画面显示.
	/// </summary>
	public void ShowCameraBackGround(){
		webcamVideoManager = new WebcamVideoManager(Camera.main,0,width,height);
        webcamVideoManager.ShowBackGround(true);
    }


    /// <summary>
    /// 切换摄像头
    /// </summary>
    /// <param name="CameraId">0 正面摄像头， 1 后置摄像头</param>
    public void SwitchCamera(int CameraId)
    {
        if (Application.isEditor)
        {
            DebugManager.LogWarning("HiAR只支持移动平台!");
            return;
        }

        if (webcamVideoManager != null)
        {
            webcamVideoManager.Dispose();
        }
        webcamVideoManager = null;

        webcamVideoManager = new WebcamVideoManager(Camera.main, CameraId, width, height);
        webcamVideoManager.ShowBackGround(true);
    }

    /// <summary>
    /// 启动识别算法
    /// </summary>
    /// <param name="onCompleted"></param>
    public void ZalraVikInit(Action onCompleted = null)
    {
        if (Application.isEditor)
        {
            DebugManager.LogWarning("HiARSDK只支持移动设备!");
            return;
        }
         DataManager dm = new DataManager();
        dm.CheckData();

        // The recognizer reports matches as indexes into this array, so it must stay unchanged
        // until the next init rebuilds it.
        keyfiles = TargerImagesDataManager.GetImageFiles(mUserModel.LocalTargetImagesListPath(), mUserModel.LocalTargetPath());
        DebugManager.Log(GetType() + "/ZalraVikInit/ 开始启动识别算法！识别图数量：" + keyfiles.Length);
        actions.Enqueue(delegate() {
            ZalraVikInitInside(onCompleted);
        });
    }

    private void ZalraVikInitInside(Action onCompleted = null) {
		// 加载算法
		isRunning = true;
			
        // The handler is built and subscribed on a background thread. onCompleted is queued back
        // to the main thread, and isRunning is cleared last so the queue resumes only after setup.
        HiApp.Utility.Loom.RunAsync(() => { 
            slamPtrHandler = new SlamPtrHandler(Zalravik.Slam.ZALRAVIK_SLAM_INIT_TYPE.MULTIIMAGES, Zalravik.Slam.ZALRAVIK_SLAM_WORK_MODE.PERFORMANCE, keyfiles);
            slamPtrHandler.RecognizedEvent += Reco2DAction;
            DebugManager.LogWarning("ZalraVikController ZalraVikInitInside");
            if (null != onCompleted) {
                HiApp.Utility.Loom.QueueOnMainThread(() => {
                    onCompleted(); 
                });	
            }
			isRunning = false;
        });
            
    }

    public void ZalraVikDispose(){
        actions.Enqueue(ZalraVikDisposeInside);
    }


    private void ZalraVikDisposeInside(){
        // On the queued path isRunning is already false, because Update checks it before running
        // an action.
        while (isRunning) {
			//等待 
		}
		isRunning = true;
		DebugManager.LogWarning("ZalraVikController ZalraVikDisposeInside");
		//反初始化
		if (slamPtrHandler != null) { 
			slamPtrHandler.Dispose();
            slamPtrHandler = null;
        }

        isRunning = false;
    }

    private void Reco2DAction(bool isRec, int index ,Matrix4x4 matrix)
    {
        // Calls without a recognition do nothing.
        if (isRec)
		{
		    DebugManager.Log("识别成功! imageName:" + keyfiles[index]);
            //播放声音
            AudioManager.Instance.CreateForResources(EnumAudioType.Effect, "Audio/Scanning").Play();


            //识别成功
            string imageName = keyfiles[index];
            string[] temp = imageName.Split('/');
            // The target name is the file name without ".jpg", so "/t/a1.jpg" gives "a1", which
            // ARManager receives as the tracking target.
            string targerName = temp[temp.Length - 1].Replace(".jpg","");


            if (GetDeviceInformation.CheckNetWokerAndTips())
            {
                // Recognition is paused only when the network check passes, and only then is the
                // target reported.
                mUserModel.UpdateValue("ZalraVikPause", transform.name);

                mUserModel.UpdateValue("OnTrackingFound", targerName);
            }
            // The restart is posted in both cases. After a pause, the queued dispose and init run
            // only once ZalraVikStart turns Update back on.
            mUserModel.UpdateValue("ZalraVikRestart", transform.name);

        }
    }

    private void OnValueUpdateEvenArgs(object obj, ValueUpdateEvenArgs value)
    {
        switch (value.key)
        {
			case "ZalraVikInit":
					ZalraVikInit();
                break;
            case "ZalraVikStop":
                ZalraVikDispose();
                break;
            case "ZalraVikStart":
                isStartZalravik = true;
                break;
            case "ZalraVikPause":
                isStartZalravik = false;
                break;
            case "OnSwitchCamera":
                // true selects camera 0 and false selects camera 1.
                SwitchCamera((bool)value.newValue ? 0 : 1);
                break;
            case "ZalraVikRestart":
                // Dispose is queued before init, so the old recognizer is released before the new
                // one is built, on separate frames.
                ZalraVikDispose();
                ZalraVikInit();
                DebugManager.Log("重新启动HiAR算法!");
                break;
        }
    }


}
