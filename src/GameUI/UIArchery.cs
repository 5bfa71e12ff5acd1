/*
 * Runs an archery mini-game: holding the left mouse button steers an aim marker, a right-click
 * fires, and each arrow scores by how near it lands to a swaying target. Each frame Update
 * refreshes the labels, then moves arrows in flight, sways the target, and handles aiming and
 * firing, in that order. Start makes ten pooled clones of the arrow, and firing moves one of them
 * into three parallel lists until it lands. farOrNear (1 far, 0.7 near) scales arrows, the target,
 * the scoring rings and the sway speed.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using GameUI.Comp;

namespace GameUI
{
    public class UIArchery : DlgBase
    {
        public GameObject target;
        public GameObject arrow;
        public GameObject arrowBg;
        public Image sliderLeft;
        public Image sliderRight;
        /// <summary>
        /// A press sets isLeft or isRight only while the opposite slider is fully drained, so one
        /// side steers at a time; the flag clears on release.
        /// </summary>
        bool isLeft = false;
        bool isRight = false;

        public GameObject arrowDir;

        public Text scoreText;
        public Text forceText;
        public Text directionText;
        public Button btnClose;
        public Button btnTargetScale;
        float speedArrow = 400f;
        float speedSlider = 0.002f;
        float score = 0f;
        float force = 0f;
        bool moveRight = false;
        float farOrNear = 1f; // 近の場合は0.7，遠の時は1

        List<GameObject> arrowList = new List<GameObject>();

        /// <summary>
        /// Parallel lists: index i of each describes the same arrow in flight, so they must grow
        /// and shrink together.
        /// </summary>
        List<GameObject> objList = new List<GameObject>();
        List<GameObject> recycleList = new List<GameObject>();
        List<Vector3> posList = new List<Vector3>();
        List<float> lenthList = new List<float>();
        float timer;
        protected override void Start()
        {
            btnClose.onClick.AddListener(OnBtnClose);

            btnTargetScale.onClick.AddListener(onBtnTargetScale);
            force = UnityEngine.Random.Range(-50, 50);
            scoreText.text = $"Scroe : {score}";
            forceText.text = $"Force : {force}";
            directionText.text = getWindDirection();
            btnTargetScale.transform.Find("Text").gameObject.GetComponent<Text>().text = "远";
            sliderLeft.fillAmount = 0;
            sliderRight.fillAmount = 0;
            checkArrowList();
        }

        private void Update()
        {
            scoreText.text = $"Scroe : {score}";
            forceText.text = $"Force : {force}";
            directionText.text = getWindDirection();

            UpdateArrowList();
            UpdateImg();
            UpdateSlider();

        }


        void UpdateSlider()
        {
            timer += Time.deltaTime;
            RectTransform canvas_rectTransform = GameObject.Find("2dCanvas").GetComponent<RectTransform>();
            // Maps the mouse to canvas units: on a 1920-pixel-wide screen with a 720-wide canvas
            // at x = 360, the screen midpoint maps to 360 - 360 + 360 = 360, the left/right split.
            float x = Input.mousePosition.x / Screen.width * canvas_rectTransform.rect.width;
            float y = Input.mousePosition.y / Screen.height * canvas_rectTransform.rect.height;
            float pos_x = x - canvas_rectTransform.rect.width / 2 + canvas_rectTransform.transform.position.x;
            float pos_y = y - canvas_rectTransform.rect.height / 2 + canvas_rectTransform.transform.position.y;
            if (pos_x <= 360f && Input.GetMouseButtonDown(0) && sliderRight.fillAmount == 0)
            {
                isLeft = true; // 左側へ移動する
            }
            else if (pos_x >= 360f && Input.GetMouseButtonDown(0) && sliderLeft.fillAmount == 0)
            {
                isRight = true; // 右側へ移動する
            }

            if (isLeft)
            {
                // Each step moves arrowDir 1400 * 0.002 = 2.8 units; at the cap this push back
                // cancels the held step, so the marker stops after 0.25 / 0.002 = 125 frames,
                // about 350 units out.
                if (sliderLeft.fillAmount >= 0.25f)
                {
                    sliderLeft.fillAmount = 0.25f;
                    arrowDir.transform.position += new Vector3(1400 * speedSlider, 0, 0);
                }
                if (Input.GetMouseButton(0))
                {
                    sliderLeft.fillAmount += speedSlider;
                    arrowDir.transform.position -= new Vector3(1400 * speedSlider, 0, 0);
                }

                if (Input.GetMouseButtonUp(0))
                {
                    isLeft = false;
                }

            }
            else if (sliderLeft.fillAmount > 0)
            {
                sliderLeft.fillAmount -= speedSlider;
                arrowDir.transform.position += new Vector3(1400 * speedSlider, 0, 0);
            }

            if (isRight)
            {
                if (sliderRight.fillAmount >= 0.25f)
                {
                    sliderRight.fillAmount = 0.25f;
                    arrowDir.transform.position -= new Vector3(1400 * speedSlider, 0, 0);
                }
                if (Input.GetMouseButton(0))
                {
                    sliderRight.fillAmount += speedSlider;
                    arrowDir.transform.position += new Vector3(1400 * speedSlider, 0, 0);
                }
                if (Input.GetMouseButtonUp(0))
                {
                    isRight = false;
                }
            }
            else if (sliderRight.fillAmount > 0)
            {
                sliderRight.fillAmount -= speedSlider;
                arrowDir.transform.position -= new Vector3(1400 * speedSlider, 0, 0);
            }

            var direction = arrowDir.transform.position - arrowBg.transform.position;
            // Subtracting 90 makes a marker straight above arrowBg mean no rotation: direction (0,
            // 1) gives 90 - 90 = 0.
            var angleAxis = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg - 90f;
            arrowBg.transform.rotation = Quaternion.AngleAxis(angleAxis, Vector3.forward);

            if (Input.GetMouseButtonDown(1) && arrowList.Count > 0 && timer >= 0.5f) //矢を出して
            {
                GameObject obj = arrowList[0];
                obj.name = "new_arrow";
                obj.transform.parent = arrow.transform.parent.parent;
                obj.transform.rotation = Quaternion.AngleAxis(angleAxis, Vector3.forward);
                obj.transform.localScale = new Vector3(0.4f * farOrNear, 0.4f * farOrNear, 1f); // 近の場合は0.28; 遠場合は0.4

                // Wind shifts the aim point: force -30 with arrowDir at x = 400 aims at x = 370.
                Vector3 targetPos = new Vector3(force, 0, 0) + arrowDir.transform.position;

                arrowList.RemoveAt(0);

                objList.Add(obj);
                posList.Add(targetPos);
                // 2000 seeds the previous distance so the first frame is not taken as a landing,
                // as long as the arrow starts closer than that.
                lenthList.Add(2000f);
                timer = 0f;
            }
        }
        void checkArrowList()
        {
            for (int i = 0; i < 10; i++)
            {
                GameObject obj = Instantiate(arrow);
                obj.transform.parent = arrow.transform.parent;
                obj.transform.position = arrow.transform.position;

                arrowList.Add(obj);
            }
        }
        /// <summary>
        /// Launch point for steering: x is fixed at 360, and y is the template arrow's offset from
        /// the camera along the camera's up axis.
        /// </summary>
        Vector3 getPos()
        {
            Transform t = Camera.main.transform;
            Vector3 diff = arrow.transform.position - t.position;
            Vector3 res = Vector3.zero;
            res.x = 360f;
            res.z = 0;
            res.y = Vector3.Dot(diff, t.up.normalized);

            return res;
        }
        /// <summary>
        /// An arrow lands on the first frame its distance to the aim point stops shrinking, which
        /// is at its closest approach or after it overshoots.
        /// </summary>
        void UpdateArrowList()
        {
            List<int> removeIndex = new List<int>();
            for (int i = 0; i < objList.Count; i++)
            {
                Vector3 oldPos = getPos();
                Vector3 tarPos = posList[i];
                GameObject obj = objList[i];

                float deltaTime = Time.deltaTime * speedArrow;
                // The heading comes from the fixed launch point, not from the arrow's position, so
                // it stays constant; 400 units per second is about 6.7 units per frame at 60 fps.
                obj.transform.position += (tarPos - oldPos).normalized * deltaTime;
                float lenth = lenthList[i];
                lenthList[i] = Vector3.Distance(obj.transform.position, tarPos);
                if (lenthList[i] >= lenth)
                {

                    // Landed arrows are parented to the target so they move with it; hits count
                    // within 125 units, or 87.5 when near, near hits score 1.5 times as much, and
                    // misses are hidden.
                    obj.transform.parent = arrow.transform.parent.parent.Find("target");
                    float dis = Vector2.Distance(obj.transform.position, target.transform.position);
                    if (dis <= 125f * farOrNear)
                    {
                        float addCount;
                        if (farOrNear == 1)
                        {
                            addCount = 1;
                        }
                        else
                        {
                            addCount = 1.5f;
                        }
                        scoreCount(dis, farOrNear, addCount);
                    }
                    else
                    {
                        obj.SetActive(false);
                    }
                    removeIndex.Add(i);
                }
            }

            // Removing from the highest index down keeps the remaining recorded indices valid.
            for (int i = removeIndex.Count - 1; i >= 0; i--)
            {
                int index = removeIndex[i];
                GameObject obj = objList[index];
                objList.RemoveAt(index);
                posList.RemoveAt(index);
                lenthList.RemoveAt(index);

                recycleList.Add(obj);
            }
        }
        /// <summary>
        /// Bounces the target between local x -250 and 250 by a fixed per-frame step: a 500-unit
        /// far sweep at 2 units per frame takes 250 frames.
        /// </summary>
        void UpdateImg()
        {
            if (target.transform.localPosition.x <= -250f)
            {
                moveRight = true;
            }
            if (target.transform.localPosition.x >= 250f)
            {
                moveRight = false;
            }

            Vector3 add = moveRight ? Vector3.right : Vector3.left;
            if (farOrNear == 1)
            {
                add *= 2;
            }
            else
            {
                add *= 3;
            }
            target.transform.localPosition += add;
        }

        /// <summary>
        /// Chooses by the label text: the near label switches to far (scale 1), and any other label
        /// switches to near (scale 0.7).
        /// </summary>
        public void onBtnTargetScale()
        {
            Text txt = btnTargetScale.transform.Find("Text").gameObject.GetComponent<Text>();
            if (txt.text == "近")
            {
                target.transform.localScale = new Vector3(1f, 1f, 1f);
                txt.text = "远";
                farOrNear = 1f;
            }
            else
            {
                target.transform.localScale = new Vector3(0.7f, 0.7f, 0.7f);
                txt.text = "近";
                farOrNear = 0.7f;
            }
        }

        /// <summary>
        /// Five 25-unit rings scaled by farOrNear score 10, 8, 6, 4 and 2 times addCount: distance
        /// 30 falls in the second ring when far (8 points) and also when near, where rings are 17.5
        /// wide, scoring 8 * 1.5 = 12.
        /// </summary>
        public void scoreCount(float scoreDis, float farOrNear, float addCount)
        {
            if (scoreDis <= 25f * farOrNear)
            {
                this.score += 10f * addCount;
            }
            else if (scoreDis <= 50f * farOrNear)
            {
                this.score += 8f * addCount;
            }
            else if (scoreDis <= 75f * farOrNear)
            {
                this.score += 6f * addCount;
            }
            else if (scoreDis <= 100f * farOrNear)
            {
                this.score += 4f * addCount;
            }
            else if (scoreDis <= 125f * farOrNear)
            {
                this.score += 2f * addCount;
            }
        }
        public string getWindDirection()
        {
            if (force < 0)
            {
                return "Wind Direction : Left";
            }
            else if (force > 0)
            {
                return "Wind Direction : Right";
            }
            return "Wind Direction : No Wind";

        }
    }
}
