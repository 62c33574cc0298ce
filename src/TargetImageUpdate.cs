/*
 * Compares the server's list of target images with the local list to decide what must be
 * downloaded. CheckRes resets the shared state, reloads the local list and requests the server
 * list. Once the response is complete it parses each entry and queues any entry that is missing
 * locally or differs from its local copy. It then sums the download size, deletes local files and
 * list entries the server no longer has, and reports error, count and formatted size. Download
 * runs CheckRes first and, on success, passes the dictionaries, update list and size that this
 * check filled to the download coroutine.
 */
using System;
using System.Collections.Generic;
using Brinofen.Common;
using Mx.Res;
using Brinofen.Util;
using UnityEngine;
using LitJson;
using Brinofen.Network;
using System.IO;

/// <summary>
/// 识别图更新
/// </summary>
public class TargetImageUpdate : MonoSingleton<TargetImageUpdate> {

    /// <summary>
    /// Server entries from the latest response, keyed by Id with the first occurrence kept.
    /// ClearRubbish uses them to find local entries the server no longer lists.
    /// </summary>
    private Dictionary<string, TargetImageJson> dicServerData = new Dictionary<string, TargetImageJson>();

    /// <summary>
    /// 本地数据字典
    /// </summary>
    private Dictionary<string, TargetImageJson> dicLocalData = new Dictionary<string, TargetImageJson>();

    /// <summary>
    /// 需要更新的资源列表
    /// </summary>
    private List<TargetImageJson> updateList = new List<TargetImageJson>();

    /// <summary>
    /// Declared but never filled.
    /// </summary>
    private List<TargetImageJson> errorList = new List<TargetImageJson>();

    private UserModel mUserModel;
    /// <summary>
    /// 本地图片信息
    /// </summary>
    private string localResPath;

    /// <summary>
    /// 服务器图片信息
    /// </summary>
    private string serverResPath;

    /// <summary>
    /// 需要下载的文件
    /// </summary>
    private List<string> needDownFiles;

    /// <summary>
    /// 是否更新本地版本文件
    /// </summary>
    private bool needUpdateLocalVersionFile = false;

    /// <summary>
    /// 需要更新的大小
    /// </summary>
    private double volume = 0f;


    private void Awake()
    {
        mUserModel = FenraTo.Data.ModelMgr.Instance.GetModel<UserModel>();
        // The local list path is fixed here. Later reads, deletes and the download coroutine all
        // use it.
        localResPath = mUserModel.LocalTargetImagesListPath();
    }



    public void CheckRes(CheckResCallback checkResCallback)
    {
        // Reset first so that repeated checks do not add to the previous result. dicLocalData is
        // reloaded by ChecklocalRes.
        dicServerData.Clear();
        updateList.Clear();
        volume = 0f;

        ChecklocalRes();


        // The request URL is the server list path with the value of Encryption.Get appended.
        serverResPath = UserModel.SERVER_TARGET_Images_LIST_PATH + Encryption.Get();
        HttpManage.Instance.Get("CheckResoucresUpdate", serverResPath, delegate (string error, float progress, double finishVolume, string key, WWW www) {
            // On a request error nothing is parsed, and the callback gets the error with count 0
            // and "0KB".
            if (!string.IsNullOrEmpty(error))
            {
                DebugManager.LogError(GetType() + "/CheckRes/检测识别图更新失败！ error：" + error, true);
                if (checkResCallback != null)
                {
                    checkResCallback(error, 0, "0KB");
                }

                return;
            }

            // Calls made while progress is below 1 are ignored. The list is parsed once progress
            // reaches 1.
            if (progress >= 1)
            {
                try
                {
                    JsonData jd = JsonMapper.ToObject(www.text);
                    for (int i = 0; i < jd.Count; i++)
                    {
                        // Each array element is written back to text by LitJson and then read into
                        // TargetImageJson by JsonUtility.
                        TargetImageJson targetImageJson = JsonUtility.FromJson<TargetImageJson>(JsonMapper.ToJson(jd[i]));
                        if (!dicServerData.ContainsKey(targetImageJson.Id))
                        {
                            dicServerData.Add(targetImageJson.Id, targetImageJson);


                            bool localExistence = false;
                            string serverJsonReadData = JsonMapper.ToJson(jd[i]);
                            if (dicLocalData.ContainsKey(targetImageJson.Id))
                            {
                                TargetImageJson localJson;
                                dicLocalData.TryGetValue(targetImageJson.Id, out localJson);
                                String localJsonReadData = JsonUtility.ToJson(localJson);
                                // The match is textual: an entry counts as unchanged only when the
                                // JsonUtility output of the local record and the LitJson output of
                                // the server element are identical strings.
                                if (localJsonReadData.Equals(serverJsonReadData))
                                {
                                    localExistence = true;
                                }
                            }

                            if (!localExistence)
                            {
                                updateList.Add(targetImageJson);
                            }
                        }
                    }

                    // 计算大小
                    CalculationSize();

                    // 清理冗余
                    ClearRubbish();

                    if (checkResCallback != null)
                    {
                        checkResCallback(null, updateList.Count, StringUtil.ByteConversion(volume));
                    }
                    DebugManager.Log("需要更新资源数量：" + updateList.Count + " Size:" + StringUtil.ByteConversion(volume));

                }
                catch (Exception ex)
                {
                    // Any exception in parsing, sizing or cleanup is reported through the callback
                    // with count 0 and "0KB". Reporting it this way means Download does not start.
                    if (checkResCallback != null)
                    {
                        checkResCallback(GetType() + "/CheckRes/Json解析错误！" + ex, 0, "0KB");
                    }
                    DebugManager.LogError(GetType() + "/CheckRes/Json解析错误！" + ex);
                }
            }

        });
    }

