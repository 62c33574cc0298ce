/*
 * Drives a native SLAM tracker from Unity: it opens a webcam, creates a native tracker handle from
 * recognition images or a saved area description, and each frame sends the camera pixels to the
 * native frame call and passes the returned pose to every ZalraVikCamera in the scene. Awake reads
 * the recognition image size, and Start, when autoStart is set, calls InitSlam and then
 * StartTracking. InitSlam builds the webcam texture, the native handle, the projection, the
 * background quad and the background cameras. Update copies webcam pixels into the background
 * texture and, while tracking, runs m_UpdateSlamPorcess, which raises RecognizedEvent when
 * recognition is gained or lost. ReleaseSlam, also run from OnDestroy, tears all of this down; a
 * non-zero m_slamAdress marks a live tracker, and m_isRunning locks the init properties.
 */
namespace Zalravik.Slam
{
	using System;
	using System.Collections.Generic;
	using System.Runtime.InteropServices;
	using UnityEngine;
    using UnityEngine.UI;
    using Zalravik;


    /// <summary>
    /// RequireComponent keeps a ZalraVikDataFile on the same object, because Awake and
    /// m_ResetImagesPixels fetch it with GetComponent and use the result without a null check.
    /// </summary>
    [RequireComponent(typeof(ZalraVikDataFile))]
    public class ZalraVikSlamEngine : MonoBehaviour
    {
        /// <summary>
        /// Names given to the child camera objects that ResetZalravikCameraInEditor creates: one
        /// name for SINGLE mode and a left/right pair each for DOUBLE and CALIBRATION.
        /// </summary>
        public const string CAMERA_NAME_SINGLE = "SingleCamera";
        public const string CAMERA_NAME_DOUBLE_L = "DoubleCamera_Left";
        public const string CAMERA_NAME_DOUBLE_R = "DoubleCamera_Right";
        public const string CAMERA_NAME_CALIB_L = "CalibCamera_Left";
        public const string CAMERA_NAME_CALIB_R = "CalibCamera_Right";

        /// <summary>
        /// Prefix for the version log written in Start; the other log lines in this class write the
        /// same text inline.
        /// </summary>
        private const string _logTag = "[ZalraVikEngine]: ";

        /// <summary>
        /// GetAreaDesc calls this first, with count passed by ref, to learn how many points to
        /// allocate before it calls _sub_hsgpcps_. The int result is only logged.
        /// </summary>
        [DllImport("libHiARSLAM", CallingConvention = CallingConvention.Cdecl)]
        public static extern int _sub_hsgpcpc_(IntPtr slam,ref int count);

        /// <summary>
        /// Fills an array the caller has already allocated, with count elements.
        /// tagZalravikSlamPoint3D must keep the memory layout the native side writes.
        /// </summary>
        [DllImport("libHiARSLAM", CallingConvention = CallingConvention.Cdecl)]
        public static extern int _sub_hsgpcps_(IntPtr slam, tagZalravikSlamPoint3D[] point, int count);

        /// <summary>
        /// Sequential layout keeps x, y and z in declaration order, so each element is marshalled
        /// as three consecutive floats.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct tagZalravikSlamPoint3D
        {
                public float x;
                public float y;
                public float z;
           
                public override string ToString()
                {
                    // Five decimals per axis, so a point (1, 2.5, -0.125) prints as
                    // (1.00000,2.50000,-0.12500).
                    return string.Format("({0},{1},{2})", x.ToString("F5"),y.ToString("F5"), z.ToString("F5"));
                }
        };
        /// <summary>
        /// Index into WebCamTexture.devices used in InitSlam. It must be inside that list, or
        /// InitSlam throws when it indexes the device array.
        /// </summary>
        [SerializeField]
        private int m_deviceIndex = 0;
        /// <summary>
        /// Raised from m_UpdateSlamPorcess with true when tracking first succeeds and with false
        /// when it is lost after a success. The string is the recognised file, or m_dataPath[0]
        /// outside the MULTIIMAGES success case.
        /// </summary>
        public event Action<bool, string> RecognizedEvent;     // recognize event:if recognized true,else false;
		/// <summary>
		/// Decides which data paths m_SelectDataPath returns and which native create call
		/// m_InitSlam makes. Only SINGLE on Android also starts the Java sensor listener.
		/// </summary>
		[SerializeField]
		private ZALRAVIK_SLAM_INIT_TYPE m_slamInitType = ZALRAVIK_SLAM_INIT_TYPE.RECOG_2D;
        /// <summary>
        /// Passed as an int to the native create call. It can be changed only while the engine is
        /// not running.
        /// </summary>
        [SerializeField]
		private ZALRAVIK_SLAM_WORK_MODE m_slamWorkMode = ZALRAVIK_SLAM_WORK_MODE.BALANCE;
        /// <summary>
        /// Passed to every ZalraVikCamera.ApplyTracking call each frame, together with
        /// m_targetImagePixels.
        /// </summary>
        [SerializeField]
        private float m_targetModelSize = 1.0f;
        /// <summary>
        /// Selects the intrinsics, the projection scaling, the split of the background cameras, the
        /// UV narrowing in m_NewCameraMesh and the child cameras created by
        /// ResetZalravikCameraInEditor.
        /// </summary>
        [SerializeField]
        private ZALRAVIK_SLAM_CAMERA_MODE m_cameraMode= ZALRAVIK_SLAM_CAMERA_MODE.SINGLE;

        /// <summary>
        /// Read only in Start. Setting it later has no effect.
        /// </summary>
        [SerializeField]
        private bool m_autoStart = false;
        /// <summary>
        /// Applied by EnableBackgroundOrNot, which InitSlam calls at its end. The property below
        /// only stores the flag.
        /// </summary>
        [SerializeField]
        private bool m_showBackGround = false;
        /// <summary>
        /// Near and far clip distances. They go into the GL projection built once in m_InitSlam and
        /// into the clip planes of the child cameras that ResetZalravikCameraInEditor creates. A
        /// change after InitSlam does not rebuild the projection.
        /// </summary>
        [SerializeField]
        private float m_nearPlan = 0.1f;
        [SerializeField]
        private float m_farPlan = 1000.0f;

        public int deviceIndex {
            get { return m_deviceIndex; }
            // The same guard appears on the five init properties: once m_isRunning is true (after
            // a successful m_InitSlam, until ReleaseSlam), the write is dropped and only a warning
            // is logged.
            set {
                if (m_isRunning)
                {
                    Debug.LogWarning("Don't set init property after init zalravik slam !!!");
                    return;
                }
                m_deviceIndex = value;
            }
        }

        /// <summary>
        /// Same rule as deviceIndex. InitSlam(type, mode) overwrites this field directly whenever
        /// it creates a tracker.
        /// </summary>
        public ZALRAVIK_SLAM_INIT_TYPE initMode
        {
            get { return m_slamInitType; }
            set
            {
                if (m_isRunning)
                {
                    Debug.LogWarning("Don't set init property after init zalravik slam !!!");
                    return;
                }
                m_slamInitType = value;
            }
        }
		/// <summary>
		/// Same running guard as the other init properties. InitSlam(type, mode) also writes this
		/// field.
		/// </summary>
		public ZALRAVIK_SLAM_WORK_MODE workMode
        {
			get { return m_slamWorkMode; }
            set
            {
                if (m_isRunning)
                {
                    Debug.LogWarning("Don't set init property after init zalravik slam !!!");
                    return;
                }
				m_slamWorkMode = value;
            }
        }

        /// <summary>
        /// 目标模型的设定尺寸，基于真实世界坐标系，单位：米，默认值1.0m
        /// </summary>
        public float targetModelSize
        {
            // Locked like the other init properties, even though the value is read again on every
            // tracked frame.
            get { return m_targetModelSize; }
            set
            {
                if (m_isRunning)
                {
                    Debug.LogWarning("Don't set init property after init zalravik slam !!!");
                    return;
                }
                m_targetModelSize = value;
            }
        }

        /// <summary>
        /// Unlike the other init setters, an accepted change also rebuilds the child camera objects
        /// right away.
        /// </summary>
        public ZALRAVIK_SLAM_CAMERA_MODE cameraMode
        {
            get { return m_cameraMode; }
            set
            {
                if (m_isRunning)
                {
                    Debug.LogWarning("Don't set init property after init zalravik slam !!!");
                    return;
                }
                m_cameraMode = value;
                // Destroys every child of this object and creates the cameras the new mode needs.
                ResetZalravikCameraInEditor();
            }
        }

