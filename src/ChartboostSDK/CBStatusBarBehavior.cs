/*
 * Defines three status bar handling modes with explicit values zero to two.
 */
using UnityEngine;

namespace ChartboostSDK {
public enum CBStatusBarBehavior
{
    Ignore			= 0,
    RespectButtons	= 1,
    Respect			= 2
}
}
