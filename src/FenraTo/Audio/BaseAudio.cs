/*
声音管理器
基础声音管理BaseAudio负责管理所有声音的开关和总声音大小的控制
*/
using System.Collections.Generic;
using UnityEngine;

namespace FenraTo.Audio
{
    /// <summary>
    /// 基础声音管理类
    /// </summary>
    public class BaseAudio : MonoBehaviour
    {

        #region 变量

        /// <summary>
        /// 背景声音
        /// </summary>
        private Dictionary<string, AudioSource> backgroundAudioDic;
        /// <summary>
        /// 音效声音的存储集合
        /// </summary>
        private Dictionary<string, AudioSource> effectAudioDic;

        #endregion

        #region 属性
        /// <summary>
        /// 是否开启背景声音
        /// </summary>
        public bool BackgroundAudio
        {
            // Stored inverted in PlayerPrefs: 0 means on, 1 means off, and a missing key reads as
            // on. So a fresh install starts with background sound enabled.
            get
            {
                if (PlayerPrefs.HasKey(AudioDefines.ISOPENBACKGROUNDAUDIO))
                {
                    return PlayerPrefs.GetInt(AudioDefines.ISOPENBACKGROUNDAUDIO) == 0 ? true : false;
                }
                else
                {
                    return true;
                }
            }
            // Private, so the flag changes only through OpenVolume, CloseVolume and SetVolume.
            // Each write goes to PlayerPrefs at once, with no Save call here.
            private set
            {
                if (value)
                {
                    PlayerPrefs.SetInt(AudioDefines.ISOPENBACKGROUNDAUDIO, 0);
                }
                else
                {
                    PlayerPrefs.SetInt(AudioDefines.ISOPENBACKGROUNDAUDIO, 1);
                }
            }
        }

        /// <summary>
        /// 是否开启音效
        /// </summary>
        public bool EffectAudio
        {
            // Uses the same encoding as BackgroundAudio: a stored 0 reads as on, 1 as off, and a
            // missing key as on.
            get
            {
                if (PlayerPrefs.HasKey(AudioDefines.ISOPENEFFECTAUDIO))
                {
                    return PlayerPrefs.GetInt(AudioDefines.ISOPENEFFECTAUDIO) == 0 ? true : false;
                }
                else
                {
                    return true;
                }
            }
            private set
            {
                if (value)
                {
                    PlayerPrefs.SetInt(AudioDefines.ISOPENEFFECTAUDIO, 0);
                }
                else
                {
                    PlayerPrefs.SetInt(AudioDefines.ISOPENEFFECTAUDIO, 1);
                }
            }
        }

        /// <summary>
        /// 背景声音音量大小 0~1
        /// </summary>
        public float BackgroundAudioVolume
        {
            // Defaults to full volume 1.0 until a value has been stored. The stored float is
            // returned as written, without clamping to 0~1.
            get
            {
                if (PlayerPrefs.HasKey(AudioDefines.BACKGROUNDAUDINVOLUME))
                {
                    return PlayerPrefs.GetFloat(AudioDefines.BACKGROUNDAUDINVOLUME);
                }
                else
                {
                    return 1.0f;
                }
            }

            private set
            {
                PlayerPrefs.SetFloat(AudioDefines.BACKGROUNDAUDINVOLUME, value);
            }
        }

        /// <summary>
        /// 音效音量大小 0~1
        /// </summary>
        public float EffectAudioVolume
        {
            // Same default and storage as BackgroundAudioVolume, under its own key.
            get
            {
                if (PlayerPrefs.HasKey(AudioDefines.EFFECTAUDIOVOLUME))
                {
                    return PlayerPrefs.GetFloat(AudioDefines.EFFECTAUDIOVOLUME);
                }
                else
                {
                    return 1.0f;
                }
            }

            private set
            {
                PlayerPrefs.SetFloat(AudioDefines.EFFECTAUDIOVOLUME, value);
            }
        }

        #endregion

