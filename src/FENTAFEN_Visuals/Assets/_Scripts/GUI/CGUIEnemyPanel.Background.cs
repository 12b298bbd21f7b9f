using UnityEngine;

public partial class CGUIEnemyPanel
{
    // size (the sprite's scale) and bottom-left position of the info background: from the first visible button
    // to the info labels placed right of the last one; with no button, the labels alone (as when the enemy is out of sight)
    static Vector2 GetBcgSizePos(int butt_count, out Vector2 pos)
    {
        float left = -20f;
        float right = 230f;

        if (butt_count > 0)
        {
            left = GetButtonPos(0, butt_count).x - 40f;
            right = GetButtonPos(butt_count - 1, butt_count).x + 35f + 225f;
        }

        pos = new Vector2(left, -43f);
        return new Vector2(right - left, 75f);
    }
}
