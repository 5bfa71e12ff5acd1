/*
 * Runs a timed catching game: pooled food drops fall in five lanes, and a basket, steered by drag
 * or by the side buttons, catches them to fill the current recipe's ingredient slots. The start
 * button plays a 1.6-second wobble, then gameStart picks a recipe and sets bStart so Update ticks
 * the countdown, spawns drops and moves the basket. Each NodeDropFood raises TRIGGER_FOOD with its
 * item id on touching the basket, and OnTriggerFood turns that into a filled slot, a lost slot or
 * a failed recipe. When time runs out, CompleteGame maps the score to a reward row and opens the
 * reward popup.
 */
using System.Collections.Generic;
using Control;
using DG.Tweening;
using GameMgr;
using LitJson;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using CircularScrollView;

namespace GameUI
{
    /// <summary>
    /// Receives pointer events itself, and these feed the drag position that UpdateBasket follows.
    /// </summary>
    public class UIPick : DlgBase, IPointerDownHandler, IPointerUpHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public GameObject nodeGame;
        public GameObject nodeFood;
        public GameObject basket;
        public GameObject gif;
        public GameObject foodCell;
        public Text scoreText;
        public Text countDownText;
        public Button btnStart, btnClose;
        public Button btnRight,btnLeft;
        /// <summary>
        /// Lane index of the basket for the side buttons, kept between -2 and 2; multiplied by
        /// roadWidth it gives x values from -240 to 240.
        /// </summary>
        private int posIndex = 0;
        private float moveSpeed = 500f;
        /// <summary>
        /// Remaining time in milliseconds; 45000 matches the 45-second countdown that LoopTime
        /// decrements each frame.
        /// </summary>
        private double totalTime = 45000;
        /// <summary>
        /// Milliseconds to wait before the next spawn in fallGif; the first wait is 100, and later
        /// ones are re-rolled.
        /// </summary>
        private float interTime = 100f;
        /// <summary>
        /// Five lanes 120 units apart; CreateGift places lane 0 at x = -240 and lane 4 at x = 240.
        /// </summary>
        private int roadCount = 5;
        private int roadWidth = 120;


        public GameObject nodeTip;
        public GameObject txtTip;
        public GameObject txtTipScore;
        public UICircularScrollView foodListView;

        private float xBasket;
        private float yBasket;
        /// <summary>
        /// Last sampled basket x; UpdateBasket stops moving once the pointer is within 15 units of
        /// it.
        /// </summary>
        private float basketPos;
        private bool bStart;
        private bool bEnd;
        private int score;
        /// <summary>
        /// Index of the previously drawn recipe row, so randomIndex never draws the same row twice
        /// in a row; -1 lets any row win the first draw.
        /// </summary>
        private int proFoodIndex = -1;
        /// <summary>
        /// Bag of unused lane numbers, consumed by GetNextPos and refilled when it is empty.
        /// </summary>
        private List<int> dropPostList = new List<int>();
        /// <summary>
        /// Time of the last spawn; its default value makes the first fallGif call spawn at once.
        /// </summary>
        private System.DateTime dropTime;
        private int taskId;
        /// <summary>
        /// Current recipe id and its ingredient slots, each stored as {item id, flag}, where the
        /// flag is 0 for open and 1 for filled.
        /// </summary>
        private int foodId = 0;
        private List<int[]> foodItemList;
        private List<int> completeList;
        /// <summary>
        /// Remaining quotas, spent by GetScoreFoodType.
        /// </summary>
        public int score3 = 10, score1 = 40;

        private int testN = 0;
        protected override void Awake()
        {
            // Registers the row callback before Start calls ShowList in InitFoodView.
            foodListView.Init(RefreshFoodListView);
            moveSpeed = 600;
            // Static, so this multiplier scales the impulse of every NodeDropFood.
            NodeDropFood.speedScale = 2;

        }

