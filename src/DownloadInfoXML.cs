/*
 * Fetches info.xml from the remote source URL once at startup and stores the remote build version
 * and forced-update flag in AppConst. The coroutine waits for the WWW request, parses the bytes as
 * XML and reads each value element under the root info element. On a request error it only logs,
 * and AppConst keeps its earlier values.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LitJson;
using System.Xml;
using System.IO;

public class DownloadInfoXML : MonoBehaviour {
	void Start() {
        StartCoroutine(WWWDownloadInfo(Util.SourceWebUrl + "info.xml"));
        Debug.Log("AppConst.BuildVersion = " + AppConst.BuildVersion);
    }
    IEnumerator WWWDownloadInfo(string url)    {
		float startTime= Time.realtimeSinceStartup;
        float elapsedTime= 0.0f;

        using (WWW www = new WWW(url))
        {
			Debug.Log("WWW下载: url=" + url);
			yield return www;
			if (www.isDone)
            {
				if (string.IsNullOrEmpty(www.error))
                {
					elapsedTime = Time.realtimeSinceStartup - startTime;
					Debug.Log("下载成功:" + url + "  cost :" + elapsedTime + " seconds");

                    XmlDocument doc = new XmlDocument();
                    // With no resolver, the document does not fetch external DTDs or entities
                    // while loading.
                    doc.XmlResolver = null;
                    Stream stream = new MemoryStream(www.bytes);
                    doc.Load(stream);

                    // SelectSingleNode returns null when the root is not named info, so this chain
                    // needs that root. Only direct value children are matched.
                    XmlNodeList nodeList = doc.SelectSingleNode("info").SelectNodes("value");
                    foreach (XmlElement xe in nodeList)
                    {
                        if (xe.Name == "value")
                        {
                            AppConst.RemoteBuildVersion = xe.GetAttribute("version");
                            // Any forced value other than exactly "true", including a missing
                            // attribute, gives false. With several value elements, the last one
                            // sets both fields.
                            AppConst.ForcedUpdating = xe.GetAttribute("forced") == "true" ? true : false;
                            Debug.Log("remote build verion:" + AppConst.RemoteBuildVersion);
                        }
                    }
                }
				else  {
					Debug.Log("www err=" + www.error + " url=" + url);
				}
            }
            www.Dispose();
        }
    }
}