        /// <summary>
        /// No running guard, because the value is read only once in Start.
        /// </summary>
        public bool autoStart
        {
            get { return m_autoStart; }
            set { m_autoStart = value; }
        }

        /// <summary>
        /// Only stores the flag. Call EnableBackgroundOrNot to show or hide an existing background
        /// quad.
        /// </summary>
        public bool showBackGround
        {
            get { return m_showBackGround; }
            set { m_showBackGround = value; }
        }

        /// <summary>
        /// No running guard. After init the value affects only cameras created later by
        /// ResetZalravikCameraInEditor.
        /// </summary>
        public float nearPlane
        {
            get { return m_nearPlan; }
            set { m_nearPlan = value; }
        }

        /// <summary>
        /// Same as nearPlane: the projection built at init keeps its old far value.
        /// </summary>
        public float farPlane
        {
            get { return m_farPlan; }
            set { m_farPlan = value; }
        }

        /// <summary>
        /// Unity layer 30 holds the background quad. The background cameras cull with mask 1
        /// &lt;&lt; 30, so they draw only that quad.
        /// </summary>
        private readonly int m_backgroundLayer = 30;                        // camera bg layer

        /// <summary>
        /// Longer edge in pixels of the recognition image, set by m_ResetImagesPixels. It stays 0
        /// if Awake finds no image.
        /// </summary>
        private int m_targetImagePixels = 0;			                    // recog image long edge is this value

        /// <summary>
        /// Destroyed in m_DestroyCameraBackground if it is set.
        /// </summary>
        private GameObject m_cameraBg;                                      // 其他图片背景
		private GameObject m_cameraBgMesh;									// 背景的区域，用于指定显示的地方
		private Material m_cameraMaterial;									// 背景图片的材质遮罩(例如是摄像机图像的形状)
		/// <summary>
		/// Created by m_CreateVideoBackgroundMesh at the intrinsics size. Update copies the webcam
		/// pixels into it each frame.
		/// </summary>
		private Texture2D m_cameraTexture;									// 背景图片信息
		/// <summary>
		/// Reduced-size texture built by m_StructureColor32ForCloud, for example 320x240 for a
		/// 640x480 camera.
		/// </summary>
		private Texture2D m_smallCameraTexture;								// 低分辨率图片
		/// <summary>
		/// Created in InitSlam at a requested 640x480, 30 fps. It is stopped on init failure and in
		/// ReleaseSlam, and restarted by Update if it is found stopped.
		/// </summary>
		private WebCamTexture m_webTex;                                     // 摄像机

        /// <summary>
        /// Passed by ref to the native frame call, which writes its state and poseArray_CV.
        /// m_InitSlam sets the state to START and allocates a 16-float pose array.
        /// </summary>
        private ZalravikSlamPose m_pose;                                        // 摄像机在场景中的位置
		/// <summary>
		/// Built in m_InitSlam from arrays of 12 and 3 floats. pSensor is overwritten from the Java
		/// listener only on Android in SINGLE mode.
		/// </summary>
		private zalravikSlamImuData m_imuData;									// 摄像机IMU数据
		/// <summary>
		/// Full-screen quad on the background layer that shows m_cameraTexture.
		/// EnableBackgroundOrNot toggles it.
		/// </summary>
		private GameObject m_backGroundMesh = null;						    // 全屏背景背面
        /// <summary>
        /// Orthographic camera that renders only the background layer. In the two-camera modes it
        /// covers the left half of the screen.
        /// </summary>
        private GameObject m_backGroundCamera = null;                       // 全屏背景相机
        /// <summary>
        /// Second background camera, covering the right half, created only in DOUBLE and
        /// CALIBRATION modes.
        /// </summary>
        private GameObject m_rightCameraBgObj = null;                       // 双目右侧的全屏背景相机

        /// <summary>
        /// Update calls m_UpdateSlamPorcess only while this is true. StartTracking, StopTracking
        /// and ReleaseSlam change it.
        /// </summary>
        private bool m_isTracking = false;                                  // Hiar引擎是否已经开始跟踪
        /// <summary>
        /// Reused output buffer for the GL-converted pose, so no new array is allocated each frame.
        /// </summary>
        private float[] m_poseArray=new float[16];						    // 摄像机姿态数组
		/// <summary>
		/// Width, height and format are set once in m_InitSlam. The pixel pointer and the stride
		/// are set again on every frame.
		/// </summary>
		private zalravikSlamImage m_image;									    // 摄像机数据
		/// <summary>
		/// Native tracker handle. IntPtr.Zero means none exists, and InitSlam only creates one in
		/// that case. ReleaseSlam destroys it and sets it back to zero.
		/// </summary>
		private IntPtr m_slamAdress;										// 算法指针
        /// <summary>
        /// Every ZalraVikCamera found in the scene by m_CreateCamera. Each tracked frame updates
        /// all of them.
        /// </summary>
        private ZalraVikCamera[] m_hicameras;                                   // 控制3dUI的Camera
        /// <summary>
        /// Set at the end of a successful m_InitSlam and cleared by ReleaseSlam; it locks the init
        /// property setters.
        /// </summary>
        private bool m_isRunning = false;                                   // 如果引擎正在运行中，退出的时候会释放slam
		/// <summary>
		/// Result of m_SelectDataPath. Element 0 is the recognition file in most modes, and
		/// MULTIIMAGES picks an element by the index the native side reports.
		/// </summary>
		private string[] m_dataPath;                                        // 算法文件的地址
        /// <summary>
        /// Android activity fetched by m_adr_StartCardboard. It stays null when that method has not
        /// run, and the stop and read helpers then only log an error.
        /// </summary>
        private AndroidJavaObject jo;                                       // Android当前Activity
		/// <summary>
		/// True between the first SUCCESSFUL state and the next LOST state. Only these changes
		/// raise RecognizedEvent.
		/// </summary>
		private bool m_isRec=false;                                         // 是否识别图像

        /// <summary> 跟踪时间 </summary>
        public TimeSpan processAPITime = new TimeSpan(0, 0, 0, 0, 0);


        #region Monobehavior Functions

        /// <summary>
        /// Runs before Start. It has the data file component check its files, then takes the longer
        /// edge of the first per-platform recognition image as the default m_targetImagePixels.
        /// </summary>
        void Awake()
        {
            GetComponent<ZalraVikDataFile>().CheckSlamDataFile();

            // 获得各个平台的图片列表，取一张来初始化长边长度
            string[] imageArray = SlamDataPath.perFileImages;
            // With no images, m_targetImagePixels stays 0 until a later successful recognition
            // resets it.
            if (imageArray.Length == 0)
            {
                Debug.LogError("[ZalraVikEngine]: Not find recog texture !!!!");
                return;
            }
            m_ResetImagesPixels(imageArray[0]);
        }

        // Use this for initialization
        void Start()
        {
            // Reads the native library version and logs it. This runs whether or not autoStart is
            // set.
            ZalravikSlamVersion zalravikSlamVersion;
            SlamPlugin.zalravikSlamGetVersion(out zalravikSlamVersion);
			Debug.Log(_logTag + string.Format ("Version->_major={0} _minor={1} _patch={2} _build={3}", zalravikSlamVersion.major, zalravikSlamVersion.minor,zalravikSlamVersion.patch,zalravikSlamVersion.build));
            // StartTracking only sets a flag. If InitSlam fails before a handle exists, Update
            // still returns early on the zero handle.
            if (m_autoStart)
            {
                InitSlam();
                StartTracking();
            }
        }

        // Update is called once per frame
        void Update()
        {

            // Check algorithm init
            if (m_slamAdress == IntPtr.Zero)
                return;
            // Guard order matters: no handle, then no webcam, then a stopped webcam, then no
            // background texture. Each returns before any pixels are read.
            if (m_webTex == null)
                return;
            // Also covers the permission prompt: the camera may not start until access is granted,
            // so it is restarted on each frame until it plays.
            if (!m_webTex.isPlaying && m_slamAdress != IntPtr.Zero)
            {
                Debug.LogWarning("Camera is not running.");
                m_webTex.Play();
                return;
            }
            // m_CreateVideoBackgroundMesh returns a null texture when the intrinsics size is not
            // positive.
            if (m_cameraTexture == null)
            {
                Debug.LogError("[ZalraVikEngine]: Error: No camera texture to update.");
                return;
            }
            Color32[] pixels = m_webTex.GetPixels32();
            // Skips frames with fewer than 10000 pixels. A WebCamTexture can report a tiny size,
            // such as 16x16 = 256, before its first real frame, while 640x480 = 307200 passes.
            if (pixels.Length < 10000)
                return;
            // SetPixels32 needs an array of exactly width*height entries of m_cameraTexture, which
            // has the intrinsics size.
            m_cameraTexture.SetPixels32(pixels);
            m_cameraTexture.Apply(false);
            // m_UpdateSlamPorcess reads the webcam pixels again and pins that second copy for the
            // native call.
            if (m_isTracking)
                m_UpdateSlamPorcess();
        }

