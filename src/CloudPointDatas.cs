using UnityEngine;
using Zalravik.Slam;

/// <summary>
/// 云端云点配置文件
/// </summary>
[System.Serializable]
public class CloudPointDatas
{
    [System.Serializable]
    public class SceneData
    {
        /// <summary>
        /// 场景
        /// </summary>
        public string name;
        /// <summary>
        /// 场景对应的云点文件
        /// </summary>
        public string mapFile;
        /// <summary>
        /// 场景对应的图片
        /// </summary>
        public string[] recog2DFiles;
    }

    /// <summary>
    /// Starts as an empty array rather than null, so iterating it before any data is filled in sees
    /// zero scenes.
    /// </summary>
    public SceneData[] datas = new SceneData[0];

}
