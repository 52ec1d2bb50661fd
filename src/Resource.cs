/*
 * Holds the asset directory layout and two name-keyed, reference-counted caches for icon textures
 * and prefabs. ReadConfig must run first: it fills Config from the text asset and rebuilds every
 * directory prefix from RES_DIR, which the other loaders read. CheckDir then creates the external
 * folders, and LoadAllResNameFromDat builds the id-to-name table that GetResName reads. Each
 * GetIcon adds a reference that a FreeIcon for the same name removes.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// 资源目录、配置文件、资源名表，以及按引用计数管理的图标和预设资源池
/// </summary>
public static class Resource
{
    /// <summary>
    /// 配置文件 Resources/config.txt：UTF-8 文本，每行 "键=值"，空行和 # 开头的行忽略。
    /// 键：server 服务器地址（127.0.0.1）；port 端口；version 本地资源版本；
    /// install / update / external_res / debug_log 为 0 或 1 的开关。
    /// </summary>
    public const string CONFIG_FILE = "config";

    /// <summary> 资源名表：short 行数；每行 int 资源ID、string 资源名 </summary>
    public const string RES_NAME_FILE = "ti_ziyuan.dat";

    public static GUIResource tipsRes;                  //加载小提示资源

    public static string curLoadingTips = string.Empty; //当前加载提示

    //资源目录：外部资源时为资源文件夹下的文件路径，否则为 Resources 中的路径
    public static string RES_DIR = string.Empty;
    /// <summary>
    /// These defaults apply before ReadConfig, which replaces each one with RES_DIR plus the same
    /// suffix.
    /// </summary>
    public static string SCENE_DIR = "Scene/";
    public static string S_DIR = "S/";
    public static string AI_DIR = "AI/";
    public static string SKILL_DIR = "Skill/";
    public static string EFFECT_DIR = "Effect/";
    public static string AUDIO_DIR = "Audio/";
    public static string ICON_DIR = "Icon/";
    public static string PREFAB_DIR = "Prefab/";

    /// <summary>
    /// Maps a resource id to its name; a repeated id keeps the last name read.
    /// </summary>
    private static Dictionary<int, string> resNames = new Dictionary<int, string>();
    /// <summary>
    /// Icon and prefab caches are keyed by name, and each entry holds the GameResource whose
    /// Process calls track its references.
    /// </summary>
    private static Dictionary<string, GameResource> icons = new Dictionary<string, GameResource>();
    private static Dictionary<string, GameResource> prefabs = new Dictionary<string, GameResource>();

    /// <summary>
    /// 登陆界面资源（GUIManager 启动时载入）
    /// </summary>
    public static GUIResource loginRes;

    /// <summary>
    /// 读配置文件，设置资源目录和服务器地址
    /// </summary>
    public static void ReadConfig()
    {
        TextAsset asset = (TextAsset)Resources.Load(CONFIG_FILE, typeof(TextAsset));
        if (asset != null)
        {
            foreach (string raw in asset.text.Split('\n'))
            {
                // Trim also removes the carriage return left when Windows line endings are split
                // on '\n'.
                string line = raw.Trim();
                int index = line.IndexOf('=');
                // index < 1 skips lines with no '=' and lines with an empty key such as "=1".
                // Unknown keys fall through the switch untouched.
                if (line.Length == 0 || line.StartsWith("#") || index < 1)
                    continue;

                string key = line.Substring(0, index).Trim();
                string value = line.Substring(index + 1).Trim();
                switch (key)
                {
                    case "server": Config.SERVER_IP = value; break;
                    // int.TryParse sets the port to 0 when the value is not a number.
                    case "port": int.TryParse(value, out Config.SERVER_PORT); break;
                    case "version": Config.VERSION = value; break;
                    // A switch is on only for the exact value "1"; any other value turns it off.
                    case "install": Config.enableInstall = value == "1"; break;
                    case "update": Config.enableUpdate = value == "1"; break;
                    case "external_res": Config.EXTERNAL_RES = value == "1"; break;
                    case "debug_log": Config.isDebugLog = value == "1"; break;
                }
            }
        }
        else
        {
            Debuger.LogError("配置文件不存在 : " + CONFIG_FILE);
        }

        // Example: with external_res=1, icons resolve to persistentDataPath + "/res/Icon/";
        // otherwise they resolve to "Icon/" inside Resources.
        RES_DIR = Config.EXTERNAL_RES ? Application.persistentDataPath + "/res/" : string.Empty;
        SCENE_DIR = RES_DIR + "Scene/";
        S_DIR = RES_DIR + "S/";
        AI_DIR = RES_DIR + "AI/";
        SKILL_DIR = RES_DIR + "Skill/";
        EFFECT_DIR = RES_DIR + "Effect/";
        AUDIO_DIR = RES_DIR + "Audio/";
        ICON_DIR = RES_DIR + "Icon/";
        PREFAB_DIR = RES_DIR + "Prefab/";

        // The server URL is pushed to the network manager only if that manager already exists.
        if (Control.netManager != null)
        {
            Control.netManager.SetUpFuWuQiDiZhi(Config.ServerUrl);
            Control.netManager.SetUpFuWuQiDiZhiFast(Config.ServerUrl);
        }
    }

    /// <summary>
    /// 使用外部资源时，建立还不存在的资源目录
    /// </summary>
    public static void CheckDir()
    {
        if (!Config.EXTERNAL_RES)
            return;

        // RES_DIR is listed first, so parent folders are created before their subfolders.
        string[] dirs = { RES_DIR, RES_DIR + FileIO.DATA_DIR, SCENE_DIR, S_DIR, AI_DIR, SKILL_DIR, EFFECT_DIR, AUDIO_DIR, ICON_DIR, PREFAB_DIR };
        foreach (string dir in dirs)
        {
            if (!Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }
        }
    }

    /// <summary>
    /// 读资源名表（资源ID → 资源名）
    /// </summary>
    public static void LoadAllResNameFromDat()
    {
        resNames.Clear();
        FileIO file = new FileIO(RES_NAME_FILE, true);
        // Without the table, every lookup yields an empty string; the file is closed either way.
        if (file.CheckFile())
        {
            int count = file.GetShort();
            for (int i = 0; i < count; i++)
            {
                int id = file.GetInt();
                resNames[id] = file.GetString();
            }
            Debuger.Log("ti_ziyuan count = " + count);
        }
        else
        {
            Debuger.LogError("资源名表不存在 : " + RES_NAME_FILE);
        }
        file.Close();
    }

    /// <summary>
    /// 资源ID对应的资源名，没有时为空串
    /// </summary>
    public static string GetResName(int id)
    {
        string name;
        return resNames.TryGetValue(id, out name) ? name : string.Empty;
    }

    /// <summary>
    /// 取图标：同名图标共用一张贴图，每取一次引用加一。
    /// 贴图按 width x height 建立，再载入图标文件（Icon/名字，外部资源时为 名字.png）的内容；没有文件时为同尺寸的空白贴图。
    /// </summary>
    public static Texture2D GetIcon(string name, int width, int height, bool isAlpha = true, bool isMipmap = false)
    {
        if (string.IsNullOrEmpty(name))
            return null;

        GameResource res;
        // On a cache hit, the stored texture is returned and the width, height and format
        // arguments are ignored.
        if (icons.TryGetValue(name, out res))
        {
            res.Process(true);
            return res.tex;
        }

        byte[] bytes = null;
        if (Config.EXTERNAL_RES)
        {
            string path = ICON_DIR + name + ".png";
            if (File.Exists(path))
            {
                bytes = File.ReadAllBytes(path);
            }
        }
        else
        {
            // Inside Resources the icon is stored as a binary TextAsset; its bytes are kept and
            // the asset is unloaded right away.
            TextAsset asset = (TextAsset)Resources.Load(ICON_DIR + name, typeof(TextAsset));
            if (asset != null)
            {
                bytes = asset.bytes;
                Resources.UnloadAsset(asset);
            }
        }

        // Texture2D.LoadImage resizes the texture to the decoded image, so width and height only
        // matter when there is no file or decoding fails.
        Texture2D tex = new Texture2D(width, height, isAlpha ? TextureFormat.RGBA32 : TextureFormat.RGB24, isMipmap);
        tex.name = name;
        if (bytes != null && !tex.LoadImage(bytes))
        {
            Debuger.LogWarning("图标格式不对 : " + name);
        }
        // The texture is cached even when no file was found, so later requests share the blank
        // texture.
        icons[name] = new GameResource(tex, 10);
        return tex;
    }

    /// <summary>
    /// 释放一次图标引用，引用为 0 时销毁贴图
    /// </summary>
    public static void FreeIcon(string name)
    {
        GameResource res;
        if (string.IsNullOrEmpty(name) || !icons.TryGetValue(name, out res))
            return;

        // Process(false) returns true once the last reference is released. The entry is then
        // removed, so the next GetIcon loads the icon afresh.
        if (res.Process(false))
        {
            icons.Remove(name);
        }
    }

    /// <summary>
    /// 取预设（Prefab/名字），同名预设共用，每取一次引用加一
    /// </summary>
    public static GameObject GetPrefab(string name)
    {
        GameResource res;
        if (prefabs.TryGetValue(name, out res))
        {
            res.Process(true);
            return res.go;
        }

        // A missing prefab is not cached, so each later request retries the load and logs the
        // error again.
        GameObject go = (GameObject)Resources.Load(PREFAB_DIR + name, typeof(GameObject));
        if (go == null)
        {
            Debuger.LogError("预设不存在 : " + name);
            return null;
        }
        prefabs[name] = new GameResource(go, 20);
        return go;
    }
}
