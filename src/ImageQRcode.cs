/*
 * Lets the user pick a PNG from the device gallery and reads a QR code from it with ZXing.
 * TakePhoto opens the picker, and its callback hands the chosen path to LoadByIO. LoadByIO reads
 * the file into a texture, shrinks it to 512x512 when the file is over 512 KB, and passes it to
 * DecodeFromImage. Results go out through the shared UserModel. On failure it shows a tip and
 * posts "PlayQRcode", which QRcode uses to resume live scanning. On success it posts "OnQrCode"
 * and opens the results panel. Both end with "OnImageQRcodeEnd".
 */
using FenraTo.UI;
using FenraTo.Data;
using UnityEngine;
using System.IO;
using Application = UnityEngine.Application;
using ZXing;

/// <summary>
/// 图片识别二维码
/// </summary>
public class ImageQRcode : MonoBehaviour
{
    private UserModel mUserModel;

    /// <summary>
    /// Screen position passed with every failure tip that this component opens.
    /// </summary>
    private Vector3 tipsPosition = new Vector3(0, -380, 0);

    private void Start()
    {
        mUserModel = ModelMgr.Instance.GetModel<UserModel>();
    }

    /// <summary>
    /// 拍照
    /// </summary>
    public void TakePhoto(int maxSize = -1)
    {
        // The picker is asynchronous. The lambda runs later with the chosen file path, or with
        // null when no image was picked. maxSize is forwarded to the picker and defaults to -1.
        NativeGallery.Permission permission = NativeGallery.GetImageFromGallery((path) =>
        {
            DebugManager.Log("Image path: " + path);
            if (path != null)
            {
                DebugManager.Log("图片路径：" + path);
                LoadByIO(path);
            }
            else
            {
                // A null path is handled like a decode failure: it shows the tip, resumes live
                // scanning through "PlayQRcode", then signals the end of the image flow.
                UIManager.Instance.OpenUIAnewCustomPath(EnumUIType.UiTips_SystemOne, "Ui/Tips/UiTips_SystemOneVertical", "图片解码失败！", tipsPosition);
                mUserModel.UpdateValue("PlayQRcode", transform.name);
                mUserModel.UpdateValue("OnImageQRcodeEnd", transform.name);
            }

        }, "选择图片", "image/png", maxSize);
    }

    /// <summary>
    /// 打开images文件夹下.PNG格式的图片
    /// </summary>
    /// <param name="path"></param>
    private void LoadByIO(string path)
    {
        FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read);
        fs.Seek(0, SeekOrigin.Begin);
        byte[] bytes = new byte[fs.Length];
        DebugManager.Log($"{GetType()}/LoadByIO/bytes:{bytes.Length / 1024}kb");
        fs.Read(bytes, 0, (int)fs.Length);

        fs.Close();
        fs.Dispose();
        fs = null;
        // LoadImage replaces the 1x1 size with the decoded image's own dimensions.
        Texture2D texture2D = new Texture2D(1, 1);
        texture2D.LoadImage(bytes);