        protected override void Start()
        {
            // initData carries the task id; a positive id is completed in OnDestroy.
            taskId = (int)initData;
            scoreText.text = "0";
            countDownText.text = "45:00";
            nodeTip.SetActive(false);
            txtTip.gameObject.SetActive(true);
            nodeGame.SetActive(false);
            nodeFood.SetActive(false);
            btnStart.onClick.AddListener(onBtnStart);
            btnClose.onClick.AddListener(OnBtnClose);
            btnRight.onClick.AddListener(OnBtnRightMove);
            btnLeft.onClick.AddListener(OnBtnLeftMove);
            xBasket = basket.GetComponent<RectTransform>().rect.size.x;
            yBasket = basket.GetComponent<RectTransform>().rect.size.y;
            // Subscribed here and removed in OnDestroy, so a destroyed dialog stops receiving drop
            // hits.
            EventCenter.On<int>(EventType.TRIGGER_FOOD, OnTriggerFood);
            foodItemList = new List<int[]>();
            completeList = new List<int>();
            // Both lists are built from config before play, so the recipe list can show and
            // fallGif has ids to pick from.
            InitFoodView();
            InitItemList();


        }
        protected override void OnDestroy()
        {
            base.OnDestroy();
            EventCenter.Off<int>(EventType.TRIGGER_FOOD, OnTriggerFood);
            // The task is completed whenever the dialog closes with a positive id, whatever the
            // score.
            if (taskId > 0)
            {
                TaskCtrl.GetIntance().CompleteTask(taskId);
            }
            // Clears the pool key shared with CreateGift and NodeDropFood.
            GamePoolManger.GetIntance().ClearObject("Dropfood");            
        }
        public override void OnBtnSide()
        {

        }
        private void OnTriggerFood(int itemId)
        {

            // Hits that arrive after CompleteGame clears bStart are ignored.
            if (!bStart) return;
            // The item's config type decides the outcome: GOOD fills a slot, BAD empties one, and
            // DROP fails the whole recipe.
            int ItemType = (int)GameDataConfig.getConfigData("data_travel_game2_food_item", itemId)["type"];
            switch ((FoodItemType)ItemType)
            {
                case FoodItemType.GOOD:
                    AddFoodItem(itemId);
                    break;
                case FoodItemType.BAD:
                    DelFoodItem(itemId);
                    break;
                case FoodItemType.DROP:
                    FailFood();
                    break;
            }

        }
        /// <summary>
        /// Pops floating feedback text at the basket: a clone parented beside this dialog grows
        /// from 0.5 to 2 while rising 150 units, and it is destroyed when the one-second sequence
        /// ends.
        /// </summary>
        private void ShowText(string str, Color color)
        {
            var newTxt = Instantiate(txtTipScore);
            newTxt.transform.parent = transform.parent;
            newTxt.gameObject.SetActive(true);
            newTxt.transform.position = basket.transform.position;
            newTxt.transform.localScale = Vector3.one * 0.5f;
            var txt = newTxt.GetComponent<Text>();
            txt.text = str;
            txt.color = color;
            Sequence ScaleSequence = DOTween.Sequence();
            ScaleSequence.SetAutoKill(true);
            Tweener StartProgressBar = newTxt.transform.DOScale(2, 0.3f);
            ScaleSequence.Append(StartProgressBar);
            Tweener StartProgressBar1 = newTxt.transform.DOScale(2, 0.3f);
            ScaleSequence.Append(StartProgressBar1);
            var pos = newTxt.transform.localPosition.y;
            ScaleSequence.Insert(0f, newTxt.transform.DOLocalMoveY(pos + 150, 1f));
            ScaleSequence.OnComplete(() =>
            {
                Destroy(newTxt);
            });

        }
        /// <summary>
        /// Re-rolls until the row differs from the last one, so the table needs at least two rows
        /// for the loop to finish.
        /// </summary>
        private int randomIndex()
        {
            int length = DlgBase.GetConfig("data_travel_game2_food").Count;
            int rm = 0;
            do
            {
                rm = Random.Range(0, length);
            } while (rm == proFoodIndex);
            proFoodIndex = rm;
            return rm;

        }
        private void UpdateNewFood()
        {
            var config = DlgBase.GetConfig("data_travel_game2_food");
            int rm = randomIndex();             
            // Dictionary order decides which row the random index names, so the loop walks to the
            // rm-th entry; for example, rm = 2 picks the third key.
            int i = 0;
            foreach (var item in config)
            {
                if (i == rm)
                {
                    foodId = item.Key;
                    foodItemList.Clear();
                    for (int index = 0; index < item.Value["item_list"].Count; index++)
                    {
                        int itemId = (int)item.Value["item_list"][index];
                        // Each ingredient starts open, with flag 0.
                        foodItemList.Add(new int[]{ itemId,0});
                    }
                    break;
                }

                i++;
            }
            // Refreshes the recipe icon, score and slots for the new recipe.
            SetFoodInfo();
        }
        /// <summary>
        /// The id is not consulted: the first slot marked 1 is reopened, and if no slot is filled
        /// only the text appears.
        /// </summary>
        private void DelFoodItem(int id)
        {
            ShowText("-", Color.red);
            for (int i = 0; i < foodItemList.Count; i++)
            {
                if (foodItemList[i][1] == 1)
                {
                    foodItemList[i][1] = 0;
                    RefreshFoodItem();
                    break;
                } 
            }
        }
        private void AddFoodItem(int id)
        {
            for (int i = 0; i < foodItemList.Count; i++)
            {
                // Only an open slot with the same id is filled, so catching an ingredient that is
                // already filled has no effect.
                if (foodItemList[i][0] == id && foodItemList[i][1] == 0)
                {
                    foodItemList[i][1] = 1;
                    ShowText("+", Color.green);
                    bool complete = true;
                    for (int j = 0; j < foodItemList.Count; j++)
                    {
                        if (foodItemList[j][1] == 0)
                        {
                            complete = false;
                            break;
                        }
                    }
                    // CompleteFood replaces foodItemList with a new recipe, so the refresh after
                    // it draws the new, all-open slots.
                    if (complete)
                    {
                        CompleteFood();
                    }
                    RefreshFoodItem();
                    break;
                }
            }
        }
        private void SetFoodInfo()
        {
            // Reads the recipe's icon from data_menu and its score from the game's food table.
            var icon = FindComp<Image>(nodeFood, "icon");
            var txtScore = FindComp<Text>(nodeFood, "txtScore");
            var configFood = GameDataConfig.getConfigData("data_menu", foodId);
            icon.sprite = TextrueManager.GetUISpr("ItemIcon-" + (string)configFood["icon"]);
            int add = (int)GameDataConfig.getConfigData("data_travel_game2_food", foodId)["score"];
            txtScore.text = add.ToString();
            InitFoodItem();
        }
        private void InitFoodItem()
        {
            var node = FindObj(nodeFood, "imgFood");
            int itemCount = foodItemList.Count;
            // The panel has six slot children; slots past the ingredient count are hidden, and
            // ingredients past six are not shown.
            for (int i = 0; i < 6; i++)
            {
                var child = node.transform.GetChild(i);
                if (child == null) continue;
                child.gameObject.SetActive(itemCount > i);
                if (itemCount > i)
                {
                    var configItem = GameDataConfig.getConfigData("data_travel_game2_food_item", foodItemList[i][0]);
                    var icon = FindComp<Image>(child.gameObject, "icon");
                    icon.sprite = TextrueManager.GetUISpr("ItemIcon-" + (string)configItem["icon"]);
                    FindComp<Image>(child.gameObject, "imgOk").gameObject.SetActive(false);
                }
            }
        }
        /// <summary>
        /// Only toggles the check marks; the icons stay as InitFoodItem set them.
        /// </summary>
        private void RefreshFoodItem()
        {
            var node = FindObj(nodeFood, "imgFood");
            int itemCount = foodItemList.Count;
            for (int i = 0; i < 6; i++)
            {
                var child = node.transform.GetChild(i);
                if (child == null) continue;
                child.gameObject.SetActive(itemCount > i);
                if (itemCount > i)
                {
                    int isOk = foodItemList[i][1];
                    FindComp<Image>(child.gameObject, "imgOk").gameObject.SetActive(isOk == 1);
                }
            }
        }
        private void CompleteFood()
        {
            // Adds the recipe's configured score, then draws the next recipe.
            int add = (int)GameDataConfig.getConfigData("data_travel_game2_food", foodId)["score"];
            AddScore(add);
            UpdateNewFood();
            ShowText("完美", Color.green);
            AudioMgr.GetIntance().playSound(AudioSoundType.SCORE);
        }
        private void FailFood()
        {
            // Subtracts the same configured score; AddScore clamps at zero, so 10 minus 25 shows
            // 0.
            int add = (int)GameDataConfig.getConfigData("data_travel_game2_food", foodId)["score"];
            AddScore(-add);
            UpdateNewFood();            
            ShowText("失败", Color.red);
        }
        /// <summary>
        /// Positive gains animate: the text counts up from the old value to the new one over one
        /// second while it pulses to 1.3 and back, and OnComplete writes the exact total. For
        /// example, 30 + 20 counts from 30 to 50. Losses update the text at once.
        /// </summary>
        private void AddScore(int add)
        {
            int n = score;
            score += add;
            score = score < 0 ? 0 : score;
            if (add > 0)
            {
                Sequence sequence = DOTween.Sequence();
                sequence.SetAutoKill(true);
                Tweener StartProgressBar = scoreText.transform.DOScale(1.3f, 0.2f);
                sequence.Append(StartProgressBar);
                Tweener StartProgressBar1 = scoreText.transform.DOScale(1f, 0.2f);
                sequence.Append(StartProgressBar1);
                // Floor keeps the counter on whole numbers while the tween passes fractional
                // values.
                sequence.Insert(0f, DOTween.To(d => { var text = System.Math.Floor(d); scoreText.text = text.ToString(); }, n, score, 1f));

                sequence.OnComplete(() =>
                {
                    scoreText.text = score.ToString();
                });
                sequence.Play();
            }
            else
            {
                scoreText.text = score.ToString();
            }
        }
        protected override void Update()
        {
            // Nothing runs before gameStart sets bStart; once CompleteGame sets bEnd, the
            // countdown, spawning and dragging stop.
            if (bEnd || !bStart) return;
            LoopTime();
            fallGif();
            UpdateBasket();
        }
        private bool _isPress = false;
        private float mouseX;
        private Vector3 mousePoint;
        /// <summary>
        /// Stores the pointer x in screen space and the point in nodeGame's local space; OnDrag
        /// refreshes both, and UpdateBasket reads them.
        /// </summary>
        public void OnPointerDown(PointerEventData eventData)
        {
            _isPress = true;
            this.mouseX = eventData.pointerCurrentRaycast.screenPosition.x;
            mousePoint = nodeGame.transform.InverseTransformPoint(eventData.position);
        }
        public void OnPointerUp(PointerEventData eventData)
        {
            _isPress = false;
        }
        public void OnBeginDrag(PointerEventData eventData)
        {

        }
        public void OnDrag(PointerEventData eventData)
        {
            this.mouseX = eventData.pointerCurrentRaycast.screenPosition.x;
            mousePoint = nodeGame.transform.InverseTransformPoint(eventData.position);
        }
        public void OnEndDrag(PointerEventData eventData)
        {

        }
        /// <summary>
        /// Side-button moves jump the basket one lane; clamping at 2 and -2 keeps it over the outer
        /// lanes, and y stays at 280.
        /// </summary>
        private void OnBtnRightMove()
        {
            posIndex++;
            if (posIndex >= 2)
            {
                posIndex = 2;
            }
            basket.GetComponent<RectTransform>().anchoredPosition = new Vector2(roadWidth*posIndex,280);
        }
        private void OnBtnLeftMove()
        {
            posIndex--;
            if (posIndex <= -2)
            {
                posIndex = -2;
            }
            basket.GetComponent<RectTransform>().anchoredPosition = new Vector2(roadWidth*posIndex,280);
        }
        /// <summary>
        /// While the pointer is pressed, slides the basket toward it by moveSpeed × deltaTime per
        /// frame, about 600 × 0.016 ≈ 9.6 units. It stops inside a 15-unit dead zone and at x =
        /// ±380.
        /// </summary>
        private void UpdateBasket()
        {
            if (!_isPress) return;

            if (Mathf.Abs(mousePoint.x - basketPos) <= 15f) return;
            // A pointer at or left of screen x 0 is ignored.
            if (mouseX <= 0f)
            {
                return;
            }
            basketPos = basket.transform.localPosition.x;

            if (mousePoint.x < basketPos)
            {
                if (basket.transform.localPosition.x < -380 - 0) return;
                basket.transform.Translate(-1f * Time.deltaTime * moveSpeed, 0, 0);
            }
            else
            {
                if (basket.transform.localPosition.x > 380 - 0) return;
                basket.transform.Translate(1f * Time.deltaTime * moveSpeed, 0, 0);
            }
        }
        List<int> itemIdList;
        /// <summary>
        /// Every item id in the table becomes a drop candidate with equal odds.
        /// </summary>
        private void InitItemList()
        {
            itemIdList = new List<int>();
            foreach (var item in GameDataConfig.getConfig("data_travel_game2_food_item"))
            {

               
                   itemIdList.Add(item.Key);
                
                
            }
           
        }
       
