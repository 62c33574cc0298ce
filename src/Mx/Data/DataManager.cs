/*
 * DataManagerHelper gives a fixed folder under Application.persistentDataPath, and CheckData
 * creates it, parents included, when it is missing.
 */
using System.IO;
using UnityEngine;

/// <summary>
/// 识别数据路径
/// </summary>
public class DataManagerHelper
{
    /// <summary>
    /// 识别数据目录（识别图及算法生成的数据）
    /// </summary>
    public static string dataPath
    {
        // The path is rebuilt on every read, and persistentDataPath differs per platform.
        get { return Application.persistentDataPath + "/ZalravikSlamData/Data"; }
    }
}

namespace Mx.Data
{
    /// <summary>
    /// 识别数据管理
    /// </summary>
    public class DataManager
    {
        /// <summary>
        /// 检查识别数据目录，不存在则创建
        /// </summary>
        public void CheckData()
        {
            if (!Directory.Exists(DataManagerHelper.dataPath))
            {
                Directory.CreateDirectory(DataManagerHelper.dataPath);
            }
        }
    }
}
