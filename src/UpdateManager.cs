/*
 * Checks the resource version against the server on a background thread. When newer files are
 * listed and external resources are enabled, it downloads them into the resource directory. The
 * worker thread only writes iState, iCurrFile, iMaxFile and strNewVersion. Update polls iState on
 * the main thread: it switches the game status when downloading starts, and once done it saves the
 * new version to PlayerPrefs and enters login. Draw reads the same counters to show progress.
 * Login is entered only if ConnectServer was given a Control.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using LitJson;
using UnityEngine;

/// <summary>
/// 升级管理器：向游戏服务器（配置文件中的地址和端口）查询资源版本，有新版本时下载更新文件到资源目录，
/// 结束后（包括连不上服务器时）进入登陆界面。
/// 请求：POST check_version/，内容 kwargs={"version":"本地版本","str_qudao":"渠道号"}；
/// 回复：{"result":0,"version":"最新版本","files":["Data/ti_scene.dat",...]}；
/// 下载：GET res/&lt;文件路径&gt;，保存到 Resource.RES_DIR 下的同一路径（只在使用外部资源时下载）。
/// </summary>
public class UpdateManager : MonoBehaviour
{
    public const string CHECK_VERSION_URL = "check_version/";
    public const string RES_URL = "res/";
    public const string KEY_RES_VERSION = "res_version";

    private const int STATE_IDLE = 0;
    private const int STATE_CHECKING = 1;       //正在检查版本
    private const int STATE_DOWNLOADING = 2;    //正在下载
    private const int STATE_DONE = 3;           //结束，等待进入登陆

    private Control control;
    /// <summary>
    /// Written by the worker thread and read by Update and Draw on the main thread.
    /// </summary>
    private volatile int iState = STATE_IDLE;
    private volatile int iCurrFile;
    private volatile int iMaxFile;
    private string strNewVersion;

    /// <summary>
    /// 本地资源版本：更新过则为保存的版本，否则为配置文件中的版本
    /// </summary>
    public static string LocalVersion
    {
        // Falls back to Config.VERSION until a version has been saved under res_version.
        get { return PlayerPrefs.GetString(KEY_RES_VERSION, Config.VERSION); }
    }

    /// <summary>
    /// 连接服务器检查版本
    /// </summary>
    public void ConnectServer(Control control)
    {
        // A check or download that is already running is left alone; IDLE and DONE allow a new
        // one.
        if (iState == STATE_CHECKING || iState == STATE_DOWNLOADING)
            return;

        this.control = control;
        iState = STATE_CHECKING;
        string version = LocalVersion;
        // JsonData.ToJson quotes and escapes both strings inside the kwargs JSON.
        string body = "kwargs={\"version\":" + new JsonData(version).ToJson() + ",\"str_qudao\":" + new JsonData(Config.CHANNEL_NO).ToJson() + "}";
        Thread thread = new Thread(() => CheckVersion(version, body));
        thread.IsBackground = true;
        thread.Start();
    }

    private void CheckVersion(string version, string body)
    {
        try
        {
            string reply = Post(Config.ServerUrl + CHECK_VERSION_URL, body);
            JsonData data = JsonMapper.ToObject(reply);
            if ((int)data["result"] != 0)
            {
                Debuger.LogError("版本检查失败 : " + reply);
                iState = STATE_DONE;
                return;
            }

            string newVersion = (string)data["version"];
            JsonData files = data.Keys.Contains("files") ? data["files"] : null;
            // In these cases no new version is recorded, so the saved local version stays as it
            // was.
            if (newVersion == version || files == null || files.Count == 0 || !Config.EXTERNAL_RES)
            {
                iState = STATE_DONE;
                return;
            }

            // The totals are set before the state turns DOWNLOADING, so Draw never shows a total
            // of zero while downloading.
            strNewVersion = newVersion;
            iMaxFile = files.Count;
            iCurrFile = 0;
            iState = STATE_DOWNLOADING;
            for (int i = 0; i < files.Count; i++)
            {
                string path = (string)files[i];
                byte[] bytes = Download(Config.ServerUrl + RES_URL + path);
                string local = Resource.RES_DIR + path;
                // Creates any missing folders for nested paths before the file is written.
                Directory.CreateDirectory(Path.GetDirectoryName(local));
                File.WriteAllBytes(local, bytes);
                iCurrFile = i + 1;
            }
        }
        catch (Exception e)
        {
            Debuger.LogError("资源更新失败 : " + e.Message);
            // Clearing the new version means that files already written stay, but the local
            // version is not advanced.
            strNewVersion = null;
        }
        iState = STATE_DONE;
    }

    private static string Post(string url, string body)
    {
        byte[] data = Encoding.UTF8.GetBytes(body);
        HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
        request.Method = "POST";
        request.ContentType = "application/x-www-form-urlencoded";
        // The length is the UTF-8 byte count, not the character count, so non-ASCII bodies are
        // sized correctly.
        request.ContentLength = data.Length;
        // The check gets a 5 s timeout; Download allows 9 s per file and buffers each file fully
        // in memory.
        request.Timeout = 5000;
        using (Stream stream = request.GetRequestStream())
        {
            stream.Write(data, 0, data.Length);
        }
        using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
        using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
        {
            return reader.ReadToEnd();
        }
    }

    private static byte[] Download(string url)
    {
        HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
        request.Method = "GET";
        request.Timeout = 9000;
        using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
        using (Stream stream = response.GetResponseStream())
        using (MemoryStream memory = new MemoryStream())
        {
            stream.CopyTo(memory);
            return memory.ToArray();
        }
    }

    void Update()
    {
        if (iState == STATE_DOWNLOADING && Control.gameStatus == Control.STATUS_CHECKVER)
        {
            Control.gameStatus = Control.STATUS_UPDATEVER;
        }
        else if (iState == STATE_DONE)
        {
            // Resetting to IDLE first makes this branch run only once per check.
            iState = STATE_IDLE;
            if (strNewVersion != null)
            {
                PlayerPrefs.SetString(KEY_RES_VERSION, strNewVersion);
                PlayerPrefs.Save();
                strNewVersion = null;
            }
            if (control != null)
            {
                control.IntoLoginStatus();
            }
        }
    }

    /// <summary>
    /// 检查/更新界面
    /// </summary>
    public void Draw()
    {
        Graphics.DrawBGImage();
        Graphics.DrawLogoImage();

        Rect rect = Resource.tipsRes.rects[8];
        if (iState == STATE_DOWNLOADING)
        {
            Graphics.DrawBlackSideString(rect.y, rect.height, string.Format("正在更新资源，请稍候...（{0}/{1}）", iCurrFile, iMaxFile));
            // Percent done, e.g. 3 of 12 files → 25; zero files shows 0.
            Graphics.DrawLoadingResBar(iMaxFile == 0 ? 0f : iCurrFile * 100f / iMaxFile, 100);
        }
        else
        {
            Graphics.DrawBlackSideString(rect.y, rect.height, "正在检查版本，请稍候...");
        }
    }
}
