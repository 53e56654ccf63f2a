using UnityEngine.UI;

/// <summary>
/// The game's scroll view. Its owners switch it off (enabled = false) to block scrolling, e.g.
/// during a tutorial stage, and set its normalized position to jump to the newest entry.
/// </summary>
public class ScrollRectEx : ScrollRect
{
}
