public class UnityFunc
{
    /// <summary>
    /// Ids the native side sends as funcId. OnJavaBack switches on these values, so they must match
    /// the native code exactly.
    /// </summary>
    public const int JAVA_LOG = 0; //本地日记
    public const int ON_INIT = 1; //初始化
    public const int ON_LOGIN = 2; //登录
    public const int ON_LOGOUT = 3; //登出
    public const int ON_PAY = 4; //支付
    public const int ON_ENTER = 5; //登录游戏
    public const int ON_CREATEROLE = 6; //创建角色
    public const int REAL_NAME_STA = 7; //实名认证状态
    public const int GAME_STOP = 8;  //游戏停止
    public const int GAME_RESUME = 9;//恢复游戏
    public const int GAME_START = 10; //开启游戏
    public const int GAME_PAUSE = 11; //游戏暂时
    public const int ON_SHOW_ADS = 99; //展示广告是否成功
}
