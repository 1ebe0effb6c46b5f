/*
 * Writes formatted lines to Log/log.txt under Application.dataPath and to the Unity console,
 * flushing after every line. The single static instance opens the file when the class is first
 * used, and Dispose closes both streams.
 */
using UnityEngine;
using System.IO;

public class LogUitl : System.IDisposable
{
    public static LogUitl instance = new LogUitl();

    StreamWriter sw;
    FileStream fs;

    public LogUitl()
    {
        string logPath = Path.Combine(Application.dataPath, "Log/log.txt");
        // FileMode.Create empties any earlier log file.
        this.fs = new FileStream(logPath, FileMode.Create);
        this.sw = new StreamWriter(fs);
    }

    public void Dispose()
    {
        this.sw.Close();
        this.fs.Close();
    }

    public void log(string fomat, params object[] values)
    {
        var str = fomat;
        if (values!=null)
        {
            str = string.Format(fomat, values);
        }

        this.sw.WriteLine(str);
        this.sw.Flush();
        this.fs.Flush();
        Debug.Log(str);
    }
}
