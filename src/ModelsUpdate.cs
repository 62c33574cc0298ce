/*
 * Chains two HTTP requests. The first gets one model's info by id. If the local config lacks that
 * version or model.data is missing, the second downloads the package, writes it under the
 * lowercased model name and records the info in LocalModelsConfig. Failures go through Report,
 * which logs the error and passes it with finished=false. Success passes a null error with
 * finished=true.
 */
using System;
using System.IO;
using Brinofen.Common;
using Brinofen.Network;
using UnityEngine;

/// <summary>
/// 模型更新：向服务器查询模型信息，本地没有或版本不同时下载模型包并记录到本地模型配置。
/// </summary>
public class ModelsUpdate : MonoSingleton<ModelsUpdate>
{
    public void Download(string id, UpdateModelsCallBack updateModelsCallBack)
    {
        UserModel userModel = FenraTo.Data.ModelMgr.Instance.GetModel<UserModel>();
        string url = UserModel.SERVER_MODELS_INFO_LIST_URL + Encryption.Get() + "&id=" + id;
        HttpManage.Instance.Get("ModelRequest", url, delegate (string error, float progress, double finishVolume, string key, WWW www)
        {
            if (!string.IsNullOrEmpty(error))
            {
                Report(updateModelsCallBack, GetType() + "/Download/获取模型信息失败！error:" + error, null, 0, 0);
                return;
            }

            LocalModelsInfoJson info;
            try
            {
                // JsonUtility throws on malformed text, and that is caught and reported as a parse
                // error.
                info = JsonUtility.FromJson<LocalModelsInfoJson>(www.text);
            }
            catch (Exception e)
            {
                Report(updateModelsCallBack, GetType() + "/Download/Json解析错误！" + e, null, 0, 0);
                return;
            }

            // For example, Name "Tiger" gives LocalModelsPath()/tiger/model.data.
            string modelPath = userModel.LocalModelsPath() + "/" + info.Name.ToLower() + "/model.data";
            LocalModelsInfoJson local = LocalModelsConfig.Instance.GetInfoById(info.Id);
            // A missing file forces a new download even when the recorded version matches.
            if (local != null && local.Version == info.Version && File.Exists(modelPath))
            {
                DebugManager.Log(GetType() + "/Download/模型已是最新：" + info.Name);
                // An up-to-date model reports zero for both volume and finished volume.
                updateModelsCallBack?.Invoke(null, info.Name, true, 0, 0);
                return;
            }
            DownloadModel(info, modelPath, updateModelsCallBack);
        });
    }

    private void DownloadModel(LocalModelsInfoJson info, string modelPath, UpdateModelsCallBack updateModelsCallBack)
    {
        double volume;
        // Size arrives as text. If it does not parse, volume stays 0 and is still passed to the
        // callback.
        double.TryParse(info.Size, out volume);
        DebugManager.Log(GetType() + "/DownloadModel/下载模型：" + info.Name + " url:" + info.Url);
        HttpManage.Instance.Get("ModelDownload", info.Url, delegate (string error, float progress, double finishVolume, string key, WWW www)
        {
            if (!string.IsNullOrEmpty(error))
            {
                Report(updateModelsCallBack, GetType() + "/DownloadModel/下载模型失败！error:" + error, info.Name, volume, 0);
                return;
            }

            // CreateDirectory builds any missing parent folders and does nothing if the folder
            // already exists.
            Directory.CreateDirectory(Path.GetDirectoryName(modelPath));
            File.WriteAllBytes(modelPath, www.bytes);
            // The config changes only after the file is written. If the write throws, the old
            // version stays recorded and the next check downloads again.
            LocalModelsConfig.Instance.Modify(info);
            updateModelsCallBack?.Invoke(null, info.Name, true, volume, finishVolume);
        });
    }

    private void Report(UpdateModelsCallBack updateModelsCallBack, string error, string modelName, double volume, double finishVolume)
    {
        Debug.LogError(error);
        updateModelsCallBack?.Invoke(error, modelName, false, volume, finishVolume);
    }
}
