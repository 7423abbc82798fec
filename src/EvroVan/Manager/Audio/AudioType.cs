/*
 * Audio playback backends: automatic choice, Unity's own audio, or one of three Android native
 * paths.
 */
namespace EvroVan.Manager.Audio
{
    /// <summary>
    /// 音频播放方式
    /// </summary>
    public enum AudioType
    {
        auto = 0,
        unity = 1,
        androidSoundPool = 2,
        androidOpenSLESBuffer = 3,
        androidAudioTrack = 4
    }
}
