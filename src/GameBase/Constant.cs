/*
 * Holds game-wide static settings: time-unit scales, Chinese numeral and hour-name tables, UI
 * colors in both Color and hex-string form, and integer IDs plus config table, view and atlas
 * names. The four buff colors start empty and are only filled when InitColorData parses their hex
 * strings, so GetFeaturesColor returns real colors only after that call. Apart from the time
 * units, tables and colorInt, the fields are mutable statics rather than readonly.
 */
using GameBase.Type;
using UnityEngine;
namespace GameBase
{
	public class Constant
	{

		/// <summary>
		/// Base scale for the units below; static initializers run in declaration order, so this
		/// must stay above the fields built from it.
		/// </summary>
		public static readonly int TimeUnity = 10;
				
		public static readonly int _hourUnit = TimeUnity;
		public static readonly int _dayUnit = 24 * _hourUnit;
		/// <summary>
		/// A month equals one day here, so with TimeUnity 10 the values are hour 10, day 240, month
		/// 240 and year 12 * 240 = 2880.
		/// </summary>
		public static readonly int _monUnit = _dayUnit;
		public static readonly int _yearUnit = 12 * _monUnit;


		/// <summary>
		/// Index n holds the numeral for n, from 0 through 10, so there are eleven entries.
		/// </summary>
		public static readonly string[] numBig = {"零", "一", "二", "三", "四", "五", "六", "七", "八", "九", "十"};
		/// <summary>
		/// Place-value suffixes that begin at tens, not units, so index 0 is the tens place.
		/// </summary>
		public static readonly string[] numBig1 = {"十", "百", "千", "万", "十万", "百万", "千万", "亿"};
		/// <summary>
		/// Twelve traditional double-hour names, indexed 0 to 11.
		/// </summary>
		public static readonly string[] hourBig = {"子时", "丑时", "寅时", "卯时", "辰时", "巳时", "午时", "未时", "申时", "酉时", "戌时", "亥时"};

		/// <summary>
		/// Divisor that turns 0–255 channel values into Unity's 0–1 floats; the three-argument
		/// Color constructors below leave alpha at 1.
		/// </summary>
		public static readonly float colorInt = 255f;
		

		public static Color dayColor = Color.white;

		public static Color nightColor = new Color(152f / colorInt, 152f / colorInt, 152f / colorInt);

		public static Color ViewBgColor1 = new Color(155f / colorInt, 85f / colorInt, 48f / colorInt);
		public static Color ViewBgColor2 = new Color(167f / colorInt, 101f / colorInt, 40f / colorInt);

		
		public static Color ScoreColor1 = new Color(242f / colorInt, 202f / colorInt, 79f / colorInt);
		public static Color ScoreColor2 = new Color(249f / colorInt, 171f / colorInt, 61f / colorInt);
		public static Color ScoreColor3 = new Color(250f / colorInt, 137f / colorInt, 65f / colorInt);
		public static Color ScoreColor4 = new Color(250f / colorInt, 84f / colorInt, 48f / colorInt);
		public static Color ScoreColor5 = new Color(240f / colorInt, 43f / colorInt, 41f / colorInt);
		
		public static Color ColorBule = new Color(92f / colorInt, 151f / colorInt, 238f / colorInt);
		public static Color ColorYellow = new Color(255f / colorInt, 232f / colorInt, 40f / colorInt);
		public static Color ColorGreen = new Color(52f / colorInt, 231f / colorInt, 38f / colorInt);
		public static Color ColorGreen2 = new Color(71f / colorInt, 255f / colorInt, 85f / colorInt);
		public static Color ColorRed = new Color(183f / colorInt, 0f / colorInt, 0f / colorInt);
		public static Color ColorPink = new Color(255f / colorInt, 107f / colorInt, 107f / colorInt);
		public static Color ColorWhite = new Color(244f / colorInt, 233f / colorInt, 206f / colorInt);
		public static Color ColorBlack = new Color(71f / colorInt, 41f / colorInt, 32f / colorInt);
		public static Color ColorTab = new Color(144f / colorInt, 52f / colorInt, 31f / colorInt);
		public static Color ColorGrey = new Color(210f / colorInt, 210f / colorInt, 210f / colorInt);
		public static Color ColorName1 = new Color(148f / colorInt, 68f / colorInt, 31f / colorInt);
		public static Color ColorName2 = new Color(12f / colorInt, 62f / colorInt, 58f / colorInt);
		public static Color ColorDesc = new Color(122f / colorInt, 49f / colorInt, 43f / colorInt);
		public static Color ColorTip = new Color(62f / colorInt, 12f / colorInt, 12f / colorInt);
		
		public static Color ColorTitle = new Color(255f / colorInt, 250f / colorInt, 241f / colorInt);
		public static Color ColorTitle2 = new Color(246f / colorInt, 255f / colorInt, 241f / colorInt);

		public static Color ColorButton = new Color(244f / colorInt, 204f / colorInt, 140f / colorInt);
		public static Color ColorButton2 = new Color(255f / colorInt, 177f / colorInt, 100f / colorInt);
		public static Color ColorButton3 = new Color(255f / colorInt, 229f / colorInt, 138f / colorInt);
		public static Color ColorButton4 = new Color(197f / colorInt, 173f / colorInt, 177f / colorInt);