        /// <summary>
        /// Spawns drops on a random 500–799 ms interval: one drop every time, and a second one in
        /// another lane unless a roll above 0.75 stops it, so about three times in four.
        /// </summary>
        private void fallGif()
        {
            if ((System.DateTime.Now - dropTime).TotalMilliseconds < interTime) return;
            dropTime = System.DateTime.Now;
            interTime = Random.Range(500, 800);
            
            int index = Random.Range(0, itemIdList.Count);
            int itemId = itemIdList[index];
         
            var nextPos = GetNextPos();
            CreateGift(nextPos, itemId);
            if (Random.Range(0f,1f)> 0.75f)
            {
                return;
            }
            //解决有时候两排
            index = Random.Range(0, itemIdList.Count);
            itemId = itemIdList[index];
            nextPos = GetNextPos();
            CreateGift(nextPos, itemId);
        }
        /// <summary>
        /// Works as a shuffle bag of lanes: each of the five lanes is drawn once before the bag
        /// refills, so two drops in one tick use different lanes unless the first draw empties the
        /// bag. For example, with only lane 3 left, the second call refills the bag and may draw 3
        /// again.
        /// </summary>
        public int GetNextPos()
        {
            if (dropPostList.Count == 0)
            {
                for (int i = 0; i < roadCount; i++)
                {
                    dropPostList.Add(i);
                }
            }
            var index = Random.Range(0, dropPostList.Count);
            var pos = dropPostList[index];
            dropPostList.RemoveAt(index);

            return pos;
        }
        /// <summary>
        /// Returns 1 on a 20% roll while score3 lasts, otherwise 2 while score1 lasts, otherwise 0,
        /// and spends one from the chosen quota.
        /// </summary>
        private int GetScoreFoodType()
        {
            int type = 0;
            if (Random.Range(0f, 1f) > 0.8f&&score3>0)
            {
                score3--;
                type = 1;
            }
            if (type == 0&&score1>0)
            {
                type = 2;
                score1--;
            }
            return type;
        }
        /// <summary>
        /// Maps a category to a random id range whose upper bound is exclusive; for example, 2
        /// gives 1 to 4, and any unknown category falls back to 7 to 9.
        /// </summary>
        private int GetScoreType(int scoreType)
        {
            int type = 0;
            switch (scoreType)
            {
                case 1:
                    type = Random.Range(13, 16); break;
                case 2:
                    type = Random.Range(1, 5); break;
                case 3:
                    type = Random.Range(7, 10); break;
                case 4:
                    type = Random.Range(5, 7); break;
                case 5:
                    type = Random.Range(11, 13); break;
                default:
                    type = Random.Range(7, 10); break;
            }
            return type;
        }
        private void CreateGift(int px, int type)
        {
            // Spawns above the view at y = 800; for example, lane 3 gives x = -240 + 360 = 120.
            Vector3 pos = new Vector3(-240 + px * roadWidth, 800, 0);
            GameObject go = GamePoolManger.GetIntance().getObject("Dropfood", foodCell);
            NodeDropFood food = go.GetComponent<NodeDropFood>();
            if (food == null)
            {
                food = go.AddComponent<NodeDropFood>();
            }
            go.transform.SetParent(gif.transform);
            go.transform.localPosition = pos;
            go.transform.localScale = Vector3.one;
            go.transform.localEulerAngles = Vector3.zero;
            // Integer roll of 1 to 4, passed as the speed bonus.
            int speed = Random.Range(1, 5);
            food.ResetType(speed, type);
            

        }
        /// <summary>
        /// Counts down in milliseconds and shows seconds:milliseconds, so 44984 left gives m = 44
        /// and the text 44:984. At zero it clamps and calls CompleteGame, which sets bEnd so Update
        /// stops calling this.
        /// </summary>
        private void LoopTime()
        {
            totalTime -= Time.deltaTime * 1000;
            if (totalTime <= 0)
            {
                totalTime = 0;
                CompleteGame();
            }
            int m = (int)(totalTime / 1000);
            countDownText.text = m + ":" + string.Format("{0:000}", totalTime - m * 1000);

        }
        private void CompleteGame()
        {
            AudioMgr.GetIntance().playSound(AudioSoundType.SUCESS);
            bStart = false;
            bEnd = true;
            int rankScore = 0;
            var rewardData = new RewardData();
            List<TravelBagData> dataList = new List<TravelBagData>();
            // 奖励
            var configRank = GameDataConfig.getConfigData("data_travel_game2", 1)["reward_list"];
            int rank = 0;
            int game = 1;
            for (int i = 0; i < configRank.Count; i++)
            {
                var data = configRank[i];
                rank++;

                // Each reward row is read as {max score, min score, rank score, game}, and the
                // first row whose range holds the score wins. rank counts the rows checked, so a
                // match on row 2 gives rank 2; with no match, rank ends at the row count with
                // rankScore 0 and game 1.
                if (score <= (int)data[0] && score >= (int)data[1])
                {
                    rankScore = (int)data[2];
                    game = (int)data[3];
                    break;
                }
            }

            // Rows returned by AddBag are read as {type, id, count}.
            var toList = TravelCtrl.GetIntance().AddBag(rankScore, game);
            for (int i = 0; i < toList.Count; i++)
            {
                var data = new Control.TravelBagData();
                data.id = toList[i][1];
                data.type = toList[i][0];
                data.count = toList[i][2];
                dataList.Add(data);
            }

            string center = "";
            // Ranks 1 to 3 count as a win and choose the congratulation text.
            if (rank <= 3 && rank > 0)
            {
                center = "恭喜获得了天降美食比赛第" + rank + "名！\n请收下比赛的奖励";
                rewardData.win = true;
            }
            else
            {
                center = "很遗憾，游历团队没有拿到名次，但获得了一个安慰奖。";
                rewardData.win = false;
            }

            // Stores a new best before the popup opens, so the popup shows the updated high score.
            int heightScore = ContestCtrl.GetIntance().GetPickHeightScore(MatchType.PICK);
            if (score > heightScore)
            {
                ContestCtrl.GetIntance().SetPickHeightScore(score, MatchType.PICK);
                heightScore = score;
            }

            rewardData.center = center;
            rewardData.score = score;
            rewardData.heightScore = heightScore;
            // Closing the popup closes this dialog too.
            rewardData.forwardObj = OnBtnClose;
            rewardData.bagList = dataList;

            UIMgr.PopupUI("UITipFightReward", rewardData);
            // Hides the drop layer, which holds every spawned drop.
            gif.SetActive(false);
        }

