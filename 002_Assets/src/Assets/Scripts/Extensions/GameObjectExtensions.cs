/*
 * Helpers for getting or adding a component and for listing child objects.
 */
using UnityEngine;

namespace Assets.Scripts.Extensions
{
	public static class GameObjectExtensions
	{
		/// <summary>
		/// コンポーネントを取得し、無ければ追加する
		/// </summary>
		public static T GetOrAddComponent<T>(this GameObject self) where T : Component
		{
			var component = self.GetComponent<T>();
			// Unity's overloaded == also treats a destroyed component as null.
			if (component == null)
			{
				component = self.AddComponent<T>();
			}
			return component;
		}

		/// <summary>
		/// 子オブジェクトを取得する（recursive: 孫以下も含める）
		/// </summary>
		public static GameObject[] GetChildren(this GameObject self, bool recursive)
		{
			var children = new System.Collections.Generic.List<GameObject>();
			foreach (Transform child in self.transform)
			{
				children.Add(child.gameObject);
				if (recursive)
				{
					// The walk is depth-first: each child is followed by all its descendants
					// before the next sibling. For example, A with child A1 and sibling B gives A,
					// A1, B. Self is never included.
					children.AddRange(child.gameObject.GetChildren(true));
				}
			}
			return children.ToArray();
		}
	}
}