        #region 构造
        /// <summary>
        /// Each registry maps an id to the AudioSource playing it, one registry per sound type.
        /// Both are built at construction so Add works before Awake.
        /// </summary>
        private BaseAudio()
        {
            backgroundAudioDic = new Dictionary<string, AudioSource>();
            effectAudioDic = new Dictionary<string, AudioSource>();
        }

        #endregion

        #region 方法	

        #region 生命周期

        /// <summary>
        /// Created lazily on a hidden _BaseAudio object. Awake also points the field at any
        /// BaseAudio that wakes, so the last one to wake is returned.
        /// </summary>
        private static BaseAudio instance;

        public static BaseAudio Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new GameObject("_BaseAudio").AddComponent<BaseAudio>();
                }
                return instance;
            }
        }


        private void Awake()
        {
            instance = this;
            // Reading the four properties here logs the persisted settings, with defaults shown
            // for keys not yet stored.
            Debug.Log("背景声音是否打开：" + BackgroundAudio
                      + "\t音效是否打开：" + EffectAudio
                      + "\t背景声音音量：" + BackgroundAudioVolume
                      + "\t音效音量：" + EffectAudioVolume);
        }

        /// <summary>
        /// Only references are dropped; the sources and their GameObjects are left alone.
        /// </summary>
        private void OnDestroy()
        {
            backgroundAudioDic.Clear();
            effectAudioDic.Clear();
        }

        #endregion

        #region 共有

        /// <summary>
        /// 添加声音
        /// </summary>
        /// <param name="type">声音类型</param>
        /// <param name="id">声音ID</param>
        /// <param name="audio">声音</param>
        public bool Add(EnumAudioType type, string id, AudioSource audio)
        {
            // Stays false for a rejected source, so callers can tell the id was not registered.
            bool isAdd = false;
            switch (type)
            {
                case EnumAudioType.Background:
                    // A repeated id within one type is rejected, but the same id may be registered
                    // once as background and once as effect.
                    if (backgroundAudioDic.ContainsKey(id) || audio == null)
                    {
                        isAdd = false;
                    }
                    else
                    {
                        // The current switch is applied on registration, so a sound added while
                        // background audio is off starts muted. Add itself only ever sets mute to
                        // true.
                        if (!BackgroundAudio)
                        {
                            audio.mute = true;
                        }

                        // For example, with a stored volume of 0.3, a newly registered source gets
                        // volume 0.3 even when it is muted.
                        audio.volume = this.BackgroundAudioVolume;
                        backgroundAudioDic.Add(id, audio);
                        isAdd = true;
                    }
                    break;
                case EnumAudioType.Effect:
                    if (effectAudioDic.ContainsKey(id) || audio == null)
                    {
                        isAdd = false;
                    }
                    else
                    {
                        if (!EffectAudio)
                        {
                            audio.mute = true;
                        }

                        audio.volume = this.EffectAudioVolume;
                        effectAudioDic.Add(id, audio);
                        isAdd = true;
                    }
                    break;
                // All and any other value land here, so registering with All fails and returns
                // false.
                default:
                    Debug.LogWarning(this.GetType() + "/Add()/添加声音失，EnumAudioType非法！type：" + type);
                    break;
            }

            return isAdd;
        }

        /// <summary>
        /// 移除声音
        /// </summary>
        /// <param name="type">声音类型</param>
        /// <param name="id">声音的ID</param>
        public void Romove(EnumAudioType type, string id)
        {
            switch (type)
            {
                case EnumAudioType.Background:
                    if (!backgroundAudioDic.ContainsKey(id))
                    {
                        // An id not registered for that type is ignored, so removing twice or with
                        // the wrong type does nothing.
                        return;
                    }
                    else
                    {
                        backgroundAudioDic.Remove(id);
                    }
                    break;
                case EnumAudioType.Effect:
                    if (!effectAudioDic.ContainsKey(id))
                    {
                        return;
                    }
                    else
                    {
                        effectAudioDic.Remove(id);
                    }
                    break;
                default:
                    Debug.LogWarning(this.GetType() + "/Romove()/移除声音失败，EnumAudioType非法！type：" + type);
                    break;
            }
        }

        /// <summary>
        /// 打开声音
        /// </summary>
        /// <param name="type"></param>
        public void OpenVolume(EnumAudioType type)
        {
            // Unmutes the chosen type and keeps its saved volume. All applies to both types, and
            // any other value changes nothing.
            if (type == EnumAudioType.Background)
            {
                OpenOrCloseBackgroundAudio(true, BackgroundAudioVolume);
            }
            else if (type == EnumAudioType.Effect)
            {
                OpenOrCloseEffectAudio(true, EffectAudioVolume);
            }
            else if (type == EnumAudioType.All)
            {
                OpenOrCloseBackgroundAudio(true, BackgroundAudioVolume);
                OpenOrCloseEffectAudio(true, EffectAudioVolume);
            }
        }


        /// <summary>
        /// 关闭声音
        /// </summary>
        /// <param name="type"></param>
        public void CloseVolume(EnumAudioType type)
        {
            // Mutes the chosen type and persists the off state. The saved volume is rewritten
            // unchanged, so reopening later restores it.
            if (type == EnumAudioType.Background)
            {
                OpenOrCloseBackgroundAudio(false, BackgroundAudioVolume);
            }
            else if (type == EnumAudioType.Effect)
            {
                OpenOrCloseEffectAudio(false, EffectAudioVolume);
            }
            else if (type == EnumAudioType.All)
            {
                OpenOrCloseBackgroundAudio(false, BackgroundAudioVolume);
                OpenOrCloseEffectAudio(false, EffectAudioVolume);
            }
        }

        /// <summary>
        /// 设定声音大小
        /// </summary>
        /// <param name="type"></param>
        /// <param name="value"></param>
        public void SetVolume(EnumAudioType type, float value)
        {
            // Setting a volume also turns the type on. For example, SetVolume(Effect, 0.5f) stores
            // on and 0.5, and every live effect source is then unmuted and set to 0.5.
            if (type == EnumAudioType.Background)
            {
                OpenOrCloseBackgroundAudio(true, value);
            }
            else if (type == EnumAudioType.Effect)
            {
                OpenOrCloseEffectAudio(true, value);
            }
            else if (type == EnumAudioType.All)
            {
                OpenOrCloseBackgroundAudio(true, value);
                OpenOrCloseEffectAudio(true, value);
            }
        }

        #endregion

        #region 私有
        private void OpenOrCloseBackgroundAudio(bool isOpen, float volume)
        {
            // The flag and the volume are persisted before the loop, so they are saved even when no
            // source is registered.
            BackgroundAudio = isOpen;
            // The loop reads the volume back through the property, which returns the value just
            // stored.
            BackgroundAudioVolume = volume;
            // Keys are copied so entries can be removed inside the loop. A source whose object has
            // been destroyed compares equal to null under Unity's equality, so it is dropped from
            // the registry instead of updated.
            foreach (string key in new List<string>(backgroundAudioDic.Keys))
            {
                if (backgroundAudioDic[key] != null)
                {
                    backgroundAudioDic[key].mute = !isOpen;
                    backgroundAudioDic[key].volume = BackgroundAudioVolume;
                }
                else
                {
                    backgroundAudioDic.Remove(key);
                }
            }
        }

        /// <summary>
        /// Mirrors OpenOrCloseBackgroundAudio for effect sources. The switch and volume are saved
        /// first, then live sources get the new mute state and volume, and destroyed ones are
        /// removed.
        /// </summary>
        private void OpenOrCloseEffectAudio(bool isOpen, float volume)
        {
            EffectAudio = isOpen;
            EffectAudioVolume = volume;
            foreach (string key in new List<string>(effectAudioDic.Keys))
            {
                if (effectAudioDic[key] != null)
                {
                    effectAudioDic[key].mute = !isOpen;
                    effectAudioDic[key].volume = EffectAudioVolume;
                }
                else
                {
                    effectAudioDic.Remove(key);
                }
            }
        }
        #endregion

        #endregion
    }
}
