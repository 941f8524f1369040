/*
 * Gives any IList queue-style helpers: items are appended at the end and read or removed from
 * index 0, so the oldest item comes out first.
 */
using System.Collections.Generic;

public static class ListExtensions{
	/// <summary>
	/// キューから要素を1つ取り出し、削除します
	/// </summary>
	public static T Dequeue<T>(this IList<T> self){
		T item = self[0];
		
		self.RemoveAt(0);
		return item;
	}
	
	/// <summary>
	/// キューに要素を追加します
	/// </summary>
	public static void Enqueue<T>(this IList<T> self, T item){
		self.Add(item);
	}
	
	/// <summary>
	/// キューから要素を1つ取り出しますが、リストからの削除はしません(参照のみ)
	/// </summary>
	public static T Peek<T>(this IList<T> self){
		return self[0];
	}
}
