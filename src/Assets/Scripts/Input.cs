/*
 * Wraps UnityEngine.Input so that while any kind of access is blocked, every key, button and axis
 * query answers as if nothing were pressed; mousePosition passes through unblocked. Each kind has
 * its own flag, so lifting one block leaves the others in force.
 */
using UnityEngine;

/// <summary>
/// プロジェクトの入力です（UnityEngine.Input の代わりに使われます）
/// 入力を止めている種類が1つでもあれば、何も押されていないと答えます
/// </summary>
public static class Input
{
	/// <summary>
	/// 入力を止める種類
	/// </summary>
	public enum INPUT_ACCESS_KIND
	{
		END_DIALOG,		// 終了確認ダイアログ
		FADE,			// シーン切り替えのフェード

		MAX
	}

	/// <summary>
	/// One flag per kind, sized by MAX; true means blocked, false at start.
	/// </summary>
	private static bool[] s_isBlock = new bool[(int)INPUT_ACCESS_KIND.MAX];

	/// <summary>
	/// 入力の受け付けを設定します（false で止める）
	/// </summary>
	public static void SetInputAccess(INPUT_ACCESS_KIND kind, bool access)
	{
		s_isBlock[(int)kind] = !access;
	}

	private static bool IsAccess()
	{
		// Access only when no flag is set.
		for (int i = 0; i < s_isBlock.Length; i++)
		{
			if (s_isBlock[i])
			{
				return false;
			}
		}
		return true;
	}

	public static Vector3 mousePosition()
	{
		return UnityEngine.Input.mousePosition;
	}

	public static bool GetAnyKeyDown()
	{
		return IsAccess() && UnityEngine.Input.anyKeyDown;
	}

	public static float GetAxis(string axisName)
	{
		// A blocked axis reads 0, its rest value.
		return IsAccess() ? UnityEngine.Input.GetAxis(axisName) : 0f;
	}

	public static bool GetKeyDown(string name)
	{
		return IsAccess() && UnityEngine.Input.GetKeyDown(name);
	}

	public static bool GetKeyUp(string name)
	{
		return IsAccess() && UnityEngine.Input.GetKeyUp(name);
	}

	public static bool GetMouseButton(int button)
	{
		return IsAccess() && UnityEngine.Input.GetMouseButton(button);
	}

	public static bool GetMouseButtonDown(int button)
	{
		return IsAccess() && UnityEngine.Input.GetMouseButtonDown(button);
	}

	public static bool GetMouseButtonUp(int button)
	{
		return IsAccess() && UnityEngine.Input.GetMouseButtonUp(button);
	}
}
