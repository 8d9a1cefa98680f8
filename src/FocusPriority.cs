/** how urgently a FocusObject asks for the focus */
public enum FocusPriority
{
    low,
    normal,
    high,
}
