/*
 * Loads the local target image list once, in Awake, into a dictionary keyed by Id and a list in
 * file order. The first entry for a duplicated Id is kept. Read runs only from Awake, so later
 * changes to the file are not seen by this instance. GetInfoById returns null for an unknown id.
 */
using System;
using System.Collections.Generic;
using Brinofen.Common;
using Mx.Res;
using Brinofen.Util;
using UnityEngine;

public class TartgetConfig : MonoSingleton<TartgetConfig> {
    private UserModel mUserModel;

    private Dictionary<string, TargetImageJson> dicLocalData;

    private List<TargetImageJson> allDataList;
    private string localResPath;

    private void Awake()
    {
        mUserModel = FenraTo.Data.ModelMgr.Instance.GetModel<UserModel>();
        dicLocalData = new Dictionary<string, TargetImageJson>();
        allDataList = new List<TargetImageJson>();
        localResPath = mUserModel.LocalTargetImagesListPath();
        Read();
    }

    public TargetImageJson GetInfoById(string id)
    {
        TargetImageJson info = null;

        dicLocalData.TryGetValue(id, out info);

        return info;
    }

    public List<TargetImageJson> GetAllData()
    {
        // Returns the stored list itself, not a copy, so a caller that changes it changes this
        // config.
        return allDataList;
    }

    private void Read(){
        List<string> readData = JsonTextUtil.Read(localResPath);
        if(readData == null || readData.Count < 1){
            return;
        }
        for (int i = 0; i < readData.Count; i++)
        {
            TargetImageJson targetImageJson = JsonUtility.FromJson<TargetImageJson>(readData[i]);
            // Duplicates are skipped for both collections, so the list and the dictionary hold the
            // same entries.
            if (!dicLocalData.ContainsKey(targetImageJson.Id))
            {
                dicLocalData.Add(targetImageJson.Id, targetImageJson);
                allDataList.Add(targetImageJson);
            }
        }
    }
}
