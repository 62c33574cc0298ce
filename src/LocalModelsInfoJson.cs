/*
 * Serializable record that JsonUtility fills from the model-info reply. Size is text, which
 * ModelsUpdate parses as a number.
 */
using System;

/// <summary>
/// 模型信息（字段顺序与服务器一致）
/// </summary>
[Serializable]
public class LocalModelsInfoJson
{
    public string Id;
    public string Name;
    public string Version;
    public string Url;
    public string Size;
}
