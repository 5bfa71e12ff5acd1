/*
 * Bootstraps the game on a persistent object: Awake creates the config and network singletons and
 * adds the loading, update and server components, then Start runs the update check. Completion
 * chains through callbacks and one-shot events: update done, SDK init after a short delay, SDK
 * login, game data bundle load, config ready, then the loading UI on the login-start event, with
 * GameConfig.state advanced along the way.
 */
using GameMgr;
using UnityEngine;
using GameUI;

public class main : MonoBehaviour
{
    public StartView StartView;
    public GTimer gTimer;

    void Awake()
    {
        GameConfig.GetIntance();
        GameNetCenter.NetMgr.GetIntance();
        gameObject.AddComponent<AssertLoader>();
        gameObject.AddComponent<UpdateController>();
        gameObject.AddComponent<GameNetCenter.Server>();
        

        DontDestroyOnLoad(gameObject);
        StartView.HideBtn(); 
        gTimer = GTimer.GetIntance();
        EventCenter.On(EventType.QUIT_GAME,_loadConfigOk);
    }

    // Use this for initialization
    void Start()
    {
        GameBase.Constant.InitColorData();
        StartUpdate();
    }

    private void Update()
    {
        // The shared timer advances once per frame from this component.
        gTimer.Update();
    }

    /// ----------更新检测开始----------
    public void StartUpdate()
    {
        print("更新检测");
        GameConfig.state = GameConfig.GameState.UPDATE;
        GameConfig.EnableHotUpdates = false;
        // Both callbacks are assigned before StartUpdate so they are in place when it reports
        // back; InitSdk is invoked by name, so renaming that method breaks the call.
        UpdateController.UpdateCompleteAction = delegate ()
        {
            
            LogMgr.Log1("进入游戏");
            Invoke("InitSdk",0.5f);
        };
        UpdateController.UpdatePackge = delegate ()
        {
            LogMgr.Log1("更新整包");
            
        };

        UpdateController.StartUpdate();
    }
    void InitSdk()
    {
        print("sdk 初始化");
        StartView.InitVersion();
        // Listening starts before the SDK call so the login event is caught even if it fires
        // during InitSdk.
        EventCenter.Once(EventType.SDK_LOGIN,onSdkBack);
        SdkManager.GetIntance().InitSdk();
    }

    void onSdkBack()
    {
        print("sdk 初始化完成，进入开始界面");
        StartGame();
    }
    void StartGame()
    {
        AssertLoader.LoadManifestFile();
        EventCenter.Once(EventType.LOGIN_START2,_loadConfigOk);
        
        //加载逻辑表
        AssertLoader.LoadAssetBundleAsync("gamedata.data", delegate(AssetBundle bundle)
        {
            Instantiate(GameMgr.TextrueManager.getInstance().LoadBundleObject("gamedata.data", "gamedataconfig"));
            
        });
        // The state moves to LOGIN as soon as the load starts, before the bundle callback runs.
        GameConfig.state = GameConfig.GameState.LOGIN;
    }

    private void _loadConfigOk()
    {
        LoadDefaultRecord();
        StartView.ShowBtn();
        GameConfig.state = GameConfig.GameState.LOAD;
        EventCenter.Once(EventType.LOGIN_START,_startUI);
    }

    private void _startUI()
    {
        GameUI.UIMgr.OpenUI("UILoad");
    }

    private void LoadDefaultRecord()
    {
        // The server's default record is requested only when IsBanshu is set and the local
        // defaultRecord flag is false.
        if (GameConfig.IsBanshu)
        {
            if (GameBase.LocalPlayerData.GetBool("defaultRecord"))
            {
                return;
            }
            //           加载数据记录
            GameNetCenter.Server.GetIntance().LoadDefaultRecord();
        }
        
    }
}
