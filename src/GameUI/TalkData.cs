/*
 * Plain data record holding a talk id, an id, a failure flag and a talk type.
 */
using UnityEngine.UI;
using UnityEngine;
using GameBase;
using Control;
using LitJson;
using DG.Tweening;

namespace GameUI
{
    public class TalkData
    {
        public int talkId;
        public int id;
        public bool fail;
        public TalkType talkType;
    }
}