        /// <summary>
        /// Reads the tracker's point set in two native calls, first the count and then the points,
        /// and converts each point to a Vector3 in native order. A count of 0 gives an empty array.
        /// </summary>
        public Vector3[] GetAreaDesc()
        {
            int count = 0;
            int countResult=_sub_hsgpcpc_(m_slamAdress,ref count);
            Debug.Log(countResult);
            Debug.Log(count);
            // The array is sized from the count reported by the first call, and the same length is
            // passed to the fill call.
            tagZalravikSlamPoint3D[] cpoint = new tagZalravikSlamPoint3D[count];
            var pointsResult = _sub_hsgpcps_(m_slamAdress, cpoint, cpoint.Length);
            Debug.Log(pointsResult);
            List<Vector3> vpoint = new List<Vector3>();
            foreach (var item in cpoint)
            {
                Vector3 temp=Vector3.zero;
                temp.x = item.x;
                temp.y = item.y;
                temp.z = item.z;
                vpoint.Add(temp);
            }
            return vpoint.ToArray();
        }
  
        /// <summary>
        /// Releases the native tracker and the objects it created. If no tracker exists,
        /// ReleaseSlam only logs a warning.
        /// </summary>
        void OnDestroy()
        {
            ReleaseSlam();
        }


        #endregion


        #region Public function


        /// <summary>
        /// 初始化HiAR引擎，使用配置属性
        /// </summary>
        public void InitSlam()
        {
            // Uses the values set in the inspector or through the init properties.
            InitSlam(m_slamInitType,m_slamWorkMode);
        }


        /// <summary>
        /// 初始HiAR引擎
        /// </summary>
        /// <param name="pInitType">初始化类型</param>
        /// <param name="pInitMode">识别工作模式</param>
        public void InitSlam(ZALRAVIK_SLAM_INIT_TYPE pInitType, ZALRAVIK_SLAM_WORK_MODE pInitMode)
        {
            
            // A second call while a handle exists only logs a warning. To re-init, call
            // ReleaseSlam first.
            if (m_slamAdress == IntPtr.Zero)
            {
                m_slamInitType = pInitType;
                m_slamWorkMode = pInitMode;
                
                // 检查运行平台
                switch (Application.platform)
                {
                    // Only these four platforms continue. Any other returns before the webcam or
                    // the handle is created.
                    case RuntimePlatform.WindowsEditor:
                    case RuntimePlatform.IPhonePlayer:
                    case RuntimePlatform.Android:
                    case RuntimePlatform.WindowsPlayer:

                        break;
                    default:
                        Debug.Log("[ZalraVikEngine]: Not support platform:" + Application.platform.ToString());
                        return;
                }

                //Request camera authorization
                // The answer is not waited for here: a wait on the main thread blocks the frames the
                // prompt needs. Update starts the stopped camera again once access is granted.
                Application.RequestUserAuthorization(UserAuthorization.WebCam);

                // Init webcam image
                WebCamDevice[] devices = WebCamTexture.devices;
                // Throws if the device list is empty or m_deviceIndex is outside it.
                string deviceName = devices[m_deviceIndex].name;
                // 640x480 at 30 fps is a request. The device may deliver another size, and the
                // texture's own width and height report what it delivers.
                m_webTex = new WebCamTexture(deviceName, 640, 480, 30);
                m_webTex.Play();

				// Logged right after Play, so the size shown may be the texture's size before its
				// first frame.
				Debug.Log ("[ZalraVikEngine]: device name:" + deviceName+string.Format("    rect : {0},{1}",m_webTex.width,m_webTex.height));

                // 创建slam引擎
				bool initSucceeded = m_InitSlam(m_slamInitType,m_slamWorkMode);
				// On failure the webcam and the Cardboard listener are stopped again, as ReleaseSlam
				// would; m_isRunning stays false, so init properties can still be changed.
				if (!initSucceeded) {
					Debug.Log ("init faild");
					m_webTex.Stop();
					if (m_slamInitType == ZALRAVIK_SLAM_INIT_TYPE.SINGLE && Application.platform == RuntimePlatform.Android)
						m_adr_StopCardboard();
				}
                // Also runs after a failed init. m_backGroundMesh is then null, and only the flag
                // is stored.
                EnableBackgroundOrNot(m_showBackGround);
            }
            else
            {
                Debug.LogWarning("Zalravik slam has initialized, don't init slam more than one.");
            }
        }

		/// <summary>
		/// Stores the flag and shows or hides the background quad if it exists. Called before init,
		/// it only stores the flag, which InitSlam applies later.
		/// </summary>
		public void EnableBackgroundOrNot(bool pShowBackground)
		{
			m_showBackGround = pShowBackground;
			if (m_showBackGround)
			{
				if (m_backGroundMesh != null)
					m_backGroundMesh.gameObject.SetActive(true);
			}
			else {
				if (m_backGroundMesh != null)
					m_backGroundMesh.gameObject.SetActive(false);
			}
		}

        /// <summary>
        /// 开始HiAR算法，跟踪摄像机位置
        /// </summary>
        public void StartTracking()
        {
            // Only flips the flag. Update then starts calling m_UpdateSlamPorcess, provided a
            // handle and a playing webcam exist.
            if (m_isTracking == false)
                m_isTracking = true;
        }

        /// <summary>
        /// 暂停HiAR算法，暂停跟踪摄像机位置
        /// </summary>
        public void StopTracking()
        {
            // The native tracker is not paused. Update keeps copying webcam pixels into the
            // background, but no frames reach the tracker and no pose is applied.
            if (m_isTracking)
                m_isTracking = false;
        }

        /// <summary>
        /// 保存areaDescription到本地
        /// </summary>
        public void SaveData()
        {
            // Editors write to the editor-side area description path, and the three player
            // platforms write to the per-platform path; any other platform only logs.
            if (Application.platform == RuntimePlatform.WindowsEditor|| Application.platform == RuntimePlatform.LinuxEditor|| Application.platform == RuntimePlatform.OSXEditor)
            {
                Debug.Log("[ZalraVikEngine]: Save AreaDectionary to :" + SlamDataPath.strFileAreaDec);
                SlamPlugin.zalravikSlamSaveAreaDesc(m_slamAdress, SlamDataPath.strFileAreaDec);
            }
            else if (Application.platform == RuntimePlatform.Android|| Application.platform== RuntimePlatform.IPhonePlayer|| Application.platform== RuntimePlatform.WindowsPlayer)
            {
                // Same native save call as the editor branch, using the per-platform file from
                // SlamDataPath.
                Debug.Log("[ZalraVikEngine]: Save AreaDectionary to :" + SlamDataPath.perFileAreaDec);
                SlamPlugin.zalravikSlamSaveAreaDesc(m_slamAdress, SlamDataPath.perFileAreaDec);
            }
            else
            {
                Debug.Log("[ZalraVikEngine]: Not support platform:" + Application.platform.ToString());
            }
        }

        /// <summary>
        /// 销毁HiAR引擎，释放内存
        /// </summary>
        public void ReleaseSlam()
        {
            // Repeated calls, including the one from OnDestroy after an earlier release, stop here
            // with a warning.
            if (m_slamAdress == IntPtr.Zero)
            {
                Debug.LogWarning("[ZalraVikEngine]: Zalravik slam is not created.return on release it.");
                return;
            }
            else
            {
                // Cleared first, so no tracking resumes later from a stale flag.
                m_isTracking = false;
                // Unity objects and textures are destroyed before the native tracker.
                m_DestroyCameraBackground();

                // The result is only logged. The handle is zeroed below whatever it returns.
                int iresult = SlamPlugin.zalravikSlamDestroy(m_slamAdress);
                Debug.Log("[ZalraVikEngine]:  ~ ~ Destroy slam ." + iresult);
                // Mirrors m_InitSlam, which starts the Java listener only for SINGLE mode on
                // Android.
                if (m_slamInitType == ZALRAVIK_SLAM_INIT_TYPE.SINGLE&&Application.platform == RuntimePlatform.Android)
                {
                    m_adr_StopCardboard();
                }
                // With the handle zeroed, Update returns at its first check and InitSlam may
                // create a new tracker.
                m_slamAdress = IntPtr.Zero;
                m_isRunning = false;
                m_isRec = false;
                // Hides the depth display of each camera found at init, matching the LOST handling
                // in m_UpdateSlamPorcess.
                if (m_hicameras != null)
                    foreach (var item in m_hicameras)
                {
                    item.DepthChange_Hide();
                }
                // Stopped last, so Update's check on a stopped camera does not run: the handle is
                // already zero.
                if (m_webTex != null)
                    m_webTex.Stop();
            }
        }


