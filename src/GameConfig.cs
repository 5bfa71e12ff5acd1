/*
 * Builds the game's file locations and startup settings once, through a lazily created singleton
 * whose constructor fills the static path fields from Unity's data, streaming-assets and
 * persistent-data folders. Downloaded content is rooted under the persistent folder's resources
 * subfolder, while shipped content sits under streaming assets. Other code reads these statics
 * after GetIntance has run, and the constructor also sets the first game state and the frame rate.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;

/* 游戏配置项*/
public class GameConfig
{
    public static bool EnableHotUpdates;
 
    /// <summary>
    /// Numbering starts at 1, so UPDATE through MAIN are 2 to 5, and the unset default of 0 matches
    /// no member.
    /// </summary>
    public enum GameState
    {
        BEGIN = 1,
        UPDATE, 
        LOGIN, 
        LOAD,
        MAIN
    }


    public static GameState state { get; set; }
    
    public static string ASSET_DATA_PATH="";
    public static string STREAMING_ASSET_PATH="";
    public static string WWW_STREAM_ASSET_PATH="";
    public static string UPDATE_ASSET_PATH="";

    private static string ResourcesPath="/resources";
    private static string AssetBundlePath="assetbundle";
    public static string RootAssetBundlePath="";
    public static string RootAssetBundlePathLocal="";
    public static string packVersionPath="version.txt";//安装包的版本号
    public static string updateFilePath="update.txt";
    public static string updateVersionPath="version.txt";//资源版本号从服务器下载取得
    public static string version;
    public static string resVersion;


    public static string defaultRecordPath="record";

    public static bool IsDebug=false;
    //线上发布，是否预发布
    public static bool IsBanshu = false;
    
    // 是否是发布出来内购审核包
     public static bool IsRelease = !IsDebug;
     
    private static GameConfig _intance;
    /// <summary>
    /// Only the first call builds the object and runs initPath; later calls return that same
    /// object.
    /// </summary>
    public static GameConfig GetIntance()
    {
        if (_intance == null)
        {
            _intance = new GameConfig();
        }

        return _intance;
    }
    private GameConfig()
    {
        initPath();
        state = GameState.BEGIN ;
    }
    //路径初始化
    private void initPath()
    {
        STREAMING_ASSET_PATH = Application.streamingAssetsPath;
        WWW_STREAM_ASSET_PATH = Application.streamingAssetsPath;
        ASSET_DATA_PATH = Application.dataPath;
        UPDATE_ASSET_PATH = Path.Combine(Application.persistentDataPath, "resources");
        RootAssetBundlePath= Path.Combine(UPDATE_ASSET_PATH, AssetBundlePath);;
        // updateVersionPath and packVersionPath both start as version.txt but end up under the
        // persistent and streaming roots respectively; each combine rewrites its field in place,
        // so this method is meant to run once.
        updateVersionPath= Path.Combine(UPDATE_ASSET_PATH, updateVersionPath);
        RootAssetBundlePathLocal = Path.Combine(STREAMING_ASSET_PATH, AssetBundlePath);
        packVersionPath= Path.Combine(STREAMING_ASSET_PATH, packVersionPath);
        updateFilePath= Path.Combine(STREAMING_ASSET_PATH, updateFilePath);
            defaultRecordPath= Path.Combine(STREAMING_ASSET_PATH, defaultRecordPath);
       
        
        GameMgr.LogMgr.Log(packVersionPath);
        GameMgr.LogMgr.Log(Application.dataPath);
        GameMgr.LogMgr.Log(Application.persistentDataPath);
        // Needs a scene object named 2dCanvas, or GetComponent below is called on null.
        GameObject c = GameObject.Find("2dCanvas");
        CanvasScaler cs = c.GetComponent<CanvasScaler>();
        
       
        Application.targetFrameRate = 60;
    }
}
