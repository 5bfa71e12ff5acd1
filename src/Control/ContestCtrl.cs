/*
 * Keeps one saved record for three game features and drives them from the caller's clock: a yearly
 * contest with a vote, a chain of wealth-rank fights, and a timed war expedition with clerks. The
 * record comes either from the user's save (InitFuncRecordData) or from a server message
 * (onGetContest). Both paths fill missing parts with defaults and then report back to
 * RecordDataCtrl. Update moves the contest through numbered states by comparing the given time
 * with stored timestamps, while StartVote and EndContest make the steps that wait on the player.
 * UpdateWar does the same for the expedition, and its end grants rewards through a popup callback.
 * Fight progress lives in fightList, which is the same object as the record's fightData, so
 * changes to it land in the saved record.
 */
using System.Collections.Generic;
using UnityEngine;
using LitJson;
using GameUI;
using GameBase;
using GameMap;
using GameMgr;
using System;
using GameNetCenter;

namespace Control
{
    /// <summary>
    /// Singleton through ControlBase; its constructor registers the server contest handler once, on
    /// the first GetIntance.
    /// </summary>
    class ContestCtrl : ControlBase<ContestCtrl>
    {
        /// <summary>
        /// Root of the saved data; the contest, match-score and war methods read or write through
        /// it, and most of them assume it was loaded first.
        /// </summary>
        private ContestDataList contestData;
        /// <summary>
        /// Same object as contestData.fightData once loading has run, so edits here change the
        /// saved record; null before loading and after a clear.
        /// </summary>
        private FightDataList fightList;
        
        /// <summary>
        /// Called from the base constructor, so the handler is hooked up once per instance, however
        /// often the data is reloaded.
        /// </summary>
        public override void InitControl()
        {
            NetEventCenter.On<string>(MSG_PROTO.SERVER_GET_CONTEST,onGetContest);
        }

        /// <summary>
        /// Loads from the local save. Each missing part is built with defaults, and OnMsgBack is
        /// reported only after all three parts exist, so listeners see a complete record.
        /// </summary>
        public override void InitFuncRecordData()
        {
            contestData = Server.GetIntance().GetUserRecordData().contestList;
            if(contestData.fightData == null)
            {
                // InitFightList returns early when fightList is already set, so a list that was
                // not cleared beforehand is reused and attached to this record.
                InitFightList();
                contestData.fightData = fightList;
            }else
            {
                fightList = contestData.fightData;
            }

            if(contestData.matchData == null)
            {
                contestData.matchData = InitMatchData();
            }

            if(contestData.warOpen == null)
            {
                contestData.warOpen = InitWarOpen();
            }

            RecordDataCtrl.GetIntance().OnMsgBack();
        }

        public override void SaveFuncRecordData()
        {
            
        }

        /// <summary>
        /// Dropping both references makes the next load rebuild the fight list from the record or
        /// from defaults, instead of reusing the old one.
        /// </summary>
        public override void ClearFuncRecordData()
        {
            contestData = null;
            fightList = null;
        }

        /// <summary>
        /// Server copy of the record: the JSON replaces contestData whole, then the same defaulting
        /// as the local load runs, so parts missing from the payload get fresh values.
        /// </summary>
        public void onGetContest(string data)
        {
            contestData = JsonMapper.ToObject<ContestDataList>(data);
            if(contestData.fightData == null)
            {
                InitFightList();
                contestData.fightData = fightList;
            }else
            {
                fightList = contestData.fightData;
            }

            if(contestData.matchData == null)
            {
                contestData.matchData = InitMatchData();
            }

            if(contestData.warOpen == null)
            {
                contestData.warOpen = InitWarOpen();
            }
            RecordDataCtrl.GetIntance().OnMsgBack();
        }

        /// <summary>
        /// Null until InitContest has scheduled a contest.
        /// </summary>
        public ContestData GetCurContest()
        {
            return contestData.data;
        }

        /// <summary>
        /// Past contests in the order EndContest archived them; null until the first one ends.
        /// </summary>
        public List<ContestData> GetContestList()
        {
            return contestData.resultList;
        }

        /// <summary>
        /// Advances the contest by at most one state per call: 0 becomes 1 at startTime, 2 becomes
        /// 3 at hideTime, and 3 becomes 4 at endTime. States 1 and 4 have no timed exit here; they
        /// wait for StartVote, which sets 2, and EndContest, which sets 5.
        /// </summary>
        public void Update(double now)
        {
            UpdateFight(now);
            // UpdateFight runs before this check so it still runs when no contest exists.
            if(contestData == null || contestData.data == null)
            {
                return;
            }

            if(contestData.data.state == 0)
            {
                if(now >= contestData.data.startTime)
                {
                    contestData.data.state = 1;
                    //比赛开始
                    StartContest();
                }
                return;
            }

            // Reaching hideTime only changes the state and notifies listeners; ShowVote turns
            // false here, while AddVote keeps counting votes until endTime.
            if(contestData.data.state == 2)
            {
                if(now >= contestData.data.hideTime)
                {
                    contestData.data.state = 3;
                    EventCenter.Send(EventType.CONTEST_UPDATE);
                }
                return;
            }

            if(contestData.data.state == 3)
            {
                if(now >= contestData.data.endTime)
                {
                    contestData.data.state = 4;
                    //选美结束
                    EndVote();
                }
                return;
            }
        }

        /// <summary>
        /// Sets up the next contest when none is running: one a year, starting (state 0 to 1) in
        /// the first month of the next game year at hour 8. A contest already saved is kept.
        /// </summary>
        public void InitContest()
        {
            // Returns before loading or while a contest is still stored; EndContest clears data
            // first so that its own call here can schedule the next one.
            if(contestData == null || contestData.data != null)
            {
                return;
            }
            GameTimeData gameTimeData = TimeMgr.GetIntance().GetGameTime();
            contestData.data = new ContestData();
            contestData.data.state = 0;
            contestData.data.startTime = gameTimeData.yearTime(gameTimeData.year + 1, 1, 8);
        }

