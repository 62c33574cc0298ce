/*
 * Holds user and session state for the app: the scanning mode, the tracked target id, first-run
 * flags stored in PlayerPrefs, server endpoints, and local storage paths under persistentDataPath.
 * Several path getters create their directory on first call. UpdateValue sends changes through the
 * base model's value-update dispatch, which DataInteraction listens to.
 */
using System;
using FenraTo.Data;
using UnityEngine;

public class UserModel : BaseModel
{
    #region >主页面<

    public string Uid
    { get; set; }

    public string ShareImage()
    {
        return Application.persistentDataPath + "/ShareImage" + ".png";
    }

    int firstTimeOpenApp;

    public int FirstTimeOpenApp
    {
        get
        {
            // When no saved key exists, the cached field is returned, which starts at 0.
            if (PlayerPrefs.HasKey(Define.FIRSTTIMEOPENAPP))
            {
                firstTimeOpenApp = PlayerPrefs.GetInt(Define.FIRSTTIMEOPENAPP);
            }
            return firstTimeOpenApp;
        }
        set
        {
            PlayerPrefs.SetInt(Define.FIRSTTIMEOPENAPP, value);
            firstTimeOpenApp = value;
        }
    }
    int firstTimeOpenAnimalScene;

    public bool FirstTimeOpenAnimalScene
    {
        get
        {
            if (PlayerPrefs.HasKey(Define.FIRSTTIMEOPENANIMALSCENE))
            {
                firstTimeOpenAnimalScene = PlayerPrefs.GetInt(Define.FIRSTTIMEOPENANIMALSCENE);
            }
            // The stored value is inverted: 0 means this is the first time (true), and setting
            // false stores 1.
            return firstTimeOpenAnimalScene == 0 ? true : false;
        }
        set
        {
            firstTimeOpenAnimalScene = value == true ? 0 : 1;
            PlayerPrefs.SetInt(Define.FIRSTTIMEOPENANIMALSCENE, firstTimeOpenAnimalScene);
        }
    }
    /// <summary>
    /// The server's scheme and host come from the VELDAREX_SERVER setting.
    /// </summary>
    public static readonly string SERVER = Environment.GetEnvironmentVariable("VELDAREX_SERVER") ?? "https://ar.veldarex.com";
    /// <summary>
    /// These URLs are built once when the type initialises, so a later change to SERVER or to the
    /// environment variable does not affect them.
    /// </summary>
    public static readonly string SERVER_TARGET_Images_LIST_PATH = SERVER + "/effect/targetImage";
    public static readonly string SERVER_MODELS_INFO_LIST_URL = SERVER + "/effect/modelRequest";

    /// <summary>
    /// 获取唯一号签名
    /// </summary>
    /// <returns>The wipe time sign.</returns>
    public string GetWipeTimeSign()
    {
        DateTime time = System.DateTime.Now;
        // Dashes and colons are then removed, leaving a 14-digit yyyyMMddHHmmss string in local
        // time.
        string wtsTime = time.ToString("yyyy-MM-ddHH:mm:ss");
        wtsTime = wtsTime.Replace("-", "");
        wtsTime = wtsTime.Replace(":", "");
        return wtsTime.Trim();
    }

    /// <summary>
    /// 获取到当前跟踪到的物体target的id
    /// </summary>
    /// <value>The identifier.</value>
    public string TargetId { get; set; }

    /// <summary>
    /// 扫描模式
    /// </summary>
    /// <value>The scanning model.</value>
    public EnumScanningModel ScanningModel { get; set; }

    /// <summary>
    /// 本机target images 缓存地址
    /// </summary>
    /// <returns>The local target images list path.</returns>
    public string LocalTargetImagesListPath()
    {
        return Application.persistentDataPath + "/TargetImageConfig";
    }

    /// <summary>
    /// 本机Target目录( list.map、名称format[ktByName、ktDepthByName、ktV1RecogByName] )
    /// </summary>
    /// <returns>The local target path.</returns>
    public string LocalTargetPath()
    {
        var tarDir = Application.persistentDataPath + "/ZalravikSlamData/Data/TargetImages";
        // The directory is created on demand, so callers can write into the returned path right
        // away.
        if (!System.IO.Directory.Exists(tarDir))
        {
            System.IO.Directory.CreateDirectory(tarDir);
        }

        return tarDir;
    }

    /// <summary>
    /// 本机配置文件缓存地址
    /// </summary>
    /// <returns>The local models config path.</returns>
    public string LocalModelsConfigPath()
    {
        return Application.persistentDataPath + "/LocalModelsConfig";
    }

    /// <summary>
    /// 本机生成二维码预览图目录
    /// </summary>
    /// <returns>The local preview image path.</returns>
    public string LocalPreviewImagePath()
    {
        var tarDir = Application.persistentDataPath + "/PreviewImages";
        if (!System.IO.Directory.Exists(tarDir))
        {
            System.IO.Directory.CreateDirectory(tarDir);
        }

        return tarDir;
    }

    /// <summary>
    /// 本机models目录
    /// </summary>
    /// <returns>The local models path.</returns>
    public string LocalModelsPath()
    {
        // Separate bundle folders for each platform, named by AssetDefine.GetPlatformName.
        var tarDir = Application.persistentDataPath + "/AssetsBundles/" + Mx.Res.AssetDefine.GetPlatformName();

        if (!System.IO.Directory.Exists(tarDir))
        {
            System.IO.Directory.CreateDirectory(tarDir);
        }

        return tarDir;
    }

    /// <summary>
    /// 本机UPK目录
    /// </summary>
    /// <returns>The local models UPK path.</returns>
    public string LocalModelsUPKPath()
    {
        var tarDir = Application.persistentDataPath + "/UPK";
        if (!System.IO.Directory.Exists(tarDir))
        {
            System.IO.Directory.CreateDirectory(tarDir);
        }

        return tarDir;
    }
    #endregion

    public void UpdateValue(string neme, object value)
    {
        // The old value is always passed as null, so listeners only receive the new one.
        DispatchValueUpdateEvent(neme, null, value);
    }
}
