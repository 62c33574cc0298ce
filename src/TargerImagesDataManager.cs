/*
 * Builds the list of target image files that exist on disk. It reads the JSON entries from the
 * list file and forms "<localTargetOutPath>/<Id>.jpg" for each one, keeping the path only if the
 * file is present. For example, Id "a1" with out path "/x" gives "/x/a1.jpg". A missing or empty
 * list file gives an empty array.
 */
using System.Collections.Generic;
using System.IO;
using Brinofen.Util;
using UnityEngine;

public class TargerImagesDataManager
{
    
    public static string[] GetImageFiles(string localResPath, string localTargetOutPath)
    {
        List<string> readData = JsonTextUtil.Read(localResPath);
        List<string> pathList = new List<string>();
        if (readData != null && readData.Count > 0)
        {
            for (int i = 0; i < readData.Count; i++)
            {
                string item = readData[i];
                TargetImageJson targetImageJson = JsonUtility.FromJson<TargetImageJson>(item);
                string targetPath = localTargetOutPath + "/" + targetImageJson.Id + ".jpg";
                // Listed entries whose image has not been downloaded are skipped, so the result
                // can be shorter than the list.
                if (File.Exists(targetPath))
                {
                    pathList.Add(targetPath);
                }
            }
        }

        string[] imageList = new string[pathList.Count];
        for (int i = 0; i < pathList.Count; i++)
        {
            imageList[i] = pathList[i];
        }

        return imageList;
    }

}