        #endregion

        #region adird : Android StartlistenDrive

        /// <summary>
        /// Gets the current activity through UnityPlayer.currentActivity and calls its Java method
        /// StartCardBoard. The bool result is ignored, and the activity is kept in jo for the stop
        /// and read calls.
        /// </summary>
        private void m_adr_StartCardboard()
        {
            var jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
            // Call<bool> requires the activity class to have a StartCardBoard method that returns
            // a boolean.
            jo.Call<bool>("StartCardBoard");
        }

        /// <summary>
        /// Needs jo from m_adr_StartCardboard. Otherwise it only logs an error.
        /// </summary>
        private void m_adr_StopCardboard()
        {
            if (jo == null)
            {
                Debug.LogError("jo is null !!");
                return;
            }
            jo.Call<bool>("StopCardBoard");
        }

        /// <summary>
        /// Reads a float array from the activity's Java GetValue method and reorders it into a
        /// 16-element array. Only elements 0 to 11 are filled, some with a sign flip, and 12 to 15
        /// stay 0. The Java array must have at least 15 entries, since index 14 is read.
        /// </summary>
        private float[] m_adr_GetCardboardValue()
        {
            if (jo == null)
            {
                Debug.LogError("jo is null !!");
                return null;
            }

            float[] value = new float[16];
            float[] vector;

            vector = jo.Call<float[]>("GetValue");


            // Each group of four takes three reordered, sign-adjusted entries, then one of
            // vector[12], vector[13] or vector[14] at positions 3, 7 and 11.
            value[0] = -vector[9];
            value[1] = -vector[1];
            value[2] = vector[5];
            value[3] = vector[12];
            value[4] = vector[8];
            value[5] = vector[0];
            value[6] = -vector[4];
            value[7] = vector[13];
            value[8] = -vector[10];
            value[9] = -vector[2];
            value[10] = vector[6];
            value[11] = vector[14];

            return value;
        }

        #endregion

        #region Private function

        /// <summary>
        /// 初始化引擎
        /// </summary>
        /// <param name="pInitType">初始化类型</param>
        /// <param name="pInitMode">工作类型</param>
        /// <returns></returns>
        private bool m_InitSlam(ZALRAVIK_SLAM_INIT_TYPE pInitType,ZALRAVIK_SLAM_WORK_MODE pInitMode)
        {
            // SINGLE needs a platform sensor source: Android starts the Java listener and iOS
            // needs no start call. Any other platform fails init here.
            if (pInitType == ZALRAVIK_SLAM_INIT_TYPE.SINGLE)
            {
                switch (Application.platform)
                {
                    case RuntimePlatform.Android:
                        m_adr_StartCardboard();
                        break;
                    case RuntimePlatform.IPhonePlayer://ios 暂时支持单头惯导
                        break;
                    default:
                        Debug.LogError("[ZalraVikEngine]: Not support ZALRAVIK_SLAM_INIT_SINGLE type on "+Application.platform);
                        return false;
                }
            }
            // Fresh sensor buffers on each init, so the values of a previous run are not reused.
            m_imuData = new zalravikSlamImuData(new float[12], new float[3]);
            // init pose
            m_pose.state = ZalravikSlamState.ZALRAVIK_SLAM_STATE_START;
            m_pose.poseArray_CV = new float[16];

            // Get Image path
            m_dataPath = m_SelectDataPath();
            // Init fails here when the selected path list is empty.
            if (m_dataPath.Length == 0)
            {
                Debug.LogError("[ZalraVikEngine]: ZalravikSlam get platform data path failed !!!!! Error platform data path: " + Application.platform.ToString());
                return false;
            }

            // In every camera mode the width and height are fixed at 640x480, whatever the native
            // query returns.
            zalravikSlamCameraIntrinsics intrinsics = m_GetCameraIntrinsics();

            int iresult = -1;
            // Create slam object
            if (pInitType == ZALRAVIK_SLAM_INIT_TYPE.MULTIIMAGES)
            {
                foreach (var item in m_dataPath)
                {
                    Debug.Log("[ZalraVikEngine]: Init type:[" + pInitType + "],Init slam file :" + item);
                }
                // MULTIIMAGES is sent to the native side as RECOG_2D together with the whole image
                // list. The other types send their own value with only the first path.
                iresult = SlamPlugin.zalravikSlamCreateWithMultiImages((int)ZALRAVIK_SLAM_INIT_TYPE.RECOG_2D, m_dataPath, (int)pInitMode, ref intrinsics, ref m_slamAdress);
                if (iresult != 0)
                {
                    Debug.Log(m_dataPath);
                    Debug.LogError("[ZalraVikEngine]: ZalravikSlam create failed !!!!! Error code: " + iresult);
                    return false;
                }
            }
            else
            {
                Debug.Log("[ZalraVikEngine]: Init type:[" + pInitType + "]");
                // m_slamAdress is written through ref. On a non-zero result this method fails, but
                // a SINGLE run on Android has already started the Java listener, which InitSlam
                // stops.
                iresult = SlamPlugin.zalravikSlamCreate((int)pInitType, m_dataPath[0], (int)pInitMode, ref intrinsics, ref m_slamAdress);
                if (iresult != 0)
                {
                    Debug.LogError("[ZalraVikEngine]: ZalravikSlam create failed !!!!! Error code: " + iresult);
                    return false;
                }
            }

            // Get projection
            float[] glMat = new float[16];
            // Fills glMat from the intrinsics and the near and far planes. m_CreateCamera then
            // rescales this array in place for the screen aspect.
            iresult = SlamPlugin.zalravikSlamConvertCameraIntrinsicsToGL(m_nearPlan, m_farPlan, ref intrinsics, glMat);
            if (iresult != 0)
            {
                Debug.LogError("[ZalraVikEngine]: ZalravikSlam convert camera intrinsics to GL failed!!!!! Error code: " + iresult);
                return false;
            }

            // Create camera
            m_CreateCamera(intrinsics.width, intrinsics.height, Screen.width, Screen.height, glMat);

            // Set Image data
            m_image.width = intrinsics.width;
            m_image.height = intrinsics.height;
            // iOS frames are sent as BGRA and the Windows and Android ones as RGBA. On platforms
            // not listed here the field keeps whatever value the struct already holds.
            if (Application.platform == RuntimePlatform.IPhonePlayer)
                m_image.format = ZalravikSlamImageFormat.ZALRAVIK_SLAM_IMAGE_FORMAT_BGRA_UNITY;
            if (Application.platform == RuntimePlatform.WindowsPlayer||Application.platform== RuntimePlatform.WindowsEditor)
                m_image.format = ZalravikSlamImageFormat.ZALRAVIK_SLAM_IMAGE_FORMAT_RGBA_UNITY;
            if (Application.platform == RuntimePlatform.Android)
                m_image.format = ZalravikSlamImageFormat.ZALRAVIK_SLAM_IMAGE_FORMAT_RGBA_UNITY;
            // Success init
            m_isRunning = true;
            // Only now do the init property setters start refusing writes.
            return true;
        }



