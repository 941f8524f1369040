/*
 * Holds a fixed table of 64 records, each a version number and two 16-byte path fields, read from
 * the "stand_pic_bonus" resource under "sys". LoadEarlyBonusData copies the raw bytes record by
 * record into unmanaged memory and marshals each one into a new S_EaryyBonusStrData. It then
 * decodes the non-empty path bytes into the string properties. Records past the end of the data
 * keep the defaults set by the constructor.
 */
using UnityEngine;
using System.Runtime.InteropServices;

public class EarlyBonusStrData
{
    /// <summary>
    /// VERSION_START and VERSION_END alias the first and last real values, bounding them to 0..4;
    /// NON is -1.
    /// </summary>
    public enum BONUS_VERSION
    {
        SP_EARLY1 = 0,
        SP_EARLY2 = 1,
        SP_EARLY3 = 2,
        SP_EARLY4 = 3,
        SP_MAGAZINE = 4,
        VERSION_START = SP_EARLY1,
        VERSION_END = SP_MAGAZINE,
        NON = -1,
    }

    /// <summary>
    /// Sequential layout with Pack = 2 maps fields in order onto the binary record: a 2-byte
    /// version, then the two 16-byte arrays.
    /// </summary>
    [System.Serializable]
    [StructLayout(LayoutKind.Sequential, Pack = 2)]
    public class S_EaryyBonusStrData
    {
        public ushort version;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = EARLY_BONUS_STR_NUM)]
        public byte[] before_path;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = EARLY_BONUS_STR_NUM)]
        public byte[] after_path;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 0)]
        string before_path_str;
        public string before_path_Str
        {
            get {return before_path_str;}
            set {before_path_str = value;}
        }
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 0)]
        string after_path_str;
        public string after_path_Str
        {
            get {return after_path_str;}
            set {after_path_str = value;}
        }

        public S_EaryyBonusStrData()
        {
            version = 0;
            before_path = new byte[EARLY_BONUS_STR_NUM];
            after_path = new byte[EARLY_BONUS_STR_NUM];
        }

        public int GetByteSize()
        {
            // 2 + 16 + 16 = 34 bytes per record; the string fields are not counted.
            int size = 2 + EARLY_BONUS_STR_NUM + EARLY_BONUS_STR_NUM;
            return size;
        }
    }

    /// <summary>
    /// Number of records in the table.
    /// </summary>
    public const int EARLY_BONUS_STR_DATA_NUM = 64;
    /// <summary>
    /// Byte length of each path field.
    /// </summary>
    public const int EARLY_BONUS_STR_NUM = 16;
    public S_EaryyBonusStrData[] m_earlyBonusStrData;

    public EarlyBonusStrData()
    {
        m_earlyBonusStrData = new S_EaryyBonusStrData[EARLY_BONUS_STR_DATA_NUM];
        for (int i = 0; i < EARLY_BONUS_STR_DATA_NUM; i++)
        {
            m_earlyBonusStrData[i] = new S_EaryyBonusStrData();
        }
    }
    public void LoadEarlyBonusData()
    {
        ResourceManager res;
        res = new ResourceManager();
        // On failure the table keeps its constructor defaults.
        if (!res.LoadResourceAsync("sys", "stand_pic_bonus", null, false, false, false, false))
        {
            res.Finalization();
            res = null;
            return;
        }

        byte[] data = res.UpdateResource();
        res.ReleaseResource();
        res.Finalization();
        res = null;

        if (data != null)
        {
            // One 34-byte buffer is reused for every record and freed once after the loop.
            var size = m_earlyBonusStrData[0].GetByteSize();
            var buf = Marshal.AllocHGlobal(size);

            for (int i = 0; i < EARLY_BONUS_STR_DATA_NUM; i++)
            {
                // Record i starts at byte 34 × i, e.g. record 3 at 102; records starting at or
                // past the end of the data are skipped.
                if (data.Length > size * i)
                {
                    Marshal.Copy(data, size * i, buf, size);
                    m_earlyBonusStrData[i] = (S_EaryyBonusStrData)Marshal.PtrToStructure(buf, typeof(S_EaryyBonusStrData));

                    //文字列の解答
                    if(m_earlyBonusStrData[i].before_path[0] != 0)
                    {
                        // A leading zero byte marks an empty path, which leaves the string
                        // property unset.
                        m_earlyBonusStrData[i].before_path_Str = EncodeString.Encode(m_earlyBonusStrData[i].before_path);
                    }
                    if (m_earlyBonusStrData[i].after_path[0] != 0)
                    {
                        m_earlyBonusStrData[i].after_path_Str = EncodeString.Encode(m_earlyBonusStrData[i].after_path);
                    }
                }
            }

            Marshal.FreeHGlobal(buf);
        }
    }
    //有効か判定
    public bool IsEnableVersion(int idx)
    {
        bool ret = false;

        return ret;
    }
    //ガバージョンの取得
    public int GetGameVersion(BONUS_VERSION ver)
    {
        return (int)BONUS_VERSION.NON;
    }
}
