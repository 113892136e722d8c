/*
 * Switches scenes, optionally through the loading scene. It waits for the loading scene to finish
 * loading, then for ResourcesManager to refresh and parse its lists, and only then loads the
 * target scene synchronously.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;

/// <summary>
/// 场景切换。带加载界面时：先进 SceneLoading，让 ResourcesManager 更新并读取资源列表，再进目标场景。
/// 调用方常在会被场景切换销毁的对象上 StartCoroutine(ChangeScene(...))，
/// 所以真正的工作在 SceneMgr 自己身上的协程里跑。
/// </summary>
public class SceneMgr : UnityAllSceneSingleton<SceneMgr>
{
    public IEnumerator ChangeScene(string name, bool showLoading)
    {
        yield return StartCoroutine(DoChangeScene(name, showLoading));
    }

    private IEnumerator DoChangeScene(string name, bool showLoading)
    {
        Debug.Log("ChangeScene " + name + " showLoading=" + showLoading);

        if (showLoading)
        {
            AsyncOperation op = SceneManager.LoadSceneAsync(AppConst.SceneLoading);
            // LoadSceneAsync gives null when the scene cannot be loaded; the loop then ends at
            // once instead of spinning.
            while (op != null && !op.isDone)
            {
                yield return null;
            }

            // 下载 files.xml / imagetargets.xml（失败则用本地的），然后解析
            yield return StartCoroutine(ResourcesManager.Instance.ReadResourceLists());
        }

        // Without the loading screen there is no earlier yield, so this runs during the same call
        // that started the coroutine.
        SceneManager.LoadScene(name);
    }
}
