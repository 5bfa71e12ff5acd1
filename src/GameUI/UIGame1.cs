/*
 * Runs an archery minigame. After a loading bar fills and Start is pressed, an arrow swings back
 * and forth each frame until the player shoots it upward at its current angle. The arrow carries a
 * NodeTarget, so when its collider enters a trigger a TRIGGER event goes out, and OnTrigger turns
 * that into points by how far from the target's centre the arrow landed. An arrow that flies past
 * y 1000 is reset as a miss. The player has ten arrows; two seconds after the last shot, gameEnd
 * looks up a reward for the score and shows it in a popup whose confirmation closes this UI.
 */
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using System;
using GameMgr;
using Control;
using GameBase;

namespace GameUI
{
    public class UIGame1 : UIBase
    {
        /// <summary>
        /// Launch position of the arrow in local space; both CloneArrow and ResetArrow place it
        /// here.
        /// </summary>
        private Vector3 oldPos = new Vector3(0, -620, 0);
        public GameObject nodeTip;
        public Text txtRule;
        public Button btnStart;
        public Button btnShoot;

        public GameObject arrowCell;

        public GameObject imgTarget; //目标
        GameObject imgArrow;
        Vector3 nowRot;
        Vector3 nowTargetPos;
        RectTransform arrowRect;

        bool bStart;
        bool bShoot;
        /// <summary>
        /// Lets only the first trigger after each shot score; set in OnBtnShoot and cleared in
        /// OnTrigger.
        /// </summary>
        bool bTrigger;
        /// <summary>
        /// True while the loading bar is still filling.
        /// </summary>
        bool b = true;
        public bool targetMove;

        public float rotSpeed = 1f;     //箭的旋转速度
        public float arrSpeed;          //箭的飞行速度
        public float moveSpeed = 2f;    //目标的移动速度

        /// <summary>
        /// Per-frame step for the arrow angle; its sign flips at the swing limits.
        /// </summary>
        float addRot;
        /// <summary>
        /// Per-frame step for the target's x; its sign flips at the move limits.
        /// </summary>
        float add;
        public Image imgLoading;
        int score;
        public Text txtScore;
        public Text txtTimes;
        /// <summary>
        /// Arrows left; each shot uses one, and the game ends after the shot that brings it to 0.
        /// </summary>
        private int times = 10;
        private int taskId;

        override protected void Start()
        {
            bShoot = false;
            btnShoot.onClick.AddListener(OnBtnShoot);
            btnStart.onClick.AddListener(OnBtnStart);
            EventCenter.On(EventType.TRIGGER, OnTrigger);
            imgArrow = CloneArrow();
            // This single arrow object is shot and reused for every turn; NodeTarget reports its
            // hits through TRIGGER.
            imgArrow.AddComponent<NodeTarget>();
            arrowRect = imgArrow.GetComponent<RectTransform>();
            nowRot = Vector3.zero;
            nowTargetPos = new Vector3(imgTarget.transform.localPosition.x, imgTarget.transform.localPosition.y, 0f);
            // Overrides any Inspector value for arrSpeed.
            arrSpeed = 1500f;             //箭的飞行速度
            addRot = rotSpeed;
            add = moveSpeed;
            // Needs arrowRect, so it must come after arrowRect is assigned.
            ResetArrow();
            imgLoading.fillAmount = 0f;
            targetMove = false;
            bTrigger = true;
            bStart = false;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            EventCenter.Off(EventType.TRIGGER, OnTrigger);
        }

        #region //业务逻辑
        void UpdateScore()
        {
            txtScore.text = score.ToString();
            txtTimes.text = times.ToString();
        }

        void CompleteCheck()
        {
        }

        void OnBtnStart()
        {
            bStart = true;
            txtRule.gameObject.SetActive(false);
            btnStart.gameObject.SetActive(false);
            btnShoot.gameObject.SetActive(true);
        }

