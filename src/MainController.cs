/*
 * Boots the game: it creates the xLua environment with a file loader for Lua scripts, turns on hot
 * updates and starts the update check. Only once updating completes does it run main.lua.txt, and
 * the environment is disposed along with this object.
 */
using XLua;
using UnityEngine;

public class MainController : MonoBehaviour
{
    public LuaEnv LuaEnv;
    void Start()
    {
        LuaEnv = new LuaEnv();
        LuaEnv.AddLoader(
        (ref string filepath) =>
        {
            filepath = GameConfig.RootAssetBundlePath + "/lua/" + filepath;
            // A missing script file yields an empty byte array rather than null.
            if (System.IO.File.Exists(filepath))
                return System.Text.Encoding.UTF8.GetBytes(System.IO.File.ReadAllText(filepath));
            else
                return System.Text.Encoding.UTF8.GetBytes("");
        });
        GameConfig.EnableHotUpdates = true;
        GameMgr.UpdateController.UpdateCompleteAction = delegate ()
        {
            Debug.Log("主逻辑");
            LuaEnv.DoString("require 'main.lua.txt'");
        };
        GameMgr.UpdateController.UpdatePackge = delegate ()
        {
            Debug.Log("更新整包");
        };
        GameMgr.UpdateController.StartUpdate();
    }

    void OnDestroy()
    {
        LuaEnv.Dispose();
    }
}
