/*
 * Static helpers that report device state: the clock as 12-hour text, the network type, the
 * battery percentage and permission status. CheckNetWokerAndTips also opens a no-network tip,
 * picking a landscape or portrait prefab from the screen shape.
 */
using System;
using UnityEngine;
using FenraTo.UI;

/// <summary>
/// 获取设备信息
/// </summary>
public class GetDeviceInformation : MonoBehaviour
{
    #region >获取系统时间<

    /// <summary>
    /// 获取系统时间
    /// </summary>
    /// <returns></returns>
    public static string GetTime()
    {
        DateTime timeNow = DateTime.Now;
        // "hh" is 12-hour time, so 13:05 gives "01:05 PM" and 00:30 gives "12:30 AM".
        return timeNow.Hour >= 12 ? timeNow.ToString("hh:mm") + " PM" :
                                timeNow.ToString("hh:mm") + " AM";
    }
    #endregion

    #region >获取设备当前网络连接状态<

    /// <summary>
    /// 获取设备当前网络连接状态
    /// </summary>
    /// <returns>0：无连接网络</returns>
    /// <returns>1：WIFI</returns>
    /// <returns>>2：移动网络</returns>
    /// <returns>-1：初始状态（网络处于未知状态）</returns>
    public static EnumNetworkStatus GetNetWoker()
    {
        // None is returned only if internetReachability matches none of the three cases below.
        EnumNetworkStatus model = EnumNetworkStatus.None;
        //无网络
        if(Application.internetReachability == NetworkReachability.NotReachable)
        {
            model = EnumNetworkStatus.No;

        }
        //WIFI网络
        else if (Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork)
        {
            model = EnumNetworkStatus.Wif;
        }
        //移动网络   
        else if (Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork)
        {
            model = EnumNetworkStatus.Mobile;
        }
        return model;

    }
    /// <summary>
    /// 检查网络状态，无网络则打开提示
    /// </summary>
    /// <returns>true:表示有网；fales：表示无网</returns>
    public static bool CheckNetWokerAndTips()
    {
        bool isState = false;
        EnumNetworkStatus model = GetNetWoker();
        const string noNetworkTips = "网络连接不可用"; 
        // Both No and None count as offline.
        if (model == EnumNetworkStatus.No || model == EnumNetworkStatus.None)
        {
            isState = false;
            // A wider-than-tall screen uses the default tip prefab. Otherwise the vertical prefab
            // is loaded from a custom path.
            if (Screen.width > Screen.height)
            {
                UIManager.Instance.OpenUIAnew(EnumUIType.UiTips_SystemTwo, noNetworkTips);
            }
            else
            {
                UIManager.Instance.OpenUIAnewCustomPath(EnumUIType.UiTips_SystemTwo, "Ui/Tips/UiTips_SystemTwoVertical", noNetworkTips); 
            }
        }
        else
        {
            isState = true;
        }
        return isState;
    }
    #endregion

    #region >获取手机电池电量百分比<

    /// <summary>
    /// 获取手机电池电量百分比
    /// </summary>
    public static float GetBatteryLevel()
    {
        // batteryLevel is a 0–1 fraction, so 0.75 becomes 75. When the level is unavailable, Unity
        // reports -1, which becomes -100.
        float batteryLevelNow = float.Parse(SystemInfo.batteryLevel.ToString()) * 100;
        return batteryLevelNow;
    }
    #endregion

    #region >获取用户授权<
    /// <summary>
    /// 获取用户授权
    /// </summary>
    /// <returns><c>true</c>, if user authorization was gotten, <c>false</c> otherwise.</returns>
    /// <param name="userAuthorization">User authorization.</param>
    public static bool GetUserAuthorization(UserAuthorization userAuthorization)
    {

        return Application.HasUserAuthorization(userAuthorization);
    }
    #endregion
}
