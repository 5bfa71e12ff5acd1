using UnityEngine;
using UnityEngine.UI;
using Control;
using GameMap;
using GameNetCenter.LocalDataType;

namespace GameUI
{
    /// <summary>
    /// MainLayer's daily-task button (nodeRandomTask). Hidden until FuncType.RANDOM_TASK opens; it
    /// shows the running task's progress, or the flowers towards the chest when none runs, marks
    /// what can be collected, and opens UIRandomTask. The offers are drawn when the function
    /// opens and drawn again each new day.
    /// </summary>
    public class MainLayerRandomTask : MonoBehaviour
    {
        public Button btnTask;
        public Text txtPro;
        /// <summary>
        /// Shown when a finished task or a full chest waits to be collected.
        /// </summary>
        public GameObject imgTip;

        void Awake()
        {
            btnTask.onClick.AddListener(OnBtnTask);
            EventCenter.On(EventType.RANDOM_TASK_UPDATE, Refresh);
            EventCenter.On(EventType.RANDOM_TASK_FLOWER_UPDATE, Refresh);
            EventCenter.On(EventType.DAY_UPDATE, OnDayUpdate);
        }

        void OnDestroy()
        {
            EventCenter.Off(EventType.RANDOM_TASK_UPDATE, Refresh);
            EventCenter.Off(EventType.RANDOM_TASK_FLOWER_UPDATE, Refresh);
            EventCenter.Off(EventType.DAY_UPDATE, OnDayUpdate);
        }

        public void openCheck()
        {
            bool open = FuncCtrl.GetIntance().IsFuncOpen(FuncType.RANDOM_TASK);
            gameObject.SetActive(open);
            if (!open)
            {
                return;
            }
            // Unforced: only the first call of a record draws the offers.
            TaskCtrl.GetIntance().RefreshRandomTaskList(TimeMgr.GetIntance().NowMilliseconds(), false);
            Refresh();
        }

        void OnDayUpdate()
        {
            if (!FuncCtrl.GetIntance().IsFuncOpen(FuncType.RANDOM_TASK))
            {
                return;
            }
            // A running task is kept; only the offers are drawn again.
            TaskCtrl.GetIntance().RefreshRandomTaskList(TimeMgr.GetIntance().NowMilliseconds(), true);
            EventCenter.Send(EventType.RANDOM_TASK_UPDATE);
        }

        void Refresh()
        {
            RandomTaskInfo cur = TaskCtrl.GetIntance().GetCurRandomTask();
            int flower = TaskCtrl.GetIntance().GetRandomTaskFlower();
            int target = (int)GameMgr.GameDataConfig.getConfigData("data_random_task_reward", 1)["target"];
            txtPro.text = cur != null ? cur.pro + "/" + cur.target : flower + "/" + target;
            imgTip.SetActive((cur != null && cur.sta == GameTaskStatus.COMPLETE) || flower >= target);
        }

        void OnBtnTask()
        {
            UIMgr.PopupUI("UIRandomTask");
        }
    }
}
