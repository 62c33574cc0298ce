using UnityEngine;

namespace Brinofen.Network
{
    /// <summary>
    /// Every request reports through this one shape. key names the request.
    /// </summary>
    public delegate void HttpCallBack(string error, float progress, double finishVolume, string key, WWW www);
}
