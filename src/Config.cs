/*
 * Holds global settings as mutable statics: switches and a server address that other code may
 * overwrite, device and channel ids filled in by InitSystem, and music and sound switches kept in
 * PlayerPrefs. Until InitSystem runs, the music and sound getters return true from their
 * initializers rather than the saved values. Each setter updates the flag, writes and saves the
 * preference at once, and forwards the change to the audio manager when one exists.
 */
using UnityEngine;

/// <summary>
/// 系统参数：配置文件中的开关（由 Resource.ReadConfig 读入）、设备与渠道号、音乐音效设置
/// </summary>
public static class Config
{
    /// <summary> 设备ID（玩家ID） </summary>
    public static string DEVICE_ID = string.Empty;
    /// <summary> 渠道号 </summary>
    public static string CHANNEL_NO = string.Empty;

    /// <summary> 是否安装资源到资源目录 </summary>
    public static bool enableInstall = false;
    /// <summary> 是否检查版本更新 </summary>
    public static bool enableUpdate = false;
    /// <summary> 是否从外部资源目录读取资源 </summary>
    public static bool EXTERNAL_RES = false;
    /// <summary> 是否输出调试日志 </summary>
    public static bool isDebugLog = false;

    /// <summary> 服务器地址和端口 </summary>
    public static string SERVER_IP = "127.0.0.1";
    public static int SERVER_PORT = 8090;
    /// <summary> 本地资源版本号 </summary>
    public static string VERSION = "1.0.0";

    /// <summary> 近身攻击自动修正朝向的最大角度（度） </summary>
    public static float CLOSE_ATTACK_CORRECTION_ANGLE = 60f;

    private const string KEY_MUSIC = "config_music";
    private const string KEY_SOUND = "config_sound_effect";

    private static bool isMusic = true;
    private static bool isSoundEffect = true;

    /// <summary>
    /// 服务器根地址，如 http://127.0.0.1:8090/
    /// </summary>
    public static string ServerUrl
    {
        // The address is rebuilt on every read, so changes to SERVER_IP or SERVER_PORT made after
        // startup are picked up.
        get { return string.Format("http://{0}:{1}/", SERVER_IP, SERVER_PORT); }
    }

    /// <summary>
    /// 初始化系统参数：设备ID、渠道号、保存的音乐音效开关
    /// </summary>
    public static void InitSystem()
    {
        DEVICE_ID = Statistics.GetDeviceID();
        CHANNEL_NO = DeviceInterface.GetChannelID();
        // A missing key defaults to 1, so music and sound start on. Any stored value other than 1
        // reads as off.
        isMusic = PlayerPrefs.GetInt(KEY_MUSIC, 1) == 1;
        isSoundEffect = PlayerPrefs.GetInt(KEY_SOUND, 1) == 1;
    }

    public static bool GetIsMusic()
    {
        return isMusic;
    }

    public static void SetIsMusic(bool ok)
    {
        isMusic = ok;
        PlayerPrefs.SetInt(KEY_MUSIC, ok ? 1 : 0);
        PlayerPrefs.Save();
        // During startup the audio manager may not exist yet. The flag and the preference are
        // still updated in that case.
        if (Control.audioManager != null)
        {
            Control.audioManager.SetMusicOn(ok);
        }
    }

    public static bool GetIsSoundEffect()
    {
        return isSoundEffect;
    }

    public static void SetIsSoundEffect(bool ok)
    {
        isSoundEffect = ok;
        PlayerPrefs.SetInt(KEY_SOUND, ok ? 1 : 0);
        PlayerPrefs.Save();
        if (Control.audioManager != null)
        {
            Control.audioManager.SetSoundOn(ok);
        }
    }
}
