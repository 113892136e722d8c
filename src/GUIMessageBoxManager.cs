/*
 * Draws one IMGUI text box on every OnGUI call while isShowing is set. Show stores the offset,
 * size, text, callbacks and button count. OnGUI recomputes the layout from those values on each
 * call and runs the matching callback when a button is clicked. A click does not clear isShowing,
 * so the box stays up until a callback or caller calls Close.
 */
using UnityEngine;

/// <summary>
/// 简单的 IMGUI 消息框：每次使用时 AddComponent 一个，Instance 指向最新的一个。
/// 框在屏幕中心加 pos 的偏移处，显示文字和 1 个（确定）或 2 个（确定、取消）按钮。
/// </summary>
public class GUIMessageBoxManager : MonoBehaviour
{
    public delegate void Button1Delegate();
    public delegate void Button2Delegate();

    private static GUIMessageBoxManager _Instance;

    public static GUIMessageBoxManager Instance
    {
        get { return _Instance; }
    }

    private const string BUTTON1_TEXT = "确定";
    private const string BUTTON2_TEXT = "取消";

    private Vector2 boxPos;
    private Vector2 boxSize;
    private string boxText;
    private Button1Delegate button1;
    private Button2Delegate button2;
    private int buttonCount;
    private bool isShowing;

    void Awake()
    {
        _Instance = this;
    }

    public void Show(Vector2 pos, Vector2 size, string text, Button1Delegate b1, int count)
    {
        Show(pos, size, text, b1, null, count);
    }

    public void Show(Vector2 pos, Vector2 size, string text, Button1Delegate b1, Button2Delegate b2, int count)
    {
        boxPos = pos;
        boxSize = size;
        boxText = text;
        button1 = b1;
        button2 = b2;
        buttonCount = count;
        isShowing = true;
    }

    public void Close()
    {
        isShowing = false;
    }

    void OnGUI()
    {
        if (!isShowing)
        {
            return;
        }

        // The box is centred on the screen and then moved by pos. For example, a 1920 by 1080
        // screen with size (600, 300) and pos (0, -100) gives x = 660 and y = 390 - 100 = 290.
        // IMGUI y grows downward, so a negative pos.y moves the box up.
        Rect rect = new Rect((Screen.width - boxSize.x) / 2f + boxPos.x, (Screen.height - boxSize.y) / 2f + boxPos.y, boxSize.x, boxSize.y);
        GUI.Box(rect, string.Empty);

        //文字在上面，按钮在下面四分之一处
        float buttonHeight = rect.height / 4f;
        float margin = rect.height / 10f;
        // The text area is the box height minus the button row and three margins. A 300-high box
        // gives 300 - 75 - 90 = 135.
        GUI.Label(new Rect(rect.x + margin, rect.y + margin, rect.width - margin * 2f, rect.height - buttonHeight - margin * 3f), boxText);

        float buttonY = rect.y + rect.height - buttonHeight - margin;
        // A count of 0 or 1 draws only the centred first button, a third of the box wide. Any
        // higher count draws both buttons.
        if (buttonCount <= 1)
        {
            float buttonWidth = rect.width / 3f;
            if (GUI.Button(new Rect(rect.x + (rect.width - buttonWidth) / 2f, buttonY, buttonWidth, buttonHeight), BUTTON1_TEXT))
            {
                // A null callback is allowed; the click then does nothing and the box stays shown.
                if (button1 != null)
                {
                    button1();
                }
            }
        }
        else
        {
            float buttonWidth = rect.width / 4f;
            // Each button is a quarter of the width. The first starts at one sixth and the second
            // ends at five sixths, so a 600-wide box puts them at x+100 to x+250 and x+350 to
            // x+500. Because of the else-if, the second button is not drawn on a call where the
            // first reports a click.
            if (GUI.Button(new Rect(rect.x + rect.width / 6f, buttonY, buttonWidth, buttonHeight), BUTTON1_TEXT))
            {
                if (button1 != null)
                {
                    button1();
                }
            }
            else if (GUI.Button(new Rect(rect.x + rect.width * 5f / 6f - buttonWidth, buttonY, buttonWidth, buttonHeight), BUTTON2_TEXT))
            {
                if (button2 != null)
                {
                    button2();
                }
            }
        }
    }
}