        /// <summary>
        /// Opens the contest-start dialogue; the config row is chosen later, when StartVote
        /// receives the contest id.
        /// </summary>
        private void StartContest()
        {
            TalkData talkData = new TalkData();
            talkData.talkType = TalkType.CONTEST;
            talkData.talkId = Constant.CONTEST_START;
            UIMgr.PopupUI("UIWishTalk", talkData);
        }

        /// <summary>
        /// Fixes which configured contest runs and sets its voting window, measured from startTime
        /// rather than from the current time.
        /// </summary>
        public void StartVote(int contestId)
        {
            if(contestData == null || contestData.data == null)
            {
                return;
            }

            Dictionary<string ,JsonData> config = GetConfigData("data_contest", contestId);
            contestData.data.id = contestId;
            contestData.data.state = 2;
            // Example: with config time 4, hideTime = startTime + 2 * _hourUnit * 1000. endTime
            // below adds 4 * _hourUnit * 1000 more, so the whole window is one and a half times
            // the configured length.
            contestData.data.hideTime = contestData.data.startTime + ((int)config["time"] * Constant._hourUnit * 1000 / 2);
            contestData.data.endTime = contestData.data.hideTime + ((int)config["time"] * Constant._hourUnit * 1000);

            EventCenter.Send(EventType.CONTEST_UPDATE);
        }

        /// <summary>
        /// Runs from Update when the state reaches 4. It only notifies listeners and opens the
        /// contest-end dialogue; the contest stays in state 4 until EndContest is called.
        /// </summary>
        private void EndVote()
        {
            EventCenter.Send(EventType.CONTEST_UPDATE);
            TalkData talkData = new TalkData();
            talkData.talkType = TalkType.CONTEST;
            Dictionary<string, JsonData> config = GetConfigData("data_contest", contestData.data.id);
            talkData.talkId = Constant.CONTEST_END;
            UIMgr.PopupUI("UIWishTalk", talkData);
        }

        /// <summary>
        /// Order matters here. The result and state 5 are written and rewards granted before the
        /// entry is archived. data is cleared before InitContest, which returns early while a
        /// contest is still stored, and then schedules the next contest for the current game year
        /// plus one.
        /// </summary>
        public void EndContest(int result)
        {
            if(contestData.resultList == null)
            {
                contestData.resultList = new List<ContestData>();
            }
            contestData.data.result = result;
            contestData.data.state = 5;
            Reward(contestData.data.id);
            // The task check gets the contest id and result before the entry leaves
            // contestData.data.
            TaskCtrl.GetIntance().ContestCompleteCheck(contestData.data.id, result);
            contestData.resultList.Add(contestData.data);
            contestData.data = null;
            InitContest();
        }

        /// <summary>
        /// Grants each reward_list entry of the contest row. An entry holds an item id and an
        /// optional count, so [id] gives 1 and [id, 5] gives 5.
        /// </summary>
        private void Reward(int id)
        {
            Dictionary<string, JsonData> config = GetConfigData("data_contest", id);
            for(int i = 0;i < config["reward_list"].Count;i++)
            {
                int count = 1;
                if(config["reward_list"][i].Count > 1)
                {
                    count = (int)config["reward_list"][i][1];
                }
                BagCtrl.GetIntance().AddReward((int)config["reward_list"][i][0], count, true);
            }
        }

        /// <summary>
        /// Ids the player may enter next; GetLastResult chooses the level.
        /// </summary>
        public List<int> GetContestIdList()
        {
            return GetLastResult();
        }

        /// <summary>
        /// Finds the highest contest level among past results and the best result seen, then
        /// unlocks one more level when that result is 1 to 3. Example: past results (lv 1, result
        /// 2) then (lv 2, result 0) give lv 2 and result 2, so lv becomes 3 and every contest of
        /// level 3 or lower is returned. With no history, only level 1 and below are returned.
        /// </summary>
        private List<int> GetLastResult()
        {
            //比对条件
            int lv = 1;
            int result = 0;
            if(contestData.resultList != null)
            {
                foreach (ContestData old in contestData.resultList)
                {
                    Dictionary<string, JsonData> config = GetConfigData("data_contest", old.id);
                    // lv only grows, so a later entry below the current level is skipped, but an
                    // earlier lower-level entry's result still counts toward the maximum.
                    if((int)config["lv"] >= lv)
                    {
                        lv = Math.Max((int)config["lv"], lv);
                        result = Math.Max(old.result, result);
                    }
                }
            }
            
            //加等级
            if(result > 0 && result <= 3)
            {
                lv++;
            }
            
            //返回对应等级的比赛
            List<int> idList = new List<int>();
            // The returned ids follow the config dictionary's enumeration order.
            Dictionary<int, Dictionary<string, JsonData>> config2 = GetConfig("data_contest");
            foreach (KeyValuePair<int, Dictionary<string, JsonData>> iter in config2)
            {
                Dictionary<string, JsonData> data = iter.Value;
                if((int)data["lv"] <= lv)
                {
                    idList.Add((int)data["id"]);
                }
            }
            return idList;
        }

        /// <summary>
        /// True only in state 2; in state 3 AddVote still accepts votes but this returns false.
        /// </summary>
        public bool ShowVote()
        {
            if(contestData == null || contestData.data == null)
            {
                return false;
            }

            return contestData.data.state == 2;
        }

        /// <summary>
        /// Turns one customer interaction into votes. Values below the contest's like_value give
        /// nothing, a customer listed in customer_list gives 2, and anyone else gives 1. Example:
        /// with like_value 60, a value of 59 adds nothing and 60 adds 1 or 2.
        /// </summary>
        public void AddVote(int customerId, int value)
        {
            if(contestData == null || contestData.data == null)
            {
                return;
            }
            if(contestData.data.state != 2 && contestData.data.state != 3)
            {
                return;
            }

            Dictionary<string, JsonData> config = GetConfigData("data_contest", contestData.data.id);
            if(value < (int)config["like_value"])
            {
                return;
            }

            int vote = 0;
            if(CustomerCheck(customerId ,contestData.data.id ))
            {
                vote = 2;
            }else
            {
                vote = 1;
            }
            contestData.data.votes += vote;
            EventCenter.Send(EventType.CONTEST_VOTE_UPDATE);
        }

