/*
 * Downloads the files a named mode needs and extracts the zip archives among them, then records
 * the mode as finished and raises finishDelegateEvent. CalculateList matches the mode's items
 * against the remote file list to build the download queue and the totals. GetModeResource then
 * starts the StartDownLoad coroutine, which runs up to MAX_DOWNLOAD_REQUEST WWW requests at once,
 * and a background thread that takes downloaded zips off a locked queue. A stalled or failed
 * request puts its key back on the queue, so a file is retried until it succeeds. Completion is
 * judged only by comparing the finish counters with the totals; the main thread reads them each
 * frame while the worker thread raises the extraction count.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Threading;

public class ModeResourcesManager : MonoBehaviour {

	/// <summary>
	/// 已经下载完成的大小
	/// </summary>
	public	long finishDownloadSize = 0;
	/// <summary>
	/// 已经下载完成的数量
	/// </summary>
	public	int finishDownloadCount = 0;
	/// <summary>
	/// 已经解压完成的数量
	/// </summary>
	public  int finishUnCompressCount = 0;

	/// <summary>
	/// 需要下载的首包大小
	/// </summary>
	public	long totalDownloadSize = 0;
	/// <summary>
	/// 需要下载的首包数量
	/// </summary>
	public	int totalDownloadCount = 0;
	/// <summary>
	/// 需要解压的全部数量
	/// </summary>
	public  int totalUnCompressCount = 0;

	/// <summary>
	/// Cap on requests in flight; StartDownLoad starts a new one only while downloadingDic holds
	/// fewer entries than this.
	/// </summary>
	private static int MAX_DOWNLOAD_REQUEST = 2;

	private static readonly object  uncompress_lockObj = new object();

	private string mode_prefab_name;

	//所有需要下载的列表
	private List<string> downLoadList = new List<string>();
	//存储每一个文件的下载进度,检查卡死BUG（超过30s进度仍然没有变化，则会重新加入下载列表）
	public Dictionary<string, long> wwwDownloadedSizeDic = new Dictionary<string, long>();

	//等待获取的下载列表，在下载完成一个的时候移除
	private Dictionary<string, string> allWaitingDownloadDic = new Dictionary<string, string>();

	//已经在下载的url集合和大小
	private Dictionary<string,string> downloadingDic				= new Dictionary<string, string>();

	//需要解压的文件队列
	private Queue<ZipFileData> zipDataQueue = new Queue<ZipFileData> ();
	//解压处理驱动线程
	private Thread unCompressThread = null;
	/// <summary>
	/// Keeps the extraction thread looping; IsUnCompressFinish clears it once the extraction count
	/// reaches the total, which ends the thread's loop.
	/// </summary>
	private bool threadFlag = false;

	void Start()
	{
	}

	public delegate void FinishDelegate ();

	/// <summary>
	/// Raised at the end of GetModeResource with no null check, so a handler has to be attached
	/// before the work completes.
	/// </summary>
	public event FinishDelegate finishDelegateEvent;

	public void BegainDownloadMode(string mode_name)
	{
		StartCoroutine (GetModeResource (mode_name));
	}

	/// <summary>
	/// Resets the counters and the queue, waiting and progress maps; if mode_name is not in modeDic
	/// they stay empty and zero, so GetModeResource finishes on its first check.
	/// </summary>
	public void CalculateList(string mode_name)
	{
		//计算大小和数量需要下载的数据,准备数据
		finishDownloadSize = 0;
		finishDownloadCount = 0;
		finishUnCompressCount = 0;

		totalDownloadSize = 0;
		totalDownloadCount = 0;
		totalUnCompressCount = 0;
		downLoadList.Clear ();
		wwwDownloadedSizeDic.Clear ();
		allWaitingDownloadDic.Clear ();

		List<string> mode_items = new List<string> ();
		List<string> mode_sizes = new List<string> ();
		//根据模块名称获取所有需要下载的列表
		if (ResourcesManager.Instance.modeDic.TryGetValue (mode_name, out mode_items)) 
		{
			mode_sizes = ResourcesManager.Instance.modeSizeDic [mode_name];

			for (int i = 0; i < mode_items.Count; i++) 
			{
				//相比某个模块中所有需要下载的文件列表, 看是否出现在最新（各个资源分区）中，如果出现则加入到下载列表中
				//同时，分析一下任务的MD5码，如果锚点模块和下载的模块的MD5码相同，说明是一个确实存在的资源（否则可能是错误的资源，这些资源会被在版本升级的时候清除）
				//过滤出需要更新或者是添加的文件（但是目前博物馆大地图没有包含在这个里面，因为还在修改中，而博物馆作为锚点也没有修改，所以被漏掉）

				foreach (KeyValuePair<string, List<string>> keyPair in ResourcesManager.Instance.remoteFileDic) 
				{
					//这个是最新的，会发生变化的文件服务器的数据
					string latestVersionResFileName = keyPair.Key;
					List<string> remoteFileInfo		= keyPair.Value;

					if (string.IsNullOrEmpty (latestVersionResFileName))
						continue;

					//备注：服务器怀疑有bug，对于lzma文件没有计算md5和size，导致md5为“”，而且size=-1
					string url = string.Empty;
					string fileSize = string.Empty;
					long fileSizeLong = 0;
					//如果md5不是空字符串，则表示这是压缩包形式，否则不是压缩包
					if (remoteFileInfo[0] == string.Empty)
					{
						url = latestVersionResFileName;	
						fileSize = remoteFileInfo[3];
						fileSizeLong = long.Parse(remoteFileInfo[3]);
					} 
					else
					{
						// Keeps the key up to the last occurrence of the md5 and appends md5 +
						// ".zip": key "res/ab12/x" with md5 "ab12" gives "res/ab12.zip".
						url = latestVersionResFileName.Substring(0,latestVersionResFileName.LastIndexOf (remoteFileInfo[0])) + remoteFileInfo[0] + ".zip";
						fileSize = remoteFileInfo[1];
						fileSizeLong = long.Parse(remoteFileInfo[1]);
					}

					// A url that an earlier item matched is listed once.
					if (url.Contains (mode_items [i]) && !allWaitingDownloadDic.ContainsKey (url)) 
					{
						downLoadList.Add (url);
						totalDownloadCount = totalDownloadCount + 1;
						allWaitingDownloadDic.Add(url,fileSize);
						totalDownloadSize = totalDownloadSize + fileSizeLong;
						// Progress for each queued url starts at 0 bytes; WWWDownloadAssets
						// overwrites it every frame and sets the full size on success.
						wwwDownloadedSizeDic.Add (url, 0);	
					}
				}

				//压缩包需要解压，直接解压到持久化路径上（只计下载列表里有的压缩包）
				if (mode_items [i].EndsWith (".zip") && downLoadList.Exists (queuedUrl => queuedUrl.Contains (mode_items [i]))) 
				{
					totalUnCompressCount = totalUnCompressCount + 1;
				}
			}
			//任意的11个压缩包中的一个，作为第一个进入动画的临时场景（）
			mode_prefab_name = mode_items[0];
		}
	}

	/// <summary>
	/// Drives one mode: builds the lists, starts downloading and extraction, polls each frame until
	/// both finish, then saves the finish state and raises the event.
	/// </summary>
	public IEnumerator GetModeResource(string mode_name)
	{
		CalculateList (mode_name);
		downloadingDic.Clear ();

		//当前CPU平台 Android：65001；PC：936
		ICSharpCode.SharpZipLib.Zip.ZipConstants.DefaultCodePage = System.Text.Encoding.GetEncoding(936).CodePage;

		//循环等待下载完成，解压完成
		string dataPath = Util.PersistentDataPath;
		string url = Util.SourceWebUrl + AppConst.ResourcesVersion;	//远程对应文件的地址

		StartCoroutine (StartDownLoad (url, dataPath));
		
		StartUnCompressThread ();

		// IsUnCompressFinish is evaluated first each frame, and its clearing of threadFlag is what
		// stops the worker once all archives are extracted.
		while (!IsUnCompressFinish () || !IsDownFinish ()) 
		{
			yield return new WaitForEndOfFrame ();	
		}
		GlobalManager.Instance.SaveFinishState (mode_name);
		ResourcesManager.Instance.NoteNecessaryDownModeList (mode_name);

		finishDelegateEvent ();
	}

	private IEnumerator CreatePrefab(string url)
	{
		yield return new WaitForEndOfFrame ();
	}

	//开启多个下载线程（底层Webclient限制最大为2，更大也没用）
	private IEnumerator StartDownLoad(string url, string localPath)
	{
		while (allWaitingDownloadDic.Count > 0) 
		{
			// At most one request is started per frame, and only while a slot is free and a key is
			// queued.
			if (downloadingDic.Count < MAX_DOWNLOAD_REQUEST && downLoadList.Count > 0) 
			{
				string keyInList = downLoadList[0];
				string dlUrl = Path.Combine (url, keyInList).Trim ();

				string file = Path.Combine(localPath, keyInList).Trim();
				string file_size = allWaitingDownloadDic[keyInList];
	
				// If this url is already in flight, the key stays at the head and the loop waits;
				// a successful download later drops that copy through downLoadList.Remove.
				if (!downloadingDic.ContainsKey (dlUrl)) 
				{
					downloadingDic.Add (dlUrl, allWaitingDownloadDic[keyInList]);
					downLoadList.RemoveAt (0);
					BeginDownload (dlUrl, file, file_size, keyInList);
				}
			}
			yield return new WaitForEndOfFrame ();	
		}
		yield return new WaitForEndOfFrame ();	
	}

	void Update()
	{
	}

	public bool IsDownFinish()
	{
		// Counts completed files, not bytes; failed attempts do not raise finishDownloadCount.
		return finishDownloadCount >= totalDownloadCount;
	}

	/// <summary>
	/// 使用 Unity WWW 实现下载
	/// </summary>
	/// <param name="url">下载的URL地址</param>
	private void BeginDownload(string url, string file, string file_size, string keyInList)
	{ 
		StartCoroutine (WWWDownloadAssets (url, file, file_size, keyInList));	}

	/// <summary>
	/// WWW下载 Unity预置方法（这个方法实现的功能很好）（这个方法整个下载的原理我清楚了，把Assetbundle 打成单一文件格式之后，
	/// 放到服务器上，然后不管是C++, Python 还是 Unity, 只要是可以联网的语言都可以下载数据，然后不需要加载到场景中，实例化一下方法
	/// 就得到了预设，直接赋值即可。）
	/// </summary>
	IEnumerator WWWDownloadAssets(string url, string dataPath, string file_size, string keyInList) 
	{ 		
		Debug.Log ("开始WWW下载: url=" + url);
		float startTime = Time.realtimeSinceStartup, elapsedTime = 0, timeOut = 0;

		WWW www = new WWW (url);

		// Progress is converted to bytes using the listed size; if that estimate stays the same
		// for 30 s, the request is abandoned (disposed) and its key queued again.
		while (!www.isDone) 
		{
			// Estimate of bytes received: a listed size of 1000 at progress 0.25 gives 250.
			long size = (long)(long.Parse(file_size) * www.progress);

			if (wwwDownloadedSizeDic [keyInList] == size) 
			{
				//长时间都没有新的进度更新，超时30s，则会将继续加入到下载列表中，接着下载
				timeOut = Time.realtimeSinceStartup - startTime;
				// Fires only after 30 s with no change in the estimate, because startTime is reset
				// whenever the estimate moves.
				if (timeOut >= 30.0f) 
				{
					//很大概率上是卡死了，数据量越大概率越可能卡死
					Debug.Log (keyInList + " timeOut>=30.0 s :" + timeOut);
					downLoadList.Add (keyInList);
					downloadingDic.Remove (url);
					www.Dispose ();
					yield break;
				}
			} 
			else 
			{
				//否则就继续监控，更新计时
				startTime = Time.realtimeSinceStartup;
			}

			//讲下载进度更新到 界面上
			wwwDownloadedSizeDic [keyInList] = size;

			yield return new WaitForEndOfFrame();
		} 

		//下载成功或者是失败的时候向回调函数中发送最终的的URL地址和保存到本地的路径
		if (www.isDone) 
		{
			if (www.error == null) 
			{
				// startTime was last reset when progress changed, so this measures from the last
				// progress change rather than from the request start.
				elapsedTime = Time.realtimeSinceStartup - startTime;
				Debug.Log ("下载成功:" + url + "  cost :" + elapsedTime + " seconds");

				//判断是否存在文件夹？存在就保存数据，不存在就创建文件夹（Unity引擎可以进行文件夹的创建，这点很好）
				string direc = Path.GetDirectoryName (dataPath);
				if (!Directory.Exists (direc)) 
				{
					Directory.CreateDirectory (direc);
				}

				//如果文件名是以.zip结尾，则压入队列中，等待处理数据
				if (url.EndsWith (".zip")) 
				{
					//这是一个数据结构，里面存储的是压缩文件的路径和数据流
					ZipFileData zipData = new ZipFileData (dataPath.Replace (".zip", string.Empty), new MemoryStream (www.bytes));
					// Same lock the extraction thread takes to dequeue.
					lock (zipDataQueue)
					{
						zipDataQueue.Enqueue (zipData);
					}
				} 
				else 
				{	
					File.WriteAllBytes (dataPath, www.bytes);
				}

				// Removing the key from allWaitingDownloadDic is what lets StartDownLoad's loop
				// end once every file is done, and removing it from downLoadList drops a copy
				// queued again after a timeout.
				finishDownloadCount++;
				wwwDownloadedSizeDic [keyInList] = long.Parse (file_size);
				downLoadList.Remove (keyInList);
				allWaitingDownloadDic.Remove (keyInList);

				downloadingDic.Remove (url);
			} 
			else 
			{
				Debug.Log ("www err=" + www.error + " url=" + url);
				// A failed request goes back to the end of the queue without raising the finish
				// count, so the file is retried with no limit.
				downLoadList.Add (keyInList);
				downloadingDic.Remove (url);
			}
		}

		www.Dispose();
		www = null;
	}

	/// <summary>
	/// Aborts any earlier thread first; threadFlag is set before Start so the new loop does not
	/// exit at once, and the background flag keeps it from holding the process open.
	/// </summary>
	private void StartUnCompressThread()
	{
		StopUnCompressThread ();
		unCompressThread = new Thread (new ThreadStart (OnUnCompressUpdate));
		threadFlag = true;
		unCompressThread.IsBackground = true;
		unCompressThread.Start ();					    
	}

	private void StopUnCompressThread()
	{
		if (unCompressThread != null && unCompressThread.IsAlive) 
		{
			unCompressThread.Abort ();
			unCompressThread = null;
		}
	}

	private void OnUnCompressUpdate()
	{
		while (threadFlag) 
		{
			// Only the dequeue holds the queue lock, so an enqueue never waits for an extraction.
			ZipFileData zipData = null;
			lock (zipDataQueue)
			{
				if (zipDataQueue.Count > 0) 
				{
					zipData = zipDataQueue.Dequeue ();
				} 
			}
			if (zipData != null) 
			{
				UnCompressInMemory (zipData.path, zipData.stream);
				// Raised on this worker thread and read on the main thread by IsUnCompressFinish.
				finishUnCompressCount ++;
			}
			// Sleeps 1 ms per pass so an empty queue does not keep the thread spinning.
			Thread.Sleep (1);
		}
	}

	/// <summary>
	/// Creates the target folder, extracts the archive from the in-memory stream with
	/// AppConst.ZipPwd, then closes the stream and forces garbage collection.
	/// </summary>
	private void UnCompressInMemory(string targetDirection, Stream stream)
	{	
		Debug.Log ("开始解压 targetDirection=" + targetDirection);

		if (!Directory.Exists (targetDirection)) 
		{
			Directory.CreateDirectory (targetDirection);
		}
		
		SharpZipUtil.ExtractZipFile (stream, targetDirection, AppConst.ZipPwd, ProgressHandlerFun, 0.1,CompletedFileHandlerFun);

		if (stream != null) 
		{
			stream.Close ();
			stream.Dispose ();
		}

		//来回调用2次
		System.GC.Collect();
		System.GC.Collect(1);
	}

	private void ProgressHandlerFun(object sender, ICSharpCode.SharpZipLib.Core.ProgressEventArgs e)
	{
	}

	private void CompletedFileHandlerFun(object sender, ICSharpCode.SharpZipLib.Core.ScanEventArgs e)
	{
		
	}

	public bool IsUnCompressFinish()
	{
		// With no archives to extract the total is 0, so this is true on the first call and stops
		// the thread at once.
		bool isFinish = finishUnCompressCount >= totalUnCompressCount;
		if (isFinish) 
		{
			threadFlag = false;
		}
		return isFinish;
	}
}
