/*
 * Serializable base for a role on the tile map, shared by the clerk, customer and travel
 * subclasses through protobuf-net inheritance. It keeps the role's grid cell, world position,
 * waypoint queue, sprite-animation counters, summed attributes and a behavior tree built from the
 * "data_behavior" config. Per frame, Tick runs FrameAni and FrameMove, and runs BuffTick only when
 * the second tick changes; BehaviorTick is a separate call. Movement is InitMovePath (path from
 * the tile map), then StartMove, then FrameMove stepping toward each waypoint popped by _move.
 * Unity Vector3 fields are not serialized, so SaveObj copies them into SVector3 mirrors and saves
 * the tree, and ReloadObj rebuilds both.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ProtoBuf;

using GameUI;
using GameNetCenter;
using GameNetCenter.LocalDataType;
using GameMgr;

using GameMap.CBehavior;
using GameBase;
using GameBase.Type;

namespace GameMap
{
/// <summary>
/// Each ProtoInclude tag marks which subclass a stored role deserializes as; protobuf-net needs
/// these tags to differ from the ProtoMember numbers 1 to 35 below.
/// </summary>
[ProtoContract,System.Serializable]
[ProtoInclude(90, typeof(RoleClerk))]
[ProtoInclude(91, typeof(RoleCustomer))]
[ProtoInclude(92, typeof(RoleTravel))]
public class RoleBase
{
    /// <summary>
    /// Extra multiplier applied in GetMvDistance on top of moveSpeed.
    /// </summary>
    [ProtoMember(1)]
    public float gloabalSpeed = 1f;

    [ProtoMember(2)]
    public int baseId;

    [ProtoMember(3)]
    public bool bClerk;

    /// <summary>
    /// Snapshot of behavior tree node state, filled by SaveBtree and pushed back into a rebuilt
    /// tree by ResetBtree.
    /// </summary>
    [ProtoMember(4)]
    private TreeData btreeData;

    /// <summary>
    /// Key into the "data_behavior" config used by InitBehavior; SetBehaviorId discards the current
    /// tree when this changes.
    /// </summary>
    [ProtoMember(5)]
    protected string behaviorId="";

    /// <summary>
    /// Not persisted; ReloadObj and StartPlay recreate it through InitBehavior.
    /// </summary>
    [NonSerialized]
    protected CBehavior.BehivorTreeBuilder treeBuilder;

    /// <summary>
    /// Attribute totals keyed by the config "word" of each attribute; AttrValue treats a missing
    /// key as 0.
    /// </summary>
    [ProtoMember(6)]
    protected Dictionary<string,float> roleAttr=new Dictionary<string,float>();

    [ProtoMember(7)]
    protected RoleBuff buffMgr;

    /// <summary>
    /// Current tile cell, kept in step with rolePos by FrameMove and MoveToWorld; it is the path
    /// start for InitMovePath and feeds the sort order.
    /// </summary>
    [ProtoMember(8)]
    protected int cellX;

    [ProtoMember(9)]
    protected int cellY;

    /// <summary>
    /// Passed to FindPath as the walkable layer.
    /// </summary>
    [ProtoMember(10)]
    protected int layer=1;

    [ProtoMember(11)]
    private string res;

    /// <summary>
    /// Name of the icon above the role; empty means hidden. It is persisted so ReloadObj can show
    /// the icon again.
    /// </summary>
    [ProtoMember(12)]
    private string foodName;

    /// <summary>
    /// Serializable mirrors of movePosList, moveEndPos and rolePos; they only hold current values
    /// right after SaveObj.
    /// </summary>
    [ProtoMember(13)]
    private List<SVector3> sMovePosList=new List<SVector3>();

    [ProtoMember(14)]
    private SVector3 sMoveEndPos;

    [ProtoMember(15)]
    private SVector3 sRolePos;

    /// <summary>
    /// Live waypoint queue; _move takes waypoints from the front.
    /// </summary>
    [NonSerialized]
    protected List<Vector3> movePosList=new List<Vector3>();

    [NonSerialized]
    protected Vector3 moveEndPos;

    [NonSerialized]
    protected Vector3 rolePos;

    /// <summary>
    /// Read and written through Sta so that a change reaches the behavior tree blackboard.
    /// </summary>
    [ProtoMember(16)]
    private RoleAniState sta = RoleAniState.IDLE;

    /// <summary>
    /// Number of FrameAni calls per sprite frame at frameScale 1; _playAni reloads it from
    /// Role.frameRate.
    /// </summary>
    [ProtoMember(17)]
    private int framerate=6;

    /// <summary>
    /// Divides framerate. UpdateSpeed sets it to moveSpeed / 100, so faster roles animate faster;
    /// _playAni resets it to 1.
    /// </summary>
    [ProtoMember(18)]
    private float frameScale=1f;

    /// <summary>
    /// Calls counted since the last sprite frame advance.
    /// </summary>
    [ProtoMember(19)]
    private int frame;

    /// <summary>
    /// Index of the next sprite frame to show in the current animation.
    /// </summary>
    [ProtoMember(20)]
    private int frameIndex;

    /// <summary>
    /// Name of the playing animation; _playAni does not restart it when asked for the same name.
    /// </summary>
    [ProtoMember(21)]
    private string aniSta="";

    /// <summary>
    /// Cycles to play before falling back to idle; 0 means repeat forever.
    /// </summary>
    [ProtoMember(22)]
    private int loop;

    [ProtoMember(23)]
    public int frameLoop;

    [ProtoMember(24)]
    protected double nowTime;

    /// <summary>
    /// Last second tick seen by Tick; BuffTick runs only when this changes.
    /// </summary>
    [ProtoMember(25)]
    protected double nowSeconds;

    [ProtoMember(26)]
    protected double sceneTime;

    /// <summary>
    /// Facing; picks the sprite row for frameCount and SpriteUpdate and places icons.
    /// </summary>
    [ProtoMember(27)]
    protected RoleDirect rotation;

    /// <summary>
    /// -1 means no menu entry is assigned.
    /// </summary>
    [ProtoMember(28)]
    public int foodIndex=-1;

    [ProtoMember(29)]
    public bool forceOut=false;

    [ProtoMember(30)]
    public bool canRemove=false;

    /// <summary>
    /// Percentage scale: 100 moves at the base rate, because GetMvDistance divides it by 100.
    /// </summary>
    [ProtoMember(31)]
    public float moveSpeed { get; set; }

    [ProtoMember(32)]
    public float baseSpeed=100f;

    [ProtoMember(33)]
    protected float moveRate=1f;  //移动速度比率

    /// <summary>
    /// FrameMove advances the role only while this is true; _move sets it and StopMove clears it.
    /// </summary>
    [ProtoMember(34)]
    public bool inMove=false;

    [ProtoMember(35)]
    public double clickTime=0d;

    /// <summary>
    /// Pooled visual node, null until CreateRole. Almost every display method here does nothing
    /// while it is null.
    /// </summary>
    [NonSerialized]
    protected Role mRoleNode;   //角色模型

    /// <summary>
    /// CreateRole and MoveToWorld attach the node here, so it must be set before they are called.
    /// </summary>
    [NonSerialized]
    public GameObject parent=null;

    /// <summary>
    /// RemoveNode parks the node under this object, or at the scene root when it is null.
    /// </summary>
    [NonSerialized]
    public GameObject poolObj=null;


    public RoleBase()
    {
        roleAttr = new Dictionary<string,float>();
        inMove = false;
    }


    /// <summary>
    /// Resets per-spawn flags for a role reused under a new id. It records the current time and
    /// second, so the first Tick only triggers BuffTick after the second actually changes.
    /// </summary>
    public virtual void InitRoleInfo(int mId)
    {
        baseId = mId;
        canRemove = false;
        forceOut=false;
        moveSpeed = 100;
        layer=1;
        nowTime = TimeMgr.GetIntance().NowMilliseconds();
        nowSeconds = TimeMgr.GetIntance().GetTick();        
    }

    /// <summary>
    /// Only stores the sprite resource; CreateRole applies it to the node.
    /// </summary>
    public void InitSpriteFrame(string res)
    {
        this.res=res;
    }


    //创建角色节点
    protected void CreateRole(string name)
    {
        // The node is fetched once and kept across later CreateRole calls. Every role uses the
        // "clerk" pool key and the "MapRole" prefab.
        if(mRoleNode==null)
        {
            GameObject prefab= TextrueManager.getInstance().LoadBundleObject( "mapscene.unity3d", "MapRole");
            GameObject obj= GamePoolManger.GetIntance().getObject("clerk", prefab);
            // Pooled objects may come back rotated, so rotation is cleared before use.
            obj.transform.localEulerAngles=Vector3.zero;
            Role mN=obj.GetComponent<Role>();
            if(mN==null)
            {
                mN=obj.AddComponent<Role>();
            }
            mRoleNode=mN;
        }
        mRoleNode.gameObject.transform.SetParent(parent.transform);
        mRoleNode.transform.localScale=new Vector3(1,1,1);
        if(!mRoleNode.gameObject.activeSelf)
        {
            mRoleNode.gameObject.SetActive(true);
        }        
        mRoleNode.gameObject.name=name;
        // An empty res leaves the node's current sprites unchanged.
        if(res!=null&&res!="")
        {
            mRoleNode.InitSpriteFrame(bClerk,res);
        }
        mRoleNode.ResetSpriteColor();
    }

    public void ResetSpriteMat(int color)
    {
        if(mRoleNode!=null)
        {
            mRoleNode.ResetSpriteMat(color);
        }
    }

    /// <summary>
    /// Detaches the node without destroying it, so the same object can be reused; its local
    /// position is zeroed under the new parent.
    /// </summary>
    private void RemoveNode(){
        if(mRoleNode!=null)
        {
            if(poolObj!=null)
            {
                mRoleNode.gameObject.transform.SetParent(poolObj.transform);
            }
            else
            {
                mRoleNode.gameObject.transform.SetParent(null);
            }
            mRoleNode.transform.localPosition=Vector3.zero;
        }
    }

    //移动到座位
    protected void MoveToSeat(MapSeat seat)
    {
        // Parents the node under the seat's roleNode so it follows the seat. rolePos is then
        // synced to the resulting world position, so any later movement starts from the seat.
        // Sorting switches to the "Default" layer.
        if(mRoleNode!=null)
        {
            mRoleNode.transform.SetParent(seat.roleNode.transform);
            mRoleNode.transform.localPosition=Vector3.zero;
            mRoleNode.transform.localScale=Vector3.one;
            mRoleNode.transform.localEulerAngles=Vector3.zero;

            rolePos=mRoleNode.transform.position;
            
            mRoleNode.UpdateSortLayer("Default");
        }
    }

    /// <summary>
    /// Returns the node to the map parent. With a seat, it places the role at the seat's world
    /// position and sets the cell to the seat's stand cell, so the next path starts there. Unity's
    /// bool check on seat is false for null or destroyed objects.
    /// </summary>
    protected void MoveToWorld(MapSeat seat)
    {
        if(mRoleNode!=null)
        {
            mRoleNode.transform.SetParent(this.parent.transform);
            if (seat)
            {
                mRoleNode.transform.position = seat.GetWorldPos();
                rolePos= mRoleNode.transform.position;
                Vector3Int posInt = seat.GetCellStandPos();
                cellX=posInt.x;
                cellY=posInt.y;
            }
            mRoleNode.transform.localScale = Vector3.one;
            mRoleNode.transform.localEulerAngles = Vector3.zero;
            mRoleNode.UpdateSortLayer("floor1Role");
        }
    }

    //从存档恢复活动
    public virtual void ReloadObj(){
        // Order matters. Positions are rebuilt first, then InitBehavior builds a fresh tree, then
        // ResetBtree writes the saved node data into it; ResetBtree needs the tree that
        // InitBehavior creates.
        rolePos = new Vector3(sRolePos.x, sRolePos.y, sRolePos.z);
        moveEndPos = new Vector3(sMoveEndPos.x, sMoveEndPos.y, sMoveEndPos.z);
        movePosList = new List<Vector3>();
        foreach (SVector3 one in sMovePosList)
        {
            movePosList.Add(new Vector3(one.x, one.y, one.z));
        }

        InitBehavior(behaviorId);
        ResetBtree();

        if (mRoleNode!=null)
        {
            mRoleNode.transform.position = rolePos;
        }
        if(foodName != null && foodName != "")
        {
            ShowIcon(foodName);
        }

        // moveEndPos only has meaning while moving, so facing and icon placement are recomputed
        // from it only in that case.
        if (inMove)
        {
            _initRotation();
        }
        // Sort order is derived from the restored cellX/cellY.
        _updateOrder();
    }

    //保存为存档
    public virtual void SaveObj(){
        // Must run before serialization, because the Vector3 fields are marked NonSerialized.
        // SaveBtree at the end needs a built behavior tree.
        sRolePos = SVector3.Clone( rolePos);
        sMoveEndPos = SVector3.Clone(moveEndPos);

        // Either branch leaves sMovePosList empty before the current waypoints are appended.
        if (sMoveEndPos == null)
        {
            sMovePosList = new List<SVector3>();
        }
        else
        {
            sMovePosList.Clear();
        }

        foreach (Vector3 one in movePosList)
        {
            sMovePosList.Add(SVector3.Clone(one));
        }

        SaveBtree();
    }


    //销毁角色-清除角色
    public virtual void Clear()
    {
        // Returns the node to the pool and clears its display and the behavior tree, but keeps the
        // node reference for reuse by CreateRole.
        RemoveNode();
        if(mRoleNode!=null)
        {
            mRoleNode.Clear();
        }
        treeBuilder.Clear();
    }

    public virtual void ClearBuff(){
    }

    /// <summary>
    /// Clears the role for good. It drops attribute, buff and path data and destroys the node's
    /// GameObject instead of pooling it.
    /// </summary>
    public virtual void Dispose(){
        Clear();
        btreeData = null;
        treeBuilder.Clear();
        roleAttr = null;
        ClearBuff();
        buffMgr=null;
        sMovePosList = null;
        movePosList = null;
        UnityEngine.Object.Destroy(mRoleNode.gameObject);
        mRoleNode = null;
    }


    //点击角色
    public virtual void Click()
    {

    }

    /// <summary>
    /// PlayAni runs before InitBehavior. At that point OnStateChange skips the blackboard because
    /// there is no tree yet, and InitBehavior then seeds "Sta" from the current state.
    /// </summary>
    protected virtual void StartPlay()
    {
        //设置重生位置
        InitRebornPos();
        _updateOrder();
        PlayAni(RoleAniState.IDLE,0);
        //初始化行为
        InitBehavior(behaviorId);
    }

    //获取tilemap
    protected virtual MapTileBase GetTileMap()
    {
        return MapMain.GetIntance().GetTileMap();
    }

    //初始化重生位置
    protected virtual void InitRebornPos(){
        // Converts the stored cell to a world position through the tile map.
        rolePos=GetTileMap().GetGridPos(cellX,cellY);
        if(mRoleNode!=null)
        {
            mRoleNode.transform.position = rolePos;
        }
    }

    //对话
    public virtual void Say(string s)
    {
        // Say and the display methods below forward to the node and do nothing when no node
        // exists.
        if(mRoleNode!=null)
        {
            mRoleNode.Say(s);
        }
    }


    //冒出菜单
    public virtual void SayFood(List<GameBase.Type.MenuInfo> list){
        if(mRoleNode!=null)
        {
            mRoleNode.SayFood(list);
        }
    }


    //经验增加
    public void ExpUp(int exp,int up,int max,int mult)
    {
        if(mRoleNode!=null)
        {
            mRoleNode.ExpUp( exp, up, max, mult);
        }
    }

    //显示先关评价
    public virtual void ShowLike(int score,float exp){
        if(mRoleNode!=null)
        {
            mRoleNode.ShowLike(score,exp);
        }
    }
    public void ClerkExpUp(int exp,int up,int max)
    {
        if(mRoleNode!=null)
        {
            mRoleNode.ClerkExpUp( exp, up, max);
        }
    }

    //显示心情
    public virtual void ShowMood(MoodType mood){
        if(mRoleNode!=null)
        {
            mRoleNode.ShowMood(mood);
        }
    }

    //进度条增加
    public virtual void StartTimePro(double time){
        if(mRoleNode!=null)
        {
            mRoleNode.StartTimePro(time);
        }
    }
    public virtual void endTimePro(){
        if(mRoleNode!=null)
        {
            mRoleNode.endTimePro();
        }
    }

    //增加特效
    public void  AddEffect(string res,float time)
    {
        if(mRoleNode!=null)
        {
            mRoleNode.AddEffect(res,time);
        }
    }
    public void DelEffect(string res){
        if(mRoleNode!=null)
        {
            mRoleNode.DelEffect(res);
        }
    }
    public void DelEffect()
    {
        if(mRoleNode!=null)
        {
            mRoleNode.DelEffect();
        }
    }

    //显示特殊标识
    public void ShowSpec()
    {
        if(mRoleNode!=null)
        {
            mRoleNode.ShowSpec();
        }
    }

    //显示优良差
    public void GoodTip(int type)
    {
        if(mRoleNode!=null)
        {
            mRoleNode.GoodTip(type);
        }
    }

    //判断是否为该识别
    public bool  IsRole(int id){
        return baseId == id;
    }

    //角色属性
    public virtual void ResetAttr()
    {

    }


    /// <summary>
    /// With no attribute entries this gives 0, which makes GetMoveSpeed return baseSpeed unchanged.
    /// </summary>
    public virtual float AttrValue(string key){
        if(roleAttr.ContainsKey(key))
        {
            return roleAttr[key];
        }
        return 0;
    }

    /// <summary>
    /// Adds attributes on top of existing totals. Each AttrInfo id is looked up in "data_dic" to
    /// find its attribute word, and the value is scaled by (1 + rate): value 10 at rate 0.2 adds
    /// 12. Repeated ids accumulate, and an id missing from the config makes the dictionary indexer
    /// throw.
    /// </summary>
    protected void AddAttr(List<AttrInfo> attrList,float rate=0)
    {
        if(attrList==null||attrList.Count==0)
        {
            return;
        }
        Dictionary<int, Dictionary<string, LitJson.JsonData>> dicConfig=GameDataConfig.getConfig("data_dic");
        string attrType="";
        foreach(AttrInfo one in attrList)
        {
            attrType= (string)dicConfig[one.id]["word"];
            if(roleAttr.ContainsKey(attrType))
            {
                roleAttr[attrType]+=one.value*(1+rate);
            }
            else
            {
                roleAttr.Add(attrType,one.value*(1+rate));
            }
        }
    }

    public List<int> GetBuffIdList(){
        return buffMgr.GetBuffIdList();
    }

    /// <summary>
    /// Animation and movement advance on every call. Buffs tick once per change of now_seconds. The
    /// behavior tree is not ticked here but through BehaviorTick.
    /// </summary>
    public virtual void Tick(double now,double now_seconds,double sceneTime){
        nowTime=now;
        this.sceneTime=sceneTime;
        FrameAni();
        FrameMove();
        if(nowSeconds!=now_seconds)
        {
            nowSeconds=now_seconds;
            BuffTick(now,now_seconds);
        }
    }

    public virtual void BehaviorTick(double now){
        if(treeBuilder!=null)
        {
            treeBuilder.behaviorTree.Tick();
        }
    }
    public virtual void BuffTick(double now,double now_seconds){
        if(buffMgr != null)
        {
            buffMgr.Tick(now);
        }
    }


    /// <summary>
    /// A sprite frame advances once frame reaches framerate / frameScale. For example, framerate 6
    /// at frameScale 1 shows a new frame on every seventh call, and at frameScale 1.5 the threshold
    /// is 4. When loop is 0 the animation repeats forever. When loop is above 0, the role returns
    /// to idle at the end of its loop-th cycle (frameLoop counts the cycles already played).
    /// </summary>
    protected virtual void FrameAni()
    {
        // The float cast keeps fractional thresholds: at frameScale 2 and framerate 6 the
        // threshold is 3.
        if ((frame / ((float)framerate / frameScale)) >= 1)
        {
            // Frame count depends on both the animation name and the facing.
            int count = Role.frameCount(aniSta,(int)rotation);
            if (frameIndex >= count)
            {
                // With loop 2: at the end of the first cycle frameLoop is 0, 0 + 1 >= 2 is false,
                // so frameLoop becomes 1 and the animation restarts. At the end of the second
                // cycle 1 + 1 >= 2, so the role switches to idle.
                if (loop > 0 && frameLoop + 1 >= loop)
                {
                    PlayAni(RoleAniState.IDLE, 0);
                    return;
                }
                frameLoop++;
                frameIndex = 0;
            }
            
            if (mRoleNode!=null)
            {
                mRoleNode.SpriteUpdate(aniSta, (int)rotation, frameIndex);
            }

            // The index advances even without a node, so timing continues while the role is not
            // displayed.
            frameIndex++;
            frame = 0;
        }
        else
        {
            frame++;
        }
    }


    /// <summary>
    /// World units to move this frame. For example, deltaTime 0.02, TimeMgr moveSpeed 1,
    /// gloabalSpeed 1 and moveSpeed 100 give 0.02 × 1 × 1 × 100 / 100 = 0.02.
    /// </summary>
    protected virtual float GetMvDistance()
    {
        return Time.deltaTime * TimeMgr.GetIntance().moveSpeed*gloabalSpeed*moveSpeed / 100;
    }

    protected virtual void FrameMove()
    {
        if(inMove)
        {
            float dis = GetMvDistance();
            // MoveTowards stops at moveEndPos instead of overshooting it.
            rolePos=Vector3.MoveTowards(rolePos,moveEndPos,dis);
            if(mRoleNode!=null)
            {
                mRoleNode.transform.position=rolePos;
            }
            Vector3Int posInt=GetTileMap().GetGridCell(rolePos);
            // GridChange, and so re-sorting, happens only when the role crosses into a different
            // cell.
            if(cellX!=posInt.x||cellY!=posInt.y)
            {
                cellX=posInt.x;
                cellY=posInt.y;
                GridChange();
            }
            // Within 0.05 units counts as arrived, and the next waypoint is taken.
            if(Vector3.Distance(rolePos,moveEndPos)<0.05f)
            {
                _move();
            }
        }       
    }

    protected virtual void GridChange()
    {
        _updateOrder();
    }

    /// <summary>
    /// Pops the next waypoint, or stops moving when the queue is empty. Waypoints within 0.1 of the
    /// current position are skipped recursively, so a waypoint on the role's own spot never becomes
    /// a zero-length leg. The facing is then set from the new leg.
    /// </summary>
    protected void _move()
    {
        if(movePosList.Count==0)
        {
            StopMove();
            return;
        }
        moveEndPos=movePosList[0];
        movePosList.RemoveAt(0);
        if(Vector3.Distance(rolePos,moveEndPos)<0.1f)
        {
            _move();
            return;
        }
        inMove=true;
        _initRotation();
    }

    /// <summary>
    /// Puts a waypoint ahead of the queued path; call it after InitMovePath and before StartMove.
    /// </summary>
    public void AddStartMovePos(Vector3 startPos)
    {
        movePosList.Insert(0, startPos);
    }

    public void AddEndMovePos(Vector3 endPos)
    {
        movePosList.Add(endPos);
    }

    /// <summary>
    /// Returns false when the role is already in the target cell or FindPath yields no waypoints.
    /// The list returned by FindPath replaces movePosList, and StartMove must be called to begin
    /// walking.
    /// </summary>
    public bool  InitMovePath(Vector3Int targetPos)
    {
        if (cellX == targetPos.x && cellY == targetPos.y)
        {
            return false;
        }
        movePosList.Clear();
        movePosList = GetTileMap().FindPath(cellX, cellY, targetPos.x, targetPos.y, movePosList, layer);
        if (movePosList.Count == 0)
        {
            return false;
        }
        return true;
    }

    public void StartMove()
    {
        _move();
    }

    public void StopMove()
    {
        inMove = false;
    }


    public RoleAniState Sta
    {
        get{
            return sta;
        }
        // Notifies only on a real change, so setting the same state does not update the blackboard
        // again.
        set{
            if(sta==value)
            {
                return;
            }
            sta = value;
            OnStateChange(sta);
        }
    }

    /// <summary>
    /// Mirrors the state as an int under "Sta"; before InitBehavior there is no tree, so nothing is
    /// written.
    /// </summary>
    public virtual void OnStateChange(RoleAniState sta)
    {
        if(treeBuilder==null)
        {
            return;
        }
        treeBuilder.behaviorTree.blackboard.UpdateData<int>("Sta",(int)sta);
    }



    /// <summary>
    /// NONE is ignored. loop is always replaced, but if the animation name is unchanged _playAni
    /// returns early and frameLoop keeps its count. For example, calling PlayAni(WALK) while
    /// walking does not restart the walk cycle.
    /// </summary>
    public void PlayAni(RoleAniState sta,int loop = 0)
    {   
        if(sta==RoleAniState.NONE)
        {
            return;
        }
        Sta=sta;
        this.loop=loop;
         _playAni(_getAniName(sta));
    }


    /// <summary>
    /// Shows frame 0 at once and leaves frameIndex at 1, so FrameAni continues from the second
    /// frame. Resetting frameScale to 1 drops any speed scaling until UpdateSpeed runs again.
    /// </summary>
    private void _playAni(string ani)
    {
        if (ani == aniSta)
        {
            return;
        }
        aniSta = ani;
        frame = 0;
        frameIndex = 0;
        frameLoop = 0;
        framerate = Role.frameRate(aniSta);
        frameScale = 1f;
        if (mRoleNode!=null)
        {
            mRoleNode.SpriteUpdate(aniSta, (int)rotation, frameIndex);
        }
        frameIndex++;
    }

    private string _getAniName(RoleAniState sta)
    {
        switch(sta)
        {
            case RoleAniState.IDLE:
                return "idle";
            case RoleAniState.WALK:
                return "walk";
            case RoleAniState.SEAT:
                return "seat";
            case RoleAniState.EAT:
                return "eat";
            case RoleAniState.SEND:
                return "send";
            case RoleAniState.ORDER:
                return "order";
            case RoleAniState.ONFOOD:
                return "onFood";
            case RoleAniState.COOK:
                return "cook";
            // States with no case fall back to "idle".
            default:
                return "idle";
        }        
    }

    /// <summary>
    /// Picks a diagonal from the signs of the x and y deltas. If either delta is zero, no branch
    /// matches and the previous facing stays, while the icon position is still refreshed.
    /// </summary>
    private void _initRotation()
    {
        if (moveEndPos.x > rolePos.x && moveEndPos.y > rolePos.y)
        {
            ResetRotation(RoleDirect.TOP_RIGHT);
        }
        else if (moveEndPos.x > rolePos.x && moveEndPos.y < rolePos.y) //右下
        {
            ResetRotation(RoleDirect.BOTTOM_RIGHT);
        }
        else if (moveEndPos.x < rolePos.x && moveEndPos.y > rolePos.y) //左上
        {
            ResetRotation(RoleDirect.TOP_LEFT);
        }
        else if (moveEndPos.x < rolePos.x && moveEndPos.y < rolePos.y) //左下
        {
            ResetRotation(RoleDirect.BOTTOM_LEFT);
        }
        _updateIconPos();
    }

    /// <summary>
    /// Right-facing directions flip the sprite, and left-facing ones use it unflipped. The node
    /// check uses Unity's object truthiness.
    /// </summary>
    public void ResetRotation(RoleDirect r)
    {
        rotation = r;
        if (mRoleNode)
        {
            mRoleNode.RoleFlip(r == RoleDirect.BOTTOM_RIGHT || r == RoleDirect.TOP_RIGHT);
        }
    }


    /// <summary>
    /// Higher y and lower x draw later. With MaxW 40 and cell (10,5) the order is 5 + 40 − 10 = 35,
    /// and adding MaxW keeps the value from going negative while cellX ≤ MaxW and cellY ≥ 0.
    /// </summary>
    private void _updateOrder()
    {
        int mapW=MapMaskTile.MaxW;
        int ord = cellY + mapW - cellX;
        if(mRoleNode!=null)
        {
            mRoleNode.UpdateOrder(ord);
        }
        _updateIconOrder();
    }

    /// <summary>
    /// The name is stored even without a node, so ReloadObj can restore the icon.
    /// </summary>
    public virtual void ShowIcon(string name)
    {
        foodName=name;
        if(mRoleNode!=null)
        {
            mRoleNode.ShowIcon(name);
        }
    }

    protected void HideIcon()
    {
        foodName="";
        if(mRoleNode!=null)
        {
            mRoleNode.HideIcon();
        }
    }

    private void UpdateFoodIcon()
    {
        if (foodName == "")
        {
            HideIcon();
        }
        else
        {
            ShowIcon(foodName);
        }
        _updateIconPos();
    }

    private void _updateIconPos()
    {
        if(mRoleNode!=null)
        {
            mRoleNode.UpdateIconPos(rotation);
        }
    }

    private void _updateIconOrder()
    {
        if(mRoleNode!=null)
        {
            mRoleNode.UpdateIconOrder(rotation);
        }
    }

    /// <summary>
    /// Only the WALK grid type triggers re-sorting by cell.
    /// </summary>
    public virtual void switchParent(int type)
    {
        if(type==(int)MapGridType.WALK)
        {
            _updateOrder();
        }
    }

    /// <summary>
    /// While seated, facing and sort order come from the seat instead of the cell formula.
    /// </summary>
    public void UpdateOrderByParent(MapSeat seat)
    {
        ResetRotation(seat.GetRoleDir());
        if(mRoleNode!=null)
        {
            mRoleNode.UpdateOrder(seat.GetSortingOrder());
        }
    }

    public virtual bool InCell(Vector3Int p)
    {
        return p.x == cellX && p.y == cellY;
    }

    /// <summary>
    /// Hit box around the position: 0.32 to each side, from the position up to 0.7 above. With
    /// rolePos (1,2) a point hits when 0.68 &lt; x &lt; 1.32 and 2 &lt; y &lt; 2.7. Returns false
    /// while there is no node.
    /// </summary>
    public virtual bool InCell(float x,float y){
        if (mRoleNode == null)
        {
            return false;
        }
        if(x>rolePos.x-0.32&&x<rolePos.x+0.32&&y>rolePos.y&&y<rolePos.y+0.7)
        {
            return true;
        }
        return false;
    }

    //获取弧度
    public double GetRandians(double degree)
    {
        const double angle = Math.PI / 180;
        return angle * degree;
    }

    //获取度
    public double GetDegree(double r)
    {
        const double angle = 180.0 / Math.PI;
        return angle * r;
    }
        
    public Vector3 GetRolePos()
    {
        return rolePos;
    }

    public Vector3Int GetRolePosInt()
    {
        return new Vector3Int(cellX,cellY,0);
    }

    public Vector3Int GetBackDoorPos()
    {
        return MapTileManager.BackDoorPos;
    }

    /// <summary>
    /// The outside door and the generic door are the same DoorPos.
    /// </summary>
    public Vector3Int GetOutDoorPos()
    {
        return MapTileManager.DoorPos;
    }

    public Vector3Int GetDoorPos()
    {
        return MapTileManager.DoorPos;
    }

    /// <summary>
    /// Uses the first entry of the cook position list.
    /// </summary>
    public virtual Vector3Int GetKitchPos()
    {
        return MapTileManager.CookDoPostList[0];
    }

    public virtual Vector3Int GetClerkPos()
    {
        return MapTileManager.FreePos[0];
    }

    public Vector3Int GetClerkBornPos()
    {
        return MapTileManager.BackDoorPos;
    }

    /// <summary>
    /// Draws RandomNum(1,10); values above 5 spawn at cell (10,31) and the rest at (10,1).
    /// </summary>
    public virtual Vector3Int GetBornPos()
    {
        int val=Common.RandomNum(1,10);
        if(val>5)
        {
            return new Vector3Int(10,31,0);
        }
        return new Vector3Int(10,1,0);
    }

    public virtual Vector3Int MovePayPos()
    {
        return MapTileManager.PayPos;
    }

    /// <summary>
    /// Both attributes are percentage bonuses applied one after the other: baseSpeed 100, speed 20
    /// and speed_add 10 give 100 × 1.2 × 1.1 = 132.
    /// </summary>
    public virtual float GetMoveSpeed(){
        return  baseSpeed*(1+AttrValue("speed")/100)*(1+AttrValue("speed_add")/100);
    }

    /// <summary>
    /// With GetMoveSpeed 132 and rate 1, moveSpeed is 132 and frameScale is 1.32. At framerate 6
    /// the threshold is about 4.55, so a new sprite frame shows on every sixth call instead of
    /// every seventh.
    /// </summary>
    public void UpdateSpeed(float rate){
        moveRate=rate;
        moveSpeed = GetMoveSpeed()*rate;
        frameScale=moveSpeed / 100;
    }

    public virtual void AddMenu(int foodIndex)
    {
        this.foodIndex = foodIndex;
    }

    public virtual void RemoveMenu()
    {
        foodIndex = -1;
    }

    /// <summary>
    /// Changing the id disposes the current tree, so the next InitBehavior builds one for the new
    /// id; the same id keeps the existing builder.
    /// </summary>
    protected void SetBehaviorId(string id){
        if(behaviorId!=id&&treeBuilder!=null)
        {
            treeBuilder.Dispose();
            treeBuilder=null;
            
        }
        behaviorId=id;
    }

    /// <summary>
    /// An existing builder is only cleared, not rebuilt. A new builder resets the static
    /// Behavior.indexCount to 0 before building the tree. In both cases the blackboard is seeded
    /// with the current Sta, which OnStateChange later updates.
    /// </summary>
    protected void InitBehavior(string id)
    {
        if(treeBuilder!=null)
        {
            treeBuilder.Clear();
        }
        else
        {
            CBehavior.Behavior.indexCount=0;
            treeBuilder=new CBehavior.BehivorTreeBuilder();
            treeBuilder.SetRoot(createTree(id));
        }
        treeBuilder.behaviorTree.blackboard.AddData("Sta",new CBehavior.IntBlackboardData((int)Sta));
    }

    /// <summary>
    /// comp_type 1 to 4 selects selector, sequence, parallel or active selector; any other value
    /// leaves the composite null. decort_type may wrap it in a decorator through CreateDtp. Nested
    /// composites recurse through CreateChild.
    /// </summary>
    protected Behavior createTree(string key)
    {
        //行为树配置
        Dictionary<string, LitJson.JsonData> kc = GameDataConfig.GetIntance().getBehaviorConfigData("data_behavior", key);
        if (kc==null)
        {
            return null;
        }
        Behavior bh=null;
        if((int)kc["comp_type"]==1)
        {
            bh=createSelector(kc["child_node"],key);
        }
        else if((int)kc["comp_type"]==2)
        {
            bh=createSequence(kc["child_node"],key);
        }
        else if((int)kc["comp_type"]==3)
        {
            bh=createParallel(kc["child_node"],key);
        }
        else if((int)kc["comp_type"]==4)
        {
            bh=CreaateActiveSelector(kc["child_node"],key);
        }
        int dtpType = (int)kc["decort_type"];
        Behavior dtp = CreateDtp(dtpType, bh);
        if(dtp!=null)
        {
            return dtp;
        }
        return bh;
    }

    private Behavior createSelector(LitJson.JsonData childList,string name)
    {
        CBehavior.Selector sel = treeBuilder.CreateSelector();
        sel.CompositeName=name;
        CreateChild(sel, childList);
        return sel;
    }

    private Behavior createSequence(LitJson.JsonData childList, string name)
    {
        CBehavior.Sequence seq = treeBuilder.CreateSequence();
        seq.CompositeName=name;
        CreateChild(seq, childList);
        return seq;
    }

    private Behavior createParallel(LitJson.JsonData childList, string name)
    {
        CBehavior.Composite paral = null;
        // Only the composite named "customer_mv_paral" uses the ALL/ONE policy pair; every other
        // parallel uses ALL/ALL.
        if (name == "customer_mv_paral")
        {
            paral = treeBuilder.CreateParallel(CBehavior.Policy.ALL, CBehavior.Policy.ONE);
        }
        else
        {
            paral = treeBuilder.CreateParallel(CBehavior.Policy.ALL, CBehavior.Policy.ALL);
        }
        paral.CompositeName = name;
        CreateChild(paral, childList);
        return paral;
    }

    private Behavior CreaateActiveSelector(LitJson.JsonData childList, string name)
    {
        CBehavior.ActiveSelector actSel = treeBuilder.CreateActiveSelector();
        actSel.CompositeName = name;
        CreateChild(actSel, childList);
        return actSel;
    }

    private void CreateChild(CBehavior.Composite parent, LitJson.JsonData childList)
    {
        // Each child entry is a pair [kind, id]: kind 1 builds a nested composite from config, 2
        // an action, 3 a condition. Other kinds are skipped.
        for (int i = 0; i < childList.Count; i++)
        {
            LitJson.JsonData childNode = childList[i];
            if ((int)childNode[0]==1 )
            {
                parent.AddChild(createTree((string)childNode[1]));
            }
            else if ((int)childNode[0]==2)
            {
                parent.AddChild(CreateBTAction((string)childNode[1]));
            }
            else if ((int)childNode[0] == 3)
            {
                parent.AddChild(CreateBTCondition((string)childNode[1]));
            }

        }
    }

    /// <summary>
    /// The base version ignores id and returns a plain BTAction; subclasses override it to map ids
    /// to real actions.
    /// </summary>
    protected virtual CBehavior.Behavior CreateBTAction(string id)
    {
        return new CBehavior.BTAction();
    }

    protected virtual CBehavior.Behavior CreateBTCondition(string id)
    {
        // The base version ignores id and builds a condition on defaultCondition, which always
        // returns true, with the key "to_false".
        return treeBuilder.CreateCondition(defaultCondition,"to_false");
    }

    protected bool defaultSucessCondition(CBehavior.Blackboard board,string key)
    {
        return true;
    }

    protected bool defaultFalseCondition(CBehavior.Blackboard board,string key)
    {
        return false;
    }

    protected bool defaultCondition(CBehavior.Blackboard board,string key)
    {
        return true;
    }

    protected Behavior CreateDtp(int dtype, Behavior act)
    {
        // DTP nodes decorate a single child
        Behavior dtp = null;
        // Decorator types 1 to 6 wrap act; any other value, 0 included, returns null, so
        // createTree keeps the undecorated node.
        switch (dtype)
        {
            case 1:
                dtp = treeBuilder.CreateRepeat(act,0);
                break;
            case 2:
                dtp = treeBuilder.CreateUnitSucess(act);
                break;
            case 3:
                dtp = treeBuilder.CreateUnitFalse(act);
                break;
            case 4:
                dtp = treeBuilder.CreateSucess(act);
                break;
            case 5:
                dtp = treeBuilder.CreateFalse(act);
                break;
            case 6:
                dtp = treeBuilder.CreateReverse(act);
                break;
        }
        return dtp;
    }

    //保存行为树
    private void SaveBtree(){
        // The existing TreeData is reused and emptied, then the root writes the whole tree's state
        // into it.
        if(btreeData==null)
        {
            btreeData=new TreeData();
        }
        else
        {
            btreeData.Clear();
        }
        treeBuilder.behaviorTree.Root.saveData(btreeData);
    }

    //恢复行为树
    private void ResetBtree()
    {
        // Writes the saved data into the root of the tree that InitBehavior just built; ReloadObj
        // calls it right after InitBehavior so that tree exists.
        treeBuilder.behaviorTree.Root.resetData(btreeData);
    }

}


}
