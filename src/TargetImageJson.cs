/*
 * Serializable record for one target image, read and written with JsonUtility. The downloader
 * compares the Version strings exactly, and Type "1" adds a preview image.
 */
using System;

/// <summary>
/// 识别图信息（字段顺序与服务器一致）
/// </summary>
[Serializable]
public class TargetImageJson
{
    public string Id;
    /// <summary>
    /// 1：动物；2：红包
    /// </summary>
    public string Type;
    public string CnName;
    public string EnName;
    public string LaName;
    public string TargetImageUrl;
    public string TargetImageSize;
    public string TargetImageVersion;
    public string PreviewImageUrl;
    public string PreviewImageSize;
    public string PreviewImageVersion;
}
