/*
 * Maps the running platform to a folder name. iPhone, the macOS editor and the macOS player give
 * "iOS"; the Windows editor and player give "Windows"; every other platform falls to "Android".
 */
using UnityEngine;

namespace Mx.Res
{
    /// <summary>
    /// 资源定义
    /// </summary>
    public class AssetDefine
    {
        /// <summary>
        /// 当前平台的 AssetBundle 目录名
        /// </summary>
        public static string GetPlatformName()
        {
            switch (Application.platform)
            {
                case RuntimePlatform.IPhonePlayer:
                case RuntimePlatform.OSXEditor:
                case RuntimePlatform.OSXPlayer:
                    return "iOS";
                case RuntimePlatform.WindowsEditor:
                case RuntimePlatform.WindowsPlayer:
                    return "Windows";
                default:
                    return "Android";
            }
        }
    }
}