    public void Download(UpdateAssetCallBack updateCallBack)
    {
        // If the check fails, nothing is downloaded and updateCallBack is not called.
        CheckRes(delegate (string error, int count, string size)
        {
            if (string.IsNullOrEmpty(error))
            {
                // Passes volume, dicLocalData and updateList exactly as CheckRes left them.
                StartCoroutine(DownloadTargerImages.Download(volume, localResPath, dicLocalData, updateList, mUserModel.LocalTargetPath(),mUserModel.LocalPreviewImagePath(), updateCallBack));
            }
        });
    }

    /// <summary>
    /// 检查本地资源
    /// </summary>
    private void ChecklocalRes()
    {
        // Cleared before each reload. When an Id appears twice in the file, the first entry is
        // kept.
        dicLocalData.Clear();
        List<string> readData = JsonTextUtil.Read(localResPath);
        if(readData != null && readData.Count > 0)
        {
            for (int i = 0; i < readData.Count; i++)
            {
                string item = readData[i];
                TargetImageJson targetImageJson = JsonUtility.FromJson<TargetImageJson>(item);
                if (!dicLocalData.ContainsKey(targetImageJson.Id))
                {
                    dicLocalData.Add(targetImageJson.Id, targetImageJson);
                }
            }
        }
    }


    /// <summary>
    /// 计算需要更新的文件大小
    /// </summary>
    private void CalculationSize()
    {
        // An Id new to the device adds its target size, plus its preview size when Type is "1". A
        // known Id adds each size whose version changed. For example, a new entry with target size
        // "2048", Type "1" and preview size "512" adds 2560. A known entry whose only change is a
        // different preview version, with Type "1", adds 512. An entry that differs only in other
        // fields adds nothing.
        for (int i = 0; i < updateList.Count; i++)
        {
            TargetImageJson targetImage = updateList[i];
            if (!dicLocalData.ContainsKey(targetImage.Id)) {
                // int.Parse throws on a non-numeric size, and the catch in CheckRes reports it.
                volume += int.Parse(targetImage.TargetImageSize);

                if (targetImage.Type.Equals("1"))
                {
                    volume += int.Parse(targetImage.PreviewImageSize);
                }
            }
            else
            {
                TargetImageJson value;
                dicLocalData.TryGetValue(targetImage.Id, out value);
                if (!value.TargetImageVersion.Equals(targetImage.TargetImageVersion))
                {
                    volume += int.Parse(targetImage.TargetImageSize);
                }

                if (!value.PreviewImageVersion.Equals(targetImage.PreviewImageVersion) && targetImage.Type.Equals("1"))
                {
                    volume += int.Parse(targetImage.PreviewImageSize);
                }
            }
        }
    }


    /// <summary>
    /// 清理冗余
    /// </summary>
    private void ClearRubbish()
    {
        // dicLocalData is only read here, so enumerating its keys while deleting files and list
        // entries is allowed. The dictionary itself keeps the removed ids.
        foreach (var item in dicLocalData.Keys)
        {
            if (!dicServerData.ContainsKey(item))
            {
                string targetPath = mUserModel.LocalTargetPath() + "/" + item + ".jpg";
                // Both the target image and the preview image use "<Id>.jpg" in their own folders.
                // Each is deleted only if it exists.
                string imagePath = mUserModel.LocalPreviewImagePath() + "/" + item + ".jpg";
                if (File.Exists(targetPath))
                {
                    File.Delete(targetPath);
                }
                if (File.Exists(imagePath))
                {
                    File.Delete(imagePath);
                }

                JsonTextUtil.Delete(localResPath, "Id",item);
                DebugManager.Log("清理冗余：" + item);
            }
        }
    }

}
