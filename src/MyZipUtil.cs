/*
 * Keeps a queue of ZipFileData. ClearQueue empties it under a lock on the queue object itself,
 * which any other thread touching the queue must also take.
 */
using System.Collections.Generic;

/// <summary>
/// 压缩包队列
/// </summary>
public class MyZipUtil
{
    private Queue<ZipFileData> zipDataQueue;

    public MyZipUtil()
    {
        zipDataQueue = new Queue<ZipFileData>();
    }

    /// <summary>
    /// 清空队列
    /// </summary>
    public void ClearQueue()
    {
        lock (zipDataQueue)
        {
            zipDataQueue.Clear();
        }
    }
}
