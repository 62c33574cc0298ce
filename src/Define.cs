/// <summary>
/// 定义：关键字、常量等
/// </summary>
public class Define
{
    #region >常量<

    /// <summary>
    /// These strings serve as event or message keys. Changing a value changes which handlers match
    /// it, and two keys with the same value would collide.
    /// </summary>
    public const string ZALRAVIK_ONTRACKINGFOUND = "OnTrackingFound";
    public const string ZALRAVIK_ONTRACKINGLOST = "OnTrackingLost";

    public const string ZALRAVIK_INIT = "ZalraVikInit";
    public const string ZALRAVIK_START = "ZalraVikStart";
    public const string ZALRAVIK_STOP = "ZalraVikStop";
    public const string ZALRAVIK_PAUSE = "ZalraVikPause";
    /// <summary>
    /// 从后台重新启动AR系统
    /// 当MapServerService/RecogServerService未激活时，使用Restart方法重新启动上述2个服务
    /// </summary>
    public const string ZALRAVIK_RESTART = "ZalraVikRestart";
    /// <summary>
    /// The three keys below use an "On" prefix rather than the ZalraVik name.
    /// </summary>
    public const string ZALRAVIK_SHOWCAMERABACKGROUND = "ZalraVikShowCameraBackGround";

    public const string ZALRAVIK_DELETETARGET = "OnDeleteTarget";
    public const string ZALRAVIK_LOADTARGET = "OnLoadTarget";
    public const string ZALRAVIK_SWITCHCAMERA = "OnSwitchCamera";

    public const string SHOWMODELINFO = "ShowModelInfo";
    public const string TOGGLETORCH = "ToggleTorch";

    public const string QRCODEPLAY = "QRcodePlay";

    /// <summary>
    /// AR动IP模型
    /// </summary>
    public const string ARMODEL = "ArModel";
    public const string QRCODEMODEL = "QRcodeModel";
    public const string STOPQRCODE = "StopQRcode";
    /// <summary>
    /// DataInteraction.OnReturnQRcodePanel publishes this same "PlayQRcode" string as a literal, so
    /// the two must stay equal.
    /// </summary>
    public const string PLATQRCODE = "PlayQRcode";
    /// <summary>
    /// 开启摄像机
    /// </summary>
    public const string ONIMAGEQRCODEEND = "OnImageQRcodeEnd";
    /// <summary>
    /// 点击返回首页按钮
    /// </summary>
    public const string CLICKRETUREHOMEBUTTON = "ClickReturnHomeButton";
    /// <summary>
    /// 点击红包按钮
    /// </summary>
    public const string ONCLICKREDENVELOPES = "OnClickRedEnvelopes";
    /// <summary>
    /// 活动界面
    /// </summary>
    public const string CLICKANIMALMODEL = "ClickAnimalModel";
    public const string ONCLICKLISTENSTORY = "OnCLickListenStory";
    /// <summary>
    /// Its value differs from its constant name, so listeners must match the string
    /// "BtnRetryNetwork".
    /// </summary>
    public const string ONRETRYNETWORK = "BtnRetryNetwork";
    /// <summary>
    /// 打开webview
    /// </summary>
    public const string ONOPENWEBVIEW = "OnOpenWebview";
    /// <summary>
    /// 扫码动IP
    /// </summary>
    public const string ONQRCODE = "OnQrCode";
    /// <summary>
    /// 分享
    /// </summary>
    public const string ONSHAREIMAGE = "OnShareImage";
    /// <summary>
    /// 首次打开动物场景
    /// </summary>
    public const string FIRSTTIMEOPENANIMALSCENE = "firstTimeOpenAnimalScene";

    public const string FIRSTTIMEOPENAPP = "firstTimeOpenApp";
    /// <summary>
    /// 保存、存储照片
    /// </summary>
    public const string SAVEIMAGE = "OnSavaImage";
    /// <summary>
    /// The stored string keeps the spelling "Sava", which any code matching the value must use.
    /// </summary>
    public const string SAVESHAREIMAGE = "OnSavaShareImage";
	
    /// <summary>
    /// Key for the current page value.
    /// </summary>
    public const string CURRENTPAGE = "CurrentPage";


    #endregion
}

/// <summary>
/// 标签
/// </summary>
public class Tags
{
    /// <summary>
    /// 动物模型Collider标签
    /// </summary>
    public const string ANIMALBOXCOLLIDER = "AnimalBoxCollider";
    /// <summary>
    /// 红包Collider标签
    /// </summary>
    public const string REDPACKETBOXCOLLIDER = "RedPacketBoxCollider";
}

/// <summary>
/// 场景id
/// </summary>
public class SceneName
{
    /// <summary>
    /// 开始空场景
    /// </summary>
    public const string STARTNULL = "StartNull";
    /// <summary>
    /// 主场景
    /// </summary>
    public const string MAIN = "Main";
    /// <summary>
    /// 结束空场景
    /// </summary>
    public const string ENDNULL = "EndNull";
}
