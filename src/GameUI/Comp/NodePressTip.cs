using GameBase.Type;
using UnityEngine;
using UnityEngine.UI;

namespace GameUI.Comp
{
    /// <summary>
    /// Long-press tip that shows the text it is given.
    /// </summary>
    public class NodePressTip : MonoBehaviour
    {
        public Text txtDesc;

        // Start is called before the first frame update
        void Start()
        {
        }

        public void SetDesc(string tip)
        {
            txtDesc.text = tip;
        }
    }
}