        #region 方法1 图片过大时，将图片压缩再进行识别(将图片传给二维码算法识别)
        // The threshold is on file size, not pixel size, measured in whole KB by integer division.
        // A 524,288-byte file gives 512 and is decoded unscaled. A 525,312-byte file gives 513 and
        // is first scaled to 512x512, which stretches non-square images.
        if (bytes.Length / 1024 > 512)
        {
            Texture2D scaled = ScaleTexture(texture2D, 512, 512);
            string result = DecodeFromImage(scaled);
            Destroy(scaled);
            if (string.IsNullOrEmpty(result))
            {
                UIManager.Instance.OpenUIAnewCustomPath(EnumUIType.UiTips_SystemOne, "Ui/Tips/UiTips_SystemOneVertical", "图片解码失败！", tipsPosition);
                mUserModel.UpdateValue("PlayQRcode", transform.name);
                mUserModel.UpdateValue("OnImageQRcodeEnd", transform.name);
            }
            else
            {
                // A tip left open by an earlier failure is closed before the results panel opens.
                if (UIManager.Instance.GetIsOpenUI(EnumUIType.UiTips_SystemOne))
                {
                    UIManager.Instance.CloseUI(EnumUIType.UiTips_SystemOne);
                }
                mUserModel.UpdateValue("OnQrCode", result);//数据刷新 
                UIManager.Instance.HideUI(EnumUIType.UiScene_Main);
                UIManager.Instance.OpenUI(EnumUIType.UiPanel_QrCodeResults, result);
                mUserModel.UpdateValue("OnImageQRcodeEnd", transform.name);
            }
        }
        #endregion
        #region 方法2 图片未经压缩，直接识别
        else
        {
            string result = DecodeFromImage(texture2D);//将图片传给二维码算法识别
            if (string.IsNullOrEmpty(result))
            {
                UIManager.Instance.OpenUIAnewCustomPath(EnumUIType.UiTips_SystemOne, "Ui/Tips/UiTips_SystemOneVertical", "图片解码失败！", tipsPosition);
                mUserModel.UpdateValue("PlayQRcode", transform.name);
                mUserModel.UpdateValue("OnImageQRcodeEnd", transform.name);
            }
            else
            {
                if (UIManager.Instance.GetIsOpenUI(EnumUIType.UiTips_SystemOne))
                {
                    UIManager.Instance.CloseUI(EnumUIType.UiTips_SystemOne);
                }
                mUserModel.UpdateValue("OnQrCode", result);//数据刷新 
                UIManager.Instance.HideUI(EnumUIType.UiScene_Main);
                UIManager.Instance.OpenUI(EnumUIType.UiPanel_QrCodeResults, result);
                mUserModel.UpdateValue("OnImageQRcodeEnd", transform.name);
            }
        }
        #endregion
        // Only the decoded text is kept; the picture's texture is released after each pick.
        Destroy(texture2D);
    }

    /// <summary>
    /// 压缩图片
    /// </summary>
    /// <param name="source"></param>
    /// <param name="targetWidth"></param>
    /// <param name="targetHeight"></param>
    /// <returns></returns>
    private Texture2D ScaleTexture(Texture2D source, int targetWidth, int targetHeight)
    {
        // Builds a mipmapped texture of the target size and fills its top level by bilinear
        // sampling of the source. incX reduces to 1/targetWidth, so index px maps to column px %
        // targetWidth and row px / targetWidth. With a 512-wide target, px 1025 samples u = 1/512
        // and v = 2/512. Coordinates are normalized, so the source size does not matter.
        Texture2D result = new Texture2D(targetWidth, targetHeight, source.format, true);
        Color[] rpixels = result.GetPixels(0);

        float incX = (1.0f / source.width) * ((float)source.width / targetWidth);
        float incY = (1.0f / source.height) * ((float)source.height / targetHeight);
        for (int px = 0; px < rpixels.Length; px++)
        {
            rpixels[px] = source.GetPixelBilinear(incX * ((float)px % targetWidth),
            incY * Mathf.Floor(px / targetWidth));
        }

        result.SetPixels(rpixels, 0);
        result.Apply();

        return result;
    }

    /// <summary>
    /// 解析二维码图片(将图片传给二维码算法识别)
    /// </summary>
    /// <param name="image"></param>
    /// <returns></returns>
    private string DecodeFromImage(Texture2D image)
    {
        try
        {
            Color32LuminanceSource luminanceSource = new Color32LuminanceSource(image.GetPixels32(), image.width, image.height);//调用二维码算法解码类测试此图片
            Binarizer source = new ZXing.Common.GlobalHistogramBinarizer(luminanceSource);
            BinaryBitmap binaryBitmap = new BinaryBitmap(source);
            MultiFormatReader reader = new MultiFormatReader();
            // decode returns null or throws when nothing is found. Both cases end in a null
            // return, which the callers treat as failure through IsNullOrEmpty.
            Result result = reader.decode(binaryBitmap);
            if (result != null)
            {
                DebugManager.Log("二维码结果：" + result.Text);
                return result.Text;
            }
            else
            {
                DebugManager.Log("解码二维码图片异常");
            }
        }
        catch (System.Exception e)
        {
            DebugManager.Log("解码二维码图片异常:" + e);
        }

        return null;
    }
}
