/*
 * Gates every log call on one private flag, which is set to true here and changed by no shown
 * code. Each call is forwarded to UnityEngine.Debug at the matching level. The message overloads
 * log the text as is. The params overloads use Debug's Format methods, so braces in the format
 * string act as placeholders.
 */
using UnityEngine;

/// <summary>
/// 是否启用调试模式
/// </summary>
public static class DebugManager
{
    //通过enableLog这个bool开关管理，不需要输出日志时
    //把它的值改为false就可以了  
    private static bool enableLog = true;


    /// <summary>
    /// message is logged as it is. All output stops when enableLog is false.
    /// </summary>
    public static void Log(string message, bool isUpload = false)
    {
        if (enableLog)
        {
            Debug.Log(message);
        }
    }
    public static void Log(string format, params object[] args)
    {
        if (enableLog)
        {
            Debug.LogFormat(format, args);
        }
    }
    public static void LogError(string message, bool isUpload = false)
    {
        if (enableLog)
        {
            Debug.LogError(message);
        }
    }
    public static void LogError(string format, params object[] args)
    {
        if (enableLog)
        {
            Debug.LogErrorFormat(format, args);
        }
    }
    public static void LogWarning(string message, bool isUpload = false)
    {
        if (enableLog)
        {
            Debug.LogWarning(message);
        }
    }
    public static void LogWarning(string format, params object[] args)
    {
        if (enableLog)
        {
            Debug.LogWarningFormat(format, args);
        }
    }

}
