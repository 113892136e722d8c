// Stand-in for EasyAR's EasyImageTargetBehaviour: the host reports a target found (activated at the pose given) or lost (deactivated).
using UnityEngine;

namespace EasyAR
{
    public class EasyImageTargetBehaviour : MonoBehaviour
    {
        public static void Found(string targetName, Vector3 position)
        {
            EasyImageTargetBehaviour target = Find(targetName);
            if (target == null) { Debug.LogWarning("no image target named " + targetName); return; }
            target.transform.position = position;
            target.gameObject.SetActive(true);
        }

        public static void Lost(string targetName)
        {
            EasyImageTargetBehaviour target = Find(targetName);
            if (target == null) { Debug.LogWarning("no image target named " + targetName); return; }
            target.gameObject.SetActive(false);
        }

        static EasyImageTargetBehaviour Find(string targetName)
        {
            foreach (GameObject root in EngineHost.Roots())
            {
                if (root == null) continue;
                foreach (EasyImageTargetBehaviour t in root.GetComponentsInChildren<EasyImageTargetBehaviour>(true))
                    if (t != null && t.gameObject.name == targetName) return t;
            }
            return null;
        }
    }
}
