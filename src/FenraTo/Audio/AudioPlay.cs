using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

namespace FenraTo.Audio
{
    /// <summary>
    /// 音效播放
    /// </summary>
    public class AudioPlay : MonoBehaviour
    {
        #region 变量
        /// <summary>
        /// 会否删除物体
        /// </summary>
        private bool isDelete;

        /// <summary>
        /// 回调函数
        /// </summary>
        private AudioPlayCallback callback;
        /// <summary>
        /// 声音目标站位父类
        /// </summary>
        private Transform target;

        /// <summary>
        /// 是否正在播放声音
        /// </summary>
        private bool isPlay;
        #endregion

        #region 属性

        /// <summary>
        /// 声音唯一标识
        /// </summary>
        public string Id { get; private set; }

        /// <summary>
        /// 播放声音的AudioSource
        /// </summary>
        public AudioSource Audio { get; private set; }
        /// <summary>
        /// 声音的音频剪辑
        /// </summary>
        public AudioClip Clip { get; private set; }
        /// <summary>
        /// 声音的时长
        /// </summary>
        public float Time { get; private set; }
        /// <summary>
        /// 已经播放的时间
        /// </summary>
        public float PlayTime { get; private set; }
        /// <summary>
        /// 是否循环
        /// </summary>
        public bool IsLoop { get; private set; }
        /// <summary>
        /// 声音类型
        /// </summary>
        public EnumAudioType AudioType { get; private set; }

        #endregion
        #region 方法

        #region 生命周期
        /// <summary>
        /// While playing, the callback fires every frame with finished false. It fires once with
        /// finished true when the clip position reaches its length, or when the source has stopped
        /// at the clip's end (a stopped source reads time 0).
        /// </summary>
        private void Update()
        {
            //播放中更新播放时间，并且判断如果播放结束调用回调
            if (isPlay)
            {
                this.PlayTime = Audio.isPlaying ? Audio.time : this.Time;
                if (this.Time <= this.PlayTime)
                {
                    // Destroy takes effect at the end of the frame, so the callback below still
                    // runs on this component.
                    if (isDelete)
                    {
                        Delete();
                    }
                    else
                    {
                        this.Audio.Stop();
                    }
                    if (callback != null)
                    {
                        callback(this.Time, this.PlayTime, true);
                    }
                    isPlay = false;
                }
                else
                {
                    if (callback != null)
                    {
                        callback(this.Time, this.PlayTime, false);
                    }

                }
            }
        }

        #endregion

        #region 共有
        /// <summary>
        /// 创建AudioPlay.cs声音类
        /// </summary>
        /// <returns>声音类</returns>
        public static AudioPlay Create()
        {
            GameObject obj = new GameObject("Audio");
            AudioPlay audio = obj.AddComponent<AudioPlay>();
            return audio;
        }

        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="type">声音类型</param>
        /// <param name="id">声音ID</param>
        /// <param name="clip">声音的音频剪辑</param>
        /// <param name="target">声音目标站位父类</param>
        /// <param name="isLoop">是否循环</param>
        /// <param name="isDelete">是否会删除物体</param>
        /// <param name="callback">回调函数</param>
        public void Init(EnumAudioType type, string id, AudioClip clip, Transform target, bool isLoop, bool isDelete = true, AudioPlayCallback callback = null)
        {
            this.AudioType = type;
            this.Id = id;
            this.Clip = clip;
            this.target = target;
            this.IsLoop = isLoop;
            this.isDelete = isDelete;
            this.callback = callback;

            gameObject.name = id;

            this.Audio = gameObject.AddComponent<AudioSource>();
            if (target != null)
            {
                gameObject.transform.parent = target;
            }

            // Clip must not be null here. Resources.Load gives null for a missing path, and its
            // length is read at once.
            this.Time = this.Clip.length;
        }

        /// <summary>
        /// 播放
        /// </summary>
        public void Play()
        {
            // The sound starts muted, so any type other than Background or Effect plays silent.
            bool isMute = true;
            if (AudioType == EnumAudioType.Background)
            {
                isMute = !BaseAudio.Instance.BackgroundAudio;
            }
            else if (AudioType == EnumAudioType.Effect)
            {
                isMute = !BaseAudio.Instance.EffectAudio;
            }

            this.Audio.clip = this.Clip;

            if (target != null)
            {
                // A parented sound is made fully 3D so it is heard from the position of target.
                this.Audio.spatialBlend = 1;
            }

            this.Audio.loop = this.IsLoop;
            this.Audio.mute = isMute;
            this.Audio.Play();
            isPlay = true;
        }

        /// <summary>
        /// 重新播放
        /// </summary>
        public void Replay()
        {
            // Rewinds to the start through ChangeTime, plays the source again (it may be paused or
            // stopped) and resumes the per-frame progress tracking in Update.
            ChangeTime(0);
            this.Audio.Play();
            isPlay = true;
        }

        /// <summary>
        /// 暂停播放
        /// </summary>
        public void Pause()
        {
            Audio.Pause();
            isPlay = false;
        }

        /// <summary>
        /// 停止播放
        /// </summary>
        public void Stop()
        {
            this.Audio.Stop();
            isPlay = false;
        }

        /// <summary>
        /// 更改进度
        /// </summary>
        /// <param name="progress">进度值0~1</param>
        public void ChangeTime(float progress)
        {
            // progress is a fraction of the clip. With Time at 4 s, 0.5 becomes 2 s. Values are
            // clamped to 0~1, so 1 or more means the end.
            progress = Time * Mathf.Clamp01(progress);
            if (progress >= Time)
            {
                // Seeking to the end of a looping sound restarts it. Otherwise the sound finishes
                // the same way as in Update.
                if (IsLoop)
                {
                    this.Audio.time = 0;
                }
                else
                {
                    if (isDelete)
                    {
                        Delete();
                    }
                    else
                    {
                        this.Audio.Stop();
                    }

                    if (callback != null)
                    {
                        callback(this.Time, this.PlayTime, true);
                    }
                    isPlay = false;
                }

            }
            else
            {
                this.Audio.time = progress;
            }
        }

        /// <summary>
        /// 删除声音
        /// </summary>
        public void Delete()
        {
            // Unregistering first frees the id for a new sound and keeps later volume changes from
            // reaching this source.
            BaseAudio.Instance.Romove(AudioType, Id);
            AudioManager.Instance.Remove(Id);
            Destroy(this.gameObject);
            isPlay = false;
        }
        #endregion

        #endregion
    }
}
