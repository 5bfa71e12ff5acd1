/*
 * Plain data holder pairing a task id with a description index that starts at -1.
 */
using CircularScrollView;
using Control;
using DG.Tweening;
using GameMap;
using GameNetCenter;
using UnityEngine;
using UnityEngine.UI;
using GameMgr;
using GameNetCenter.LocalDataType;

namespace GameUI
{
    public class TaskTalkData
    {
        public int taskId;
        public int descIndex = -1;
    }
}