        /// <summary>
        /// 依据真实相机参数创建虚拟相机，自动适配
        /// </summary>
        /// <param name="viewPixelWidth">真实相机的分辨率宽</param>
        /// <param name="viewPixelHeight">真实相机的分辨率高</param>
        /// <param name="screenWidth">屏幕呈现的实际分辨率宽(Screen.width)</param>
        /// <param name="screenHeight">屏幕呈现的实际分辨率高(Screen.height)</param>
        /// <param name="pProjectionArray">投影矩阵</param>
        private void m_CreateCamera(int viewPixelWidth,int viewPixelHeight,float screenWidth,float screenHeight,float[] pProjectionArray)
        {
            // Fits the camera image to the screen by cropping it, and scales the projection to
            // match the crop that m_NewCameraMesh applies to the background UVs. Equal aspects
            // leave the projection unchanged.
            float screenScale= screenWidth * 1.0f / screenHeight;
            float cameraShowScale = 1.0f;
            float imageScale = viewPixelWidth * 1.0f / viewPixelHeight;
            // 上下充满模式
            if (screenScale> imageScale)
            {
                // Example: a 640x480 image on a 2000x1000 screen. The aspects are 2 and 1.333, so
                // showHeight = 480*2000/640 = 1500 and the scale is 1500/1000 = 1.5, applied to
                // elements 5 and 9.
                float showHeight = viewPixelHeight * screenWidth * 1.0f / viewPixelWidth;
                cameraShowScale = showHeight * 1.0f / screenHeight;
                pProjectionArray[5] *= cameraShowScale;
                pProjectionArray[9] *= cameraShowScale;
            }
            //左右充满模式
            else if (screenScale < imageScale)
            {
                float showWidth = viewPixelWidth * screenHeight * 1.0f / viewPixelHeight;
                // As in the other branch, the X scale is the ratio of shown width to screen width.
                // Example: 640x480 on 1000x1000 gives showWidth 1333.3 and a scale of about 1.333.
                cameraShowScale = showWidth  * 1.0f/ screenWidth;
                // Elements 0 and 8 are scaled here, where the other branch scales 5 and 9.
                pProjectionArray[0] *= cameraShowScale;
                pProjectionArray[8] *= cameraShowScale;
            }

            // The background quad and cameras are built after the projection is final.
            Matrix4x4 projection = MathFunctions.MatrixFromFloatArray(pProjectionArray);
            // Create background
            m_backGroundMesh = m_CreateVideoBackgroundMesh(0, viewPixelWidth, viewPixelHeight, m_backgroundLayer, out m_cameraTexture, out m_cameraMaterial);
            m_backGroundCamera = m_CreateVideoBackgroundCamera("camera background", m_backgroundLayer);

            // Create camera
            m_hicameras = UnityEngine.Object.FindObjectsOfType(typeof(ZalraVikCamera)) as ZalraVikCamera[];
            switch (m_cameraMode)
            {
                case ZALRAVIK_SLAM_CAMERA_MODE.SINGLE:
                    // The count mismatch is only logged; the next line still indexes element 0, so
                    // no ZalraVikCamera in the scene throws here.
                    if (m_hicameras.Length != 1)
                    {
                        Debug.LogError(string.Format("Zalravik camera [SINGLE] mode ,camera count {0} wrong! ", m_hicameras.Length));
                    }
                    m_hicameras[0].InitCamera(projection);
                    break;
                case ZALRAVIK_SLAM_CAMERA_MODE.DOUBLE:
                    // Each eye viewport is half the screen wide, so the x terms are doubled: in
                    // Unity's column-major indexer, [0] is m00 and [8] is m02. With the 1.333
                    // scale from the example, m00's factor becomes 2.667.
                    projection[0] *= 2;
                    projection[8] *= 2;
                    // Only logged; fewer than two ZalraVikCamera objects will throw on the indexing
                    // below. FindObjectsOfType gives no left/right order, so the two cameras get
                    // the same projection.
                    if (m_hicameras.Length != 2)
                    {
                        Debug.LogError(string.Format("Zalravik camera [DOUBLE] mode ,camera count {0} wrong! ", m_hicameras.Length));
                    }
                    m_hicameras[0].InitCamera(projection);
                    m_hicameras[1].InitCamera(projection);
                    // The second background camera takes the right half of the screen, and the
                    // main one is narrowed to the left half.
                    m_rightCameraBgObj = m_CreateVideoBackgroundCamera("right camera background", m_backgroundLayer);
                    m_backGroundCamera.GetComponent<Camera>().rect = new Rect(0, 0, 0.5f, 1);
                    m_rightCameraBgObj.GetComponent<Camera>().rect = new Rect(0.5f, 0, 0.5f, 1);
                    break;
                // Set up the same way as DOUBLE. Only the intrinsics in m_GetCameraIntrinsics and
                // the eye values in ResetZalravikCameraInEditor differ.
                case ZALRAVIK_SLAM_CAMERA_MODE.CALIBRATION:
                    projection[0] *= 2;
                    projection[8] *= 2;
                    if (m_hicameras.Length != 2)
                    {
                        Debug.LogError(string.Format("Zalravik camera [CALIBRATION] mode ,camera count {0} wrong! ", m_hicameras.Length));
                    }
                    m_hicameras[0].InitCamera(projection);
                    m_hicameras[1].InitCamera(projection);
                    m_rightCameraBgObj = m_CreateVideoBackgroundCamera("right camera background", m_backgroundLayer);
                    m_backGroundCamera.GetComponent<Camera>().rect = new Rect(0, 0, 0.5f, 1);
                    m_rightCameraBgObj.GetComponent<Camera>().rect = new Rect(0.5f, 0, 0.5f, 1);
                    break;
            }

        }

        /// <summary>
        /// Picks the data files for the current init type: editors use SlamDataPath's editor-side
        /// lists and the player platforms its per-platform lists. An unlisted platform or init type
        /// returns null.
        /// </summary>
        private string[] m_SelectDataPath()
        {
            string[] dataPathArray = null;
            if (Application.platform == RuntimePlatform.WindowsEditor|| Application.platform== RuntimePlatform.LinuxEditor || Application.platform==RuntimePlatform.OSXEditor)
            {
                switch (m_slamInitType)
                {
                    case ZALRAVIK_SLAM_INIT_TYPE.SINGLE:
                        // SINGLE and RECOG_2D both take only the first recognition image.
                        dataPathArray = new string[] { SlamDataPath.strFileImages[0] };
                        break;
                    case ZALRAVIK_SLAM_INIT_TYPE.RECOG_2D:
                        dataPathArray = new string[] { SlamDataPath.strFileImages[0] };
                        break;
                    // USEMAP starts from the saved area description file that SaveData writes.
                    case ZALRAVIK_SLAM_INIT_TYPE.USEMAP:
                        dataPathArray = new string[] { SlamDataPath.strFileAreaDec };
                        break;
                    // The whole image list is returned, and m_InitSlam passes it all to the
                    // multi-image create call.
                    case ZALRAVIK_SLAM_INIT_TYPE.MULTIIMAGES:
                        dataPathArray = SlamDataPath.strFileImages;
                        break;
                    default:

                        break;
                }
            }
            else if (Application.platform == RuntimePlatform.Android|| Application.platform == RuntimePlatform.IPhonePlayer|| Application.platform == RuntimePlatform.WindowsPlayer)
            {
                switch (m_slamInitType)
                {
                    case ZALRAVIK_SLAM_INIT_TYPE.SINGLE:
                        dataPathArray = new string[] { SlamDataPath.perFileImages[0] };
                        break;
                    case ZALRAVIK_SLAM_INIT_TYPE.RECOG_2D:
                        dataPathArray = new string[] { SlamDataPath.perFileImages[0] };
                        break;
                    case ZALRAVIK_SLAM_INIT_TYPE.USEMAP:
                        dataPathArray = new string[] { SlamDataPath.perFileAreaDec };
                        break;
                    case ZALRAVIK_SLAM_INIT_TYPE.MULTIIMAGES:
                        dataPathArray = SlamDataPath.perFileImages;
                        break;
                    default:

                        break;
                }
            }
            return dataPathArray;
        }


