using UnityEngine;

/// <summary>
/// Lays the GUI out in reference units: one uniform scale maps the reference size onto the screen.
/// </summary>
public static class GuiScaling
{
    /** size of the layout the GUI is designed for */
    public static Vector2 referenceSize = new Vector2 (1024.0f, 768.0f);

    static float scale
    {
        get { return Mathf.Min (Screen.width / referenceSize.x, Screen.height / referenceSize.y); }
    }

    /** width of the screen in reference units */
    public static float scaledWidth
    {
        get { return Screen.width / scale; }
    }

    /** height of the screen in reference units */
    public static float scaledHeight
    {
        get { return Screen.height / scale; }
    }

    public static void SetScaling (bool _scaled)
    {
        GUI.matrix = _scaled ? Matrix4x4.Scale (new Vector3 (scale, scale, 1.0f)) : Matrix4x4.identity;
    }

    /// <summary>
    /// A finger's position (screen pixels, origin bottom-left) against a rect in scaled GUI units
    /// (origin top-left).
    /// </summary>
    public static bool IsFingerInScaledRect (Vector2 _screenPos, Rect _rect)
    {
        return _rect.Contains (new Vector2 (_screenPos.x / scale, (Screen.height - _screenPos.y) / scale));
    }
}
