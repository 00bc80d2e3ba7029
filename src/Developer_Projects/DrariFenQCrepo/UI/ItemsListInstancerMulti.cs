/*
 * Pools items of several prefabs under one parent. Each prefab gets an index on first use. That
 * index selects its own active list and pool stack, and the three parallel lists always grow
 * together. ClearItems deactivates every active item and returns it to its prefab's stack.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DrariFen.UI {

	public class ItemsListInstancerMulti<T> : MonoBehaviour where T : MonoBehaviour {
	
		[SerializeField] private Transform _itemsParent;

		private List<T> prefabs = new List<T>();
		[System.NonSerialized] private List<List<T>> items = new List<List<T>>();
		private List<Stack<T>> itemsPool = new List<Stack<T>>();
		
		public Transform itemsParent {
			get {
				return _itemsParent != null ? _itemsParent : transform;
			}
		}

		private string GetPoolItemName(T prefab) {
			return "Pool" + prefab.name;
		}

		/* INTERNAL */
		private int GetOrCreatePrefabKey(T prefab) {

			// The prefab object itself is the key, so two different prefab assets get separate
			// pools even when their names match.
			if (prefabs.Contains(prefab)) return prefabs.IndexOf(prefab);

			prefabs.Add(prefab);
			items.Add(new List<T>());
			itemsPool.Add(new Stack<T>());

			return prefabs.Count - 1;
		}




		/* INSTANCING */

		public virtual T AddItem(T prefab) {

			int key = GetOrCreatePrefabKey(prefab);
			T item = itemsPool[key].Count > 0 ? itemsPool[key].Pop() : Instantiate(prefabs[key], itemsParent);
			items[key].Add(item);

			item.gameObject.SetActive(true);
			item.transform.SetAsLastSibling();
			// Names items by prefab name plus their position in the active list, for example
			// "Row3" for the third active Row item.
			item.name = prefabs[key].name + items[key].Count.ToString();

			return item;
		}

		public virtual void ClearItems() {

			for (int i = 0; i < items.Count; ++i) {
				foreach (T item in items[i]) {
					item.name = "Pool" + prefabs[i].name;
					item.gameObject.SetActive(false);
					itemsPool[i].Push(item);
				}
			
				items[i].Clear();
			}
		}
	}
}
