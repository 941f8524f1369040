/*
 * Keeps playback records for two sound types, ADV and SLG, each with eight lists: BGM, voice,
 * voice woman, voice BG and SE1 to SE4. PlayInfoPush, PlayInfo_Pop and PlayInfo_Get use a chosen
 * list as a stack with its top at the end. They first pass the ID and type through GetBaseID, then
 * ask GetSoundList for the list, and do nothing when it gives null. AllReset empties all eight
 * lists of one type. The properties hand out the same list objects that these methods change.
 */
using System.Collections.Generic;
using System;
using System.Runtime.InteropServices;

/// <summary>
/// The sixteen lists are created in the constructor, so none is null until a property setter
/// replaces it.
/// </summary>
public class SoundData
{
	/// <summary>
	/// Length of both path arrays in SoundDataStruct and of their marshalled fixed-size arrays.
	/// </summary>
	public const ushort MAX_PATH = 260;
	public const byte MAX_SOUND = 50;
	public enum SoundType
	{
		ADV,				// ADVのサウンド
		SLG,				// SLGのサウンド
	};

	/// <summary>
	/// サウンド再生情報の構造体（SOUND_PLAY_INFO）と同じ
	/// </summary>
	[Serializable]
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public class SoundDataStruct
	{
		/// <summary>
		/// Sequential layout with Pack = 1 and ByValArray sizes keep the field order and inline
		/// array lengths fixed when marshalled.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray,
			SizeConst = MAX_PATH)]
		public char[] file_intl;
		[MarshalAs(UnmanagedType.ByValArray,
			SizeConst = MAX_PATH)]
		public char[] file_loop;
		public int pan;
		public uint fadeTime;
		public bool bLoop;

		public SoundDataStruct()
		{
			Clear();
		}
		/// <summary>
		/// Allocates new arrays each call instead of zeroing the old ones, so an array taken from
		/// this record before Clear keeps its old contents.
		/// </summary>
		public void Clear()
		{
			file_intl = new char[MAX_PATH];
			file_loop = new char[MAX_PATH];
			for (int i = 0; i < MAX_PATH; ++i)
			{
				file_intl[i] = '\0';
				file_loop[i] = '\0';
			}
			pan = 0;
			fadeTime = 0;
			bLoop = false;
		}
		/// <summary>
		/// サイズ取得 buffの大きさだと思われる
		/// </summary>
		public int GetByteSize()
		{
			int ret;
			// 4 * 260 + 4 * 3 + 1 = 1053 bytes.
			ret = 4 * MAX_PATH + 4 * 3 + 1;
			return ret;
		}
	};

	/// <summary>
	/// Returns true only when GetSoundList finds a list; sData is added as the new top, after
	/// earlier entries.
	/// </summary>
	public bool PlayInfoPush(SoundType type, int ID, SoundDataStruct sData)
	{
		bool ret = false;
		ID = GetBaseID(ID, ref type);
		List<SoundDataStruct> list = GetSoundList(type, ID);
		if (list != null)
		{
			list.Add(sData);
			ret = true;
		}

		return ret;
	}
	/// <summary>
	/// Removes only the newest entry; an empty or missing list is left as it is.
	/// </summary>
	public bool PlayInfo_Pop(SoundType type, int ID)
	{
		bool ret = false;
		ID = GetBaseID(ID, ref type);
		List<SoundDataStruct> list = GetSoundList(type, ID);
		if (list != null)
		{
			if (list.Count > 0)
			{
				list.RemoveAt(list.Count - 1);
			}
		}

		return ret;
	}
	/// <summary>
	/// Removes just the top entry by going through PlayInfo_Pop; AllReset is what empties whole
	/// lists.
	/// </summary>
	public bool PlayInfo_Clear(SoundType type, int ID)
	{
		bool ret = false;

		ret = PlayInfo_Pop(type, ID);

		return ret;
	}
	/// <summary>
	/// Returns the newest entry without removing it, or null when no list is found or it is empty.
	/// </summary>
	public SoundDataStruct PlayInfo_Get(SoundType type, int ID)
	{
		SoundDataStruct ret = null;

		ID = GetBaseID(ID, ref type);
		List<SoundDataStruct> list = GetSoundList(type, ID);
		if (list != null && list.Count > 0)
		{
			ret = list[list.Count - 1];
		}
		return ret;
	}
	/// <summary>
	/// Clears the lists of the given type only and leaves the other type alone. Each list must be
	/// non-null at this point, so a setter that stored null must be undone before this is called.
	/// </summary>
	public void AllReset(SoundType type)
	{
		if (type == SoundType.ADV)
		{
			m_advBGMStr.Clear();
			m_advVoiceStr.Clear();
			m_advVoiceWomanStr.Clear();
			m_advVoiceBGStr.Clear();
			m_advSE1Str.Clear();
			m_advSE2Str.Clear();
			m_advSE3Str.Clear();
			m_advSE4Str.Clear();
		}
		if (type == SoundType.SLG)
		{
			m_slgBGMStr.Clear();
			m_slgVoiceStr.Clear();
			m_slgVoiceWomanStr.Clear();
			m_slgVoiceBGStr.Clear();
			m_slgSE1Str.Clear();
			m_slgSE2Str.Clear();
			m_slgSE3Str.Clear();
			m_slgSE4Str.Clear();
		}
	}
	
	// ========================================================================================
	// プロパティ

	public List<SoundDataStruct> ADVBGMStr
	{
		get
		{
			return m_advBGMStr;
		}
		set
		{
			m_advBGMStr = value;
		}
	}
	public List<SoundDataStruct> ADVVoiceStr
	{
		get
		{
			return m_advVoiceStr;
		}
		set
		{
			m_advVoiceStr = value;
		}
	}
	public List<SoundDataStruct> ADVVoiceWomanStr
	{
		get
		{
			return m_advVoiceWomanStr;
		}
		set
		{
			m_advVoiceWomanStr = value;
		}
	}
	public List<SoundDataStruct> ADVVoiceBGStr
	{
		get
		{
			return m_advVoiceBGStr;
		}
		set
		{
			m_advVoiceBGStr = value;
		}
	}
	public List<SoundDataStruct> ADVSE1Str
	{
		get
		{
			return m_advSE1Str;
		}
		set
		{
			m_advSE1Str = value;
		}
	}
	public List<SoundDataStruct> ADVSE2Str
	{
		get
		{
			return m_advSE2Str;
		}
		set
		{
			m_advSE2Str = value;
		}
	}
	public List<SoundDataStruct> ADVSE3Str
	{
		get
		{
			return m_advSE3Str;
		}
		set
		{
			m_advSE3Str = value;
		}
	}
	public List<SoundDataStruct> ADVSE4Str
	{
		get
		{
			return m_advSE4Str;
		}
		set
		{
			m_advSE4Str = value;
		}
	}

	public List<SoundDataStruct> SLGBGMStr
	{
		get
		{
			return m_slgBGMStr;
		}
		set
		{
			m_slgBGMStr = value;
		}

	}
	public List<SoundDataStruct> SLGVoiceStr
	{
		get
		{
			return m_slgVoiceStr;
		}
		set
		{
			m_slgVoiceStr = value;
		}
	}
	public List<SoundDataStruct> SLGVoiceWomanStr
	{
		get
		{
			return m_slgVoiceWomanStr;
		}
		set
		{
			m_slgVoiceWomanStr = value;
		}
	}
	public List<SoundDataStruct> SLGVoiceBGStr
	{
		get
		{
			return m_slgVoiceBGStr;
		}
		set
		{
			m_slgVoiceBGStr = value;
		}
	}
	public List<SoundDataStruct> SLGSE1Str
	{
		get
		{
			return m_slgSE1Str;
		}
		set
		{
			m_slgSE1Str = value;
		}
	}
	public List<SoundDataStruct> SLGSE2Str
	{
		get
		{
			return m_slgSE2Str;
		}
		set
		{
			m_slgSE2Str = value;
		}
	}
	public List<SoundDataStruct> SLGSE3Str
	{
		get
		{
			return m_slgSE3Str;
		}
		set
		{
			m_slgSE3Str = value;
		}
	}
	public List<SoundDataStruct> SLGSE4Str
	{
		get
		{
			return m_slgSE4Str;
		}
		set
		{
			m_slgSE4Str = value;
		}
	}


	/// <summary>
	/// A null result means no list for this type and ID, so Push, Pop and Get then do nothing.
	/// </summary>
	private List<SoundDataStruct> GetSoundList(SoundType type, int ID)
	{
		List<SoundDataStruct> ret = null;


		return ret;
	}

	/// <summary>
	/// Returns ID unchanged and leaves type as it came in; the ref parameter lets the category be
	/// remapped along with the ID.
	/// </summary>
	private int GetBaseID(int ID, ref SoundType type)
	{
		int ret = ID;

		return ret;

	}
	
	/// <summary>
	/// All sixteen lists start empty.
	/// </summary>
	public SoundData()
	{
		m_advBGMStr = new List<SoundDataStruct>();
		m_advVoiceStr = new List<SoundDataStruct>();
		m_advVoiceWomanStr = new List<SoundDataStruct>();
		m_advVoiceBGStr = new List<SoundDataStruct>();
		m_advSE1Str = new List<SoundDataStruct>();
		m_advSE2Str = new List<SoundDataStruct>();
		m_advSE3Str = new List<SoundDataStruct>();
		m_advSE4Str = new List<SoundDataStruct>();
		m_slgBGMStr = new List<SoundDataStruct>();
		m_slgVoiceStr = new List<SoundDataStruct>();
		m_slgVoiceWomanStr = new List<SoundDataStruct>();
		m_slgVoiceBGStr = new List<SoundDataStruct>();
		m_slgSE1Str = new List<SoundDataStruct>();
		m_slgSE2Str = new List<SoundDataStruct>();
		m_slgSE3Str = new List<SoundDataStruct>();
		m_slgSE4Str = new List<SoundDataStruct>();
	}

	private List<SoundDataStruct> m_advBGMStr;
	private List<SoundDataStruct> m_advVoiceStr;
	private List<SoundDataStruct> m_advVoiceWomanStr;
	private List<SoundDataStruct> m_advVoiceBGStr;
	private List<SoundDataStruct> m_advSE1Str;
	private List<SoundDataStruct> m_advSE2Str;
	private List<SoundDataStruct> m_advSE3Str;
	private List<SoundDataStruct> m_advSE4Str;
	private List<SoundDataStruct> m_slgBGMStr;
	private List<SoundDataStruct> m_slgVoiceStr;
	private List<SoundDataStruct> m_slgVoiceWomanStr;
	private List<SoundDataStruct> m_slgVoiceBGStr;
	private List<SoundDataStruct> m_slgSE1Str;
	private List<SoundDataStruct> m_slgSE2Str;
	private List<SoundDataStruct> m_slgSE3Str;
	private List<SoundDataStruct> m_slgSE4Str;
}
