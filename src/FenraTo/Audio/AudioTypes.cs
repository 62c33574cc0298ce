/*
 * Audio playback callback reporting time, play time and finish flag, and audio type categories.
 */
namespace FenraTo.Audio
{
    public delegate void AudioPlayCallback(float time, float playTime, bool isPlayFinish);

    public enum EnumAudioType
    {
        None = 0,
        Background = 1,
        Effect = 2,
        All = 3,
    }
}
