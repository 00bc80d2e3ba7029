// The namespace com.kleberswf.lib.core.Coroutine: Engine.cs only imports it and uses nothing from it.
namespace com.kleberswf.lib.core.Coroutine
{
	internal static class CoroutineNamespace
	{
	}
}
