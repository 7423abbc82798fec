/*
 * Two sound loading modes, STATIC and STREAM, visible only inside this assembly.
 */
namespace EvroVan.Manager.Audio {
	internal enum MODE {
		STATIC,
		STREAM
	}
}

/*
 * Same two loading modes as MODE; C# names are case-sensitive, so both types coexist in one
 * namespace.
 */
namespace EvroVan.Manager.Audio
{
    /// <summary>
    /// 声音模式，<b>STATIC</b> 在程式启动时，加载声音到内存
    /// <para><b>STREAM</b> 需要用的时候才加载声音</para>
    /// </summary>
    internal enum Mode
    {
        STATIC,
        STREAM
    }
}
