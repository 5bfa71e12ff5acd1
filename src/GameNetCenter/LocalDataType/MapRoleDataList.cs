/*
 * Protobuf record that keeps map roles as RoleBase values in a dictionary keyed by int.
 */
namespace GameNetCenter.LocalDataType
{
    using System.Collections.Generic;
    using ProtoBuf;
    using System;
    using GameMap;

    [Serializable, ProtoContract()]
    public class MapRoleDataList
    {
        [ProtoMember(1)]
        public Dictionary<int, RoleBase> dicList = new Dictionary<int, RoleBase>();
    }
}
