/*
 * Plays a season-change banner and hides it 5 seconds after it is shown. The previous season's
 * image blinks, the content slides up 72 units to reveal the current season, and that image then
 * blinks in turn.
 */
using Control;
using DG.Tweening;
using GameBase;
using GameMap;
using GameMgr;
using UnityEngine;
using UnityEngine.UI;


namespace GameUI.Comp
{
    public class SeasonSwitchAni : UIBase
    {
        public Image imgCur;
        public Image imgPre;
        public GameObject nodeContent;

        public ScrollRect menuScrol;

        private void HideNode() {
            gameObject.SetActive(false);
        }
        public void ShowSeaon(int season)
        {
            //设定显示
            gameObject.SetActive(true);
            //5秒后自动隐藏
            Invoke("HideNode", 5f);

            imgCur.sprite = GameBase.Common.GetSeaonSprite(season);

            // Seasons are numbered 1 to 4, and the one before 1 wraps to 4, so showing season 1
            // blinks season 4 first.
            var _season = season - 1;
            if (_season < 1) {
                _season = 4;
            }
            imgPre.sprite = GameBase.Common.GetSeaonSprite(_season);

            this.nodeContent.transform.localPosition = new Vector3(0, 0, 0);
            Sequence mySequence = DOTween.Sequence();
            mySequence.SetAutoKill(true);

            Tweener mBtnScaleTween = imgPre.DOFade(0.1f, 0.5f);
            // Four yoyo loops of 0.5 s fade to 0.1 alpha and back twice, taking 2 s. The full
            // sequence (2 + 0.5 slide + 2) takes 4.5 s, within the 5 s auto-hide.
            mBtnScaleTween.SetLoops(4, LoopType.Yoyo);

            mySequence.Append(mBtnScaleTween);
            mySequence.OnComplete(() =>
            {
                // Scrolling is disabled so the scroll rect does not fight the tweened content
                // position.
                menuScrol.enabled = false;
                this.nodeContent.transform.DOLocalMoveY(72, 0.5f).OnComplete(() => {
                    Sequence curSequence = DOTween.Sequence();
                    curSequence.SetAutoKill(true);
                    Tweener curFadeTween = imgCur.DOFade(0.1f, 0.5f);
                    curFadeTween.SetLoops(4, LoopType.Yoyo);
                    curSequence.Append(curFadeTween);
                    curSequence.OnComplete(() =>
                    {
                });
            });
        });
    }
        
            
    }
}
