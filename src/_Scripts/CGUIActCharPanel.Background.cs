using UnityEngine;

public partial class CGUIActCharPanel
{
    // size (the sprite's scale) and bottom-left position of the background behind the row of visible buttons,
    // set as GetButtonPos spaces the buttons (56 apart) plus a margin; the hint background (GetHintBcgPos) sits at the same height
    private static Vector2 GetBcgSizePos(int butt_count, out Vector2 pos)
    {
        float left = GetButtonPos(0, butt_count).x - 40f;
        float right = GetButtonPos(butt_count - 1, butt_count).x + 40f;

        pos = new Vector2(left, -43f);
        return new Vector2(right - left, 75f);
    }
}