        private void onBtnStart()
        {
            // Disabled so the intro cannot be triggered twice.
            btnStart.interactable = false;
            setStartAnimation();
        }
        private void setStartAnimation()
        {
            var node = FindObj(txtTip, "img");
            Sequence sip = DOTween.Sequence();
            sip.Append(node.transform.DOLocalRotate(new Vector3(0f, 0f, -10f), 0.1f));
            sip.Append(node.transform.DOLocalRotate(new Vector3(0f, 0f, 30f), 0.3f));
            sip.Append(node.transform.DOLocalRotate(new Vector3(0f, 0f, -10f), 0.3f));
            sip.Append(node.transform.DOLocalRotate(new Vector3(0f, 0f, 30f), 0.3f));
            sip.Append(node.transform.DOLocalRotate(new Vector3(0f, 0f, -10f), 0.3f));
            sip.Append(node.transform.DOLocalRotate(new Vector3(0f, 0f, 30f), 0.3f));
            // The 1.6 s delay equals the wobble's length (0.1 + 5 × 0.3). Invoke finds gameStart
            // by its name string, so renaming that method silently breaks the start.
            Invoke("gameStart", 1.6f);
        }
        private void gameStart()
        {
            // A recipe is drawn before the panels turn on, so the recipe panel is filled when it
            // first shows.
            UpdateNewFood();
            bStart = true;
            nodeTip.SetActive(false);
            txtTip.SetActive(false);
            btnStart.gameObject.SetActive(false);
            nodeGame.SetActive(true);
            nodeFood.SetActive(true);
        }
        private List<int> foodIdList;

