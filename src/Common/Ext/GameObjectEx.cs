/*
 * Extension helpers for finding, parenting, destroying and configuring GameObjects through the
 * Transform hierarchy. Lookups come in three depths: Transform.Find by name or path on direct
 * children, FindDeep by exact name over all descendants in depth-first order, and FindGameObject,
 * which tries the path first and then searches deep. Name lookups return null on a miss instead of
 * throwing, while GetChild by index goes through Transform.GetChild without checking the range.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// GameObject / Component の拡張
/// GameObjectEx.GetChild(go, 0) の形でも go.GetChild(0) の形でも呼べる
/// </summary>
public static class GameObjectEx
{
	/// <summary>
	/// 指定番号の子オブジェクトを返す
	/// </summary>
	public static GameObject GetChild(this GameObject self, int index)
	{
		return self.transform.GetChild(index).gameObject;
	}

	/// <summary>
	/// 指定名(パス)の子オブジェクトを返す、無ければnull
	/// </summary>
	public static GameObject GetChild(this GameObject self, string name)
	{
		Transform child = self.transform.Find(name);
		return (child != null) ? child.gameObject : null;
	}

	/// <summary>
	/// 直下の子オブジェクトを全て返す
	/// </summary>
	public static GameObject[] GetChildren(this GameObject self)
	{
		// Children come back in sibling order; an object without children gives an empty array.
		GameObject[] children = new GameObject[self.transform.childCount];
		for (int i = 0; i < children.Length; i++) {
			children[i] = self.transform.GetChild(i).gameObject;
		}
		return children;
	}

	/// <summary>
	/// 親オブジェクトを返す、ルートならnull
	/// </summary>
	public static GameObject GetParent(this GameObject self)
	{
		Transform parent = self.transform.parent;
		return (parent != null) ? parent.gameObject : null;
	}

	/// <summary>
	/// コンポーネントが付いているオブジェクトの親を返す
	/// </summary>
	public static GameObject GetParent(this Component self)
	{
		return self.gameObject.GetParent();
	}

	/// <summary>
	/// 親を設定する
	/// </summary>
	public static void SetParent(this GameObject self, GameObject parent, bool worldPositionStays = true)
	{
		// A null parent detaches the object to the scene root.
		self.transform.SetParent((parent != null) ? parent.transform : null, worldPositionStays);
	}

	/// <summary>
	/// 子オブジェクトを全て破棄する
	/// </summary>
	public static void DestroyChildObject(this GameObject self)
	{
		Transform trans = self.transform;
		// Object.Destroy is deferred to the end of the frame, so the children stay attached and
		// counted during this loop.
		for (int i = trans.childCount - 1; i >= 0; i--) {
			Object.Destroy(trans.GetChild(i).gameObject);
		}
	}

	/// <summary>
	/// コンポーネントのオブジェクト以下から名前(パス)でオブジェクトを探す
	/// </summary>
	public static GameObject Find(Component self, string name)
	{
		// When the path lookup misses, this also searches inactive descendants.
		return self.gameObject.FindGameObject(name);
	}

	/// <summary>
	/// 名前(パス)で子オブジェクトを探す
	/// isDeep なら見つからない時に孫以下も名前で探す
	/// </summary>
	public static GameObject FindGameObject(this GameObject self, string name, bool isDeep = true)
	{
		Transform child = self.transform.Find(name);
		if (child != null) {
			return child.gameObject;
		}
		// The deep fallback includes inactive descendants, unlike FindDeep's default.
		return isDeep ? self.FindDeep(name, true) : null;
	}

	/// <summary>
	/// 孫以下まで名前でオブジェクトを探す(自身は含まない)
	/// </summary>
	public static GameObject FindDeep(this GameObject self, string name, bool includeInactive = false)
	{
		Transform trans = self.transform;
		for (int i = 0; i < trans.childCount; i++) {
			GameObject child = trans.GetChild(i).gameObject;
			// Skipping an inactive child also skips its whole subtree.
			if (!includeInactive && !child.activeSelf) {
				continue;
			}
			// A child's name is compared before its descendants are searched, so the first match
			// in depth-first order wins.
			if (child.name == name) {
				return child;
			}
			GameObject found = child.FindDeep(name, includeInactive);
			if (found != null) {
				return found;
			}
		}
		return null;
	}

	/// <summary>
	/// 名前(パス)の子オブジェクトのコンポーネントを返す
	/// </summary>
	public static T GetChildComponent<T>(this GameObject self, string name) where T : Component
	{
		// Uses Transform.Find on direct children or a path, not a deep search.
		GameObject child = self.GetChild(name);
		return (child != null) ? child.GetComponent<T>() : null;
	}

	/// <summary>
	/// 孫以下から名前で探したオブジェクトのコンポーネントを返す
	/// </summary>
	public static T FindChildComponent<T>(this GameObject self, string name) where T : Component
	{
		GameObject child = self.FindDeep(name, true);
		return (child != null) ? child.GetComponent<T>() : null;
	}

	/// <summary>
	/// 自身以下から名前で探したオブジェクトのコンポーネントを返す
	/// </summary>
	public static T FindComponent<T>(this GameObject self, string name) where T : Component
	{
		// Checks the object's own name first, then searches its descendants, inactive ones
		// included.
		GameObject obj = (self.name == name) ? self : self.FindDeep(name, true);
		return (obj != null) ? obj.GetComponent<T>() : null;
	}

	/// <summary>
	/// コンポーネントが付いているか
	/// </summary>
	public static bool HasComponent<T>(this GameObject self) where T : Component
	{
		return self.GetComponent<T>() != null;
	}

	/// <summary>
	/// 自身を除いた子孫のコンポーネントを返す
	/// </summary>
	public static T[] GetComponentsInChildrenWithoutSelf<T>(this GameObject self, bool includeInactive = false) where T : Component
	{
		List<T> list = new List<T>();
		// GetComponentsInChildren also returns components on self, which are filtered out here.
		foreach (T comp in self.GetComponentsInChildren<T>(includeInactive)) {
			if (comp.gameObject != self) {
				list.Add(comp);
			}
		}
		return list.ToArray();
	}

	/// <summary>
	/// コンポーネントを即座に削除する
	/// </summary>
	public static void RemoveComponentImmediate<T>(this GameObject self) where T : Component
	{
		T comp = self.GetComponent<T>();
		if (comp != null) {
			Object.DestroyImmediate(comp);
		}
	}

	/// <summary>
	/// 自身と子孫のレイヤーを設定する
	/// </summary>
	public static void SetLayerRecursively(this GameObject self, int layer)
	{
		self.layer = layer;
		// Enumerating a Transform yields only its direct children; the recursion covers the deeper
		// levels.
		foreach (Transform child in self.transform) {
			child.gameObject.SetLayerRecursively(layer);
		}
	}

	/// <summary>
	/// 自身と子孫のレイヤーをレイヤー名で設定する
	/// </summary>
	public static void SetLayerRecursively(this GameObject self, string layerName)
	{
		self.SetLayerRecursively(LayerMask.NameToLayer(layerName));
	}

	/// <summary>
	/// 等倍率でスケールを設定する
	/// </summary>
	public static void SetScale(this GameObject self, float scale)
	{
		self.transform.localScale = new Vector3(scale, scale, scale);
	}

	/// <summary>
	/// RectTransformのワールド座標での矩形(scale倍)
	/// </summary>
	public static Rect GetWorldRect(this RectTransform self, Vector2 scale)
	{
		Vector3[] corners = new Vector3[4];
		self.GetWorldCorners(corners);
		// 0:左下 2:右上
		Vector3 size = corners[2] - corners[0];
		return new Rect(corners[0].x, corners[0].y, size.x * scale.x, size.y * scale.y);
	}

	/// <summary>
	/// RectTransformが表示矩形と重なっているか
	/// </summary>
	public static bool IsVisibleFrom(this RectTransform self, Rect viewRect)
	{
		// Uses the unscaled rect, so any shared area with viewRect counts as visible.
		return viewRect.Overlaps(self.GetWorldRect(Vector2.one));
	}
}
