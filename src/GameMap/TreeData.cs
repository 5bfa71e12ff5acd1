/*
 * A protobuf-serializable store of int and double values, each keyed first by an int id and then
 * by a string name; Clear empties both.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;

namespace GameMap
{
    [Serializable]
    [ProtoContract]
    public class TreeData
    {
        [ProtoMember(1)]
        public Dictionary<int, Dictionary<string, int>> intData = new Dictionary<int, Dictionary<string, int>>();
        [ProtoMember(2)]
        public Dictionary<int, Dictionary<string, double>> doubleData = new Dictionary<int, Dictionary<string, double>>();

        public void Clear()
        {
            intData.Clear();
            doubleData.Clear();
        }
    }
}
