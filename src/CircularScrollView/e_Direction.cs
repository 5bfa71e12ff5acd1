using UnityEngine;

/// <summary>
/// All the enum types of config.
/// </summary>
namespace CircularScrollView
{
    /// <summary>
    /// Horizontal is 0, so an unset direction reads as horizontal.
    /// </summary>
    public enum e_Direction
    {
        Horizontal,
        Vertical
    };
}
