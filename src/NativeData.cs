using UnityEngine;
using AOT;
using System;
using System.Runtime.InteropServices;


public class NativeData
{
    /// <summary>
    /// Every entry point below resolves in this single native library. DataInteraction skips all
    /// calls in the editor.
    /// </summary>
    public const string LIBRARY_NAME = "libVeldaRex";

    /// <summary>
    /// Generic delegates cannot be marshalled to native code, so the scene callback has its own type.
    /// </summary>
    public delegate void SceneIDCallback(string sceneID);

    [DllImport(LIBRARY_NAME)]
    public static extern IntPtr InitNative(SceneIDCallback sceneID, Action returnToAR);

    /// <summary>
    /// The handle comes from InitNative and is invalid after this call.
    /// </summary>
    [DllImport(LIBRARY_NAME)]
    public static extern void ReleaseNative(IntPtr handle);

    /// <summary>
    /// 分享
    /// </summary>
    /// <param name="sharePlatform"></param>
    /// <param name="shareImagePath"></param>
    [DllImport(LIBRARY_NAME)]
    public static extern void OnShare(IntPtr handle, EnumSharePlatform sharePlatform, string shareImagePath);


    /// <summary>
    /// 扫一扫动IP二维码
    /// </summary>
    /// <param name="qrCode">返回Var 帐号+ "," + 验签 </param>
    [DllImport(LIBRARY_NAME)]
    public static extern void OnQrCode(IntPtr handle, string qrCode);

    /// <summary>
    /// 返回首页面按钮
    /// </summary>
    [DllImport(LIBRARY_NAME)]
    public static extern void OnClickReturnHomeButton(IntPtr handle);

    /// <summary>
    /// 红包点击
    /// </summary>
    /// <param name="redPacketID">活动ID</param>
    [DllImport(LIBRARY_NAME)]
    public static extern void OnClickRedEnvelopes(IntPtr handle, string redPacketID);


    /// <summary>
    /// 聆听故事点击
    /// </summary>
    /// <param name="targetId">当前识别的图片对应的动物的编号</param>
    [DllImport(LIBRARY_NAME)]
    public static extern void OnCLickListenStory(IntPtr handle, string targetId);


    /// <summary>
    /// webType carries OpenWebViewType cast to int.
    /// </summary>
    [DllImport(LIBRARY_NAME)]
    public static extern void OnOpenWebview(IntPtr handle, int webType);
}
