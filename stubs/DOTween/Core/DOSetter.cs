// Stand-in for DOTween's getter/setter delegates (DG.Tweening.Core).
namespace DG.Tweening.Core
{
    public delegate void DOSetter<in T>(T pNewValue);
}
