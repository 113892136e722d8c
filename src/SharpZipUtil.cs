using System;
using System.IO;
using ICSharpCode.SharpZipLib.Core;
using ICSharpCode.SharpZipLib.Zip;

/// <summary>
/// 用 SharpZipLib 解压带密码的 zip 数据流到指定目录。
/// </summary>
public static class SharpZipUtil
{
    /// <summary>
    /// 解压 stream 到 folder（覆盖已有文件），progress 每 interval 秒报告一次进度，completed 在每个文件完成时调用。
    /// </summary>
    public static void ExtractZipFile(Stream stream, string folder, string password, ProgressHandler progress, double interval, CompletedFileHandler completed)
    {
        FastZipEvents events = new FastZipEvents();
        events.Progress = progress;
        events.CompletedFile = completed;
        events.ProgressInterval = TimeSpan.FromSeconds(interval);

        FastZip fastZip = new FastZip(events);
        fastZip.Password = password;
        fastZip.ExtractZip(stream, folder, FastZip.Overwrite.Always, null, string.Empty, string.Empty, true, true);
    }
}
