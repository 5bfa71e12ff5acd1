/*
 * Plays background music and sound effects from AudioSource lists indexed by enum value, and keeps
 * two mute flags and one volume shared by both kinds. Settings arrive through the GET_SETTING
 * event and are read from PlayerCtrl, while MuteMusic, MuteSound and UpdateMusicValue push changes
 * back to PlayerCtrl. Only the background track at bgType is controlled at any time.
 */
using System.Collections.Generic;
using GameNetCenter.LocalDataType;
using UnityEngine;


namespace GameMgr
{
    public class AudioMgr : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake; GetIntance returns null until then.
        /// </summary>
        public static AudioMgr _intance;
        //兼容以前的写法
        public List<AudioSource> bgAudioList;
        /// <summary>
        /// Indexed by (int)AudioSoundType, as bgAudioList is by (int)AudioBgType, so each list's
        /// order must match its enum.
        /// </summary>
        public List<AudioSource> soundList;

        AudioBgType bgType = AudioBgType.WORLD;

        /// <summary>
        /// One volume for the background track and every sound effect alike.
        /// </summary>
        float musicValue = 0.3f;
        bool muteMusic;
        bool muteSound;

        public static AudioMgr GetIntance()
        {
            return _intance;
        }
        private void Awake()
        {
            _intance = this;
            EventCenter.On(EventType.GET_SETTING, OnUpdateSet);


        }
        // Use this for initialization
        void Start()
        {

        }
        private void OnDestroy()
        {
            // Unsubscribing keeps the event from calling into a destroyed component.
            EventCenter.Off(EventType.GET_SETTING, OnUpdateSet);
        }

        private void OnUpdateSet()
        {
            GameSetting set = Control.PlayerCtrl.GetIntance().GetSetting();
            if (set == null)
            {
                return;
            }
            // Settings hold enabled flags, so they are inverted into mute flags. Only the current
            // background track is updated now; effects take the volume on their next playSound.
            muteMusic = !set.bgSound;
            muteSound = !set.effSound;
            musicValue = (float)set.soundValue;

            bgAudioList[(int)bgType].volume = musicValue;
            bgAudioList[(int)bgType].mute = muteMusic;

        }

        /// <summary>
        ///  播放背景音乐
        /// </summary>
        public void playBg(AudioBgType type)
        {
            // Switching tracks stops the old one first; replaying the same type skips the stop,
            // and Play restarts it.
            if (type != bgType)
            {
                stopBg();//确保只有一个背景音乐在播放
            }
            bgType = type;

            // While muted, the new type is still recorded, so MuteMusic(false) later starts the
            // right track.
            if (muteMusic)
            {
                return;
            }

            bgAudioList[(int)bgType].mute = muteMusic;
            bgAudioList[(int)bgType].volume = musicValue;
            bgAudioList[(int)type].Play();
        }
       
        /// <summary>
        /// 停止背景音乐
        /// </summary>
        public void stopBg()
        {
            bgAudioList[(int)bgType].Stop();
        }

        /// <summary>
        ///  调整音量
        /// </summary>
        /// <param name="f"></param>
        public void ScaleVolume( float f)
        {
            // Scales from musicValue without changing it: 0.3 * 0.5 gives 0.15, and the next
            // playBg, UpdateMusicValue or settings event sets 0.3 again.
            bgAudioList[(int)bgType].volume = musicValue * f;
        }


        public void playSound(AudioSoundType type)
        {
            if (muteSound)
            {
                return;
            }
            soundList[(int)type].volume = musicValue;
            soundList[(int)type].Play();
        }

        public void MuteMusic(bool b)
        {
            muteMusic = b;
            Control.PlayerCtrl.GetIntance().MuteBg(muteMusic);
            bgAudioList[(int)bgType].mute = b;
            // Unmuting restarts the current track with Play; muting only sets mute, so the track
            // keeps running silently.
            if (!b)
            {
                bgAudioList[(int)bgType].volume = musicValue;
                bgAudioList[(int)bgType].Play();
            }
        }

        public void MuteSound(bool b)
        {
            // Only stops later playSound calls; effects already playing go on.
            muteSound = b;
            Control.PlayerCtrl.GetIntance().MuteSound(muteSound);
        }

        public void UpdateMusicValue(float v)
        {
            musicValue = v;
            bgAudioList[(int)bgType].volume = musicValue;
            Control.PlayerCtrl.GetIntance().SoundValue(musicValue);
        }
    }
}