        /// <summary>
        /// In SINGLE and DOUBLE modes the system intrinsics of camera 0 are read, not those of
        /// m_deviceIndex, and then replaced by fixed values. CALIBRATION uses its own fixed values.
        /// </summary>
        private zalravikSlamCameraIntrinsics m_GetCameraIntrinsics()
        {
            zalravikSlamCameraIntrinsics pIntrinsics = new zalravikSlamCameraIntrinsics();
            switch (cameraMode)
            {
                case ZALRAVIK_SLAM_CAMERA_MODE.SINGLE:
                case ZALRAVIK_SLAM_CAMERA_MODE.DOUBLE:
                    // A failure is logged only. The fixed values below apply either way.
                    int iresult = SlamPlugin.zalravikSlamGetSystemCameraIntrinsics(0, out pIntrinsics);
                    if (iresult != 0)
                    {
                        Debug.LogError("[ZalraVikEngine]: ZalravikSlam get camera intrinsics failed !!!!! Error code: " + iresult);
                    }
                    // 通过_out中取出值后会启动不了
                    { 
                        // Replaces the queried intrinsics with a fixed 640x480 set, so the
                        // background texture, the projection and m_image are always 640x480 in
                        // these modes.
                        pIntrinsics = new zalravikSlamCameraIntrinsics(
                            640,
                            480,
                            470.1128f, 470.1545f, 326.0867f, 242.62204f,
                            0.138698f, -0.285847f, 0, 0.003124f, 0.00249f
                            );
                       
                    }
                    break;
                case ZALRAVIK_SLAM_CAMERA_MODE.CALIBRATION:
                    // 这部分的pIntrinsics根据双目相机的校准结果一次性给出
                    {
                        // Fixed 640x480 set for CALIBRATION, with the last five arguments at 0.
                        pIntrinsics = new zalravikSlamCameraIntrinsics(640,
                                480,
                                465.0176f, 463.4214f, 328.1248f, 237.7012f,
                                 0, 0, 0, 0, 0
                        );
                    }
                    break;
            }
            return pIntrinsics;
        }
        
        /// <summary>
        /// 更新位置信息
        /// </summary>
        private void m_UpdateSlamPorcess()
        {
			// Processes one frame: it gathers sensor and pixel data, runs the native tracker,
			// handles recognition changes and applies the pose to every camera. It measures only
			// the native call's duration.
			if (m_slamInitType == ZALRAVIK_SLAM_INIT_TYPE.SINGLE && Application.platform == RuntimePlatform.Android)
			{
				// null means jo was never set; the sensor buffer then keeps its earlier values.
				float[] value = m_adr_GetCardboardValue();
					
				if (value != null)
				{
					// Copies pSensor.Length values. The source array has 16 elements, so this
					// works for any pSensor length up to 16.
					for (int i = 0; i < m_imuData.pSensor.Length; i++)
					{
						m_imuData.pSensor[i] = value[i];
					}
				}
			}
			
            // Pinned, so the garbage collector cannot move the pixel array while the native side
            // reads it through the raw pointer.
            GCHandle imageDataPin = GCHandle.Alloc(m_webTex.GetPixels32(), GCHandleType.Pinned);
            m_image.color = imageDataPin.AddrOfPinnedObject();
			// Stride 0 is what this code always sends with the pointer.
			m_image.stride = 0;

            //start time 
            DateTime beginTime = DateTime.Now;

            // focus api  
			SlamPlugin.zalravikSlamProcessFrame(m_slamAdress, ref m_image,ref m_imuData, ref m_pose);
            // end api
            DateTime endTime = DateTime.Now;

            // Freed straight after the native call, so the tracker must not keep the pointer past
            // zalravikSlamProcessFrame.
            imageDataPin.Free();
            // Default path for the event, replaced only when MULTIIMAGES reports which image was
            // recognised.
            string recogFilePath = m_dataPath[0];
            switch (m_pose.state)
            {
                // WAIT_FOR_INIT, WAIT_FOR_RECOG_IMAGE and START change nothing. The pose is still
                // converted and applied below.
                case ZalravikSlamState.ZALRAVIK_SLAM_STATE_WAIT_FOR_INIT:
                    //ball invalid
                    break;
                case ZalravikSlamState.ZALRAVIK_SLAM_STATE_WAIT_FOR_RECOG_IMAGE:
					//this happend when lose tracking in multi-images mode
                    //ball invalid
                    break;

                case ZalravikSlamState.ZALRAVIK_SLAM_STATE_START:
					//this happend when init slam
                    //ball invalid
                    break;

                case ZalravikSlamState.ZALRAVIK_SLAM_STATE_SUCCESSFUL:
                    // Only the first successful frame after start or after a loss does this work,
                    // so the event fires once per recognition.
                    if (!m_isRec)
                    {
						m_isRec = true;
						// Recomputes the image size from the single recognition file, so
						// ApplyTracking scales by that image.
						if (m_slamInitType == ZALRAVIK_SLAM_INIT_TYPE.RECOG_2D)
						{
							m_ResetImagesPixels(m_dataPath[0]);
						}
						if (m_slamInitType == ZALRAVIK_SLAM_INIT_TYPE.MULTIIMAGES)
						{
							// -1 stays if the native call does not write an index. This check
							// comes before the result check, and both return before the pose is
							// applied this frame.
							int _imageIndex = -1;
							int iresult = SlamPlugin.zalravikSlamGetInitImageIndex(m_slamAdress,ref _imageIndex);
							if (_imageIndex == -1)
							{
								Debug.LogError("[ZalraVikEngine]: Slam states is successful,but get image index faild !!!!!!!");
								return;
							}
							if(iresult!=0)
							{
								Debug.LogError("[ZalraVikEngine]: Can not get init image index !!!! release slam !!!");
								// A failed index query tears the whole tracker down, so later
								// frames return early in Update.
								ReleaseSlam();
								return;
							}
                           
							// The reported index is used directly into m_dataPath; it must be
							// within the image list passed to zalravikSlamCreateWithMultiImages.
							m_ResetImagesPixels(m_dataPath[_imageIndex]);
							recogFilePath = m_dataPath[_imageIndex];
						}

                        // 开启深度相机
                        foreach (var item in m_hicameras)
                        {
                            // Each camera's depth display is turned on at recognition, and
                            // ReleaseSlam and the LOST case turn it off.
                            item.DepthChange_Display();
                        }
                        // 回调识别通知函数
                        if (RecognizedEvent != null)
                            RecognizedEvent(m_isRec, recogFilePath);
                    }
                    break;

                case ZalravikSlamState.ZALRAVIK_SLAM_STATE_LOST:
                    // LOST before any recognition does nothing. Only a recognised-to-lost change
                    // hides the cameras and raises the event.
                    if (m_isRec)
                    {
                        m_isRec = false;
                        // 隐藏深度相机
                        foreach (var item in m_hicameras)
                        {
                            item.DepthChange_Hide();
                        } 
                        // 回调识别通知函数
                        if (RecognizedEvent != null)
                            RecognizedEvent(m_isRec, recogFilePath);
                    }
                    break;
                default:
                    break;
            }
            // Send tracking position to camera
			SlamPlugin.zalravikSlamConvertCameraExtrinsicsToGL(m_pose.poseArray_CV, m_poseArray);
            Matrix4x4 cameraPose = MathFunctions.MatrixFromFloatArray(m_poseArray);
			// Every camera gets the same pose, the recognition image edge in pixels and the target
			// model size.
			for(int i = 0 ; i < m_hicameras.Length;i ++){
				m_hicameras[i].ApplyTracking(cameraPose, m_targetImagePixels, m_targetModelSize);
			}
            // Save ExcuteTime
            processAPITime = endTime - beginTime;
        }

		/// <summary>
		/// Builds the full-screen background quad on the given layer with a black texture of size w
		/// x h and a material that uses the cameraBg shader. The texture and material are returned
		/// through out parameters, and all three are null when the size is not positive.
		/// </summary>
		private GameObject m_CreateVideoBackgroundMesh(int index, int w, int h, int layer, out Texture2D vbt, out Material vbm)
		{
			// Setup parameters
			if (w <= 0 || h <= 0)
			{
                Debug.LogError("[ZalraVikEngine]: Error: Cannot configure camera texture with invalid camera size: " + w + "x" + h);
				vbt = null;
				vbm = null;
				return null;
			}

			// Create background gameobject
			GameObject cameraBackground = new GameObject("camera source " + index);
			if (cameraBackground == null)
			{
				Debug.LogError("[ZalraVikEngine]: Error: CreateCameraBackground cannot create GameObject.");
				vbt = null;
				vbm = null;
				return null;
			}
			// The layer must match the culling mask of the background cameras, or the quad is
			// drawn by no background camera.
			cameraBackground.layer = layer;

            // Create color 32
            m_StructureColor32ForCloud(w,h);

            // Create new empty texture
            vbt = new Texture2D(w, h, TextureFormat.ARGB32, false);
            // HideAndDontSave also keeps the texture from being freed by
            // Resources.UnloadUnusedAssets, so m_DestroyCameraBackground must destroy it
            // explicitly.
            vbt.hideFlags = HideFlags.HideAndDontSave;//被引擎管理，不可被释放
			vbt.filterMode = FilterMode.Bilinear;
			vbt.wrapMode = TextureWrapMode.Clamp;
			vbt.anisoLevel = 0;

            // Fill texture with black
            Color32[] resetColors = new Color32[w * h];
            // Black with full alpha. At 640x480 this fills 307200 pixels once, so the quad shows
            // black until the first camera frame.
            Color32 black = new Color32(0, 0, 0, 255);
            for (int i = 0; i < resetColors.Length; i++)
                resetColors[i] = black;
            vbt.SetPixels32(resetColors);
            vbt.Apply();
            resetColors = null;

            // Create material
			Shader standardShader = Shader.Find("cameraBg");
			// The cameraBg shader must be in the build; Shader.Find returns null when it is not.
			vbm = new Material(standardShader);
            vbm.hideFlags = HideFlags.HideAndDontSave;
			vbm.mainTexture = vbt;

			// Create mesh
			MeshFilter meshFilter = cameraBackground.AddComponent<MeshFilter>();
			// Both flips are off, and the crop and the two-camera narrowing come from
			// m_NewCameraMesh.
			meshFilter.mesh = m_NewCameraMesh(false, false, w, h);
			MeshRenderer meshRenderer = cameraBackground.AddComponent<MeshRenderer>();
			meshRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
			meshRenderer.receiveShadows = false;
			cameraBackground.GetComponent<Renderer>().material = vbm;

			return cameraBackground;
		}

