// Stand-in for DOTween's public enums and TweenCallback (DG.Tweening).
namespace DG.Tweening
{
    public delegate void TweenCallback();

    // Ease curves the game names, plus OutQuad, DOTween's default for tweeners.
    public enum Ease
    {
        Linear,
        InExpo,
        OutExpo,
        OutQuad,
        OutCubic,
        OutQuart,
        OutBack
    }

    public enum LoopType
    {
        Restart,
        Yoyo
    }

    public enum PathType
    {
        Linear
    }

    // Orientation along a path; only matters with a look-at, which the game never sets.
    public enum PathMode
    {
        Ignore,
        Full3D
    }

    public enum ScrambleMode
    {
        None
    }
}
