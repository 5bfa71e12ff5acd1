using GameNetCenter.LocalDataType;
using LitJson;
using ProtoBuf;
using UnityEngine;

namespace GameMap
{
    /// <summary>
    /// 地图类型,按场景类型进行配置
    /// </summary>
    public enum MapType
    {
        /// <summary>
        /// MAIN_MAP is 0, so a default map type is the main scene.
        /// </summary>
        MAIN_MAP=0,         //主场景
        CITY_MAP,           //城市场景
        TRAVEL_MAP          //旅行场景
    }

    /// <summary>
    /// 地图物件类型，同地格里的object只能有一种类型，即地格所在场景只能通过某物件到达另一个场景。
    /// 如通过某物件到达另一个场景，该物件必须与城镇其他物件放置到不同的格子里！
    /// </summary>
    public enum MapObjectType
    {
        EMPTY=0,
        FRUIT,      //果物
        VEGETABLE,  //菜物
        RIVER,      //水源
        MARKET,     //市场
        PURCHASE,   //采购点
        TOMB,       //陵墓
        OTHER       //其他
    }

    /// <summary>
    /// 地图物件数据
    /// </summary>
    public struct MapItemData
    {
        /// <summary>
        /// Cell indices are integers, while x and y are separate float positions. A default name is
        /// null.
        /// </summary>
        public int cellx;
        public int celly;
        public string name;
        public float x;
        public float y;
        public int order;
        public bool bFlip;
    };
}
