// Stand-in for EasyAR's ARBuilder: keeps the key (no licence check) and gathers the scene's camera and camera-device behaviours.
using System.Collections.Generic;
using UnityEngine;

namespace EasyAR
{
    public class ARBuilder
    {
        public static readonly ARBuilder Instance = new ARBuilder();

        public string Key { get; private set; }
        public List<ARCameraBaseBehaviour> ARCameraBehaviours = new List<ARCameraBaseBehaviour>();
        public List<CameraDeviceBaseBehaviour> CameraDeviceBehaviours = new List<CameraDeviceBaseBehaviour>();

        public void InitializeEasyAR(string key)
        {
            Key = key;
        }

        public bool EasyBuild()
        {
            ARCameraBehaviours.Clear();
            CameraDeviceBehaviours.Clear();
            foreach (GameObject root in EngineHost.Roots())
            {
                if (root == null) continue;
                foreach (ARCameraBaseBehaviour c in root.GetComponentsInChildren<ARCameraBaseBehaviour>(false))
                    if (c != null) ARCameraBehaviours.Add(c);
                foreach (CameraDeviceBaseBehaviour d in root.GetComponentsInChildren<CameraDeviceBaseBehaviour>(false))
                    if (d != null) CameraDeviceBehaviours.Add(d);
            }
            foreach (CameraDeviceBaseBehaviour d in CameraDeviceBehaviours)
                d.OpenAndStart();
            return CameraDeviceBehaviours.Count > 0;
        }
    }
}