        override protected void Update()
        {
            if (b)
            {
                // Image clamps fillAmount to [0, 1], so adding deltaTime reaches exactly 1 after
                // about a second and the equality test passes.
                imgLoading.fillAmount += Time.deltaTime;
                if (imgLoading.fillAmount == 1)
                {
                    imgLoading.transform.parent.gameObject.SetActive(false);
                    b = false;
                }
            }
            // Nothing else moves until OnBtnStart sets bStart.
            if (!bStart)
            {
                return;
            }
            ResultCheck();
            ArrowRotLoop();
            TargetMoveLoop();
        }

        void ResultCheck()
        {
            // A shot that passes y 1000 without a trigger scores nothing and goes back to launch.
            if (imgArrow.transform.localPosition.y > 1000)
            {
                ResetArrow();
            }
        }

        void ArrowRotLoop()
        {
            // The angle freezes while an arrow is in flight, so the shot keeps its aim.
            if (bShoot)
            {
                return;
            }

            // Swings between about -26 and +26 degrees. With rotSpeed 1 the angle counts up to 26,
            // the check then flips the step, and it counts down to -26.
            if (nowRot.z > 25)
            {
                addRot = -rotSpeed;
            }
            else if (nowRot.z < -25)
            {
                addRot = rotSpeed;
            }

            nowRot.z += addRot;
            arrowRect.localEulerAngles = nowRot;
        }

        void TargetMoveLoop()
        {
            // The target stays still unless targetMove is set; Start clears it.
            if (!targetMove)
            {
                return;
            }

            // Same bounce as the arrow, over x from about -250 to +250 in steps of moveSpeed.
            if (nowTargetPos.x > 250)
            {
                add = -moveSpeed;
            }
            else if (nowTargetPos.x < -250)
            {
                add = moveSpeed;
            }

            nowTargetPos.x += add;
            imgTarget.transform.localPosition = nowTargetPos;
        }

        void OnBtnShoot()
        {
            if (bShoot)
            {
                return;
            }
            if(times <= 0){
                EventCenter.Send(EventType.UI_TIP, "箭矢已经用完");
                return;
            }
            times -= 1;
            //射出箭
            bShoot = true;
            bTrigger = true;

            // Vertical speed stays fixed and a sideways part of tan(angle) × arrSpeed is added. At
            // 0° the arrow flies straight up; at 20°, x is about -0.364 × 1500 ≈ -546.
            float tanA = Mathf.Tan(Mathf.Deg2Rad * nowRot.z) * arrSpeed;
            //赋值速度
            imgArrow.GetComponent<Rigidbody2D>().velocity = new Vector2(-tanA, arrSpeed);
            if(times <= 0){
                // Invoke looks methods up by name, so renaming gameEnd or ResetArrow breaks these
                // delayed calls.
                Invoke("gameEnd",2f);
            }
            UpdateScore();
        }

        void gameEnd()
        {
            int rewardId = 0;
            RewardData data = new RewardData();
            List<TravelBagData> bagList = new List<TravelBagData>();
            TravelBagData bagTemp = new TravelBagData();
            // reward_list rows are [max score, min score, reward id], and the first row whose
            // inclusive range holds the score wins. With rows [10,6,…] and [5,0,…], a score of 7
            // takes the first row; if no row matches, rewardId stays 0.
            JsonData rewardList = GameDataConfig.getConfigData(ConfigType.data_travel_game1, 1)["reward_list"];
            for (int i = 0; i < rewardList.Count; i++)
            {
                JsonData temData = rewardList[i];
                // Inside the loop, a negative score takes the fixed reward id 851 at once.
                if (score < 0)
                {
                    rewardId = 851;
                    break;
                }
                if (score <= (int)temData[0] && score >= (int)temData[1])
                {
                    rewardId = (int)temData[2];
                    break;
                }
            }
            Dictionary<string, JsonData> rawardData = GameDataConfig.getConfigData(ConfigType.data_reward, rewardId);
            // Picks one reward_list_box entry at random; integer Range excludes the upper bound.
            // The entry's [0] is the item id and [1] its type, granted with count 1.
            int temRewardId = UnityEngine.Random.Range(0, rawardData["reward_list_box"].Count);
            int id = (int)rawardData["reward_list_box"][temRewardId][0];
            int type = (int)rawardData["reward_list_box"][temRewardId][1];
            data.center = "得分: " + score;
            // Confirming the reward popup also closes this UI.
            data.forwardObj += ToClose;
            bagTemp.id = id;
            bagTemp.count = 1;
            bagTemp.type = type;
            bagList.Add(bagTemp);
            data.bagList = bagList;
            UIMgr.PopupUI(UIType.UITipReward, data);
        }

