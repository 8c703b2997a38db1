/*
 * Lists six screen anchor positions: the four corners plus top middle and bottom middle.
 */
using UnityEngine;
using UnityEngine.UI;

namespace LanroBex.GameTools
{
    public enum MinimapAnchor
    {
        BottomRight,
        TopRight,
        BottomLeft,
        TopLeft,
        TopMiddle,
        BottomMiddle,
    }
}
