using UnityEngine;

namespace GameUI{
/// <summary>
/// Heart bar whose fill width is a multiple of num cells; Value is rounded up to tenths, so 0.31
/// shows as 0.4 of full width.
/// </summary>
public class LovePro : MonoBehaviour {
	public GameObject cell;
	public GameObject pro;
	public int num = 5;//这个心需要填充几个cell
	public float v = 1f;//当前需要填充的比例

	private Vector2 baseSize;


	void Awake(){//取cell的大小，心是几个cell的大小
		Vector2 cellSize = cell.GetComponent<RectTransform> ().sizeDelta;
		baseSize = new Vector2 (cellSize.x * num, cellSize.y);
		// Starts full width, whatever v holds, until Value is set.
		pro.GetComponent<RectTransform> ().sizeDelta = new Vector2 (baseSize.x, baseSize.y);

        var rt = GetComponent<UnityEngine.UI.ScrollRect>();
        rt.vertical = false;//自动去掉上下左右拖动
        rt.horizontal = false;
    }
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}

	public float Value{//取值就是取当前满格的比例
		get{
			return v;
		}set{//设置值就是设置满格占的比例分子 分子可以是小数
			this.v = value;
			// Rounds up, never down: v = 0.01 gives i = 1 and still shows one tenth; v above 1
			// makes the bar wider than baseSize.
			int i = Mathf.CeilToInt (v*10);//*10是为了精确到小数点后一位

			pro.GetComponent<RectTransform> ().sizeDelta = new Vector2(baseSize.x * i / 10, baseSize.y);//设置满格的大小
		}
	}

}

}
