/*
 * Shows a captured photo passed as the first scene argument and, while open, handles two model
 * events. "OnSavaImage" renders the PhotoMatchCamera view and saves it to the gallery.
 * "OnSavaShareImage" renders the view to a JPG at the model's share path and raises "OnShareImage"
 * with the platform. The subscription made in Init is removed in OnRelease.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using FenraTo.Data;
using FenraTo.UI;


public class UiPanel_SavePhoto : BaseUI
{

    private UserModel mUserModel;
    private Image photo;
    private Texture2D texture;

    /// <summary>
    /// One-element array because Screenshot.Shot is given an array of cameras; it is filled in
    /// Init.
    /// </summary>
    private Camera[] screenShotCamera = new Camera[1];

    public override EnumUIType GetUIType()
    {
        return EnumUIType.UiPanel_SavePhoto;
    }
    protected override void OnStart()
    {
        base.OnStart();
        Init();
    }
 
    protected override void OnRelease()
    {
        base.OnRelease();
        mUserModel.valueUpdateEvent -= this.OnValueUpdateEvenArgs;
    }

    private void Init()
    {
        mUserModel = ModelMgr.Instance.GetModel<UserModel>();
        mUserModel.valueUpdateEvent += this.OnValueUpdateEvenArgs;
        photo = transform.Find("PanelPhotoMatch/Photo").GetComponent<Image>();
        screenShotCamera[0] = transform.Find("PhotoMatchCamera").GetComponent<Camera>();

        //截图照片
        if (SceneArgs.Length > 0)
        {
            texture = (Texture2D)SceneArgs[0];
            // Pivot (0,0) places the sprite's origin at its bottom-left corner.
            Sprite sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0, 0));
            photo.sprite = sprite;
        }
    }

    void SaveForAlbum()
    {
        Texture2D image = Screenshot.Shot(screenShotCamera);
        //保存图片到相册  
        switch (Application.platform)
        {
            case RuntimePlatform.Android:
                // Keeps the path up to where "Android" begins, so a path of the form
                // <root>/Android/data/... yields <root>/ and the file goes under its DCIM/Camera
                // folder. IndexOf gives -1 when "Android" is absent, and Substring then throws.
                string DCIMPath = Application.persistentDataPath.Substring(0, Application.persistentDataPath.IndexOf("Android"));
                this.SaveImage(image, "Veldarex", DCIMPath + "/DCIM/Camera/" + "Veldarex_" + mUserModel.GetWipeTimeSign() + ".png", SaveImageCallback);
                break;
            case RuntimePlatform.IPhonePlayer:
                this.SaveImage(image, "Veldarex", Application.persistentDataPath + "/" + "Veldarex_" + mUserModel.GetWipeTimeSign() + ".png", SaveImageCallback);
                break;
            // Other platforms, such as the editor, write into a PhotoAlbum folder under the data
            // path, created on first use.
            default:
                if (!Directory.Exists(Application.dataPath + "/PhotoAlbum"))
                {
                    Directory.CreateDirectory(Application.dataPath + "/PhotoAlbum");
                }
                this.SaveImage(image, "Veldarex", Application.dataPath + "/PhotoAlbum/" + "Veldarex_" + mUserModel.GetWipeTimeSign() + ".png", SaveImageCallback);
                break;
        }

        // Permission is checked after the save call, so a denial shows a settings hint in addition
        // to what the save callback reports; the panel closes either way.
        NativeGallery.Permission result = NativeGallery.CheckPermission();
        if (result == NativeGallery.Permission.Denied)
        {
            UIManager.Instance.OpenUIAnew(EnumUIType.UiTips_SystemTwo, "请在“设置-隐私-照片”的选项中,允许应用“读取和写入”");
        }
        Close();
    }

    void SaveImage(Texture2D image, string album, string filenameFormatted, NativeGallery.MediaSaveCallback callback = null)
    {
        NativeGallery.SaveImageToGallery(image, album, filenameFormatted, callback);
    }

    /// <summary>
    /// A null or empty error means success; in both cases a SystemOne toast reports the result.
    /// </summary>
    public void SaveImageCallback(string error)
    {
        if (!string.IsNullOrEmpty(error))
        {
            DebugManager.LogWarning(this.GetType() + "/SaveImageCallback/保存照片失败！");
            UIManager.Instance.OpenUIAnew(EnumUIType.UiTips_SystemOne, "保存照片失败");
        }
        else
        {
            UIManager.Instance.OpenUIAnew(EnumUIType.UiTips_SystemOne, "保存照片成功");
        }

    }

    void SaveShareImage(EnumSharePlatform sharePlatform)
    {
        Texture2D image = Screenshot.Shot(screenShotCamera);
        string cacheFile = mUserModel.ShareImage();
        // FileMode.Create replaces any earlier share image at the same path.
        FileStream fileStream = new FileStream(cacheFile, FileMode.Create, FileAccess.Write);
        byte[] photoByte = image.EncodeToJPG();
        fileStream.Write(photoByte, 0, photoByte.Length);
        fileStream.Close();
        fileStream.Dispose();
        DebugManager.Log("保存了分享图片: sharePlatform:" + sharePlatform + "   --path: " + cacheFile);
        // Raised only after the file is written and closed, so handlers of "OnShareImage" find the
        // complete file.
        mUserModel.UpdateValue("OnShareImage", sharePlatform);
    }

    private void OnValueUpdateEvenArgs(object obj, ValueUpdateEvenArgs value)
    {
        switch (value.key)
        {
            case "OnSavaImage":
                SaveForAlbum();
                break;
            case "OnSavaShareImage":
                // newValue is cast directly, so the sender must pass an EnumSharePlatform, as
                // UiPanel_Share does.
                SaveShareImage((EnumSharePlatform)value.newValue);
                break;
        }
    }
}
