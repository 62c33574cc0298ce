/*
 * Keeps local model info records in memory keyed by Id, filled in Awake from the JSON text file at
 * the user model's config path. Modify updates both the dictionary and the matching file entry.
 * GetInfoById reads only the dictionary and returns null for an unknown id.
 */
using System;
using System.Collections.Generic;
using Brinofen.Common;
using Mx.Res;
using Brinofen.Util;
using UnityEngine;

public class LocalModelsConfig : MonoSingleton<LocalModelsConfig> {
    private UserModel mUserModel;

    private Dictionary<string, LocalModelsInfoJson> dicLocalData;

    private void Awake()
    {
        mUserModel = FenraTo.Data.ModelMgr.Instance.GetModel<UserModel>();
        dicLocalData = new Dictionary<string, LocalModelsInfoJson>();
        Read();
    }

    private void OnDestroy()
    {
        dicLocalData.Clear();
    }

    public void Modify(LocalModelsInfoJson localModelsInfoJson)
    {
        // Upsert: an existing Id is replaced and a new one is added, so Add never meets a
        // duplicate key.
        if (dicLocalData.ContainsKey(localModelsInfoJson.Id))
        {
            dicLocalData[localModelsInfoJson.Id] = localModelsInfoJson;
        }else{
            dicLocalData.Add(localModelsInfoJson.Id, localModelsInfoJson);
        }

        string json = JsonUtility.ToJson(localModelsInfoJson);
        // The file entry is matched on its "Id" field and replaced with the full serialized
        // record.
        JsonTextUtil.Modify(mUserModel.LocalModelsConfigPath(), json, "Id", localModelsInfoJson.Id);
    }

    public LocalModelsInfoJson GetInfoById(string id)
    {
        LocalModelsInfoJson info = null;

        // TryGetValue leaves info null when the id is missing, and that null is returned.
        dicLocalData.TryGetValue(id, out info);

        return info;
        
    }




    private void Read(){
        List<string> readData = JsonTextUtil.Read(mUserModel.LocalModelsConfigPath());
        if(readData == null || readData.Count < 1){
            return;
        }
        for (int i = 0; i < readData.Count; i++)
        {
            LocalModelsInfoJson localModelsInfoJson = JsonUtility.FromJson<LocalModelsInfoJson>(readData[i]);
            // When the file lists an Id twice, the first entry is kept and later ones are skipped.
            if (!dicLocalData.ContainsKey(localModelsInfoJson.Id))
            {
                dicLocalData.Add(localModelsInfoJson.Id, localModelsInfoJson);
            }
        }
    }
}
