/*
 * Shows a short floating number change under a parent. ShowNumAni instantiates the "UI/NodeNumAni"
 * prefab at the parent's origin and calls StartAni. StartAni plays a DOTween sequence and destroys
 * the object when the sequence ends.
 */
using DG.Tweening;
using GameBase.Type;
using UnityEngine;
using UnityEngine.UI;

namespace GameUI.Comp
{
    public class NodeNumAni : MonoBehaviour
    {
        public Text txtNum;

        public static void ShowNumAni(GameObject parent, int num)
        {
            var o = Resources.Load<GameObject>("UI/NodeNumAni");
            var go = GameObject.Instantiate<GameObject>(o);
            var node = go.GetComponent<NodeNumAni>();
            go.transform.SetParent(parent.transform);
            go.transform.localEulerAngles = Vector3.zero;
            go.transform.localPosition = Vector3.zero;
            node.StartAni(num);
        }

        // Start is called before the first frame update
        void Start()
        {
        }

        public void StartAni(int num)
        {
            // Only positive numbers get a "+" and green. Zero and negatives are shown as they are,
            // in red. For example, 0 shows "0" in red and moves down.
            if (num > 0)
            {
                txtNum.text = "+" + num;
                txtNum.color = Color.green;
            }
            else
            {
                txtNum.text = num.ToString();
                txtNum.color = Color.red;
            }

            // Timeline: scale 0→1 over 0.3 s, a 0.3 s pause, then a 0.5 s fade, for 1.1 s in
            // total. The move inserted at time 0 runs alongside the scale, to an absolute local Y
            // of 30 or -30.
            Sequence seq = DOTween.Sequence();
            transform.localScale = Vector3.zero;
            seq.Append(transform.DOScale(1f, 0.3f));
            seq.AppendInterval(0.3f);
            seq.Append(txtNum.DOFade(0f, 0.5f));
            if (num > 0)
                seq.Insert(0, transform.DOLocalMoveY(30, 0.5f));
            else
                seq.Insert(0, transform.DOLocalMoveY(-30, 0.5f));
            seq.OnComplete(() => { Destroy(gameObject); });
        }
    }
}
