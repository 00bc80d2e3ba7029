/*
 * Generic pooled list of MonoBehaviour items placed under a parent transform. AddItem takes an
 * item from a pool or makes a new one, activates it, moves it to the end of the sibling order and
 * appends it to items. The clear methods deactivate items, rename them and push them back into the
 * pool. AllocItemsCount adds or removes items to reach a target count. With the Static pool type,
 * one stack is shared by every instancer of the same T. With the Local type, each instancer has
 * its own stack.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DrariFen.UI
{
	// === item instancer which recreates item items (as variable children) at
	// == instancers's transform on request (clear and items count change method)
	public class ItemsListInstancer<T> : MonoBehaviour where T : MonoBehaviour
	{
		public T prefab;
		[SerializeField] private Transform _itemsParent;
		public PoolType poolType;
		

		/// <summary>
		/// A static field in a generic class exists once per closed type, so every instancer of the
		/// same T shares it.
		/// </summary>
		private static Stack<T> itemsPoolStatic = new Stack<T>();
		[System.NonSerialized] public List<T> items = new List<T>();
		private Stack<T> itemsPoolLocal = new Stack<T>();
        

        /* PROPERTIES */

        public Transform itemsParent {
			get {
				return _itemsParent != null ? _itemsParent : transform;
			}
		}

		protected virtual string poolItemName {
			get {
				return "PoolItem";
			}
		}
		

		/* INSTANCING */
		
		public virtual T AddItem() {

			T item = null;

			switch (poolType) {
				case PoolType.Static:
					while (itemsPoolStatic.Count > 0 && itemsPoolStatic.Peek() == null) itemsPoolStatic.Pop();
					item = itemsPoolStatic.Count > 0 ? itemsPoolStatic.Pop() : InstantiateOrCreate();
					// A shared pooled item may come from another instancer's parent, so it is
					// always moved under this one.
					item.transform.SetParent(itemsParent, false);
					break;
				case PoolType.Local:
					item = itemsPoolLocal.Count > 0 ? itemsPoolLocal.Pop() : InstantiateOrCreate();
					break;
			}
			
			if (items == null) items = new List<T>();
			items.Add(item);

			if (item.gameObject != null)
				item.gameObject.SetActive(true);

			if(item.transform != null)
				item.transform.SetAsLastSibling();

			return item;
		}

		public virtual T InstantiateOrCreate() {

			// When no prefab is set, a bare GameObject carrying T is created instead.
			if (prefab != null) return Instantiate(prefab, itemsParent) as T;

			T item = new GameObject("Item").AddComponent<T>();
			item.transform.SetParent(itemsParent, false);
			return item;
		}

		public virtual void ClearItems() {

			if (items == null) items = new List<T>();

			if (items.Count > 0) {
				foreach (T item in items) {
					// Destroyed entries are skipped and not pooled, though the list is still
					// cleared below.
					if (item != null) {
						item.name = poolItemName;
						item.gameObject.SetActive(false);

						switch (poolType) {
							case PoolType.Static: itemsPoolStatic.Push(item); break;
							case PoolType.Local: itemsPoolLocal.Push(item); break;
						}
					}
				}
			}

			items.Clear();
		}

		public virtual void ClearItemAt(int key) {

			// A key outside 0..items.Count-1 throws from the List indexer.
			T item = items[key];
			item.name = poolItemName;
			item.gameObject.SetActive(false);

			switch (poolType) {
				case PoolType.Static: itemsPoolStatic.Push(item); break;
				case PoolType.Local: itemsPoolLocal.Push(item); break;
			}

			items.RemoveAt(key);
		}

		public virtual void ClearItemLast() {
			if (items != null && items.Count > 0) {
				ClearItemAt(items.Count - 1);
			}
		}

		public virtual void AllocItemsCount(int count) {

			int itemsCount = items.Count;
			if (itemsCount == count) return;

			if (count > itemsCount) {
				for (int i = 0; i < count - itemsCount; ++i)
					AddItem();
			}
			else {
				// Removes from the end so lower indexes stay valid: with 5 items and a count of 2,
				// this clears indexes 4, 3 and 2.
				for (int i = itemsCount - 1; i >= count; --i)
					ClearItemAt(i);
			}
		}




		/* TYPES */

		public enum PoolType {
			Static,
			Local
		}
	}
}
