/*
 * Destroys the build effect 3.5 seconds after it starts (3 s, then 0.5 s) and sends
 * BUILD_TABLE_END with the id from SetBuildId, which is 0 if never set.
 */
using Control;
using GameUI;
using UnityEngine;
using UnityEngine.UI;

//建造台子

namespace GameUI.Comp
{
    public class TableBuildEffect : MonoBehaviour
    {
        int tableId;

        private void Start() {
            Invoke("ShowBox1", 3);
        }

        public void SetBuildId(int id)
        {
            this.tableId = id;
        }

        private void ShowBox1()
        {
            Invoke("HideNode", 0.5f);
        }

        private void HideNode()
        {
           Destroy(gameObject);
           //发送消息，修改page节点大小
           EventCenter.Send<int>(EventType.BUILD_TABLE_END, tableId);
        }
    }
}