        void ToClose()
        {
            ToClose(DlgCloseType.BTN);
        }

        void ResetArrow()
        {
            imgArrow.SetActive(true);
            imgArrow.transform.localPosition = this.oldPos;
            arrowRect.localEulerAngles = Vector3.zero;
            imgArrow.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
            // Clearing bShoot lets the arrow swing again and be shot.
            bShoot = false;
        }

        void OnTrigger()
        {
            if (!bTrigger)
            {
                return;
            }
            // The arrow stops here and is reset 1 second later; meanwhile it is hidden and a copy
            // is left stuck in the target.
            bTrigger = false;
            imgArrow.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
            Invoke("ResetArrow", 1f);

            Transform imageChild = imgArrow.transform.GetChild(0);
            // Score depends only on the horizontal offset of the arrow's first child in the
            // target's local space. Under 15 from centre scores 5, then 4, 3 and 2 in bands of 15
            // up to 60, and 1 from 60 to 80; beyond 80 scores 0. Example: x = -20 scores 4.
            Vector3 pointBItemCoord = imgTarget.transform.InverseTransformPoint(imageChild.transform.position);

            int num = 0;
            if (pointBItemCoord.x < 15 && pointBItemCoord.x > -15)
            {
                num = 5;
            }
            else if ((pointBItemCoord.x >= 15 && pointBItemCoord.x < 30) || (pointBItemCoord.x > -30 && pointBItemCoord.x <= -15))
            {
                num = 4;
            }
            else if ((pointBItemCoord.x >= 30 && pointBItemCoord.x < 45) || (pointBItemCoord.x > -45 && pointBItemCoord.x <= -30))
            {
                num = 3;
            }
            else if ((pointBItemCoord.x >= 45 && pointBItemCoord.x < 60) || (pointBItemCoord.x >= -60 && pointBItemCoord.x <= -45))
            {
                num = 2;
            }
            else if ((pointBItemCoord.x >= 60 && pointBItemCoord.x < 80) || (pointBItemCoord.x >= -80 && pointBItemCoord.x <= -60))
            {
                num = 1;
            }
            score += num;
            // The copy uses the arrow's own position, not the child's, so it sits where the flying
            // arrow was.
            Vector3 pos = imgTarget.transform.InverseTransformPoint(imgArrow.transform.position);

            CloneArrowToTarget(pos);

            imgArrow.SetActive(false);
            UpdateScore();
            CompleteCheck();
        }

        void CloneArrowToTarget(Vector3 p)
        {
            // Decorative copy parented to the target so it moves with a moving target; destroyed
            // after 2 seconds.
            GameObject arrowObj = (GameObject)GameObject.Instantiate(arrowCell);
            arrowObj.transform.SetParent(imgTarget.transform);
            arrowObj.transform.localScale = Vector3.one;
            arrowObj.transform.localPosition = p;
            arrowObj.transform.localEulerAngles = imgArrow.transform.localEulerAngles;

            GameObject.Destroy(arrowObj, 2f);
        }

        GameObject CloneArrow()
        {
            // The single reusable arrow, parented to this UI at the launch position.
            GameObject arrowObj = UnityEngine.Object.Instantiate(arrowCell) as GameObject;
            arrowObj.transform.SetParent(this.transform);
            arrowObj.transform.localScale = Vector3.one;
            arrowObj.transform.localPosition = this.oldPos;
            return arrowObj;
        }
        #endregion
    }
}
