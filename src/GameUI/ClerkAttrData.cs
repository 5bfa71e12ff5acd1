/*
 * Holds five integer fields, an id plus speed, elo, cook and glam values, with no behaviour of its
 * own.
 */
using GameBase;
using GameMgr;
using LitJson;
using DG.Tweening;
using GameUI.Comp;

using Control;
using GameNetCenter;

namespace GameUI
{
    public class ClerkAttrData
    {
        public int id;
        public int speed;
        public int elo;
        public int cook;
        public int glam;
    }
}
