// Stand-in for DOTween's DOTweenComponent: the hidden object whose Update runs every live tween.
using UnityEngine;

namespace DG.Tweening.Core
{
    public class DOTweenComponent : MonoBehaviour
    {
        void Update()
        {
            TweenManager.Update(Time.deltaTime);
        }

        void OnDestroy()
        {
            TweenManager.Clear(this);
        }
    }
}