        /// <summary>
        /// Linear scan of the contest row's customer_list; duplicates in the list make no
        /// difference.
        /// </summary>
        private bool CustomerCheck(int customerId, int contestId)
        {
            JsonData jsonData = GetConfigData("data_contest", contestId)["customer_list"];
            for(int i = 0;i < jsonData.Count;i++)
            {
                if((int)jsonData[i] == customerId)
                {
                    return true;
                }
            }
            return false;
        }

        public int GetVotes()
        {
            if(contestData == null || contestData.data == null)
            {
                return 0;
            }
            return contestData.data.votes;
        }

        public void UpdateFight(double now)
        {
            
        }

        /// <summary>
        /// Checks whether the best daily income has reached the current fight task's wealth
        /// threshold and, if so, opens that fight. Nothing happens while the wealth rank feature is
        /// closed, after the chain has finished (task id 0), or once the task is already triggered
        /// (sta 1).
        /// </summary>
        public void UpdateWealth()
        {
            //财富排名开启
            if(!FuncCtrl.GetIntance().IsFuncOpen(Control.FuncType.WEALTH_RANK,false))
            {
                return;
            }

            int score = calculateScore();
            // Builds default fight data only when none is loaded, so the first task, id 1, exists
            // before the threshold lookup.
            InitFightList();
            if(fightList.task.id == 0 || fightList.task.sta == 1)
            {
                return;
            }
            Dictionary<string, JsonData> config = GetConfigData("data_stress_spec", fightList.task.id);
            // sta 1 is set before AddNewFight so a repeated call cannot trigger the same task
            // again; CompleteTask resets it to 0 when the task moves on.
            if(score >= (int)config["wealth"])
            {
                fightList.task.sta = 1;
                AddNewFight(fightList.task.id);
            }
        }

        /// <summary>
        /// Applies a won fight to the task chain. The rank comes from the finished task's row. Then
        /// either the chain ends (next is 0: task id 0, sta 2) or the task advances to next with
        /// sta 0. Only the advancing path also counts a random rank task.
        /// </summary>
        private void CompleteTask()
        {
            Dictionary<string, JsonData> config = GetConfigData("data_stress_spec", fightList.task.id);
            fightList.rank = (int)config["rank"];
            if((int)config["next"] == 0)
            {
                //任务完成
                fightList.task.id = 0;
                fightList.task.sta = 2;
                //finishTask
                TaskCtrl.GetIntance().FightComplete();
                return;
            }
            fightList.task.id = (int)config["next"];
            fightList.task.sta = 0;
            //finishTask
            TaskCtrl.GetIntance().FightComplete();
            TaskCtrl.GetIntance().RandomTaskUpdate(RankTaskSubType.WEALTH_RANK_FIGHT, 0, 1);
        }

        /// <summary>
        /// Default fight data: first task id 1 waiting (sta 0), no fights, no current fight (id 0)
        /// and no rewards. Existing data is not overwritten.
        /// </summary>
        private void InitFightList()
        {
            if(fightList != null)
            {
                return;
            }
            fightList = new FightDataList();
            fightList.task = new FightTask();
            fightList.task.id = 1;
            fightList.task.sta = 0;
            fightList.list = new List<FightData>();
            fightList.id = 0;
            fightList.startTime = 0;
            fightList.rewardList = new List<itemReward>();
        }

        /// <summary>
        /// The score compared with wealth thresholds is the highest daily income recorded.
        /// </summary>
        public int calculateScore()
        {
            return DailyDataCtrl.GetIntance().GetMaxIncome();
        }

