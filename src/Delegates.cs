/*
 * Callback signatures for model-update checks, resource checks, asset-bundle load completion and
 * asset or model download progress; each reports an error string first, then its results.
 */
using UnityEngine;

public delegate void CheckModelsUpdateCallback(string error, string modelName, bool update, double size, string url, string version);

public delegate void CheckResCallback(string error, int count, string size);

public delegate void DelLoadComplete(string error, string abName);

public delegate void UpdateAssetCallBack(string error, int errorCount, bool finish, double volume, double finishVolume);

public delegate void UpdateModelsCallBack(string error, string modelName, bool finish, double volume, double finishVolume);