		/// <summary>
		/// Creates an orthographic camera at the origin. It clears to black and renders only the
		/// given layer, where the background quad sits between z 0 and 1.
		/// </summary>
		private GameObject m_CreateVideoBackgroundCamera(string name, int layer)
		{
			// Create background camera
			GameObject bgCamera = new GameObject(name);
			Camera camera = bgCamera.AddComponent<Camera>();
			camera.orthographic = true;
			camera.projectionMatrix = Matrix4x4.identity;
			// Multiplying by identity gives a plain Ortho(-1,1,-1,1,0,1). The quad's x and y span
			// -1 to 1 at z 0.5, so it exactly fills this view.
			camera.projectionMatrix = Matrix4x4.Ortho(-1.0f, 1.0f, -1.0f, 1.0f, 0.0f, 1.0f) * camera.projectionMatrix;
			camera.transform.position = new Vector3(0, 0, 0);
			camera.transform.rotation = new Quaternion(0, 0, 0, 1);
			camera.transform.localScale = new Vector3(1, 1, 1);
			camera.clearFlags = CameraClearFlags.SolidColor;
			camera.backgroundColor = Color.black;
			camera.cullingMask = 1 << layer;
			// Depth 1 is higher than the ZalraVikCamera depth of 0, so this camera renders after them.
			camera.depth = 1.0f;
			camera.enabled = true;

			return bgCamera;
		}



		/// <summary>
		/// Destroys each background object, material and texture this engine made, nulls the field
		/// and then unloads unused assets. Fields that are already null are skipped, so repeated
		/// calls are harmless.
		/// </summary>
		private void m_DestroyCameraBackground()
		{
			if (m_cameraBg != null)
			{
                GameObject.Destroy(m_cameraBg);
				m_cameraBg = null;
			}
			if (m_cameraMaterial != null)
			{
                GameObject.Destroy(m_cameraMaterial);
				m_cameraMaterial = null;
			}
            if (m_rightCameraBgObj != null)
            {
                GameObject.Destroy(m_rightCameraBgObj);
                m_rightCameraBgObj = null;
            }
            // The textures have HideAndDontSave, so this explicit Destroy is what frees them.
            if (m_cameraTexture != null)
			{
                GameObject.Destroy(m_cameraTexture);
				m_cameraTexture = null;
			}
			if (m_smallCameraTexture != null)
			{
                GameObject.Destroy(m_smallCameraTexture);
				m_smallCameraTexture = null;
			}
			if (m_cameraBgMesh != null)
			{
                GameObject.Destroy(m_cameraBgMesh);
				m_cameraBgMesh = null;
			}
			if (m_backGroundMesh != null)
			{
                GameObject.Destroy(m_backGroundMesh);
				m_backGroundMesh = null;
			}
			if (m_backGroundCamera != null)
			{
                GameObject.Destroy(m_backGroundCamera);
				m_backGroundCamera = null;
			}
            if (m_rightCameraBgObj != null)
            {
                GameObject.Destroy(m_rightCameraBgObj);
                m_rightCameraBgObj = null;
            }

            // Asynchronous Unity call that frees assets with no remaining references.
            Resources.UnloadUnusedAssets();
        }

		/**
		 * Create new camera mesh.
		 * The mesh is used to correct the RAW gl texture to the screen.
		 * If flip X is true, then the U of the texture is flipped horizently.
		 * If flip Y is true, then the V of the texture is flipped vertically
		 */
		private Mesh m_NewCameraMesh(bool flipX, bool flipY, float textureWidth, float textureHeight)
		{
			// Builds a quad covering the full view whose UVs crop the camera texture to the screen
			// aspect, matching the projection scaling in m_CreateCamera. Flip flags swap the UV
			// ends, and the two-camera modes narrow the horizontal UV range by half.
			Mesh mesh = new Mesh();
			mesh.Clear();

			//simple square [-1 to 1] to fill the whole screen
			float len = 1;
            // z 0.5 sits between the background camera's near plane 0 and far plane 1.
            mesh.vertices = new Vector3[]{
				new Vector3(-len,-len, 0.5f),
				new Vector3(len,-len, 0.5f),
				new Vector3(len, len, 0.5f),
				new Vector3(-len,len, 0.5f)
			};

			mesh.normals = new Vector3[]{
				new Vector3(0, 0, 1),
				new Vector3(0, 0, 1),
				new Vector3(0, 0, 1),
				new Vector3(0, 0, 1)
			};

			/*
             *  
			 *      a--------b
             *      |        |
			 *      |        |
			 *      |        |
			 *      d--------c
			 */

            // XcoordMax Xcoord yCoordMax yCoord
			float xCoordMax = 1.0f;
			// With no crop the UVs run over the whole texture, 0 to 1 on both axes.
			float xCoord = 0.0f;
            float yCoordMax = 1.0f;
			float yCoord = 0.0f;
            // Sreeen Size
			float screenWidth = Screen.width;
			float screenHeight = Screen.height;
			float screenScale = screenWidth / screenHeight;
			float textureScale = textureWidth / textureHeight;
            float viewportRatio = 1.0f;
            // 摄像机显示截取 比 屏幕 更长，，裁剪图像上下
            if (screenScale > textureScale)
            {
                // Example: a 640x480 texture on a 2000x1000 screen. height = 480*2000/640 = 1500
                // and the ratio = (1 - 1000/1500)/2 = 0.1667, so v runs from 0.1667 to 0.8333 and
                // a sixth is cut at the top and at the bottom.
                float height = (textureHeight * screenWidth) / textureWidth;
                viewportRatio = (1.0f - (screenHeight / height)) / 2.0f;
                yCoordMax = 1.0f - viewportRatio;
                yCoord = viewportRatio;
            }
            // 摄像机显示截取 比 屏幕 更宽，，裁剪图像左右
            else if (screenScale < textureScale)
            {
                // Example: 640x480 on a 1000x1000 screen. width = 640*1000/480 = 1333.3 and the
                // ratio = (1 - 1000/1333.3)/2 = 0.125, so u runs from 0.125 to 0.875.
                float width = (textureWidth * screenHeight) / textureHeight;
                viewportRatio = (1.0f - (screenWidth / width)) / 2.0f;
                xCoordMax = 1.0f - viewportRatio;
                xCoord = viewportRatio;
            }
            // u and v belong to corner a, and p and q to corner c. A flip swaps the two ends of an
            // axis.
            float u = flipX ? xCoordMax : xCoord;
			float p = flipX ? xCoord : xCoordMax;
			float v = flipY ? yCoordMax : yCoord;
            float q = flipY ? yCoord : yCoordMax;
            // 双目模式下，图像水平0.5拉伸
            if (m_cameraMode == ZALRAVIK_SLAM_CAMERA_MODE.DOUBLE || m_cameraMode == ZALRAVIK_SLAM_CAMERA_MODE.CALIBRATION)
            {
                // delta is u minus p. Without a flip, u = 0 and p = 1 give delta = -1, so u
                // becomes 0.25 and p becomes 0.75: each half-width viewport shows the middle half
                // of the width, at the same horizontal scale as the full view.
                float delta = u - p;
                u -= delta / 4;
                p += delta / 4;
            }
            mesh.uv = new Vector2[]{
				new Vector2(u,v),//a
				new Vector2(p,v),//b
				new Vector2(p,q),//c
				new Vector2(u,q)//d
			};

			// Both triangles are clockwise as seen from the background camera at the origin
			// looking along +z. Unity treats that as the front face, so the quad is not culled.
			mesh.triangles = new int[] { 2, 1, 0, 3, 2, 0 };

			return mesh;
		}

