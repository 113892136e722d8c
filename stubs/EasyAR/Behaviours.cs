// Stand-in for EasyAR's base behaviours: the camera device (type, size, flip, open/close), the AR camera, and the empty bases the app's scripts derive from.
using UnityEngine;

namespace EasyAR
{
    public class CameraDeviceBaseBehaviour : MonoBehaviour
    {
        public enum DeviceType { Default, CameraDevice, OpenGLDevice }

        public DeviceType CameraDeviceType = DeviceType.Default;
        public Vector2 CameraSize = new Vector2(640, 480);
        public bool HorizontalFlip;
        public bool IsOpen { get; private set; }

        public void OpenAndStart()
        {
            IsOpen = true;
            Debug.Log("EasyAR camera device opened: " + CameraDeviceType + " " + CameraSize.x + "x" + CameraSize.y);
        }

        public void Close()
        {
            IsOpen = false;
            Debug.Log("EasyAR camera device closed");
        }
    }

    public class ARCameraBaseBehaviour : MonoBehaviour
    {
        public bool RenderReality;
    }

    public class AugmenterBaseBehaviour : MonoBehaviour { }

    public class BarCodeScannerBaseBehaviour : MonoBehaviour { }
}
