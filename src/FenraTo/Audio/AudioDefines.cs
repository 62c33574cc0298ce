using UnityEngine;

namespace FenraTo.Audio
{
    /// <summary>
    /// 声音预定义类
    /// </summary>
    public class AudioDefines
    {
        /// <summary>
        /// 是否开启背景声音
        /// </summary>
        public const string ISOPENBACKGROUNDAUDIO = "IsOpenBackgroundAudio";
        /// <summary>
        /// 是否开启音效
        /// </summary>
        public const string ISOPENEFFECTAUDIO = "IsOpenEffectAudio";
        /// <summary>
        /// 背景音量大小
        /// </summary>
        public const string BACKGROUNDAUDINVOLUME = "BackgroundAudinVolume";
        /// <summary>
        /// 音效音量大小
        /// </summary>
        public const string EFFECTAUDIOVOLUME = "EffectAudioVolume";
    }

    /// <summary>
    /// 声音路径
    /// </summary>
    public class AudioPath
    {
        /// <summary>
        /// 摄像机拍照声音
        /// </summary>
        public const string CAMERA = "Audio/Camera";
        /// <summary>
        /// 扫描声音
        /// </summary>
        public const string SCANING = "Audio/Scanning";
        /// <summary>
        /// 开灯关灯声音
        /// </summary>
        public const string LIGHT = "Audio/light";

        /// <summary>
        /// 按钮背音
        /// </summary>
        public const string CLICKBUTTON = "Audio/ClickButton";
    }
}
