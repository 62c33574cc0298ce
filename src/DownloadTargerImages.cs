/*
 * Coroutine that downloads the target image, and for Type "1" also the preview image, of every
 * item whose version differs from the local table, and saves each one as Id.jpg. Each item is
 * written back into the local JSON file only when all of its files were saved. The callback hears
 * after every file attempt, and one last call with finish=true carries the error total. The caller
 * must drive it with StartCoroutine.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Brinofen.Util;
using UnityEngine;

/// <summary>
/// 下载识别图与预览图
/// </summary>
public class DownloadTargerImages
{
    /// <summary>
    /// 逐个下载版本有变化的识别图（动物另有预览图），保存为 Id.jpg 并写入本地表；每张图片下载后回报进度，最后以 finish=true 结束。
    /// </summary>
    public static IEnumerator Download(double volume, string localResPath, Dictionary<string, TargetImageJson> dicLocalData, List<TargetImageJson> updateList,
        string localTargetPath, string localPreviewPath, UpdateAssetCallBack updateCallBack)
    {
        int errorCount = 0;
        double finishVolume = 0;
        foreach (TargetImageJson item in updateList)
        {
            TargetImageJson local;
            // TryGetValue leaves local null for an id not yet in the table, and both checks below
            // then ask for every file of that item.
            dicLocalData.TryGetValue(item.Id, out local);
            List<KeyValuePair<string, string>> files = new List<KeyValuePair<string, string>>();
            if (local == null || local.TargetImageVersion != item.TargetImageVersion)
            {
                files.Add(new KeyValuePair<string, string>(item.TargetImageUrl, localTargetPath + "/" + item.Id + ".jpg"));
            }
            // Only Type "1" has a preview image. Any other type gets just the target image.
            if (item.Type == "1" && (local == null || local.PreviewImageVersion != item.PreviewImageVersion))
            {
                files.Add(new KeyValuePair<string, string>(item.PreviewImageUrl, localPreviewPath + "/" + item.Id + ".jpg"));
            }

            // itemOk turns false on the first failed file of this item and stays false. This keeps
            // the old version in the local table, so a later run tries the item again.
            bool itemOk = true;
            foreach (KeyValuePair<string, string> file in files)
            {
                WWW www = new WWW(file.Key);
                yield return www;
                if (!string.IsNullOrEmpty(www.error))
                {
                    DebugManager.LogWarning("DownloadTargerImages/下载失败！url:" + file.Key + " error:" + www.error);
                    errorCount++;
                    itemOk = false;
                }
                else
                {
                    File.WriteAllBytes(file.Value, www.bytes);
                    // finishVolume adds up the bytes actually received, not the Size values from
                    // the JSON. Failed files add nothing.
                    finishVolume += www.bytes.Length;
                }
                www.Dispose();
                if (updateCallBack != null)
                {
                    updateCallBack(null, errorCount, false, volume, finishVolume);
                }
            }

            // An item with no changed files has an empty list and is still written back, since
            // itemOk starts true.
            if (itemOk)
            {
                JsonTextUtil.Modify(localResPath, JsonUtility.ToJson(item), "Id", item.Id);
            }
        }

        if (updateCallBack != null)
        {
            // For example, two failed files give the message with count 2, errorCount 2 and finish
            // true. With no failures the message is null.
            updateCallBack(errorCount > 0 ? "识别图下载出错：" + errorCount : null, errorCount, true, volume, finishVolume);
        }
    }
}
