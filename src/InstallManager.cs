/*
 * Copies the bundled resources named in a list into a writable folder, once per resource version.
 * Install compares a version mark file with Config.VERSION and, if they differ, loads every listed
 * TextAsset into memory, sums the sizes and starts the CopyFiles coroutine. GetStatus and the size
 * getters let a loading screen poll progress until STATUS_FINISH. The mark is written only when
 * every write succeeded, so a failed run is repeated on the next start. Install needs an active
 * GameObject because it starts a coroutine on this component.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// 安装管理器：把包内资源复制到资源目录（只在使用外部资源时需要）。
/// 要安装的文件列在 Resources/install.txt 中，每行一个 Resources 下的相对路径（如 Data/ti_scene.dat）；
/// 复制到资源目录（Application.persistentDataPath/res/，即使用外部资源时的 Resource.RES_DIR）下的同一路径。全部复制成功后在资源目录写入 install.ver（内容为资源版本号），下次启动不再安装。
/// </summary>
public class InstallManager : MonoBehaviour
{
    public const int STATUS_NONE = 0;           //未开始
    public const int STATUS_INSTALLING = 1;     //正在安装
    public const int STATUS_FINISH = 2;         //安装完成

    public const string INSTALL_LIST = "install";
    public const string INSTALL_MARK = "install.ver";

    /// <summary>
    /// CopyFiles yields after at least this many bytes have been written since its last yield; a
    /// single larger file is still written within one frame.
    /// </summary>
    private const int COPY_BYTES_PER_FRAME = 8 * 1024;
    private const double BYTES_PER_M = 1024.0 * 1024.0;

    private int iStatus = STATUS_NONE;
    private long lMaxBytes;
    private long lCurrBytes;

    /// <summary>
    /// 检查并开始安装。已经安装过（或不需要安装）返回 true；开始安装返回 false，之后用 GetStatus 查询
    /// </summary>
    public bool Install()
    {
        // The mark's content is trimmed before comparing, so a trailing newline still matches; any
        // other version makes the whole list copy again.
        string mark = InstallDir + INSTALL_MARK;
        if (File.Exists(mark) && File.ReadAllText(mark).Trim() == Config.VERSION)
        {
            iStatus = STATUS_FINISH;
            return true;
        }

        List<KeyValuePair<string, byte[]>> files = new List<KeyValuePair<string, byte[]>>();
        lMaxBytes = 0;
        lCurrBytes = 0;
        TextAsset list = (TextAsset)Resources.Load(INSTALL_LIST, typeof(TextAsset));
        if (list != null)
        {
            // Each line is trimmed, which also drops a '\r' from Windows line endings, and blank
            // lines are skipped.
            foreach (string raw in list.text.Split('\n'))
            {
                string path = raw.Trim();
                if (path.Length == 0)
                    continue;
                TextAsset asset = (TextAsset)Resources.Load(path, typeof(TextAsset));
                // A missing asset is logged and left out of both the copy list and lMaxBytes, so
                // it does not keep the mark from being written.
                if (asset == null)
                {
                    Debuger.LogError("安装文件不存在 : " + path);
                    continue;
                }
                files.Add(new KeyValuePair<string, byte[]>(path, asset.bytes));
                lMaxBytes += asset.bytes.Length;
            }
        }

        // Reached when there is no list, every entry is missing, or every listed asset is empty;
        // the mark is written at once, no file is copied and Install returns true synchronously.
        if (lMaxBytes == 0)
        {
            Directory.CreateDirectory(InstallDir);
            File.WriteAllText(mark, Config.VERSION);
            iStatus = STATUS_FINISH;
            return true;
        }

        iStatus = STATUS_INSTALLING;
        StartCoroutine(CopyFiles(files, mark));
        return false;
    }

    private IEnumerator CopyFiles(List<KeyValuePair<string, byte[]>> files, string mark)
    {
        bool isAllOk = true;
        int iFrameBytes = 0;
        foreach (KeyValuePair<string, byte[]> file in files)
        {
            try
            {
                string path = InstallDir + file.Key;
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllBytes(path, file.Value);
            }
            catch (IOException e)
            {
                // Only IOException is caught; the failed file still counts toward lCurrBytes so
                // progress reaches the total, but isAllOk keeps the mark from being written.
                isAllOk = false;
                Debuger.LogError("安装失败 : " + file.Key + " " + e.Message);
            }
            lCurrBytes += file.Value.Length;
            iFrameBytes += file.Value.Length;
            // Example: files of 3 KB and 6 KB bring iFrameBytes to 9216, at least 8192, so the
            // coroutine yields once and the counter restarts at zero.
            if (iFrameBytes >= COPY_BYTES_PER_FRAME)
            {
                iFrameBytes = 0;
                yield return null;
            }
        }

        if (isAllOk)
        {
            File.WriteAllText(mark, Config.VERSION);
        }
        // STATUS_FINISH is set whether or not every copy succeeded; only the missing mark records
        // a failure.
        iStatus = STATUS_FINISH;
    }

    /// <summary> 资源目录 </summary>
    public static string InstallDir
    {
        get { return Application.persistentDataPath + "/res/"; }
    }

    public int GetStatus()
    {
        return iStatus;
    }

    /// <summary> 已安装大小（M） </summary>
    public double GetCurrentInstallSize()
    {
        // Example: 1,572,864 bytes divided by 1,048,576 gives 1.5, which the string getter formats
        // as "1.50".
        return lCurrBytes / BYTES_PER_M;
    }

    /// <summary> 要安装的总大小（M） </summary>
    public double GetMaxInstallSize()
    {
        return lMaxBytes / BYTES_PER_M;
    }

    public string GetCurrentInstallSizeString()
    {
        return GetCurrentInstallSize().ToString("0.00");
    }

    public string GetMaxInstallSizeString()
    {
        return GetMaxInstallSize().ToString("0.00");
    }
}
