/*
 * Opens a webcam and shows it behind a camera. The helper picks a device by index and starts a
 * WebCamTexture. The manager falls back to device 0, hands the texture to SlamARVideo with its own
 * transform callback, and caches that transform, rebuilding it through AffineTransformHelper only
 * when orientation, texture size or screen resolution change. Dispose stops the camera and
 * destroys both the component and the texture.
 */
using System;
using UnityEngine;
using Studio;

internal static class WebcamVideoHelper
{
    /*
     * 获取视频图像buffer
     * */
    internal static WebCamTexture GetWebcamTexture(int deivceIndex, int requestedWidth,
        int requestedHeight, int requestedFPS)
    {
        WebCamDevice[] devices = WebCamTexture.devices;
		// Returns null for an index past the device list, for example index 1 on a single-camera
		// device.
		if (devices.Length > deivceIndex) {
            return GetWebcamTexture(devices[deivceIndex].name, requestedWidth,
                requestedHeight, requestedFPS);
		}
		return null;
    }

    internal static WebCamTexture GetWebcamTexture(string deviceName, int requestedWidth,
        int requestedHeight, int requestedFPS)
    {
        //发送摄像头使用权限的请求，并在稍后的时间通知系统相机权限何时被授予。
        //如果iOS设备需要摄像头权限，这将显示本机确认框，并且如果用户允许访问，则应用程序只能访问摄像头
        AsyncOperation asyncOperation = Application.RequestUserAuthorization(UserAuthorization.WebCam);
        while (!asyncOperation.isDone)
        {
            break;
        }
        // mRequestedFPS > 摄像机的帧率 
        //请求的宽度 > 从摄像机请求的宽度，以像素为单位
        //请求的高度 > 从摄像机请求的高度，以像素为单位
        //相机类型
        WebCamTexture webCamTex = new WebCamTexture(deviceName,
            requestedWidth, requestedHeight, requestedFPS);
        // Starts the camera
        webCamTex.Play();
        return webCamTex;
    }
}

public class WebcamVideoManager : IDisposable
{
    public WebcamVideoManager(Camera attachCamera, int webcamIndex, int width, int height)
    {
        this.camIndex = webcamIndex;
        // Frame rate is fixed at 30 for every request.
        this.texture = WebcamVideoHelper.GetWebcamTexture(webcamIndex, width, height, 30);
        // A device without a camera at that index keeps to its first camera.
        if (this.texture == null)
        {
            this.camIndex = 0;
            this.texture = WebcamVideoHelper.GetWebcamTexture(0, width, height, 30);
        }

        this.slamARVideo = SlamARVideo.Init(this.texture, attachCamera, new AffineTransformDelegate(GetDisplayTransform));
    }

    public WebCamTexture texture { get; private set; }

    public void Dispose()
    {
        this.texture.Stop();

        GameObject.Destroy(this.slamARVideo);
        GameObject.Destroy(this.texture);

        this.slamARVideo = null;

        Resources.UnloadUnusedAssets();
    }

    public void ShowBackGround(bool show)
    {
        // Toggling enabled runs SlamARVideo's OnDisable or OnEnable, which clear or re-record the
        // background blit.
        slamARVideo.enabled = show;
    }

    private ScreenOrientation orientation;
    private Vector2 viewportSize;
    private Vector2 textureSize;

    private SlamARVideo slamARVideo;
    private int camIndex = 0;
    /// <summary>
    /// Cached result of RefreshDisplayTransform; orientation, viewportSize and textureSize record
    /// the inputs it was built from.
    /// </summary>
    private Matrix4x4 displayTransform = Matrix4x4.identity;

    private Matrix4x4 GetDisplayTransform()
    {
        Vector2 currentViewportSize = new Vector2(Screen.currentResolution.width, Screen.currentResolution.height);
        Vector2 currentTexureSize = new Vector2(this.texture.width, this.texture.height);
        // The cache fields start at their default values, so the first call normally rebuilds;
        // after that, a rebuild happens only when one input changes.
        if (this.orientation != Screen.orientation || currentTexureSize != textureSize ||
            currentViewportSize != viewportSize)
        {
            this.orientation = Screen.orientation;
            this.textureSize = currentTexureSize;
            this.viewportSize = currentViewportSize;
            this.displayTransform = this.RefreshDisplayTransform();
        }
        return this.displayTransform;
    }

    private Matrix4x4 RefreshDisplayTransform()
    {
        // Uses viewportSize as cached in GetDisplayTransform, so it must be called after those
        // fields are updated.
        return AffineTransformHelper.TextureAffineTransform(camIndex, texture, viewportSize);
    }

}
