using UnityEngine;

namespace com.valmeto.lib.core
{
	// The same singleton under the library's other namespace: one instance shared with com.kleberswf.lib.core.Singleton<T>.
	public class Singleton<T> : com.kleberswf.lib.core.Singleton<T> where T : MonoBehaviour
	{
	}

	public class PrefabAttribute : com.kleberswf.lib.core.PrefabAttribute
	{
		public PrefabAttribute(string name, bool persistent = false) : base(name, persistent)
		{
		}
	}
}
