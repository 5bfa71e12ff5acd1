/*
 * Lays out a board of up to 26 map nodes, sets each node's icon from config based on the travel's
 * state and moves the leader around the loop. InitTravel collects the positions of the nodes that
 * exist, in order, and puts the leader on the first one. RoleMove adds the step count with
 * wrap-around, builds the path with FindTravelPath and tweens the leader along it. When the tween
 * ends, mvEnd updates curPos and then either shows a tip or opens the node's event.
 */
using System.Collections.Generic;
using GameBase.Type;
using GameMgr;
using LitJson;
using UnityEngine;
using Control;
using DG.Tweening;
using UnityEngine.UI;

namespace GameUI.Comp
{
    public class TravelMap : MonoBehaviour
    {
        List<Vector3> roadList;
        public GameObject roleNode;
        /// <summary>
        /// Positions are 1-based while roadList is 0-based, so position p is roadList[p-1].
        /// </summary>
        int curPos; //站在第几个节点上
        int nextPos;

        // Start is called before the first frame update
        void Start()
        {
            roadList = new List<Vector3>();
            InitTravel();
        }

        // Update is called once per frame
        void Update()
        {
        }

        public void InitTravel()
        {
            var data = TravelCtrl.GetIntance().CreateTravel();

            curPos = 1;
            nextPos = 1;
            for (var i = 1; i <= 26; ++i)
            {
                //节点不存在，就返回
                Transform node = transform.Find("mapNode" + i);
                // Missing nodes are skipped, so roadList holds only the nodes found and positions
                // number those nodes in order.
                if (node == null)
                    continue;

                //加入格子坐标
                roadList.Add(node.transform.localPosition);

                //获取地图格子类型
                var dataTemplate = GameDataConfig.getConfigData("data_travel_map", i);
                JsonData tmp = null;
                // The travel state (1 to 4) selects which type column is read, and the first entry
                // of that column is the travel type id whose icon is shown.
                if (data.state == 1) {
                    tmp = dataTemplate["type_1"];
                } else if (data.state == 2) {
                    tmp = dataTemplate["type_2"];
                } else if (data.state == 3) {
                    tmp = dataTemplate["type_3"];
                } else if (data.state == 4) {
                    tmp = dataTemplate["type_4"];
                }
                var tmp2 = GameDataConfig.getConfigData("data_travel_type", (int)tmp[0]);
                string n = "Out-" + (string)tmp2["icon"];
                Image img = node.GetComponent<Image>();
                img.sprite = TextrueManager.GetUISpr(n);
                img.SetNativeSize();
            }

            //生成人物 
            var mRoleAni = roleNode.GetComponent<RoleAni>();
            mRoleAni.SetClerkInfo(TravelCtrl.GetIntance().GetTeamLeader());
            mRoleAni.PlayAni(RoleAniState.IDLE, 0);
            mRoleAni.transform.localPosition = roadList[0];

        }

        public void RoleMove(int n)
        {
            
            nextPos += n;
            // Wraps once past the last node: with 26 nodes, position 25 plus 3 gives 28, which
            // becomes 2.
            if (nextPos > roadList.Count)
            {
                nextPos -= roadList.Count;
            }

            Vector3[] wayPoints = FindTravelPath(nextPos);

            // Each waypoint takes 0.5 s at constant speed, so a 3-node move lasts 1.5 s.
            Tweener curve = roleNode.transform.DOLocalPath(wayPoints, 0.5f * wayPoints.Length, PathType.Linear, PathMode.Ignore, 10).SetEase(Ease.Linear);
            curve.SetAutoKill();
            curve.OnComplete(() =>
            {
                mvEnd();
            });
            
            //播放人物动画
            roleNode.GetComponent<RoleAni>().PlayAni(RoleAniState.WALK,0);
        }

        private void mvEnd()
        {
            roleNode.GetComponent<RoleAni>().PlayAni(RoleAniState.IDLE, 0);
            // curPos only changes here, after the tween ends, and FindTravelPath builds each path
            // from curPos.
            curPos = nextPos;

            //重置下次选择次数
            if (TravelCtrl.GetIntance().ResetPos(curPos) == 0)
            {
                TravelCtrl.GetIntance().UpdatePosDone();
                EventCenter.Send<string>(EventType.UI_TIP, "这里很空旷什么也没有");
                return;
            }

            //展示事件
            TravelCtrl.GetIntance().OpenTravelType();
        }
        #region 其他方法

        public Vector3[] FindTravelPath(int tPos)
        {
            List<Vector3> list = new List<Vector3>();
            // The path holds the nodes after curPos up to and including tPos. From 1 to 4, that is
            // roadList[1..3], nodes 2 to 4.
            if (tPos > curPos)
            {
                for (int i = curPos; i < tPos; ++i)
                {
                   list.Add(roadList[i]);
                }
            }else{
                // Otherwise the path wraps: from 25 to 2 on 26 nodes it is roadList[25], [0], [1].
                // When tPos equals curPos, this makes one full lap.
                for (int i = curPos; i < roadList.Count; ++i)
                {
                    list.Add(roadList[i]);
                }

                for (int i = 0; i < tPos; ++i)
                {
                    list.Add(roadList[i]);
                }
            }
            var re = new Vector3[list.Count];
            for (int i = 0; i < list.Count; i++)
            {
                re[i] = list[i];
            }
            return re;
        }

        #endregion
        
        
    }
}
