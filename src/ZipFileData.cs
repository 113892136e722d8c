/*
 * Pairs an extraction folder path with the stream holding the zip data.
 */
using System.IO;

/// <summary>
/// 下载好、等待解压的压缩包：解压目录和数据流
/// </summary>
public class ZipFileData
{
    public string path;
    public Stream stream;

    public ZipFileData(string path, Stream stream)
    {
        this.path = path;
        this.stream = stream;
    }
}