		/// <summary>
		/// These stay at default(Color), with every channel including alpha at zero, until
		/// InitColorData assigns them.
		/// </summary>
		public static Color buffColor1;
		public static Color buffColor2;
		public static Color buffColor3;
		public static Color buffColor4;

		/// <summary>
		/// Levels 1–4 map to the parsed buff colors; any other level, including 0 or a negative,
		/// gets white.
		/// </summary>
		public static Color GetFeaturesColor(int lv)
		{
			switch (lv)
			{
				case 1: return buffColor1;
				case 2: return buffColor2;
				case 3: return buffColor3;
				case 4: return buffColor4;
			}

			return Color.white;
		}
		
		/// <summary>
		/// Unlike GetFeaturesColor, an out-of-range level falls back to the level-1 string rather
		/// than to white.
		/// </summary>
		public static string GetFeaturesColorStr(int lv)
		{
			switch (lv)
			{
				case 1: return buffColorStr1;
				case 2: return buffColorStr2;
				case 3: return buffColorStr3;
				case 4: return buffColorStr4;
			}

			return buffColorStr1;
		}
		
		/// <summary>
		/// Hex forms of the RGB colors above for use as text; for example, #5C97EE is 92, 151, 238,
		/// the same values as ColorBule.
		/// </summary>
		public static string StringColorBule = "#5C97EE";
		public static string StringColorYellow = "#FFE828";
		public static string StringColorGreen = "#34E726";
		public static string StringColorGreen2 = "#34AA00";
		public static string StringColorRed = "#B70000";
		public static string StringColorPink = "#FF6B6B";
		public static string StringColorWhite = "#F4E9CE";
		public static string StringColorBlack = "#472920";

		/// <summary>
		/// Eight-digit hex with alpha last; each ends in ff or FF, so all four are fully opaque.
		/// </summary>
		public static string buffColorStr1 = "#c7ccd3ff";
		public static string buffColorStr2 = "#7bd36cFF";
		public static string buffColorStr3 = "#f143e7FF";
		public static string buffColorStr4 = "#ffb900FF";
		
		/// <summary>
		/// Fills buffColor1–4 from their hex strings; the bool each parse returns is discarded, so
		/// a bad string raises no error. This must run before GetFeaturesColor returns anything but
		/// zeroed colors for levels 1–4.
		/// </summary>
		public static void InitColorData()
		{
			ColorUtility.TryParseHtmlString(buffColorStr1, out buffColor1);
			ColorUtility.TryParseHtmlString(buffColorStr2, out buffColor2);
			ColorUtility.TryParseHtmlString(buffColorStr3, out buffColor3);
			ColorUtility.TryParseHtmlString(buffColorStr4, out buffColor4);
		}
		
		
		public static int MOOD_ANGRY_NUM = -10;
		public static int MOOD_HAPPY_NUM = 10;

		/// <summary>
		/// With these bounds the span is 60, and the two thresholds above sit a third of the way in
		/// from each end.
		/// </summary>
		public static int MOOD_MIN = -30;
		public static int MOOD_MAX = 30;
		
		public static int CONTEST_START = 201;
		public static int CONTEST_END = 202;
		public static int CONTEST_RESULT = 203;
		
		public static int START_TASK = 10010;
		public static int WISH_START = 401;
		
		public static int RECORD_HISTORY = 112;
		
		public static int CLERK_MGR_SHOW = 13020;
		public static int MENU_MGR_SHOW = 13030;
		public static int CUSTOMER_MGR_SHOW = 13040;

		public static int FOOD_RESEARCH_SHOW = 11056;
		public static int FOOD_DETAIL_SHOW = 11057;
		public static int TRAVEL_VIEW_SHOW = 13091;

		public static int NEW_WISH_ITEM_TASK = 13093;
		public static int CHEF_PLACE_SHOW = 13095;
		
		public static int GUIDE_TASK_END = 13097;

		public static float CUSTOMER_EVAL_BASE = 5;
		
		public static int GOLD_DICE_ID = 500;
		public static int CUSTOMER_WISHBOX_ID = 600;
		public static int REFRESH_ITEM_ID = 700;

		//配置表名
		public static string GAME_DATA_ITEM = "data_item";
		public static string GAME_DATA_REWARD = "data_reward";
		public static string GAME_DATA_COLLECTION = "data_collection";
		public static string GAME_DATA_CLERK = "data_clerk";
		public static string GAME_DATA_CUSTOMER = "data_customer";
		public static string GAME_DATA_MENU = "data_menu";
		public static string GAME_DATA_MAP_RES_LV = "data_map_res_lv";

		//界面名
		public static string UI_CLERK_INFO = "UIClerkInfo";
		public static string UI_CUSTOMER = "UICustomer";
		public static string UI_INFORMATION = "UIFood";	//菜品信息
		public static string UI_TIP_ITEM = "UITipItem";
		public static string UI_TIP_TABLE = "UITipTable";

		//图集前缀
		public static string ITEM_ICON_PRE = "ItemIcon-";
		/// <summary>
		/// These two names sit under the atlas-prefix heading but carry no trailing dash, unlike
		/// ITEM_ICON_PRE.
		/// </summary>
		public static string UI_MAIN = "UIMain";
		public static string UI_PUBLIC = "UIPublic";
	}
}
