/*
 * Defines the app's control-mode enum; mouseControl is its default value, 0.
 */
namespace ARGlobe
{
    /// <summary>
    /// 操作方式：鼠标（电脑）或触摸（手机）
    /// </summary>
    public enum ControlType
    {
        mouseControl,
        /// <summary>
        /// Implicitly numbered 1.
        /// </summary>
        touchControl
    }
}
