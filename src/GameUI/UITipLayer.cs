/*
 * Collects game events into queues and turns them into on-screen tips in two slots. tipNode1 holds
 * at most one large card at a time, taken in the order clerk, customer, menu, and only while no
 * talk dialog is open. tipNode2 holds pooled floating text tips and item notices. Handlers mostly
 * just enqueue, while Update polls every half second to start one text tip, retry tipNode1 and
 * start one item notice. The layer also registers itself as a static instance and forwards
 * level-up and research events to their effects.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using GameMgr;
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using GameBase;
using GameNetCenter.LocalDataType;
using GameUI.Comp;
using Control;

namespace GameUI
{
/// <summary>
/// 提示
/// </summary>
public class UITipLayer:UIBase
{

    /// <summary>
    /// Set in Awake; GetIntance returns null until a layer has awoken and afterwards returns the
    /// last layer that did.
    /// </summary>
    private static UITipLayer _intance;
    public GameObject tipNode1;
    public GameObject tipNode2;
    private Queue<string> tipQue;
    private Queue<int> menuQue;
    private Queue<int> customerQue;
    private Queue<TipClerkData> clerkQue;
    private Queue<NewTipItemData> itemQue;

    private DateTime tipTime;
   
    public static UITipLayer GetIntance()
    {
        return _intance;
    }
    

    protected override void Awake()
    {
        _intance = this;
        EventCenter.On<string>(EventType.UI_TIP, AddTip);
        EventCenter.On<int>(EventType.MENU_RECIPE_ADD, OnNewMenu);
        EventCenter.On<int>(EventType.CLERK_ADD,OnNewClerk);
        EventCenter.On<int>(EventType.CUSTOMER_ADD, OnNewCustomer);
        EventCenter.On(EventType.GAME_LVUP_END,ShowBuildEffect);
        EventCenter.On<int,int>(EventType.NEW_TABLE_ITEM, OnNewTableItem);
        EventCenter.On<int,int>(EventType.NEW_ITEM, OnBagItem);
        EventCenter.On<int,int>(EventType.NEW_COLLECT_ITEM, OnCollectItem);
        EventCenter.On(EventType.MENU_RESEARCH,ShowCookAni);
        EventCenter.On(EventType.SEASON_UPDATE_TIP,ShowSeasonSwitchAni);
        tipQue = new Queue<string>();
        clerkQue = new Queue<TipClerkData>();
        itemQue = new Queue<NewTipItemData>();
        menuQue = new Queue<int>();
        customerQue = new Queue<int>();
        tipTime = DateTime.Now;
    }

    /// <summary>
    /// Removes each handler Awake registered, so events fired after this layer is destroyed no
    /// longer reach it.
    /// </summary>
    protected override void OnDestroy()
    {
        EventCenter.Off<string>(EventType.UI_TIP, AddTip);
        EventCenter.Off(EventType.GAME_LVUP_END,ShowBuildEffect);
        EventCenter.Off<int>(EventType.CLERK_ADD, OnNewClerk);
        EventCenter.Off<int>(EventType.MENU_RECIPE_ADD, OnNewMenu);
        EventCenter.Off<int>(EventType.CUSTOMER_ADD, OnNewCustomer);
        EventCenter.Off<int,int>(EventType.NEW_TABLE_ITEM, OnNewTableItem);
        EventCenter.Off<int,int>(EventType.NEW_ITEM, OnBagItem);
        EventCenter.Off<int,int>(EventType.NEW_COLLECT_ITEM, OnCollectItem);
        EventCenter.Off(EventType.MENU_RESEARCH,ShowCookAni);
         EventCenter.Off(EventType.SEASON_UPDATE_TIP,ShowSeasonSwitchAni);
    }

    protected override void Update()
    {
        // Limits draining to one pass per 500 ms, each starting at most one text tip and one item
        // notice; ten queued items therefore take about five seconds.
        if ((System.DateTime.Now - tipTime).TotalMilliseconds > 500.0)
        {
            tipTime = System.DateTime.Now;
            if (tipQue.Count > 0)
            {
                StartCoroutine(AddTipNode(tipQue.Dequeue()));
            }
            node1TipUpdate();
            if (itemQue.Count > 0)
            {
                NewItemTip(itemQue.Dequeue());
            }
        }
    }
    

    void node1TipUpdate()
    {
        bool dlgTalkOpen = UIMgr.GetIntance().IsTalkOpen();
        // A card still parented under tipNode1 blocks the next one; cards destroy themselves after
        // their hide tween, which frees the slot.
        if (tipNode1.transform.childCount > 0 || dlgTalkOpen)
        {
            return;
        }
        // The else-if chain gives clerk cards priority, so queued customers and menus wait until
        // the clerk queue is empty.
        if (clerkQue.Count > 0)
        {
            NewClerkTip(clerkQue.Dequeue());
        }
        else if (customerQue.Count > 0)
        {
            NewCustomerTip(customerQue.Dequeue());
        }
        else if (menuQue.Count > 0)
        {
            NewMenuTip(menuQue.Dequeue());
        }
    }

    public int tipCount
    {
        get { return 0; }
    }
    
    void AddTip(string s)
    {
        // Shows the text at once only when tipNode2 is empty; item notices also sit under
        // tipNode2, so a visible notice makes the text wait for Update.
        if (tipNode2.transform.childCount == 0)
        {
            StartCoroutine(AddTipNode(s));
        }
        else
        {
            tipQue.Enqueue(s);
        }
    }

    IEnumerator AddTipNode(string s)
    {
        yield return null;
        GameObject tipNode = Resources.Load<GameObject>("UI/NodeTip");
        GameObject gb = GamePoolManger.GetIntance().getObject("nodeTip",tipNode);
        gb.transform.SetParent(tipNode2.transform);//挂成子物体
        gb.transform.localEulerAngles = Vector3.zero;//初始角度设置为0
        gb.transform.localScale = new Vector3(1, 1, 1);
        gb.transform.localPosition = new Vector3(0, -250, 0);
        // Rises from y -250 to -100 over 1.5 s while fading to 0.3 alpha; the return to the pool
        // is tied to the move's completion.
        gb.transform.DOLocalMoveY(-100, 1.5f).OnComplete(() =>
        {
            GamePoolManger.GetIntance().RecoverObject("nodeTip", gb);
        }).SetEase(Ease.OutExpo);
        CanvasGroup canvasGroup = gb.GetComponent<CanvasGroup>();
        canvasGroup.alpha = 1;
        canvasGroup.DOFade(0.3f, 1.5f).SetEase(Ease.InExpo);
        Text txt = gb.transform.Find("txtTip").GetComponent<Text>();
        txt.text = s;
        RectTransform rt = txt.GetComponent<RectTransform>();
        RectTransform rtBg = gb.GetComponent<Image>().GetComponent<RectTransform>();
        // The background keeps a fixed width of 500 and copies only the text's height.
        rtBg.sizeDelta= new Vector2(500, rt.sizeDelta.y);
    }
    
    void OnApplyLeav(int clerkId)
    {
    }

    void OnLeav(int clerkId)
    {
    }

    void NewClerkTip(TipClerkData data)
    {
        ClerkData clerk = ControlBase<ClerkCtrl>.GetIntance().GetClerkInfo(data.id);
        // Skips the card and the sound when ClerkCtrl has no data for the id; the entry is still
        // consumed from the queue.
        if (clerk == null)
        {
            return;
        }
       
        AudioMgr.GetIntance().playSound(AudioSoundType.HUODE);
        GameObject go = GameObject.Instantiate(Resources.Load<GameObject>("UI/NewClerk")) as GameObject;
        go.transform.SetParent(tipNode1.transform);//挂成子物体
        go.transform.localEulerAngles = Vector3.zero;//初始角度设置为0
        // Created at scale zero, and the card's own Start tween scales it up. The setter below
        // runs right after AddComponent and before that Start, so the ids are in place when Start
        // reads them.
        go.transform.localScale = Vector3.zero;
        go.transform.localPosition = new Vector3(0, -50, 0);
        go.name = "NewClerkNode";
        NewClerkTip ncScript = go.AddComponent<NewClerkTip>();
        if (data.type == EventType.CLERK_ADD)
        {
            ncScript.NewClerk(data.id);
        }else if (data.type == EventType.CLERK_TIP)
        {
            ncScript.ClerkTip(data.id,data.tip);
        }else if (data.type == EventType.CLERK_LV_UP)
        {
            ncScript.ClerkLvUp(data.id);
        }else if (data.type == EventType.CLERK_NEW_SKILL)
        {
            ncScript.ClerkNewSkill(data.id,data.skillId);
        }
        
    }
    
    void NewCustomerTip(int id)
    {
        AudioMgr.GetIntance().playSound(AudioSoundType.HUODE);
        // Customer cards reuse the UI/NewClerk prefab and differ only by the component added.
        GameObject go = GameObject.Instantiate(Resources.Load<GameObject>("UI/NewClerk")) as GameObject;
        go.transform.SetParent(tipNode1.transform);//挂成子物体
        go.transform.localEulerAngles = Vector3.zero;//初始角度设置为0
        go.transform.localScale =Vector3.zero;
        go.transform.localPosition = new Vector3(0, -50, 0);
        go.name = "NewCustomerNode";
        NewCustomerTip ncScript = go.AddComponent<NewCustomerTip>();
        ncScript.NewCustomer(id);
    }
    
    void NewMenuTip(int id)
    {
        AudioMgr.GetIntance().playSound(AudioSoundType.HUODE);
        GameObject go = GameObject.Instantiate(Resources.Load<GameObject>("UI/NewMenu")) as GameObject;
        go.transform.SetParent(tipNode1.transform);//挂成子物体
        go.transform.localEulerAngles = Vector3.zero;//初始角度设置为0
        go.transform.localScale = Vector3.zero;
        go.transform.localPosition = new Vector3(0, -50, 0);
        go.name = "NewMenuNode";
        NewMenuTip ncScript = go.AddComponent<NewMenuTip>();
        ncScript.NewMenu(id);
    }

    
    void NewItemTip(NewTipItemData tipData)
    {
        AudioMgr.GetIntance().playSound(AudioSoundType.HUODE);
        GameObject newObj = Resources.Load<GameObject>("UI/NewItem");
        // Pooled under the same key that NewItemTip uses to recover the node after its animation.
        GameObject go = GamePoolManger.GetIntance().getObject("NewItemNode",newObj);
        go.transform.SetParent(tipNode2.transform);//挂成子物体
        go.transform.localEulerAngles = Vector3.zero;//初始角度设置为0
        go.transform.localScale = Vector3.zero;
        go.transform.localPosition = new Vector3(-300, -400, 0);
        go.name = "NewItemNode";
        NewItemTip script = go.GetComponent<NewItemTip>();
        // A node fresh from the prefab may lack the component, while a recycled one keeps its
        // earlier NewItemTip, which is reused instead of duplicated.
        if (script==null)
        {
            script = go.AddComponent<NewItemTip>();
        }
        script.NewItem(tipData);
    }


    void OnNewClerk(int id)
    {
        TipClerkData tipData = new TipClerkData();
        tipData.type = EventType.CLERK_ADD;
        tipData.id = id;
        tipData.skillId = 0;
        tipData.tip = "";
        clerkQue.Enqueue(tipData);
        // Tries the slot at once instead of waiting for the next Update pass; the level-up, skill
        // and tip variants below only enqueue.
        node1TipUpdate();
    }
    void OnClerkLvUp(int id)
    {
        TipClerkData tipData = new TipClerkData();
        tipData.type = EventType.CLERK_LV_UP;
        tipData.id = id;
        tipData.skillId = 0;
        tipData.tip = "";
        clerkQue.Enqueue(tipData);
    }
    void OnClerkNewSkill(int id,int skillId)
    {
        TipClerkData tipData = new TipClerkData();
        tipData.type = EventType.CLERK_NEW_SKILL;
        tipData.id = id;
        tipData.skillId = skillId;
        tipData.tip = "";
        clerkQue.Enqueue(tipData);
    }
    void OnClerkTip(int id,string tip)
    {
        TipClerkData tipData = new TipClerkData();
        tipData.type = EventType.CLERK_TIP;
        tipData.id = id;
        tipData.skillId = 0;
        tipData.tip = tip;
        clerkQue.Enqueue(tipData);
    }

    void OnNewCustomer(int id)
    {
        customerQue.Enqueue(id);
        node1TipUpdate();
    }
    

    void OnNewMenu(int id)
    {
        menuQue.Enqueue(id);
        node1TipUpdate();
    }

    /// <summary>
    /// Item handlers only enqueue, and Update shows them at its half-second pace.
    /// </summary>
    void OnNewTableItem(int id, int count)
    {
        NewTipItemData tipData = new NewTipItemData();
        tipData.id = id;
        tipData.count = count;
        tipData.type = NewTipItemType.TABLE;
        itemQue.Enqueue(tipData);
    }

    void OnBagItem(int id, int count)
    {
        NewTipItemData tipData = new NewTipItemData();
        tipData.id = id;
        tipData.count = count;
        tipData.type = NewTipItemType.ITEM;
        itemQue.Enqueue(tipData);
    }

    void OnCollectItem(int id, int count)
    {
        NewTipItemData tipData = new NewTipItemData();
        tipData.id = id;
        tipData.count = count;
        tipData.type = NewTipItemType.COLLECT;
        itemQue.Enqueue(tipData);
    }

    void ShowBuildEffect()
    {
        // Pops the UITipEffect dialog with argument 1 when a level-up ends.
        UIMgr.PopupUI("UITipEffect",1);
    }

    void ShowSeasonSwitchAni()
    {
    }
    void ShowCookAni()
    {
        // Each research event adds a new CookAni object centred on this layer; it is not pooled
        // here.
        GameObject obj = Instantiate(TextrueManager.GetUIObj("CookAni")) as GameObject;
        obj.transform.SetParent(transform);
        obj.transform.localEulerAngles = Vector3.zero;
        obj.transform.localScale = Vector3.one;
        obj.transform.localPosition = Vector3.zero;
        obj.name = "CookAni";
    }
    
    /// <summary>
    /// Queued description of one clerk card: type picks the NewClerkTip setter, skillId is read
    /// only for new skills and tip only for CLERK_TIP.
    /// </summary>
    public class TipClerkData
    {
        public EventType type;
        public int id;
        public int lv = 0;
        public int skillId = 0;
        public string tip;
    }
}
}
