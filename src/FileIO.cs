/*
 * Loads a whole table into memory at construction and splits it into one flat array of tokens. The
 * Get methods consume these tokens in order through a shared cursor, so callers must read fields
 * in exactly the table's column order. When no data is found the array stays null, CheckFile
 * returns false, and every Get returns 0 or an empty string.
 */
using System.Globalization;
using System.IO;
using UnityEngine;

/// <summary>
/// 读取数据表（Data/&lt;name&gt;）。
/// 文件为 UTF-8 文本，值之间以制表符或换行分隔，按 Get* 的调用顺序依次读出；
/// 一般第一个值（GetShort）是行数，之后一行一条记录。字符串中的 "\n" 两个字符读作换行。
/// </summary>
public class FileIO
{
    public const string DATA_DIR = "Data/";

    private string[] values;
    private int iPos;

    /// <param name="name">表文件名，如 ti_scene.dat</param>
    /// <param name="isResources">true 从包内资源（Resources）读取；false 从安装后的资源目录读取</param>
    public FileIO(string name, bool isResources)
    {
        string text = null;
        if (isResources)
        {
            TextAsset asset = (TextAsset)Resources.Load(DATA_DIR + name, typeof(TextAsset));
            if (asset != null)
            {
                text = asset.text;
            }
        }
        else
        {
            string path = Resource.RES_DIR + DATA_DIR + name;
            if (File.Exists(path))
            {
                text = File.ReadAllText(path, System.Text.Encoding.UTF8).TrimStart('\uFEFF');
            }
        }

        if (text != null)
        {
            // Line endings are normalized to \n before splitting, so CRLF text splits the same
            // way. An empty cell or a trailing newline yields an empty token, which the numeric
            // getters read as 0.
            values = text.Replace("\r\n", "\n").Replace('\r', '\n').Split('\t', '\n');
        }
        iPos = 0;
    }

    /// <summary>
    /// 文件是否找到
    /// </summary>
    public bool CheckFile()
    {
        return values != null;
    }

    private string Next()
    {
        if (values == null || iPos >= values.Length)
        {
            return string.Empty;
        }
        return values[iPos++];
    }

    public short GetShort()
    {
        string s = Next().Trim();
        // The invariant culture keeps decimal parsing the same on every device locale. Non-numeric
        // or out-of-range text throws, so callers such as DigManager wrap their reads in
        // try/catch.
        return s.Length == 0 ? (short)0 : short.Parse(s, CultureInfo.InvariantCulture);
    }

    public int GetInt()
    {
        string s = Next().Trim();
        return s.Length == 0 ? 0 : int.Parse(s, CultureInfo.InvariantCulture);
    }

    public byte GetByte()
    {
        string s = Next().Trim();
        return s.Length == 0 ? (byte)0 : byte.Parse(s, CultureInfo.InvariantCulture);
    }

    public float GetFloat()
    {
        string s = Next().Trim();
        return s.Length == 0 ? 0f : float.Parse(s, CultureInfo.InvariantCulture);
    }

    public string GetString()
    {
        return Next().Replace("\\n", "\n");
    }

    /// <summary>
    /// 释放读入的数据
    /// </summary>
    public void Close()
    {
        values = null;
        iPos = 0;
    }
}
