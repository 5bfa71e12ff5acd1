/*
 * Plays a sprite flipbook on the SpriteRenderer that Awake caches. While play is set, Update moves
 * to the next sprite in frameSprites every rate+1 calls. StartPlay resets the counters and starts
 * playback, and StopPlay only clears play. When the last pass ends, the object destroys itself if
 * autoKill is set.
 */
using UnityEngine;
using System.Collections.Generic;
using GameBase.Type;

namespace GameMap
{
    public class FrameSpriteAni : MonoBehaviour
    {
        public bool play;
        public int rate = 5;
        public int loop;
        public bool autoKill;
    	public List<Sprite>frameSprites;
        private int frame = 0;
        private int frameIndex = 0;
        private int sprCount;
        private int loopCount;
        private SpriteRenderer mImg;

        void Awake()
        {
            mImg = gameObject.GetComponent<SpriteRenderer>();
        }

        // Use this for initialization
        void Start()
    	{
    		// The count is read once here, so sprites added to the list later are never shown.
    		sprCount = frameSprites.Count; 
    	}


    	// Update is called once per frame
    	void Update () {
            if (!play)
            { 
        	    return;
            }
            // With rate 5, five calls raise frame from 0 to 5 and the sixth call advances the
            // sprite, so each sprite stays for six Updates.
            if (frame / rate < 1)
    	    {
                frame++;
                return;
            }
            else
            {
                if (frameIndex >= sprCount)
                {
                    // A loop of zero or less repeats forever. A loop of 1 gives two passes, since
                    // the first end only raises loopCount to 1.
                    if (sprCount == 0 || (loop > 0 && loopCount >= loop))
                    {
                        //播放结束
                        StopPlay();
                        if (autoKill) Destroy(gameObject);
                        return;
                    }
                    loopCount++;
                    frameIndex = 0;
                }
                mImg.sprite = frameSprites[frameIndex];
                frameIndex++;
                frame = 0;
            }


        }

        public void StartPlay(int loop)
        {
            frame = 0;
            frameIndex = 0;
            play = true;
            this.loop = loop;
            loopCount = 0;
        }

        public void SetAutoKill(bool kill)
        {
            autoKill = kill;
        }

        public void StopPlay()
        { 
            play = false;
        }
    }
}
