/*
 * Provides general helpers shared across the project: joining arrays and lists into one delimited
 * string, copying arrays element by element, a Shift_JIS encoding getter, a timed wait coroutine,
 * row-based positioning of a vertical ScrollRect, Unix epoch conversion, and a set of logging
 * entry points. Most log methods carry a [Conditional] attribute, so calls to them compile in only
 * when the named symbol is defined. The helpers share no state and can be called in any order.
 */
using UnityEngine;
using System;
using System.Text;
using System.Diagnostics;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using RodUtility;

using Debug = UnityEngine.Debug;
using UnityEngine.UI;

public static class RodCoreExtensions
{
	/// <summary>
	/// Because the second Obsolete argument is true, any call to this method fails to compile, so
	/// callers have to move to ToCSV.
	/// </summary>
	[Obsolete("This is obsolete, please use ToCSV () instead!", true)]
	public static string CreateCSVFromArray<T>(this T[] arr)
	{
		return arr.ToCSV ();
	}

	/// <summary>
	/// Joins the elements' ToString results with the divider between them and none at the end, so
	/// [1, 2, 3] gives "1,2,3". A null or empty array gives an empty string, and a null element
	/// throws when ToString is called on it.
	/// </summary>
	public static string ToCSV<T>(this T[] arr, string divider = ",")
	{
		if (arr == null || arr.Length == 0)
			return string.Empty;

		string csv = null;

		// The cached builder is scoped by a using block, so it is disposed even if an element's
		// ToString throws.
		using(var sbCache = StringBuilderCache.Use())
		{
			for (int i = 0; i < arr.Length; i++) 
			{
				sbCache.Append (arr [i].ToString ());
				// The divider is appended after every element except the last, which is why the
				// index is compared with Length - 1.
				if (i != arr.Length - 1)  {
					sbCache.Append (divider);
				}
			}
			csv = sbCache.ToString();
		}
		return csv;
	}

	/// <summary>
	/// Follows the same rules as the array overload: null or empty gives an empty string, and a
	/// divider goes only between items.
	/// </summary>
	public static string ToCSV<T>(this List<T> list, string divider = ",")
	{
		if (list == null || list.Count == 0)
			return string.Empty;
		
		var csv = string.Empty;
		using(var sbCache = StringBuilderCache.Use())
		{
			for (int i = 0; i < list.Count; i++) 
			{
				sbCache.Append(list[i].ToString ());
				if (i != list.Count - 1)  {
					sbCache.Append (divider);
				}
			}
			csv = sbCache.ToString();
		}
		return csv;
	}
	
	/// <summary>
	/// Makes a shallow copy, so reference elements are shared with the source. A null or empty
	/// source returns a new zero-length array, never null.
	/// </summary>
	public static T[] Copy<T>(this T[] arr)
	{
		if (arr == null || arr.Length == 0)
			return new T[0];
		
		var copy = new T[arr.Length];
		
		for (int i = 0; i < arr.Length; i++)
			copy [i] = arr [i];
		
		return copy;
	}

	/// <summary>
	/// Gets the encoding by its registered name, "shift_jis".
	/// </summary>
	public static Encoding GetPlatformEncoding()
	{
		return Encoding.GetEncoding("shift_jis");
	}

	/// <summary>
	/// Keeps yielding while waitWhileCondition is true. On each pass breakCondition is checked
	/// first, and then the time limit. Elapsed time is measured with realtimeSinceStartup, so it
	/// does not depend on Time.timeScale. Either exit runs breakAction, if one is given, before the
	/// loop ends.
	/// </summary>
	public static IEnumerator WaitForEvent(float waitLimit, Func<bool> waitWhileCondition, Func<object> waitMethod = null, System.Func<string> waitMessage = null,
		Func<bool> breakCondition = null, System.Action breakAction = null)
	{
		float start = Time.realtimeSinceStartup;
		while(waitWhileCondition())
		{
			float dur = Time.realtimeSinceStartup - start;
			
			if(breakCondition != null && breakCondition()) {
				if(breakAction != null) breakAction();
				break;
			}
			
			// The limit is exceeded only when the elapsed time is strictly greater than waitLimit.
			// For example, with a waitLimit of 2, the loop leaves on the first pass after 2
			// seconds have passed.
			if(dur > waitLimit) {
				string msg;
				
				if(waitMessage != null) {
					msg = waitMessage();
				}
				else {
					msg = string.Empty;
				}
				
				if(breakAction!=null)breakAction();
				
				break;
			}
			
			yield return waitMethod;
		}
	}

