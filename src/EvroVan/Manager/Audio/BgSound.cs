namespace EvroVan.Manager.Audio
{
    /// <summary>
    /// 背景声音
    /// </summary>
    public enum BgSound
    {
        /// <summary>
        /// 海浪音效
        /// </summary>
        BeachHomeSceneWaveSound = 1019
    }
}
