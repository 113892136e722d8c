using UnityEngine;

/// <summary>
/// 全场景单例：整个应用只有一个 T，跨场景保留（DontDestroyOnLoad）。
/// Instance 先在已加载的对象里找 T，找不到就新建一个以 T 命名的对象。
/// 之后某个场景再带来的第二个 T 会在 Awake 里销毁自己。
/// </summary>
public class UnityAllSceneSingleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T _Instance;

    public static T Instance
    {
        get
        {
            // 已销毁的对象按 Unity 的规则等于 null，这时重新查找或创建
            if (_Instance == null)
            {
                _Instance = FindObjectOfType<T>();

                if (_Instance == null)
                {
                    GameObject go = new GameObject(typeof(T).Name);
                    // AddComponent 立即调用 Awake，Awake 里会登记自己
                    _Instance = go.AddComponent<T>();
                }

                DontDestroyOnLoad(_Instance.gameObject);
            }
            return _Instance;
        }
    }

    protected virtual void Awake()
    {
        if (_Instance == null)
        {
            _Instance = this as T;
        }
        else if (_Instance != this)
        {
            // 场景里多出来的副本
            Destroy(gameObject);
            return;
        }

        DontDestroyOnLoad(gameObject);
    }

    /// <summary>
    /// 是否是那一个保留下来的实例（被销毁的副本为 false）。
    /// </summary>
    protected bool IsTheInstance()
    {
        return _Instance == this;
    }
}
