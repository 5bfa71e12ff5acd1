//BUFF数据
namespace GameNetCenter.LocalDataType
{
    using System;
    using System.Collections.Generic;
    using ProtoBuf;
    using GameBase.Type;

    /// <summary>
    /// ProtoMember numbers are the field tags written to stored data, so changing one makes earlier
    /// data load into the wrong field.
    /// </summary>
    [Serializable,ProtoContract()]
    public class BuffInfo{
        [ProtoMember(1)]
        public int buffId;
        [ProtoMember(2)]
        public int mainBuffType;
        [ProtoMember(3)]
        public BuffType buff_type;
        [ProtoMember(4)]
        public BuffTargetType buff_target_type;//目标种类
        [ProtoMember(5)]
        public int buff_target;//目标id
        [ProtoMember(6)]
        public bool overLay;//是否叠加
        /// <summary>
        /// The list starts empty rather than null, so code can add to a new instance right away;
        /// attrList works the same way.
        /// </summary>
        [ProtoMember(7)]
        public List<BuffData> effectList = new List<BuffData>();//加成名字，攻击力加1，怪物猎人
        [ProtoMember(8)]
        public List<AttrInfo> attrList = new List<AttrInfo>();
        [ProtoMember(9)]
        public int value;//数值
        [ProtoMember(10)]
        public BuffEffectType effect_type;//效果种类
        [ProtoMember(11)]
        public double nextEffectTime;
        [ProtoMember(12)]
        public double effectLoopTime;

    }

    [Serializable,ProtoContract()]
    public class BuffData{
        [ProtoMember(1)]
        public string key; 
        /// <summary>
        /// startTime and endTime mark the span of each effect entry, and both stay 0 until set.
        /// </summary>
        [ProtoMember(2)]
        public double startTime;
        [ProtoMember(3)]
        public double endTime;
    }
}
