/*
声音管理器
基础声音管理BaseAudio负责管理所有声音的开关和总声音大小的控制
音效播放AudioPlay声音的控制播放
*/

using FenraTo.Audio;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using System;

namespace FenraTo.Audio
{
    /// <summary>
    /// 声音管理器
    /// </summary>
    public class AudioManager : MonoBehaviour
    {

        #region 变量 

        /// <summary>
        /// 已经播放的声音集合
        /// </summary>
        private Dictionary<string, AudioPlay> audioDic;


        #endregion

        #region 构造
        /// <summary>
        /// The dictionary is created at construction, so it exists before Awake and before the
        /// first call through Instance. AddComponent constructs the component itself.
        /// </summary>
        private AudioManager()
        {
            audioDic = new Dictionary<string, AudioPlay>();
        }

        #endregion

        #region 方法	


        #region 生命周期 


        /// <summary>
        /// Instance creates a hidden _AudioManager object on first use. Awake lets any AudioManager
        /// that wakes later replace the cached one. AddComponent runs Awake at once, so the created
        /// object assigns itself to the field twice.
        /// </summary>
        private static AudioManager instance;

        public static AudioManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new GameObject("_AudioManager").AddComponent<AudioManager>();
                }
                return instance;
            }
        }

        private void Awake()
        {
            instance = this;
        }

        /// <summary>
        /// Clearing only drops the references; the AudioPlay objects are not destroyed here.
        /// </summary>
        private void OnDestroy()
        {
            audioDic.Clear();
        }

        #endregion

        #region  共有

        /// <summary>
        /// 从Resources加载声音
        /// </summary>
        /// <param name="type">声音类型</param>
        /// <param name="id">声音ID</param>
        /// <param name="target">声音目标父类</param>
        /// <param name="isLoop">是否循环</param>
        /// <param name="isDelete">是否在播放完声音之后删除</param>
        /// <param name="callback">声音播放动作回调</param>
        /// <returns>声音播放类</returns>
        public AudioPlay CreateForResources(EnumAudioType type, string id, Transform target = null, bool isLoop = false, bool isDelete = true, AudioPlayCallback callback = null)
        {
            // The id doubles as the Resources path, e.g. AudioPath.CAMERA. The returned AudioPlay
            // is not started, so the caller must call Play. If the id is already registered, the
            // existing AudioPlay is returned and the other arguments are ignored.
            return GetAudioPlay(type, id, LoadResources(id), target, isLoop, isDelete, callback);
        }

        /// <summary>
        /// 关闭声音
        /// </summary>
        /// <param name="idArr">要关闭的声音ID集合</param>
        public void Close(params String[] idArr)
        {
            for (int i = 0; i < idArr.Length; ++i)
            {
                string id = idArr[i];
                // Unknown ids are skipped. Delete removes the entry from audioDic through Remove,
                // which is fine here because only idArr is being iterated.
                if (audioDic.ContainsKey(id))
                {
                    AudioPlay play = audioDic[id];
                    play.Delete();
                }
            }
        }


        /// <summary>
        /// 移除声音
        /// </summary>
        /// <param name="id"></param>
        public void Remove(string id)
        {
            if (audioDic.ContainsKey(id))
            {
                audioDic.Remove(id);
            }
        }

        /// <summary>
        /// 关闭所有声音
        /// </summary>
        public void CloseAll()
        {
            // Keys are copied first because each Delete calls back into Remove and would change
            // the dictionary during enumeration.
            foreach (string key in new List<string>(audioDic.Keys))
            {
                AudioPlay play = audioDic[key];
                play.Delete();
            }

            audioDic.Clear();
        }

        /// <summary>
        /// 打开声音
        /// </summary>
        /// <param name="type">声音类型</param>    
        public void OpenAllVolume(EnumAudioType type)
        {
            BaseAudio.Instance.OpenVolume(type);
        }

        /// <summary>
        /// 关闭声音
        /// </summary>
        /// <param name="type">声音类型</param>
        public void CloseAllVolume(EnumAudioType type)
        {
            BaseAudio.Instance.CloseVolume(type);
        }

        /// <summary>
        /// 停止播放声音
        /// </summary>
        public void StopAllAudio()
        {
            // Iterating the live keys works here because Stop leaves the dictionary unchanged.
            // Entries stay registered and can be played again.
            foreach (var key in audioDic.Keys)
            {
                AudioPlay play = audioDic[key];
                play.Stop();
            }
        }

        /// <summary>
        /// 设定声音大小
        /// </summary>
        /// <param name="type">声音类型</param>
        /// <param name="value">声音大小 0~1</param>
        public void SetAllVolume(EnumAudioType type, float value)
        {
            // BaseAudio also unmutes that type when a volume is set.
            BaseAudio.Instance.SetVolume(type, value);
        }

        #endregion

        #region 私有


        /// <summary>
        /// 获取声音类
        /// </summary>
        /// <param name="type">声音类型</param>
        /// <param name="id">声音ID</param>
        /// <param name="clip">声音片段</param>
        /// <param name="target">声音目标父类</param>
        /// <param name="isLoop">是否循环</param>
        /// <param name="isDelete">是否要删除物体</param>
        /// <returns>声音播放类</returns>
        private AudioPlay GetAudioPlay(EnumAudioType type, string id, AudioClip clip, Transform target = null, bool isLoop = false, bool isDelete = true, AudioPlayCallback callback = null)
        {
            // Lookup is by id alone, whatever the type.
            if (audioDic.ContainsKey(id))
            {
                return audioDic[id];
            }

            AudioPlay play = AudioPlay.Create();
            play.Init(type, id, clip, target, isLoop, isDelete, callback);

            // BaseAudio refuses a duplicate id for the type, a null source, or a type other than
            // Background or Effect, such as All. In those cases the new object is destroyed and
            // null is returned.
            bool isAdd = BaseAudio.Instance.Add(type, id, play.Audio);
            if (!isAdd)
            {
                Debug.LogWarning(GetType() + "/GetAudioPlay()/添加播放声音失败！");
                Destroy(play.gameObject);
                return null;
            }

            // The AudioPlay is registered only after BaseAudio accepted its source, which keeps
            // the two registries in step for this id.
            this.audioDic.Add(id, play);
            return play;
        }

        /// <summary>
        /// 加载声音 从Resources
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        private AudioClip LoadResources(string path)
        {
            // Returns null when no AudioClip exists at the path.
            AudioClip clip = (AudioClip)Resources.Load(path, typeof(AudioClip));
            return clip;
        }

        /// <summary>
        /// 加载声音 从WWW
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        private AudioClip LoadWWW(string url)
        {

            return null;
        }

        /// <summary>
        /// 加载声音 从AssetBundle
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        private AudioClip LoadAb(string path)
        {
            return null;
        }

        #endregion
        #endregion
    }
}
