/*
 * Protobuf record of player settings: a speed choice that defaults to 0, two sound flags and a
 * sound level.
 */
namespace GameNetCenter.LocalDataType
{
    using System;
    using ProtoBuf;
    
    [Serializable, ProtoContract()]
    public class GameSetting
    {
        [ProtoMember(1)]
        public int speedType  = 0; //pve战斗速度
        [ProtoMember(2)]
        public bool bgSound;
        [ProtoMember(3)]
        public bool effSound;

        [ProtoMember(4)]
        public double soundValue;

    }
}