	/// <summary>
	/// Maps a row index to a verticalNormalizedPosition, where 1 is the top and 0 is the bottom.
	/// With totalRows 5 and rowToSelect 2, percentPerRow is 0.2 and hosei is 0.2 * 0.5 = 0.1, so
	/// the position is 1 - (0.4 + 0.1) = 0.5. Row 0 gives 1 and row 4 gives 1 - (0.8 + 0.2) = 0.
	/// </summary>
	public static void SetVerticalScrollPos(this ScrollRect scrollRect, int totalRows, int rowToSelect)
	{
		var percentPerRow = 1.0f/ (float)totalRows;

		// hosei grows linearly from 0 at the first row to one full row's share at the last row,
		// which pushes the last row to exactly 0.
		var hosei = (percentPerRow) * Mathf.Clamp01((float)rowToSelect / (float)(totalRows-1));
		scrollRect.verticalNormalizedPosition =  1.0f - Mathf.Clamp01((float)rowToSelect/(float)totalRows + hosei);
	}

    /// <summary>
    /// The value is first converted to UTC, so Local and Unspecified kinds are treated as local
    /// time. For example, 1970-01-01 00:01:40 UTC gives 100.
    /// </summary>
    public static int ToEpochSeconds(this System.DateTime dttm)
    {
        return (int)(dttm.ToUniversalTime() - new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc)).TotalSeconds;
    }

    public static long ToEpochMilliseconds(this System.DateTime dttm)
    {
        return (long)(dttm.ToUniversalTime() - new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc)).TotalMilliseconds;
    }

    /// <summary>
    /// Calls to this method are removed at compile time unless BUILD_D_TO_QA is defined, and the
    /// same holds for the other members that carry this attribute.
    /// </summary>
    [Conditional("BUILD_D_TO_QA")]
    public static void Log(string text)
	{
	}

    [Conditional("BUILD_D_TO_QA")]
    public static void LogList(string text, params object[] args)
	{
	}

	public static void LogFormat(string format, params object[] args)
	{
	}

    [Conditional("BUILD_D_TO_QA")]
    public static void Log(Action action)
	{
	}

    [Conditional("BUILD_D_TO_QA")]
	public static void LogTrace(string text = null)
	{
	}

	public static string ToStringStruct(this object val, string text, int depth = 1, bool showToString = false)
	{
		string result = string.Empty;
		return result;
	}

    [Conditional("BUILD_D_TO_QA")]
    public static void LogStruct(string text, object val, int depth = 1, bool showToString = false)
    {
    }

	/// <summary>
	//ログビルドで使えるLog。
	/// </summary>
	/// <param name="text">Text.</param>
	//ログビルドしたらNULLにしたいのでDefineを入れた。
	[Conditional("ROD_UNITY_EDITOR")]
	public static void CbtLog(string text)
	{
	}

	/// <summary>
	//ログビルドで使えるLog。
	/// </summary>
	/// <param name="text">Text.</param>
	//ログビルドしたらNULLにしたいのでDefineを入れた。
	[Conditional("ROD_UNITY_EDITOR")]
	public static void CbtLog(Action action)
	{
	}

    public static string GetShortStackTrace(int skipFrames = 0, bool longVersion = false)
    {
        return string.Empty;
    }
}
