/*
 * Two sound loading modes, STATIC and STREAM, visible only inside this assembly.
 */
namespace EvroVan.Manager.Audio {
	internal enum MODE {
		STATIC,
		STREAM
	}
}
