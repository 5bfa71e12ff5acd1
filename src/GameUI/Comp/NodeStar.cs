/*
 * Lights the first N of a row of stars: each entry in listStar shows its first child only when its
 * index is below the given count.
 */
using System;
using System.Collections.Generic;
using Control;
using DG.Tweening;
using GameBase;
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

namespace GameUI.Comp
{
    public class NodeStar : UIBase {
        public List<GameObject> listStar;
        protected override void Start() {
        }

        public void SetStar(int star) {
            for (int i = 0; i < listStar.Count; ++i) {
                listStar[i].transform.GetChild(0).gameObject.SetActive(star > i);
            }
        }
    }
}
