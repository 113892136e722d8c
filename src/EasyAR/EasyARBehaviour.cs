/*
 * Unity component that builds the EasyAR engine on Start using the Key set in the Inspector. It
 * forwards application pause, resume and quit to Engine.
 */
using UnityEngine;

namespace EasyAR
{
    public class EasyARBehaviour : MonoBehaviour
    {
        [TextArea(1, 10)]
        public string Key;
        private bool initialized = false;

        protected virtual void Start()
        {
            Initialize();
        }

        protected virtual void OnApplicationPause(bool pause)
        {
            if (pause)
            {
                Engine.Pause();
            }
            else
            {
                Engine.Resume();
            }
        }

        protected virtual void OnApplicationQuit()
        {
            Engine.OnApplicationQuit();
        }

        public void Initialize()
        {
            // Makes a second call a no-op whether Initialize runs from Start or is called
            // directly.
            if (initialized) { return; }
            // The flag is set before building, so a failed EasyBuild is logged once and never
            // retried.
            initialized = true;

            ARBuilder.Instance.InitializeEasyAR(Key);
            if (!ARBuilder.Instance.EasyBuild())
            {
                Debug.LogError("fail to build AR");
            }
        }

    }
}
