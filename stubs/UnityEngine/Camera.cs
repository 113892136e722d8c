// Stand-in for Unity's Camera (UnityEngine): settings kept, Render draws nothing, ScreenPointToRay with real perspective maths.
namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }

    public sealed class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60f;
        public float orthographicSize { get; set; } = 5f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public float depth { get; set; }
        public int cullingMask { get; set; } = -1;
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public Color backgroundColor { get; set; } = new Color(0.192f, 0.302f, 0.475f, 0f);
        public RenderTexture targetTexture { get; set; }

        // The first enabled camera tagged "MainCamera".
        public static Camera main
        {
            get
            {
                foreach (GameObject go in EngineHost.objects)
                    if (go.CompareTag("MainCamera") && go.activeInHierarchy)
                        foreach (Component c in go.components)
                            if (c is Camera cam && cam.isActiveAndEnabled) return cam;
                return null;
            }
        }

        /// <summary>
        /// Draws nothing; Unity renders the camera's view into the screen or targetTexture.
        /// </summary>
        public void Render() { }

        // From the near plane through the screen point (pixels, origin bottom left).
        public Ray ScreenPointToRay(Vector3 position)
        {
            float w = targetTexture != null ? targetTexture.width : Screen.width;
            float h = targetTexture != null ? targetTexture.height : Screen.height;
            float tanHalf = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            var local = new Vector3((2f * position.x / w - 1f) * tanHalf * (w / h), (2f * position.y / h - 1f) * tanHalf, 1f);
            Transform t = transform;
            return new Ray(t.position + t.rotation * (local * nearClipPlane), t.rotation * local);
        }
    }
}
