using UnityEngine;

namespace GameBase
{
    /// <summary>
    /// Flags kept on this device (PlayerPrefs), outside the save records. A bool is stored as int
    /// 1 or 0; a key never set reads false.
    /// </summary>
    public static class LocalPlayerData
    {
        public static bool GetBool(string key)
        {
            return PlayerPrefs.GetInt(key, 0) == 1;
        }

        public static void SetBool(string key, bool value)
        {
            PlayerPrefs.SetInt(key, value ? 1 : 0);
            PlayerPrefs.Save();
        }
    }
}