        private void InitFoodView()
        {
            foodIdList = new List<int>();
            var config = GameDataConfig.getConfig("data_travel_game2_food");
            foreach (var item in config)
            {
                foodIdList.Add(item.Key);
            }
            foodListView.ShowList(foodIdList.Count);
        }
        /// <summary>
        /// index is treated as 1-based; each row shows a recipe's icon, name and score from two
        /// tables keyed by the same id.
        /// </summary>
        private void RefreshFoodListView(GameObject cell, int index)
        {
            int foodIndex = foodIdList[index - 1];
            int score = (int)GameDataConfig.getConfigData("data_travel_game2_food", foodIndex)["score"];
            var icon = FindComp<Image>(cell, "icon");
            var txtName = FindComp<Text>(cell, "txtName");
            var txtScore = FindComp<Text>(cell, "txtScore");
            var configFood = GameDataConfig.getConfigData("data_menu", foodIndex);
            icon.sprite = TextrueManager.GetUISpr("ItemIcon-" + (string)configFood["icon"]);
            txtName.text = (string)configFood["name"];
            txtScore.text = score.ToString() + "分";
        }
    }
    
    /// <summary>
    /// Pooled falling item: ResetType prepares it for reuse, and it returns to the pool when it
    /// passes below y = -800 or touches the basket or the ground.
    /// </summary>
    public class NodeDropFood : MonoBehaviour
    {
        public int type;
        public static float speedScale = 1f;
        /// <summary>
        /// Sets velocity to (0, -10) before the impulse so a reused object does not keep its old
        /// motion. The impulse is config speed × speedScale × (1 + speed / 5), so config speed 10
        /// with speed 3 gives 10 × 2 × 1.6 = 32.
        /// </summary>
        public void ResetType(float speed, int type)
        {          
            this.type = type;
            var config = GameDataConfig.getConfigData("data_travel_game2_food_item", type);
            Image img = GetComponent<Image>();
            img.sprite = TextrueManager.GetUISpr("ItemIcon-" + (string)config["icon"]);
            img.SetNativeSize();
            transform.localScale = Vector3.one;
            GetComponent<Rigidbody2D>().simulated = true;
            GetComponent<Rigidbody2D>().velocity = new Vector2(0, -10);
            GetComponent<Rigidbody2D>().AddForce(Vector2.down * (int)config["speed"] * speedScale * (1 + speed / 5), ForceMode2D.Impulse);

        }
        public void Update()
        {
            if (transform.localPosition.y < -800)
            {
                GetComponent<Rigidbody2D>().simulated = false;
                GamePoolManger.GetIntance().RecoverObject("Dropfood", this.gameObject);
            }
        }
        private void OnTriggerEnter2D(Collider2D collider)
        {
            // Only a basket hit raises TRIGGER_FOOD; in both cases simulation is switched off
            // before pooling so the body stops moving.
            if (collider.gameObject.name == "imgBasket")
            {
                EventCenter.Send(EventType.TRIGGER_FOOD, type);
                GetComponent<Rigidbody2D>().simulated = false;
                GamePoolManger.GetIntance().RecoverObject("Dropfood", this.gameObject);
            }
            else if (collider.gameObject.name == "imgGround")
            {
                GetComponent<Rigidbody2D>().simulated = false;
                GamePoolManger.GetIntance().RecoverObject("Dropfood", this.gameObject);
            }
        }
    }
}
