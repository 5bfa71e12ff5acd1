/*
 * Background music and sound effect kinds, both numbered from 0 by position.
 */
using UnityEngine;

namespace GameMgr
{
    /// <summary>
    /// LOAD is 0, so a default value selects it.
    /// </summary>
    public enum AudioBgType
    {
        LOAD =0,
        WORLD ,
        TRAVEL ,

    }

    /// <summary>
    /// Values run from CLICK at 0 to NIGHT at 7.
    /// </summary>
    public enum AudioSoundType
    {
        CLICK = 0,
        SCORE,
        SUCESS,
        HUODE,
        LINGQU,
        CION,
        UP_LV,
        NIGHT
    }
}