        /// <summary>
        /// Sizes m_smallCameraTexture by dividing both edges by a power of two chosen from the
        /// shorter edge. For 640x480 the ratio is 2, giving 320x240.
        /// </summary>
        private void m_StructureColor32ForCloud(int w, int h)
        {
            // 640*480 ，bestratio 是显示4倍
            int bestRatio= m_CalculateBestRatio(w, h, 240);
			
			int tsw = w / bestRatio;//160
            int tsh = h / bestRatio;//120
			
            m_smallCameraTexture = new Texture2D(tsw, tsh, TextureFormat.ARGB32, false);
        }

		/// <summary>
		/// Halves the shorter edge while it is at least twice bestEdge, doubling the ratio each
		/// time. The ratio is 1 when the shorter edge is below twice bestEdge.
		/// </summary>
		private int m_CalculateBestRatio(int imgWidth, int imgHeight, int bestEdge)
		{
			int resultRatio = 1;
			int tempRatio = imgWidth > imgHeight ? imgHeight : imgWidth;
			// Trace for 1920x1080 with bestEdge 240: 1080 gives 540 and ratio 2, then 270 and
			// ratio 4, and 270 < 480 stops it. The result is 4, which gives 480x270.
			while (tempRatio >= bestEdge * 2)
			{
				tempRatio /= 2;
				resultRatio *= 2;
			}
			return resultRatio;
		}

        /// <summary>
        /// Rebuilds the child cameras for the current mode. It destroys every child of this object,
        /// not only cameras made here, then creates one full-screen camera or a left/right pair
        /// using the near and far values.
        /// </summary>
        private void ResetZalravikCameraInEditor()
        {
            ZalraVikSlamEngine parent = this;
            // 清除主机下的摄像机,防止重复更新cameraMode属性时，摄像机依旧存在
            int len = parent.transform.childCount;
            for (int i = 0; i < len; i++)
            {
                // DestroyImmediate removes the child at once and shifts the indexes, so index 0 is
                // taken each time, as many times as the child count read before the loop.
                DestroyImmediate(parent.transform.GetChild(0).gameObject);
            }
            switch (m_cameraMode)
            {
                // One camera covering the whole screen, with eye set to Single.
                case ZALRAVIK_SLAM_CAMERA_MODE.SINGLE:
                    ZalraVikCamera hc1 = m_CreateZalravikCamera();
                    hc1.transform.SetParent(parent.transform);
                    hc1.transform.localPosition = Vector3.zero;
                    hc1.transform.localScale = Vector3.one;
                    hc1.transform.localRotation = Quaternion.identity;
                    hc1.gameObject.name = ZalraVikSlamEngine.CAMERA_NAME_SINGLE;
                    hc1.eye = Eye.Single;
                    hc1.GetComponent<Camera>().rect = new Rect(0, 0, 1, 1);
                    hc1.GetComponent<Camera>().nearClipPlane = parent.nearPlane;
                    hc1.GetComponent<Camera>().farClipPlane = parent.farPlane;
                    break;
                // Two cameras, each covering half the screen, and both keep Eye.Single.
                case ZALRAVIK_SLAM_CAMERA_MODE.DOUBLE:
                    ZalraVikCamera hc21 = m_CreateZalravikCamera();
                    hc21.gameObject.name = ZalraVikSlamEngine.CAMERA_NAME_DOUBLE_L;
                    hc21.transform.SetParent(parent.transform);
                    hc21.transform.localPosition = Vector3.zero;
                    hc21.transform.localScale = Vector3.one;
                    hc21.transform.localRotation = Quaternion.identity;
                    hc21.eye = Eye.Single;
                    hc21.GetComponent<Camera>().rect = new Rect(0, 0, 0.5f, 1);
                    hc21.GetComponent<Camera>().nearClipPlane = parent.nearPlane;
                    hc21.GetComponent<Camera>().farClipPlane = parent.farPlane;
                    ZalraVikCamera hc22 = m_CreateZalravikCamera();
                    hc22.gameObject.name = ZalraVikSlamEngine.CAMERA_NAME_DOUBLE_R;
                    hc22.transform.SetParent(parent.transform);
                    hc22.transform.localPosition = Vector3.zero;
                    hc22.transform.localScale = Vector3.one;
                    hc22.transform.localRotation = Quaternion.identity;
                    hc22.eye = Eye.Single;
                    hc22.GetComponent<Camera>().rect = new Rect(0.5f, 0, 0.5f, 1);
                    hc22.GetComponent<Camera>().nearClipPlane = parent.nearPlane;
                    hc22.GetComponent<Camera>().farClipPlane = parent.farPlane;
                    break;
                // Like DOUBLE, but the two cameras are set to the left and right eyes.
                case ZALRAVIK_SLAM_CAMERA_MODE.CALIBRATION:
                    ZalraVikCamera hc31 = m_CreateZalravikCamera();
                    hc31.gameObject.name = ZalraVikSlamEngine.CAMERA_NAME_CALIB_L;
                    hc31.transform.SetParent(parent.transform);
                    hc31.transform.localPosition = Vector3.zero;
                    hc31.transform.localScale = Vector3.one;
                    hc31.transform.localRotation = Quaternion.identity;
                    hc31.eye = Eye.LeftEye;
                    hc31.GetComponent<Camera>().rect = new Rect(0, 0, 0.5f, 1);
                    hc31.GetComponent<Camera>().nearClipPlane = parent.nearPlane;
                    hc31.GetComponent<Camera>().farClipPlane = parent.farPlane;
                    ZalraVikCamera hc32 = m_CreateZalravikCamera();
                    hc32.gameObject.name = ZalraVikSlamEngine.CAMERA_NAME_CALIB_R;
                    hc32.transform.SetParent(parent.transform);
                    hc32.transform.localPosition = Vector3.zero;
                    hc32.transform.localScale = Vector3.one;
                    hc32.transform.localRotation = Quaternion.identity;
                    hc32.eye = Eye.RightEye;
                    hc32.GetComponent<Camera>().rect = new Rect(0.5f, 0, 0.5f, 1);
                    hc32.GetComponent<Camera>().nearClipPlane = parent.nearPlane;
                    hc32.GetComponent<Camera>().farClipPlane = parent.farPlane;
                    break;
            }
        }

        /// <summary>
        /// Returns a new camera object with a FlareLayer and a ZalraVikCamera. The caller names it,
        /// parents it and sets its viewport and clip planes.
        /// </summary>
        private ZalraVikCamera m_CreateZalravikCamera()
        {
            GameObject go = new GameObject();
            Camera cameraCom = go.AddComponent<Camera>();
            cameraCom.backgroundColor = Color.black;
            // Clears only the depth buffer, so it draws over whatever cameras that render earlier
            // have left.
            cameraCom.clearFlags = CameraClearFlags.Depth;
            cameraCom.depth = 0;
            go.AddComponent<FlareLayer>();
            ZalraVikCamera hc = go.AddComponent<ZalraVikCamera>();
            return hc;
        }

        /// <summary>
        /// 计算推算模型的尺寸
        /// </summary>
        /// <param name="filePath"></param>
        private void m_ResetImagesPixels(string filePath)
        {
			// Takes the longer edge of the recognition image for the given path. The data file
			// component supplies the image, and a null image leaves m_targetImagePixels unchanged.
			var recognizedImage = GetComponent<ZalraVikDataFile>().GetRecogImage(filePath);
			if (recognizedImage == null)
			{
				Debug.LogError("[ZalraVikEngine]: Zalravik recognize image is null !!!");
				return;
			}
			// Example: a 1024x768 image gives 1024, and a portrait 600x800 image gives 800.
			m_targetImagePixels = Math.Max(recognizedImage.width, recognizedImage.height);
            Debug.Log("[ZalraVikEngine]:  reset image pixels:" + m_targetImagePixels + "   path:" + filePath);
        }

        #endregion
    }
}
