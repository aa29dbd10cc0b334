/*
 * Directions a block can take: horizontal, vertical, or none.
 */
using UnityEngine;

public enum BlockDirection
{
    Horizontal,
    Vertical,
    None,
}
