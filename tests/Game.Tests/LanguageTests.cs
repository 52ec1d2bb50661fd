/*
 * Checks T's translation tables loaded from a .po or .mo file in a Lang folder, with .mo files
 * built in memory by Mo.
 */
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using Xunit;

public class LanguageTests : Frames
{
    /// <summary>A Resources folder of the test's own with Lang/&lt;file&gt;.</summary>
    private static void LangFile(string name, byte[] bytes)
    {
        // Resources is pointed at a fresh folder under the data path, so Lang holds only the file
        // written here.
        Simulation.ResourcesPath = Path.Combine(Simulation.DataPath, "Resources");
        Directory.CreateDirectory(Path.Combine(Simulation.ResourcesPath, "Lang"));
        File.WriteAllBytes(Path.Combine(Simulation.ResourcesPath, "Lang", name), bytes);
    }

    /// <summary>A .mo file: magic, revision, count, offsets of the original and translation tables, then the strings.</summary>
    private static byte[] Mo(params (string id, string str)[] pairs)
    {
        // The header is 20 bytes, followed by two tables of n entries at 8 bytes each. For two
        // pairs, the translation table starts at 36 and the strings at 52. The first key, 4 CJK
        // characters, is 12 UTF-8 bytes at offset 52, so the next string starts at 65.
        int n = pairs.Length, tables = 20, strings = tables + n * 16;
        MemoryStream body = new MemoryStream();
        BinaryWriter w = new BinaryWriter(new MemoryStream());
        // The gettext .mo magic, revision 0, the count, then the offsets of the original and
        // translation tables.
        w.Write(0x950412de); w.Write(0); w.Write(n); w.Write(tables); w.Write(tables + n * 8);
        var all = pairs.Select(p => p.id).Concat(pairs.Select(p => p.str)).ToArray();
        foreach (string s in all)
        {
            byte[] b = Encoding.UTF8.GetBytes(s);
            // The recorded length leaves out the trailing zero byte written after each string.
            w.Write(b.Length); w.Write(strings + (int)body.Length);
            body.Write(b, 0, b.Length); body.WriteByte(0);
        }
        w.Write(body.ToArray());
        return ((MemoryStream)w.BaseStream).ToArray();
    }

    [Fact]
    public void A_po_file_translates_its_keys_and_others_stay_as_they_are()
    {
        if (Fresh()) return;
        LangFile("en.po", Encoding.UTF8.GetBytes("msgid \"开始游戏\"\nmsgstr \"Start\"\n\nmsgid \"设置\"\nmsgstr \"\"\n\nmsgid \"商城\"\nmsgstr \"Store\""));
        Assert.True(T.LoadLanguage("en"));
        Assert.Equal("Start", T._("开始游戏"));
        Assert.Equal("Store", T._("商城"));
        // An empty msgstr leaves its key untranslated, just like a key the file lacks.
        Assert.Equal("设置", T._("设置"));
        Assert.Equal("宠物", T._("宠物"));

        Assert.False(T.LoadLanguage("fr"));
        Assert.False(T.LoadLanguage(null));
        // Failed loads for a missing file or null leave no translation in effect.
        Assert.Equal("开始游戏", T._("开始游戏"));
    }

    [Fact]
    public void A_mo_file_translates_its_keys()
    {
        if (Fresh()) return;
        LangFile("en.mo", Mo(("开始游戏", "Start"), ("商城", "Store")));
        Assert.True(T.LoadMO("en"));
        Assert.Equal("Start", T._("开始游戏"));
        Assert.Equal("Store", T._("商城"));
        Assert.Equal("宠物", T._("宠物"));
    }
}
