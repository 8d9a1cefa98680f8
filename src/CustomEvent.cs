/** the kinds of event an EventListener handles */
public enum CustomEvent
{
    None,
    Click,
    Show,
    Hide,
}