        /// <summary>
        /// True when a fight with this id is already in the list, whatever its state.
        /// </summary>
        private bool IsFightOpen(int id)
        {
            if(fightList == null)
            {
                return false;
            }
            for(int i = 0;i < fightList.list.Count;i++)
            {
                if(fightList.list[i].id == id)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns 999 when no fight data exists; otherwise returns the rank set by the last
        /// CompleteTask, or the loaded value before any.
        /// </summary>
        public int GetWealthRank()
        {
            if(fightList == null)
            {
                return 999;
            }
            return fightList.rank;
        }

        /// <summary>
        /// Counts won fights (sta 2).
        /// </summary>
        public int GetFightCount()
        {
            if(fightList == null)
            {
                return 0;
            }
            int count = 0;
            foreach(FightData data in fightList.list)
            {
                if(data.sta == 2)
                {
                    count++;
                }
            }
            return count;
        }

        /// <summary>
        /// Simplified state for display: 2 for the fight in progress, 1 for a listed fight not yet
        /// won (sta 0 or 1), and 0 for a won or unknown fight.
        /// </summary>
        public int FightSta(int id)
        {
            if(fightList == null)
            {
                return 0;
            }
            if(fightList.id == id)
            {
                return 2;
            }
            for(int i = 0;i < fightList.list.Count;i++)
            {
                if(fightList.list[i].id == id)
                {
                    if(fightList.list[i].sta == 0 || fightList.list[i].sta == 1)
                    {
                        return 1;
                    }else
                    {
                        return 0;
                    }
                }
            }
            return 0;
        }

        /// <summary>
        /// Raw sta of the listed fight, or 0 when it is not listed, which is the same value as a
        /// listed fight that has not been fought.
        /// </summary>
        public int GetFightSta(int id)
        {
            for(int i = 0;i < fightList.list.Count;i++)
            {
                if(fightList.list[i].id == id)
                {
                    return fightList.list[i].sta;
                }
            }
            return 0;
        }

        /// <summary>
        /// Adds each id once. A row with fight 0 is won at once: it goes in with sta 2,
        /// CompleteTask advances the chain and the start talk opens. Otherwise it goes in with sta
        /// 0 and becomes the current fight, timed from now, and its screen pops up.
        /// </summary>
        public void AddNewFight(int id)
        {
            if(IsFightOpen(id))
            {
                return;
            }
            if(fightList == null)
            {
                fightList = new FightDataList();
            }

            Dictionary<string, JsonData> config = GetConfigData("data_stress_spec", id);
            FightData data = new FightData();
            data.reward = false;
            if((int)config["fight"] == 0)
            {
                data.id = id;
                data.sta = 2;
                fightList.list.Add(data);
                // CompleteTask works on fightList.task, not on the id passed here.
                CompleteTask();
                OpenFightTalk(id ,(int)config["talk_start"] , false);
                return;
            }

            data.id = id;
            data.sta = 0;
            fightList.list.Add(data);

            fightList.id = id;
            fightList.startTime = TimeMgr.GetIntance().NowMilliseconds();
            EventCenter.Send(EventType.WEALTH_NEW);
            UIMgr.PopupUI("UIStressCopy", fightList.id);
        }

        /// <summary>
        /// Retries only a listed fight with sta 1, which EndFight sets after a loss. A fight that
        /// is already current, not listed, new (sta 0) or won is left alone.
        /// </summary>
        public void StartFight(int id)
        {
            if(fightList == null)
            {
                return;
            }
            if(fightList.id == id)
            {
                return;
            }
            
            for(int i = 0;i < fightList.list.Count;i++)
            {
                if(fightList.list[i].id == id)
                {
                    if(fightList.list[i].sta == 1)
                    {
                        fightList.id = id;
                        fightList.startTime = TimeMgr.GetIntance().NowMilliseconds();
                        EventCenter.Send(EventType.WEALTH_UPDATE);
                        UIMgr.PopupUI("UIStressCopy", fightList.id);
                    }
                    return;
                }
            }
        }

        /// <summary>
        /// Closes the current fight. The list entry gets sta 2 on a win or 1 on a loss, so
        /// StartFight can retry it. Only a win advances the task chain and opens the end talk, and
        /// in that branch the fail flag passed is false. The current id is cleared either way.
        /// </summary>
        public void EndFight(bool result)
        {
            if(fightList.id == 0)
            {
                return;
            }

            for(int i = 0;i < fightList.list.Count;i++)
            {
                if(fightList.list[i].id == fightList.id)
                {
                    fightList.list[i].sta = result ? 2 : 1;
                    break;
                }
            }

            Dictionary<string, JsonData> config = GetConfigData("data_stress_spec", fightList.id);
            if(result)
            {
                CompleteTask();
                OpenFightTalk(fightList.id , (int)config["talk_end"],!result);
            }
            

            // Clearing the id ends the fight for FightSta and lets StartFight begin another.
            fightList.id = 0;
            EventCenter.Send(EventType.WEALTH_UPDATE);
        }

        /// <summary>
        /// Grants a won fight's reward_list once, using the reward flag to block repeats. Each
        /// entry must hold both an id and a count here, unlike contest rewards, where the count may
        /// be left out. When no won entry matches the id, the wealth threshold is checked again
        /// instead.
        /// </summary>
        public void FightReward(int id)
        {
            Dictionary<string, JsonData> config = GetConfigData("data_stress_spec", id);
            if(config == null)
            {
                return;
            }
            for(int i = 0;i < fightList.list.Count;i++)
            {
                if(fightList.list[i].id == id && fightList.list[i].sta == 2)
                {
                    if(fightList.list[i].reward == true)
                    {
                        return;
                    }

                    fightList.list[i].reward = true;
                    for(int j = 0;j < config["reward_list"].Count;j++)
                    {
                        BagCtrl.GetIntance().AddReward((int)config["reward_list"][j][0], (int)config["reward_list"][j][1], true);
                    }
                    return;
                }
            }
            UpdateWealth();
        }

        /// <summary>
        /// Opened with OpenUI, unlike the contest talks, which use PopupUI.
        /// </summary>
        private void OpenFightTalk(int id, int talkId , bool fail)
        {
            TalkData talkData = new TalkData();
            talkData.id = id;
            talkData.talkType = TalkType.WEALTH_FIGHT;
            talkData.talkId = talkId;
            talkData.fail = fail;

            UIMgr.OpenUI("UIWishTalk", talkData);
        }

        /// <summary>
        /// Best scores start at 0, so any positive score replaces them.
        /// </summary>
        private MatchData InitMatchData()
        {
            MatchData data = new MatchData();
            data.pickScore = 0;
            data.duelScore = 0;
            data.talentScore = 0;
            return data;
        }

        /// <summary>
        /// Keeps the best score per match type; lower or equal scores and other types are ignored.
        /// Example: with pickScore 120, a DINNER score of 90 leaves 120, and 150 replaces it.
        /// </summary>
        public void SetPickHeightScore(int score , MatchType type)
        {
            if(type == MatchType.DINNER)
            {
                if(score > contestData.matchData.pickScore)
                {
                    contestData.matchData.pickScore = score;
                }
            }else if(type == MatchType.TALENT)
            {
                if(score > contestData.matchData.talentScore)
                {
                    contestData.matchData.talentScore = score;
                }
            }else if(type == MatchType.DUEL)
            {
                if(score > contestData.matchData.duelScore)
                {
                    contestData.matchData.duelScore = score;
                }
            }
        }

        /// <summary>
        /// Types without a stored score give 0.
        /// </summary>
        public int GetPickHeightScore(MatchType type)
        {
            if(type == MatchType.DINNER)
            {
                return contestData.matchData.pickScore;
            }else if(type == MatchType.TALENT)
            {
                return contestData.matchData.talentScore;
            }else if(type == MatchType.DUEL)
            {
                return contestData.matchData.duelScore;
            }else
            {
                return 0;
            }
        }

        /// <summary>
        /// The old list is emptied before the field takes the caller's list, so anyone still
        /// holding the old list sees it empty. The caller's list is kept by reference, not copied.
        /// </summary>
        public void SetRewardList(List<itemReward> list)
        {
            if(fightList.rewardList == null)
            {
                fightList.rewardList = new List<itemReward>();
            }else
            {
                fightList.rewardList.Clear();
            }
            fightList.rewardList = list;
        }

        public List<itemReward> GetRewardList()
        {
            return fightList.rewardList;
        }

        /// <summary>
        /// Grants the stored reward list and then rechecks the wealth threshold; the list is not
        /// cleared here, so each call grants it again.
        /// </summary>
        public void AddReward()
        {
            BagCtrl.GetIntance().AddRewardList(fightList.rewardList);
            UpdateWealth();
        }


        //======================================我为财狂=====================
        private WarOpen InitWarOpen()
        {
            // Default expedition: no members, stateCount 1 (the first war config row), status
            // NONE, rate 1, and six empty clerk slots (clerkId 0). An existing record is returned
            // unchanged.
            if(contestData.warOpen == null)
            {
                WarOpen warData = new WarOpen();
                warData.memberCount = 0;
                warData.stateCount = 1;
                warData.sta = TravelStatus.NONE;
                warData.startTime = 0;
                warData.goTime = 0;
                warData.doTime = 0;
                warData.backTime = 0;
                warData.warCount = 0;
                warData.schemeId = 0;
                warData.totalWar = 0;
                warData.foeTotalWar = 0;
                warData.totalCost = 0;
                warData.result = 0;
                warData.isExist = 0;
                warData.rate = 1;
                warData.effectList = new List<int>();
                warData.clerkList = new List<TravelTeamData>();
                for(int i = 0;i < 6;i++)
                {
                    TravelTeamData data = new TravelTeamData();
                    data.clerkId = 0;
                    warData.clerkList.Add(data);
                }
                return warData;
            }else
            {
                return contestData.warOpen;
            }
        }

        /// <summary>
        /// Starts an expedition. It fills clerk slots in order, sets the timeline from the current
        /// game time, stores the strengths and cost, and moves the status to PRE_GO. clerkList may
        /// hold at most six ids, since slots are indexed directly; slots past its length keep their
        /// old ids.
        /// </summary>
        public void InitWarData(List<int> clerkList, int schemeId, int time,
        int totalWar, int foeTotalWar , int totalCost)
        {
            for(int i = 0;i < clerkList.Count;i++)
            {
                contestData.warOpen.clerkList[i].clerkId = clerkList[i];
            }

            GameTimeData gameTimeData = TimeMgr.GetIntance().GetGameTime();
            contestData.warOpen.startTime = gameTimeData.now;
            // With time = 1 the arguments are 8, 38 and 56. The arguments for doTime and backTime
            // differ by 18, and both grow by 24 per unit of time.
            contestData.warOpen.goTime = gameTimeData.nextDayTime(8);
            contestData.warOpen.doTime = gameTimeData.nextDayTime(14 + time*24);
            contestData.warOpen.backTime = gameTimeData.nextDayTime(32 + time*24);

            contestData.warOpen.schemeId = schemeId;
            contestData.warOpen.totalWar = totalWar;
            contestData.warOpen.foeTotalWar = foeTotalWar;
            contestData.warOpen.totalCost = totalCost;

            UpdateWarSta(TravelStatus.PRE_GO);
            contestData.warOpen.isExist = 1;
            foreach(TravelTeamData data in contestData.warOpen.clerkList)
            {
                if(data.clerkId > 0)
                {
                    // preSta keeps each clerk's status from before the trip; WarEnd later sets the
                    // clerks to FREE.
                    data.preSta = ClerkCtrl.GetIntance().GetClerkInfo(data.clerkId).sta;
                    ClerkCtrl.GetIntance().UpdateClerkWorkStatus(data.clerkId, GameBase.Type.ClerkWorkStatus.TRAVEL, 0, false);
                }
            }
        }

        /// <summary>
        /// Moves the expedition one step per call when the given time passes that stage's
        /// timestamp: PRE_GO to GOING at goTime, GOING to RETURN at doTime with a tip, and RETURN
        /// to END at backTime. A jump past several timestamps therefore needs several calls. NONE
        /// and END are left alone.
        /// </summary>
        public void UpdateWar(double time)
        {
            if(contestData.warOpen == null)
            {
                return;
            }
            if(contestData.warOpen.sta == TravelStatus.NONE || contestData.warOpen.sta == TravelStatus.END)
            {
                return;
            }
            
            if(contestData.warOpen.sta == TravelStatus.PRE_GO && time >= contestData.warOpen.goTime)
            {
                UpdateWarSta(TravelStatus.GOING);
                return;
            }
            
            if(contestData.warOpen.sta == TravelStatus.GOING && time >= contestData.warOpen.doTime)
            {
                UpdateWarSta(TravelStatus.RETURN);
                UIMgr.PopupUI("UIWarTip", null);
                return;
            }
            
            // END is set before the clerks are freed and the reward popup opens, so later calls do
            // nothing.
            if(contestData.warOpen.sta == TravelStatus.RETURN && time >= contestData.warOpen.backTime)
            {
                UpdateWarSta(TravelStatus.END);
                WarEnd(time);
                WarEndReward();
                return;
            }
        }
        

        /// <summary>
        /// Every expedition status change in this class goes through here, so WAR_UPDATE listeners
        /// see each one.
        /// </summary>
        public void UpdateWarSta(TravelStatus sta)
        {
            contestData.warOpen.sta = sta;
            EventCenter.Send(EventType.WAR_UPDATE);
        }

        /// <summary>
        /// Builds the result popup, and a tie counts as a win. Nothing is granted here: the items
        /// reach the player only when the popup runs forwardObj, which calls warReward.
        /// </summary>
        private void WarEndReward()
        {
            int isWar = 0;

            List<TravelBagData> bagList = new List<TravelBagData>();
            RewardData rewardData = new RewardData();

            // stateCount selects both the reward row and the war row, and both are read before
            // SetWarOpenCount(2, 0) raises stateCount for the next expedition.
            int id = contestData.warOpen.stateCount;
            Dictionary<string,JsonData> WarRewardCfg = GameDataConfig.getConfigData("data_war_reward",id);
            if(contestData.warOpen.totalWar >= contestData.warOpen.foeTotalWar)
            {
                Dictionary<string,JsonData> WarCfg = GameDataConfig.getConfigData("data_war",contestData.warOpen.stateCount);
                rewardData.center = "攻占成功了！并获得了以下战利品！！";
                SetWarOpenCount(2 , 0);
                JsonData jsonReward = WarRewardCfg["reward"];
                for(int i = 0 ;i < jsonReward.Count ; i++)
                {
                    Dictionary<string,JsonData> rewardCfg = GameDataConfig.getConfigData("data_reward",(int)jsonReward[i][0]);
                    
                    TravelBagData data = new TravelBagData();
                    JsonData reward = rewardCfg["reward_list"];
                    int type = (int)rewardCfg["type"];
                    // An empty reward_list still adds an entry with default fields.
                    if(reward.Count > 0)
                    {
                        data.id = (int)reward[0];
                        data.count = (int)jsonReward[i][1];
                        data.type = type;
                    }
                    bagList.Add(data);
                    isWar = 1;
                }
                
                TravelBagData tsdata = new TravelBagData();
                Dictionary<string,JsonData> sucessCfg = GameDataConfig.getConfigData("data_reward",(int)WarRewardCfg["sucess"][0]);
                tsdata.id = (int)sucessCfg["reward_list"][0];
                // Win payout is the war cost plus the strength margin times sucess[1] percent.
                // Example: cost 1000, totalWar 500, foeTotalWar 300 and sucess[1] 50 give 1000 +
                // 200 * 50 / 100 = 1100. With result 20 (set by a type 5 scheme), the count is
                // 1100 * 1.2 = 1320.
                float TS = (((int)WarCfg["cost"]) + ((contestData.warOpen.totalWar - contestData.warOpen.foeTotalWar) * ((int)WarRewardCfg["sucess"][1])/100f) );
                if(contestData.warOpen.result > 0)
                {
                    // Convert.ToInt32 rounds to the nearest integer, with halves going to the even
                    // one.
                    tsdata.count = Convert.ToInt32(TS * (1 + contestData.warOpen.result/100f));
                }else
                {
                    tsdata.count = Convert.ToInt32(TS);
                }
                tsdata.type = (int)GameBase.Type.RewardType.ITEM;
                bagList.Add(tsdata);
                isWar = 1;
            }else
            {
                rewardData.center = "很遗憾，攻占失败了，员工为了挽回损失，还带回了一些剩余资金！！";

                TravelBagData fsdata = new TravelBagData();
                Dictionary<string,JsonData> failCfg = GameDataConfig.getConfigData("data_reward",(int)WarRewardCfg["fail"][0]);
                fsdata.id = (int)failCfg["reward_list"][0];
                // Loss payout is fail[1] percent of totalCost, plus |result| percent more when a
                // scheme set a negative result. Example: totalCost 800 and fail[1] 25 give 200;
                // with result -10 the count is 200 + 80 = 280.
                float FS = contestData.warOpen.totalCost * (int)WarRewardCfg["fail"][1] / 100f;
                if(contestData.warOpen.result < 0)
                {
                    fsdata.count = Convert.ToInt32(FS + contestData.warOpen.totalCost * Mathf.Abs(contestData.warOpen.result) / 100f);
                }else
                {
                    fsdata.count = Convert.ToInt32(FS);
                }
                fsdata.type = (int)GameBase.Type.RewardType.ITEM;
                bagList.Add(fsdata);
            }
            
            
            rewardData.type = GameUI.RewardType.WAR;
            // other: 0 shows the win (reward), 1 the loss (penalty).
            rewardData.other = 1 - isWar;
            rewardData.bagList = bagList;
            // The lambda captures bagList, so the items granted are the ones shown.
            rewardData.forwardObj = () =>{ warReward(bagList);};
            UIMgr.PopupUI("UITipReward", rewardData);
        }

        /// <summary>
        /// Frees every assigned clerk (clerkId above 0) at the given time.
        /// </summary>
        private void WarEnd(double time)
        {
            foreach(TravelTeamData data in contestData.warOpen.clerkList)
            {
                if(data.clerkId > 0)
                {
                    ClerkCtrl.GetIntance().UpdateClerkWorkStatus(data.clerkId, GameBase.Type.ClerkWorkStatus.FREE, time, false);
                }
            }
        }

        /// <summary>
        /// Resets the expedition for a new run but keeps stateCount and warCount, so progress
        /// through the war rows carries over. The timestamps are left as they were, and exactly six
        /// clerk slots are assumed.
        /// </summary>
        private void newInit()
        {
            contestData.warOpen.sta = TravelStatus.NONE;
            contestData.warOpen.memberCount = 0;
            contestData.warOpen.schemeId = 0;
            contestData.warOpen.totalWar = 0;
            contestData.warOpen.foeTotalWar = 0;
            contestData.warOpen.totalCost = 0;
            contestData.warOpen.result = 0;
            contestData.warOpen.isExist = 0;
            contestData.warOpen.rate = 1;
            for(int i = 0;i < 6;i++)
            {
                contestData.warOpen.clerkList[i].clerkId = 0;
            }

            if(contestData.warOpen.effectList == null)
            {
                contestData.warOpen.effectList = new List<int>();
            }else
            {
                contestData.warOpen.effectList.Clear();
            }
        }

        /// <summary>
        /// Hands each item to the controller for its reward type; types not listed here are
        /// skipped.
        /// </summary>
        private void warReward(List<TravelBagData> bagList)
        {
            GameBase.Type.RewardType rewardType = GameBase.Type.RewardType.NONE;
            foreach(TravelBagData data in bagList)
            {
                rewardType = (GameBase.Type.RewardType)data.type;
                if(rewardType == GameBase.Type.RewardType.CUSTOMER)
                {
                    CustomerCtrl.GetIntance().AddCustomer(data.id);
                }else if(rewardType == GameBase.Type.RewardType.MENU)
                {
                    MenuCtrl.GetIntance().AddMenuItem(data.id);
                }else if(rewardType == GameBase.Type.RewardType.CLERK)
                {
                    ClerkCtrl.GetIntance().AddNewClerk(data.id);
                }else if(rewardType == GameBase.Type.RewardType.ITEM)
                {
                    BagCtrl.GetIntance().AddBagItem(data.id, data.count, true);
                }else if(rewardType == GameBase.Type.RewardType.TABLE)
                {
                    TableCtrl.GetIntance().AddTableBagItem(data.id, data.count);
                }else if(rewardType == GameBase.Type.RewardType.TASK)
                {
                    TaskCtrl.GetIntance().AddTask(data.id);
                }
            }
        }

        /// <summary>
        /// Decides whether a new expedition may start. With no record or status NONE it may. After
        /// END it may only once the game month or year differs from backTime's, and newInit then
        /// resets the record first. Otherwise a tip explains why not and false is returned.
        /// </summary>
        public bool CheckWar()
        {
            GameTimeData gameTimeData = TimeMgr.GetIntance().GetGameTime();
            if(contestData.warOpen == null || contestData.warOpen.sta == TravelStatus.NONE)
            {
                return true;
            }
            if(contestData.warOpen.sta == TravelStatus.END)
            {
                // Index 0 is compared with the game year and index 1 with the month.
                int[] time = Common.FormatTime3(contestData.warOpen.backTime);
                if(time[1] != gameTimeData.mon || time[0] != gameTimeData.year)
                {
                    newInit();
                    return true;
                }else
                {
                    EventCenter.Send<string>(EventType.UI_TIP, "需要休整一下才能再次出发");
                }
            }else
            {
                
                EventCenter.Send<string>(EventType.UI_TIP, "已经有队伍出去攻占了");
            }
            return false;
        }

        /// <summary>
        /// Counter updates by type: 0 raises stateCount, 1 adds a member and its cost, and any
        /// other value raises both stateCount and warCount (WarEndReward passes 2 on a win).
        /// </summary>
        public void SetWarOpenCount(int type, int cost = 0)
        {
            if(type == 0)
            {
                contestData.warOpen.stateCount ++;
            }else if(type == 1)
            {
                contestData.warOpen.memberCount ++;
                contestData.warOpen.totalCost += cost;
            }else
            {
                contestData.warOpen.stateCount ++;
                contestData.warOpen.warCount ++;
            }
        }

        /// <summary>
        /// Reads the counter matching SetWarOpenCount's types; unknown types give 0.
        /// </summary>
        public int GetWarOpenCount(int type)
        {
            if(type == 0)
            {
                return contestData.warOpen.stateCount;
            }else if(type == 1)
            {
                return contestData.warOpen.memberCount;
            }else if(type == 2)
            {
                return contestData.warOpen.warCount;
            }else
            {
                return 0;
            }
        }

        public WarOpen warOpenData()
        {
            return contestData.warOpen;
        }

        /// <summary>
        /// Marks an expedition as present and adds to its cost without changing the status.
        /// </summary>
        public void SetWarIsExist(int cost)
        {
            contestData.warOpen.isExist = 1;
            contestData.warOpen.totalCost += cost;
        }

        /// <summary>
        /// The head takes the last slot, which is index 5 with the six default slots.
        /// </summary>
        public void SetWarHead(int clerkId)
        {
            int count = contestData.warOpen.clerkList.Count;
            contestData.warOpen.clerkList[count - 1].clerkId = clerkId;
        }

        /// <summary>
        /// index is 1-based: index 1 writes slot 0.
        /// </summary>
        public void SetWarClerkId(int clerkId, int index)
        {
            contestData.warOpen.clerkList[index - 1].clerkId = clerkId;
        }

        /// <summary>
        /// Each call doubles rate (1, 2, 4, ...) and adds the cost; newInit returns rate to 1.
        /// effectList is replaced by a copy of the given ids, which schemeWarAdd's type 3 buff
        /// reads.
        /// </summary>
        public void SetWarScheme(int schemeId, int cost, List<int> list)
        {
            contestData.warOpen.schemeId = schemeId;
            contestData.warOpen.rate = contestData.warOpen.rate * 2;
            contestData.warOpen.totalCost += cost;
            if(contestData.warOpen.effectList == null)
            {
                contestData.warOpen.effectList = new List<int>();
            }
            if(contestData.warOpen.effectList.Count > 0)
            {
                contestData.warOpen.effectList.Clear();
            }
            if(list.Count > 0)
            {
                contestData.warOpen.effectList.AddRange(list);
            }
        }

        /// <summary>
        /// Computes a scheme's bonus as {own strength bonus, enemy strength bonus, isCall}; all
        /// three start at 0, and a schemeId of 0 or below gives null. Team members are the non-zero
        /// ids in idList, and buff_type picks how the buff array is read. A type 5 scheme only
        /// stores its value in warOpen.result for WarEndReward and returns zeros.
        /// </summary>
        public int[] schemeWarAdd(int schemeId, List<int> idList , int totalWar, int foeTotalWar)
        {
            if(schemeId <= 0)
            {
                return null;
            }
            int eTotalWar = 0 , fTotalWar = 0,isCall = 0;
            List<int> clerkIdList = new List<int>();
            foreach(int id in idList)
            {
                if(id > 0)
                {
                    clerkIdList.Add(id);
                }
            }
            Dictionary<string, JsonData>config = GameDataConfig.getConfigData("data_war_scheme",schemeId);
            int type = (int)config["buff_type"];
            JsonData buff = config["buff"];
            if(type == 1)
            {
                // Percent bonuses use integer math and truncate: foeTotalWar 250 with buff[0] 30
                // gives 7500 / 100 = 75.
                fTotalWar += foeTotalWar * ((int)buff[0])/100;
                eTotalWar += totalWar * ((int)buff[1])/100;
            }else if(type == 2)
            {
                // Random.Range with ints returns 0 to 99, so buff[0] is the chance in percent, and
                // 100 or more always applies.
                if(UnityEngine.Random.Range(0, 100) < (int)buff[0])
                {
                    fTotalWar += foeTotalWar * ((int)buff[1])/100;
                    eTotalWar += totalWar * ((int)buff[2])/100;
                }
            }else if(type == 3)
            {
                // Type 3 compares team members with the scheme's effectList and does nothing when
                // the team has one clerk or none.
                int length = clerkIdList.Count;
                if((int)buff[0] > 0)
                {
                    for(int i = 0; i < contestData.warOpen.effectList.Count ; i ++)
                    {
                        if(length <= 1)
                        {
                            break;
                        }
                        for(int j = 0;j < length;j++)
                        {
                            if(contestData.warOpen.effectList[i] == clerkIdList[j])
                            {
                                int id = contestData.warOpen.effectList[i];
                                Dictionary<string, JsonData>clerkCfg = GameDataConfig.getConfigData("data_clerk",id);
                                int power = (int)clerkCfg["base_power"];
                                // Each listed clerk on the team adds power * buff[2] + buff[1] -
                                // power * 100. Example: power 10, buff[1] 20 and buff[2] 150 give
                                // 1500 + 20 - 1000 = 520; other clerks add nothing.
                                eTotalWar += power * ((int)buff[2]) + ((int)buff[1]) - power * 100;
                            }
                        }
                    }
                }else
                {
                    // With buff[0] of 0 or below the roles swap: listed clerks lose power * 100
                    // and are moved past length, and every other clerk gets power * buff[2] +
                    // buff[1].
                    for(int i = 0; i < contestData.warOpen.effectList.Count ; i ++)
                    {
                        if(length <= 1)
                        {
                            break;
                        }
                        for(int j = 0;j < length;j++)
                        {
                            if(contestData.warOpen.effectList[i] == clerkIdList[j])
                            {
                                int id = contestData.warOpen.effectList[i];
                                Dictionary<string, JsonData>clerkCfg = GameDataConfig.getConfigData("data_clerk",id);
                                int power = (int)clerkCfg["base_power"];
                                eTotalWar -= power * 100;
                                // Swapping the match to the end and shrinking length keeps the
                                // final loop to unlisted clerks. Example: team [A, B, C] with B
                                // listed becomes [A, C, B] with length 2, so only A and C get the
                                // bonus.
                                clerkIdList[j] = clerkIdList[length - 1];
                                clerkIdList[length - 1] = id;
                                length--;
                            }
                        }
                    }
                    for(int j = 0;j < length;j++)
                    {
                        int id = clerkIdList[j];
                        Dictionary<string, JsonData>clerkCfg = GameDataConfig.getConfigData("data_clerk",id );
                        int power = (int)clerkCfg["base_power"];
                        eTotalWar += power * ((int)buff[2]) + ((int)buff[1]);
                    } 
                }
            }else if(type == 4)
            {
                // isCall is passed back unchanged as the third value.
                isCall = (int)buff[0];
                fTotalWar += foeTotalWar * ((int)buff[1])/100;
            }else if(type == 5)
            {
                contestData.warOpen.result = (int)buff[0];
            }else if(type == 6)
            {
                // Here buff is a list of [clerkId, percent]. A matching member adds power *
                // (percent - 100), so power 50 at 120 adds 1000, and a percent below 100
                // subtracts.
                for(int i = 0;i < buff.Count ; i ++)
                {
                    for(int j = 0;j < clerkIdList.Count ; j++)
                    {
                        if(clerkIdList[j] == (int)buff[i][0])
                        {
                            int id = clerkIdList[j];
                            Dictionary<string, JsonData>clerkCfg = GameDataConfig.getConfigData("data_clerk",id);
                            int power = (int)clerkCfg["base_power"];
                            eTotalWar += power * ((int)buff[i][1] - 100);
                        }
                    }
                    
                }
            }else if(type == 7)
            {
                for(int i = 0 ;i <clerkIdList.Count;i++)
                {
                    int id = clerkIdList[i];
                    if(id > 0)
                    {
                        Dictionary<string, JsonData>clerkCfg = GameDataConfig.getConfigData("data_clerk",id);
                        int power = (int)clerkCfg["base_power"];
                        // Each member whose sex matches buff[0] adds power * 100.
                        if((int)clerkCfg["sex"] == (int)buff[0])
                        {
                            eTotalWar += power * 100;
                        }
                    }
                }
            }else if(type == 8)
            {
                bool isFit = false;
                // Type 8 applies only with fewer members than buff[0][0]. If clerk buff[1][0] is
                // on the team, the own bonus is totalWar * (buff[1][1] - 100) / 100; otherwise
                // buff[0][1] is used the same way. Example: totalWar 400 at percent 125 adds 100.
                if(clerkIdList.Count < (int)buff[0][0])
                {
                    for(int i = 0 ;i < clerkIdList.Count;i++)
                    {
                        if(clerkIdList[i] == (int)buff[1][0])
                        {
                            eTotalWar += totalWar * ((int)buff[1][1] - 100) / 100;
                            isFit = true;
                            break;
                        }
                    }
                    if(!isFit)
                    {
                        eTotalWar += totalWar * ((int)buff[0][1] - 100) / 100;
                    }
                }
            }
            
            return new int[]{eTotalWar , fTotalWar , isCall};
        }

        /// <summary>
        /// index is 1-based. The cell needs imgIcon, txtCount, txtName and txtMoney children, and
        /// txtMoney is fetched but not passed to RefreshRewardList.
        /// </summary>
        public void RefreshBag(GameObject cell, int index , List<TravelBagData> bagList)
        {
            UnityEngine.UI.Image itemImg = cell.transform.Find("imgIcon").gameObject.GetComponent<UnityEngine.UI.Image>();
            UnityEngine.UI.Text itemNumber = cell.transform.Find("txtCount").gameObject.GetComponent<UnityEngine.UI.Text>();
            UnityEngine.UI.Text itemName = cell.transform.Find("txtName").gameObject.GetComponent<UnityEngine.UI.Text>();
            UnityEngine.UI.Text itemMoney = cell.transform.Find("txtMoney").gameObject.GetComponent<UnityEngine.UI.Text>();
            int id = bagList[index - 1].id;
            int type = bagList[index - 1].type;
            int count = bagList[index - 1].count;
            BagCtrl.GetIntance().RefreshRewardList(itemName, itemNumber, itemImg, id, type, count, 0);
            
        }
        
        /// <summary>
        /// Uses the same 1-based index as RefreshBag.
        /// </summary>
        public void OnClickBag(GameObject cell, int index, List<TravelBagData> bagList)
        {
            int id = bagList[index - 1].id;
            int type = bagList[index - 1].type;
            int count = bagList[index - 1].count;
            BagCtrl.GetIntance().OnClickReward(id, type, count,0);
        }
    }
}
