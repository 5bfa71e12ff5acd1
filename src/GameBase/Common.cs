/*
 * Static helpers for a Unity game: weighted random picks, digit-by-digit numeral text,
 * game-calendar time formatting, attribute dictionary updates, bracket-tag to rich-text
 * conversion, money abbreviation, sprite and material lookups, and button-animation children.
 * FormatTime and FormatTime4/5 build text through SwitchBigNum, and FormatTime also maps its hour
 * through _swithSeg into Constant.hourBig. convHtml colors text through ColorText, which resolves
 * color names with SwitchColor. AddBtnAni3, AddBtnAni4 and StopAni all find the animation by the
 * child name "btnAni". The only shared mutable state is the static GlobalData cache, which
 * GetGlobalValue fills lazily from the "data_global" table.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using GameBase.Type;
using GameNetCenter.LocalDataType;
using GameUI;
using GameUI.Comp;
using UnityEngine;
using UnityEngine.UI;
using RewardType = GameBase.Type.RewardType;

namespace GameBase {
    class Common {
        private int hourSeg;
        /// <summary>
        /// Per-key cache for GetGlobalValue. It stays null until the first call and is never
        /// cleared here, so a value read once is kept for the whole session.
        /// </summary>
        static Dictionary<string, int> GlobalData;

        /// <summary>
        /// Clamps x into [0, MaxW] and y into [0, MaxH], then draws with Unity's integer Range,
        /// whose upper bound is exclusive. For example, x=-3, y=10, MaxW=5, MaxH=8 becomes Range(1,
        /// 8), which yields 1..7. The lower bound is x+1, so the clamped x itself is never returned
        /// unless Range gets equal bounds.
        /// </summary>
        public static int RandomNum(int x, int y, int MaxW, int MaxH) {
            x = x >= 0 ? x : 0;
            x = x <= MaxW ? x : MaxW;
            y = y >= 0 ? y : 0;
            y = y <= MaxH ? y : MaxH;
            return (int)(UnityEngine.Random.Range(x + 1, y));
        }

        /// <summary>
        /// Returns an integer in [x, y). Unity's integer Range excludes the upper bound.
        /// </summary>
        public static int RandomNum(int x, int y) {
            return UnityEngine.Random.Range(x, y);
        }

        /// <summary>
        /// Weighted pick that returns an index into idList, with element [1] of each array as the
        /// weight. Each index i owns the cumulative slice [pmin, pmax] of [0, 1], and r is tested
        /// against the slices in order. With weights 1 and 3, index 0 owns [0, 0.25] and index 1
        /// owns [0.25, 1]. Slice edges are inclusive, so r = 0.25 goes to index 0 because it is
        /// tested first.
        /// </summary>
        public static int RandomId(List<int[]> idList) {
            // A single entry is returned without drawing. An empty list skips the loop and also
            // yields 0.
            if (idList.Count == 1)
                return 0;
            float sumWeight = 0;
            idList.ForEach(data => { sumWeight += data[1]; });
            // The float Range includes both ends, so r can be exactly 1.0.
            float r = UnityEngine.Random.Range(0, 1.0f);
            float pmin = 0f;
            float pmax = 0f;
            int ret = 0;
            for (int i = 0; i < idList.Count; i++) {
                pmax += (idList[i][1] / sumWeight);
                if (i == 0)
                    pmin = 0f;
                else
                    pmin += (idList[i - 1][1] / sumWeight);
                // If no slice matches, ret stays 0. This happens, for example, when every weight
                // is 0, because the division then gives NaN and every comparison is false.
                if (r >= pmin && r <= pmax) {
                    ret = i;
                    break;
                }
            }

            return ret;
        }

        /// <summary>
        /// Same cumulative-slice weighted pick as RandomId, but reads each weight from ListInt.n2.
        /// </summary>
        public static int RandomId2(List<ListInt> idList) {
            if (idList.Count == 1)
                return 0;
            float sumWeight = 0;
            idList.ForEach(data => { sumWeight += data.n2; });
            float r = UnityEngine.Random.Range(0, 1.0f);
            float pmin = 0f;
            float pmax = 0f;
            int ret = 0;
            for (int i = 0; i < idList.Count; i++) {
                pmax += (idList[i].n2 / sumWeight);
                if (i == 0)
                    pmin = 0f;
                else
                    pmin += (idList[i - 1].n2 / sumWeight);
                if (r >= pmin && r <= pmax) {
                    ret = i;
                    break;
                }
            }

            return ret;
        }

        /// <summary>
        /// Builds numeral text from mon's decimal digits. Digits are walked from the last to the
        /// first, and zeroNum counts the digits already handled, so it equals the place of the
        /// current digit. A nonzero digit adds numBig[digit] followed by the unit numBig1[place-1].
        /// At place 0 it adds only numBig[digit]. For 105: '5' gives numBig[5], the '0' gives
        /// numBig[0], and '1' gives numBig[1]+numBig1[1], in front of the rest. mon = 0 returns an
        /// empty string. A negative mon fails at the '-' character in Convert.ToInt32.
        /// </summary>
        public static String SwitchBigNum(int mon) {
            String Ret = "";
            String sMon = mon.ToString();
            int Length = sMon.Length;
            int zeroNum = 0;
            bool isFirstZero = false;
            bool isPreZero = false;
            for (int i = Length - 1; i >= 0; i--) {
                int sInt = System.Convert.ToInt32(sMon.Substring(i, 1));
                // Set when the units digit is 0. Because isFirstZero is never reset, every later
                // zero then adds nothing. So 1050 gives numBig[1]+numBig1[2]+numBig[5]+numBig1[0],
                // with no numBig[0] for the inner zero.
                if (zeroNum == 0 && sInt == 0) {
                    isFirstZero = true;
                    zeroNum++;
                }
                else if (sInt == 0 && isFirstZero) {
                    zeroNum++;
                }
                else if (sInt == 0 && !isFirstZero) {
                    zeroNum++;
                    if (!isPreZero) {
                        Ret = Constant.numBig[0] + Ret;
                    }

                    isPreZero = true;
                    continue;
                }
                else {
                    isPreZero = false;
                    if (zeroNum > 0) {
                        // For two-digit numbers that start with 1, only the unit numBig1[0] is
                        // written, without numBig[1]. 12 becomes numBig1[0]+numBig[2].
                        if (Length == 2 && sInt == 1) {
                            Ret = Constant.numBig1[0] + Ret;
                        }
                        else {
                            Ret = Constant.numBig[sInt] + Constant.numBig1[zeroNum - 1] + Ret;
                        }
                    }
                    else {
                        Ret = Constant.numBig[sInt] + Ret;
                    }

                    zeroNum++;
                }
            }

            return Ret;
        }

        /// <summary>
        /// Maps an hour into twelve two-hour segments numbered 0..11. Segment 0 wraps around
        /// midnight and covers 23 and 0. The first test also sends any negative hour or any hour
        /// above 23 to segment 0; hour 8, for example, gives 4.
        /// </summary>
        public static int _swithSeg(int hour) {
            if (hour >= 23 || hour < 1) {
                return 0; //子时
            }
            else if (hour >= 1 && hour < 3) {
                return 1; //丑时
            }
            else if (hour >= 3 && hour < 5) {
                return 2; //寅时
            }
            else if (hour >= 5 && hour < 7) {
                return 3; //卯时
            }
            else if (hour >= 7 && hour < 9) {
                return 4; //辰时
            }
            else if (hour >= 9 && hour < 11) {
                return 5; //巳时
            }
            else if (hour >= 11 && hour < 13) {
                return 6; //午时
            }
            else if (hour >= 13 && hour < 15) {
                return 7; //未时
            }
            else if (hour >= 15 && hour < 17) {
                return 8; //申时
            }
            else if (hour >= 17 && hour < 19) {
                return 9; //酉时
            }
            else if (hour >= 19 && hour < 21) {
                return 10; //戌时
            }
            else if (hour >= 21 && hour < 23) {
                return 11; //亥时
            }

            return 0;
        }

        /// <summary>
        /// Splits a second count into 1-based year, month, day and hour positions by repeated
        /// ceiling division with the Constant unit sizes. Each step subtracts the whole units
        /// already used before dividing the remainder. Because ceiling does not advance at an exact
        /// boundary, a value exactly equal to _yearUnit is still year 1, while 0 gives year 0. The
        /// day is only used to derive the hour, and the text contains year, month and the hour's
        /// segment name.
        /// </summary>
        public static string FormatTime(double second) {
            double jtSecond = second;
            int year = (int)Math.Ceiling(jtSecond / Constant._yearUnit);
            int dYear = (int)Math.Ceiling(
                (jtSecond - (year - 1) * Constant._yearUnit) /
                Constant._monUnit);
            int day = (int)Math.Ceiling(
                (jtSecond - (year - 1) * Constant._yearUnit - (dYear - 1) * Constant._monUnit)
                / Constant._dayUnit);
            int hour = (int)Math.Ceiling(
                (jtSecond - (year - 1) * Constant._yearUnit - (dYear - 1) * Constant._monUnit -
                 (day - 1) * Constant._dayUnit)
                / Constant._hourUnit);
            string sMon = SwitchBigNum(dYear) + "月";
            string sYear = SwitchBigNum(year) + "年";
            string sHour = Constant.hourBig[_swithSeg(hour)];
            string lStr = sYear + sMon + sHour;
            return lStr;
        }

        /// <summary>
        /// Same ceiling breakdown as FormatTime, but the input is in milliseconds, which is why it
        /// divides by 1000 first. It returns the raw {year, month, hour} values instead of text.
        /// The hour is not mapped to a segment.
        /// </summary>
        public static int[] FormatTime3(double tick) {
            tick = tick / 1000;
            int year = (int)Math.Ceiling(tick / Constant._yearUnit);
            int dYear = (int)Math.Ceiling(
                (tick - (year - 1) * Constant._yearUnit) /
                Constant._monUnit);
            int day = (int)Math.Ceiling(
                (tick - (year - 1) * Constant._yearUnit - (dYear - 1) * Constant._monUnit)
                / Constant._dayUnit);
            int hour = (int)Math.Ceiling(
                (tick - (year - 1) * Constant._yearUnit - (dYear - 1) * Constant._monUnit -
                 (day - 1) * Constant._dayUnit)
                / Constant._hourUnit);
            return new int[] { year, dYear, hour };
        }

        /// <summary>
        /// Treats mtime as milliseconds after 1970-01-01 00:00 with no time-zone conversion. Only
        /// the time of day is returned, in the current culture's long time pattern.
        /// </summary>
        public static string FormatTime2(double mtime) {
            var bTime = new DateTime(1970, 1, 1, 0, 0, 0);
            var lTime = bTime.AddMilliseconds(mtime);
            return lTime.ToLongTimeString();
        }

        /// <summary>
        /// Formats a millisecond duration as whole years and months, using floor division. If the
        /// hour count of the leftover exceeds 1, it rounds the month count up by one. For example,
        /// a leftover of 1.5 hour units gives ceil = 2, so month++. A leftover within one hour unit
        /// adds nothing. With no whole year and no counted month the result is an empty string, for
        /// example when dtick = 0.
        /// </summary>
        public static string FormatTime4(double dtick) {
            int year = 0;
            double second = dtick / 1000;
            if (second >= Constant._yearUnit) {
                year = (int)Math.Floor(second / Constant._yearUnit);
                second -= Constant._yearUnit * year;
            }

            int month = 0;
            if (second >= Constant._monUnit) {
                month = (int)Math.Floor(second / Constant._monUnit);
                second -= Constant._monUnit * month;
            }

            int hour = (int)Math.Ceiling(second / Constant._hourUnit);
            // The extra month is not carried into the year, so the month figure can reach the
            // number of months in a year.
            if (hour > 1) {
                month++;
            }

            string str = "";
            if (year > 0) {
                str += SwitchBigNum(year) + "年";
            }

            if (month > 0) {
                str += SwitchBigNum(month) + "月";
            }

            return str;
        }
        
        /// <summary>
        /// Performs the same steps as FormatTime4 and returns the same text for every input.
        /// </summary>
        public static string FormatTime5(double dtick) {
            int year = 0;
            double second = dtick / 1000;
            if (second >= Constant._yearUnit) {
                year = (int)Math.Floor(second / Constant._yearUnit);
                second -= Constant._yearUnit * year;
            }

            int month = 0;
            if (second >= Constant._monUnit) {
                month = (int)Math.Floor(second / Constant._monUnit);
                second -= Constant._monUnit * month;
            }

            int hour = (int)Math.Ceiling(second / Constant._hourUnit);
            if (hour > 1) {
                month++;
            }

            string str = "";
            if (year > 0) {
                str += SwitchBigNum(year) + "年";
            }

            if (month > 0) {
                str += SwitchBigNum(month) + "月";
            }

            return str;
        }

        /// <summary>
        /// Adds each AttrInfo value into roleAttr under the "word" column of its "data_dic" row.
        /// roleAttr is changed in place. Repeated ids accumulate, and a null or empty list leaves
        /// roleAttr as it was.
        /// </summary>
        public static void AddAttr(List<AttrInfo> attrList, Dictionary<string, float> roleAttr) {
            if (attrList == null || attrList.Count == 0)
                return;
            var dicConfig = GameMgr.GameDataConfig.getConfig("data_dic");
            string key = "";
            foreach (var item in attrList) {
                key = (string)(dicConfig[item.id]["word"]);
                if (roleAttr.ContainsKey(key)) {
                    roleAttr[key] += item.value;
                }
                else {
                    roleAttr.Add(key, item.value);
                }
            }
        }

        /// <summary>
        /// Multiplies every value by (1 + rate). With rate 0.1, 50 becomes 55; with rate -1 every
        /// value becomes 0. Rate 0 returns early because the pass would change nothing.
        /// </summary>
        public static void SacleAttr(float rate, Dictionary<string, float> roleAttr) {
            if (rate == 0)
                return;
            // The keys are copied first so the loop does not enumerate the dictionary it writes
            // to. Writing through the indexer while enumerating Keys can invalidate the
            // enumerator.
            var keyList = new List<string>();
            keyList.AddRange(roleAttr.Keys);
            foreach (var key in keyList) {
                roleAttr[key] = roleAttr[key] * (1 + rate);
            }
        }

        /// <summary>
        /// Returns the integer "value" column of a "data_global" row and caches it per key. Only
        /// the first call for a key reads the config, so later config changes are not seen.
        /// </summary>
        public static int GetGlobalValue(string key) {
            if (GlobalData == null) {
                GlobalData = new Dictionary<string, int>();
            }

            if (GlobalData.ContainsKey(key)) {
                return GlobalData[key];
            }

            int value = (int)(GameMgr.GameDataConfig.GetIntance().getBehaviorConfigData("data_global", key)["value"]);
            GlobalData.Add(key, value);
            return value;
        }

        /// <summary>
        /// Wraps txt in a Unity rich-text color tag. ColorText("blue", "x") yields "&lt;color=" +
        /// Constant.StringColorBule + "&gt;x&lt;/color&gt;". Names SwitchColor does not know are
        /// inserted as given.
        /// </summary>
        public static String ColorText(String color, String txt) {
            String _color = SwitchColor(color);
            return "<color=" + _color + ">" + txt + "</color>";
        }

        /// <summary>
        /// Maps short color names to Constant strings. The constant names do not all match the key:
        /// "red" returns StringColorPink, "red2" StringColorRed, and "orange" StringColorYellow.
        /// The default passes the input through unchanged.
        /// </summary>
        public static String SwitchColor(String color) {
            switch (color) {
                case "blue":
                    return Constant.StringColorBule;
                case "red":
                    return Constant.StringColorPink;
                case "red2":
                    return Constant.StringColorRed;
                case "orange":
                    return Constant.StringColorYellow;
                case "green":
                    return Constant.StringColorGreen2;
                case "white":
                    return Constant.StringColorWhite;
                case "black":
                    return Constant.StringColorBlack;
                default:
                    return color;
            }
        }

        /// <summary>
        /// Replaces each [type:color:value] tag with colored text. Type 0 shows value itself. Type
        /// 1 shows the player's name and ignores value. Types 2 and 3 look value up as an id in
        /// "data_clerk" or "data_stress_spec" and fall back to the raw id text when no row exists.
        /// Tags with another type number are left in place. An empty string returns at once.
        /// </summary>
        public static string convHtml(string str) {
            if (str.Length == 0)
                return str;
            //匹配[0:blue:名字] 或者[1:none:名字]
            MatchCollection NameList = Regex.Matches(str, @"\[([^\[\]]*?):([^\[\]]*?):([^\[\]]*?)\]");
            string ret = string.Copy(str);

            foreach (Match item in NameList) {
                // Strips the surrounding brackets: "[0:blue:Li]" becomes "0:blue:Li".
                string tagString = item.ToString();
                tagString = tagString.Substring(1, tagString.Length - 2);
                string[] strs = tagString.Split(':');
                if (strs.Length == 3) {
                    // A non-numeric type part makes int.Parse throw, so every matched three-part
                    // tag must begin with an integer.
                    int type = int.Parse(strs[0]);
                    String color = strs[1];
                    if (type == 0) {
                        String value = strs[2];
                        // Replace rewrites every occurrence of this exact tag at once. A later
                        // match with the same text then finds nothing left to replace.
                        ret = ret.Replace(item.ToString(), Common.ColorText(color, value));
                    }
                    else if (type == 1) {
                        String value = Control.PlayerCtrl.GetIntance().GetPlayerName();
                        ret = ret.Replace(item.ToString(), Common.ColorText(color, value));
                    }
                    else if (type == 2) {
                        var staticId = int.Parse(strs[2]);
                        var clerkConfig = GameMgr.GameDataConfig.getConfigData("data_clerk", staticId);
                        if (clerkConfig != null) {
                            ret = ret.Replace(item.ToString(), Common.ColorText(color, (String)(clerkConfig["name"])));
                        }
                        else {
                            ret = ret.Replace(item.ToString(), Common.ColorText(color, strs[2]));
                        }
                    }
                    else if (type == 3) {
                        var staticId = int.Parse(strs[2]);
                        var factionConfig = GameMgr.GameDataConfig.getConfigData("data_stress_spec", staticId);
                        if (factionConfig != null) {
                            ret = ret.Replace(item.ToString(),
                                Common.ColorText(color, (String)(factionConfig["name"])));
                        }
                        else {
                            ret = ret.Replace(item.ToString(), Common.ColorText(color, strs[2]));
                        }
                    }
                }
            }

            return ret;
        }

        //获取有效长度
        public static int GetStrLen(string str) {
            // Length as it appears after tag substitution. Every three-part bracket tag counts as
            // the two characters of the placeholder, whatever the name it would show. For example,
            // "ab[0:blue:xyz]" gives 4. Unlike convHtml, the type part is not parsed, so any
            // three-part tag counts.
            if (str.Length == 0)
                return 0;
            //匹配[0:blue:名字] 或者[1:none:名字]
            MatchCollection NameList = Regex.Matches(str, @"\[([^\[\]]*?):([^\[\]]*?):([^\[\]]*?)\]");
            string ret = string.Copy(str);

            foreach (Match item in NameList) {
                string tagString = item.ToString();
                tagString = tagString.Substring(1, tagString.Length - 2);
                string[] strs = tagString.Split(':');
                if (strs.Length == 3) {
                    ret = ret.Replace(item.ToString(), "长度");
                }
            }

            return ret.Length;
        }

        //按字符串长度分割
        public static List<String> SplitStringByLen(string str, int len) {
            List<String> ret = new List<String>();


            var val = str;
            while (true) {
                if (len >= val.Length) {
                    ret.Add(val);
                    break;
                }

                var strShot = val.Substring(0, len);
                ret.Add(strShot);
                val = val.Substring(len);
            }

            return ret;
        }

        /// <summary>
        /// Writes the abbreviated FormatMoney text and returns true only when money is at least
        /// 100000. On false the label is not touched, so the caller sets the plain text itself.
        /// </summary>
        public static bool SetMoneyShow(Text txtMoney, int money) {
            if (money >= 10000 * 10000) {
                txtMoney.text = FormatMoney(money);
                return true;
            }

            if (money >= 100000) {
                txtMoney.text = FormatMoney(money);
                return true;
            }

            return false;
        }

        //金额格式化显示模式
        public static string FormatMoney(int money) {
            if (money >= 10000 * 10000) {
                double s = Math.Round((float)money / (float)(10000 * 10000), 1);
                return s + "y";
            }

            if (money >= 100000) {
                return Math.Round((float)money / (float)(10000), 1) + "w";
            }

            return money.ToString();
        }

        private static string FormatMapResName(string name) {
            return "mapnew-room-table-" + name;
        }

        /// <summary>
        /// GetTableSpr and GetTableSeatSpr build the same resource name, so for a given res they
        /// return the same sprite.
        /// </summary>
        public static Sprite GetTableSpr(string res) {
            return GameMgr.TextrueManager.GetMapSpr(FormatMapResName(res));
        }

        public static Sprite GetRugSpr(string res) {
            return GameMgr.TextrueManager.GetMapSpr("mapnew-room-floor-diban1-" + res);
        }

        public static Sprite GetTableSeatSpr(string res) {
            return GameMgr.TextrueManager.GetMapSpr(FormatMapResName(res));
        }

        /// <summary>
        /// Labels the four listed ItemType values, and every other value gets the generic item
        /// label.
        /// </summary>
        public static string GetTypeName(int itemType) {
            switch ((ItemType)itemType) {
                case ItemType.MONEY: return "货币";
                case ItemType.FOOD: return "食材";
                case ItemType.BOOK: return "书籍";
                case ItemType.TABLE: return "设施";
            }

            return "道具";
        }

        /// <summary>
        /// Returns an empty string for menu types not listed.
        /// </summary>
        public static string GetMenuTypeName(int type) {
            switch ((MenuType)type) {
                case MenuType.CAKE: return "主食";
                case MenuType.MAIN: return "主菜";
                case MenuType.SOUP: return "小菜";
                case MenuType.DRINK: return "酒水";
                case MenuType.ALL: return "全部";
            }

            return "";
        }

        /// <summary>
        /// States 1 to 4 have their own sprite, and any other value keeps the state 1 sprite.
        /// </summary>
        public static Sprite GetRoleStateSpr(int state) {
            String res = "UIPublic-wei01";
            switch (state) {
                case 1:
                    res = "UIPublic-wei01";
                    break;
                case 2:
                    res = "UIPublic-shu01";
                    break;
                case 3:
                    res = "UIPublic-wu01";
                    break;
                case 4:
                    res = "UIPublic-qun01";
                    break;
            }

            return GameMgr.TextrueManager.GetUISpr(res);
        }

        /// <summary>
        /// Any value outside 1 to 3 gets the same name as state 4.
        /// </summary>
        public static string GetRoleStateName(int state) {
            String name = "群雄";
            switch (state) {
                case 1:
                    name = "魏国";
                    break;
                case 2:
                    name = "蜀国";
                    break;
                case 3:
                    name = "吴国";
                    break;
                case 4:
                    name = "群雄";
                    break;
            }

            return name;
        }

        /// <summary>
        /// States 4, 1 and any other value all use the "weiguo" map sprite.
        /// </summary>
        public static Sprite GetTravelMapSpr(int state) {
            String res = "weiguo";
            switch (state) {
                case 1:
                    res = "weiguo";
                    break;
                case 2:
                    res = "shuguo";
                    break;
                case 3:
                    res = "wuguo";
                    break;
                case 4:
                    res = "weiguo";
                    break;
            }

            return GameMgr.TextrueManager.GetUISpr(res);
        }

        /// <summary>
        /// Loads from the "mainlayer.ui" bundle, and any value outside 1 to 4 gets the season 1
        /// sprite.
        /// </summary>
        public static Sprite GetSeaonSprite(int season) {
            switch (season) {
                case 1:
                    return GameMgr.TextrueManager.getInstance()
                        .LoadBundleSprite("mainlayer.ui", "UIMain-chun");
                case 2:
                    return GameMgr.TextrueManager.getInstance()
                        .LoadBundleSprite("mainlayer.ui", "UIMain-xia");
                case 3:
                    return GameMgr.TextrueManager.getInstance()
                        .LoadBundleSprite("mainlayer.ui", "UIMain-qiu");
                case 4:
                    return GameMgr.TextrueManager.getInstance()
                        .LoadBundleSprite("mainlayer.ui", "UIMain-dong");
                default:
                    return GameMgr.TextrueManager.getInstance()
                        .LoadBundleSprite("mainlayer.ui", "UIMain-chun");
            }
        }

        /// <summary>
        /// The image suffix does not follow the type number: type 1 uses _3 and type 3 uses _4.
        /// Unknown types get the same image as type 2.
        /// </summary>
        public static Sprite GetLikeSprite(int type) {
            switch (type) {
                //觉得难吃
                case 1:
                    return GameMgr.TextrueManager.GetUISpr("UIMain-KouBei_BiaoQing_3");
                //觉得一般
                case 2:
                    return GameMgr.TextrueManager.GetUISpr("UIMain-KouBei_BiaoQing_2");
                //觉得还不错
                case 3:
                    return GameMgr.TextrueManager.GetUISpr("UIMain-KouBei_BiaoQing_4");
                default:
                    return GameMgr.TextrueManager.GetUISpr("UIMain-KouBei_BiaoQing_2");
            }
        }

        /// <summary>
        /// Moods not listed get the NORMAL sprite.
        /// </summary>
        public static Sprite GetMoodSprite(MoodType type) {
            switch (type) {
                //生气
                case MoodType.ANGRY:
                    return GameMgr.TextrueManager.GetUISpr("UIPublic-Clerk-xinqing01");
                //平淡
                case MoodType.NORMAL:
                    return GameMgr.TextrueManager.GetUISpr("UIPublic-Clerk-xinqing02");
                //高兴
                case MoodType.HAPPY:
                    return GameMgr.TextrueManager.GetUISpr("UIPublic-Clerk-xinqing03");
                default:
                    return GameMgr.TextrueManager.GetUISpr("UIPublic-Clerk-xinqing02");
            }
        }

        /// <summary>
        /// Returns 3, 2 or 1 for the first, second and third month of each three-month block
        /// starting at months 1, 4, 7 and 10. This counts the months left in the block, including
        /// mon itself. Any value not listed, including those outside 1 to 12, also returns 1.
        /// </summary>
        public static int SeasonMonTimeCheck(int mon) {
            switch (mon) {
                case 1: //正月
                case 4: //四月
                case 7: //七月
                case 10: //十月
                    return 3;
                case 2: //二月
                case 5: //五月
                case 8: //八月
                case 11: //十一月
                    return 2;
            }

            return 1;
        }

        public static Sprite GetRoleStateSpr2(int state) {
            return GetRoleStateSpr(state);
        }

        /// <summary>
        /// Customer and clerk heads share the "RoleHead-" prefix, so the same res gives the same
        /// sprite.
        /// </summary>
        public static Sprite GetCustomerRoleSpr(String res) {
            return GameMgr.TextrueManager.GetUISpr("RoleHead-" + res);
        }

        public static Sprite GetClerkRoleSpr(String res) {
            return GameMgr.TextrueManager.GetUISpr("RoleHead-" + res);
        }

        public static Sprite GetFoodLvSprBg(int lv) {
            return GameMgr.TextrueManager.GetUISpr("UIPublic-Food-Lv" + lv);
        }

        /// <summary>
        /// Rounds max up to the next fixed scale step, which is used as a progress maximum. For
        /// example, 750 gives 1000 and 20000 gives 20000. Values above 50000, and NaN, match no
        /// branch and keep the initial 100.
        /// </summary>
        public static float GetMaxChat(double max) {
            float maxProgress = 100;
            if (max <= 100) {
                maxProgress = 100;
            }
            else if (max > 100 && max <= 500) {
                maxProgress = 500;
            }
            else if (max > 500 && max <= 1000) {
                maxProgress = 1000;
            }
            else if (max > 1000 && max <= 2000) {
                maxProgress = 2000;
            }
            else if (max > 2000 && max <= 5000) {
                maxProgress = 5000;
            }
            else if (max > 5000 && max <= 10000) {
                maxProgress = 10000;
            }
            else if (max > 10000 && max <= 20000) {
                maxProgress = 20000;
            }
            else if (max > 20000 && max <= 50000) {
                maxProgress = 50000;
            }

            return maxProgress;
        }

        public static void AddBtnAni2(GameObject obj) {
            AddBtnAni4(obj);
        }

        /// <summary>
        /// Reuses an existing "btnAni" child by restarting it, so repeated calls never stack a
        /// second copy. Otherwise it creates one from the BtnAni3 prefab.
        /// </summary>
        public static void AddBtnAni3(GameObject obj) {
            var animationObj = obj.transform.Find("btnAni");
            if (animationObj != null) {
                animationObj.gameObject.GetComponent<BtnAni>().ResetAni();
                return;
            }

            var prefab = GameMgr.TextrueManager.GetUIObj("BtnAni3");
            GameObject pobj = (GameObject)GameObject.Instantiate(prefab);
            // SetParent keeps the world transform by default, so scale, rotation and position are
            // reassigned in local space right after.
            pobj.transform.SetParent(obj.transform);
            pobj.transform.localScale = Vector3.one;
            pobj.transform.localEulerAngles = new Vector3(0, 0, 0);
            //右侧朝向
            pobj.transform.localPosition = new Vector3(100, 0, 0);
            // This name is how later AddBtnAni calls and StopAni find the child.
            pobj.name = "btnAni";
        }

        public static void AddBtnAni4(GameObject obj) {
            var animationObj = obj.transform.Find("btnAni");
            if (animationObj != null) {
                animationObj.gameObject.GetComponent<BtnAni>().ResetAni();
                return;
            }

            // GetLocalCorners fills the corners in the order bottom-left, top-left, top-right,
            // bottom-right, so corners[2] is the top-right corner in the button's own space. This
            // anchors the animation to the button's size, not to a fixed offset.
            Vector3[] corners = new Vector3[4];
            obj.GetComponent<RectTransform>().GetLocalCorners(corners);

            var prefab = GameMgr.TextrueManager.GetUIObj("BtnAni3");
            GameObject pobj = (GameObject)GameObject.Instantiate(prefab);
            pobj.transform.SetParent(obj.transform);
            pobj.transform.localScale = Vector3.one;
            pobj.transform.localEulerAngles = new Vector3(0, 0, 0);
            //右侧朝向
            pobj.transform.localPosition = corners[2];
            pobj.name = "btnAni";
        }

        /// <summary>
        /// Destroy takes effect at the end of the frame. An AddBtnAni call in the same frame can
        /// still find this child and restart it instead of creating a new one.
        /// </summary>
        public static void StopAni(GameObject obj) {
            var animationObj = obj.transform.Find("btnAni");
            if (animationObj != null) {
                GameObject.Destroy(animationObj.gameObject);
                return;
            }
        }

        /// <summary>
        /// Picks one line at random from the semicolon-separated "talk" column. "a;b;c" gives
        /// Range(0, 3), so index 0 to 2. A missing row or empty text returns an empty string. A
        /// trailing semicolon adds an empty entry that can be picked.
        /// </summary>
        public static string GetClerkTalk(int sayType) {
            var sayConfig = GameMgr.GameDataConfig.getConfigData("data_clerk_talk", sayType);
            if (sayConfig == null) {
                return "";
            }

            var strSays = (String)(sayConfig["talk"]);
            if (strSays.Length == 0)
                return "";
            var says = strSays.Split(';');
            var index = UnityEngine.Random.Range(0, says.Length);
            return says[index];
        }

        /// <summary>
        /// Reads the "mean" column of the same "data_dic" row whose "word" column AddAttr uses as a
        /// dictionary key.
        /// </summary>
        public static string GetAttrName(int key) {
            var dicConfig = GameMgr.GameDataConfig.getConfigData("data_dic", key);
            return (String)(dicConfig["mean"]);
        }

        /// <summary>
        /// Opens the task talk UI with the task id and descIndex. The default -1 is passed on as
        /// is, and nothing opens when the task row is missing.
        /// </summary>
        public static void SetTasktalk(int id, int descIndex = -1) {
            var taskConfig = GameMgr.GameDataConfig.getConfigData("data_task", id);
            if (taskConfig == null) {
                return;
            }

            var data = new TaskTalkData();
            data.taskId = id;
            data.descIndex = descIndex;
            UIMgr.OpenUI("UITaskTalk", data);
        }

        /// <summary>
        /// DateTime subtraction compares ticks and ignores Kind, so this is the whole number of
        /// seconds since 1970-01-01 00:00 measured on the UTC clock.
        /// </summary>
        public static double GetNowSeconds() {
            DateTime startTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Local);
            return Math.Round((DateTime.UtcNow - startTime).TotalSeconds);
        }

        /// <summary>
        /// Grays or restores the Image and Text on obj and on its descendants.
        /// GetComponentsInChildren includes obj itself, so the root is set twice, which leaves the
        /// same material. By default it skips inactive children, and those keep their material.
        /// </summary>
        public static void GrayObj(GameObject obj, bool b) {
            var img = obj.GetComponent<Image>();
            if (img != null) {
                GrayImage(img, b);
            }

            var txt = obj.GetComponent<Text>();
            if (txt != null) {
                GrayText(txt, b);
            }

            var comps = obj.GetComponentsInChildren<Transform>();
            foreach (var comp in comps) {
                var cpobj = comp.gameObject;
                var childImg = cpobj.GetComponent<Image>();
                if (childImg != null) {
                    GrayImage(childImg, b);
                }

                var childTxt = cpobj.GetComponent<Text>();
                if (childTxt != null) {
                    GrayText(childTxt, b);
                }
            }
        }

        /// <summary>
        /// true assigns the gray material from Resources, and false sets null so the image falls
        /// back to the default UI material. GrayText uses the same asset.
        /// </summary>
        public static void GrayImage(Image img, bool b) {
            if (b) {
                Material m = Resources.Load<Material>("shader/GrayImgMat");
                img.material = m;
            }
            else {
                img.material = null;
            }
        }

        public static void GrayText(Text txt, bool b) {
            if (b) {
                Material m = Resources.Load<Material>("shader/GrayImgMat");
                txt.material = m;
            }
            else {
                txt.material = null;
            }
        }

        /// <summary>
        /// Uses a separate gray material asset, but false still resets to the default material.
        /// </summary>
        public static void GrayImage2(Image img, bool b) {
            if (b) {
                Material m = Resources.Load<Material>("shader/GrayImgMat2");
                img.material = m;
            }
            else {
                img.material = null;
            }
        }

        /// <summary>
        /// 0 and unknown codes set null, which restores the default UI material. Codes 1 to 6 load
        /// a tint material.
        /// </summary>
        public static void SetImageMatColor(Image img, int color) {
            switch (color) {
                case 0:
                    img.material = null;
                    break;
                case 1:
                    img.material = Resources.Load<Material>("shader/ImageColor_Black");
                    break;
                case 2:
                    img.material = Resources.Load<Material>("shader/ImageColor_Red");
                    break;
                case 3:
                    img.material = Resources.Load<Material>("shader/ImageColor_Green");
                    break;
                case 4:
                    img.material = Resources.Load<Material>("shader/ImageColor_Yellow");
                    break;
                case 5:
                    img.material = Resources.Load<Material>("shader/ImageColor_Purple");
                    break;
                case 6:
                    img.material = Resources.Load<Material>("shader/ImageColor_White");
                    break;
                default:
                    img.material = null;
                    break;
            }
        }

        /// <summary>
        /// Unlike the Image version, 0 and unknown codes load an explicit default sprite material
        /// instead of setting null.
        /// </summary>
        public static void SetSpriteMatColor(SpriteRenderer img, int color) {
            switch (color) {
                case 0:
                    img.material = Resources.Load<Material>("shader/SpriteColor_Default");
                    break;
                case 1:
                    img.material = Resources.Load<Material>("shader/SpriteColor_Black");
                    break;
                case 2:
                    img.material = Resources.Load<Material>("shader/SpriteColor_Red");
                    break;
                case 3:
                    img.material = Resources.Load<Material>("shader/SpriteColor_Green");
                    break;
                case 4:
                    img.material = Resources.Load<Material>("shader/SpriteColor_Yellow");
                    break;
                case 5:
                    img.material = Resources.Load<Material>("shader/SpriteColor_Purple");
                    break;
                case 6:
                    img.material = Resources.Load<Material>("shader/SpriteColor_White");
                    break;
                default:
                    img.material = Resources.Load<Material>("shader/SpriteColor_Default");
                    break;
            }
        }

        /// <summary>
        /// Removes everything from '&lt;' to the next '&gt;', then every '&amp;...;' sequence.
        /// "&lt;b&gt;a&amp;nbsp;b&lt;/b&gt;" becomes "ab". Any plain text lying between a '&lt;'
        /// and a later '&gt;' is removed as well.
        /// </summary>
        public static string NoHtml(string html) {
            //去除html标记和&nbsp;等转义内容
            return Regex.Replace(Regex.Replace(html, @"<[^>]+>", ""), @"&[^;]+;", "");
        }

        /// <summary>
        /// The reward row's "type" chooses the loader. Clerks and customers use the role-head
        /// sprites, tables use the map sprite, and the five listed item-like types use the
        /// "ItemIcon-" atlas name. Every other type gets the "item_none" icon.
        /// </summary>
        public static Sprite GetRewardItemIcon(int rewardId) {
            var rewardConfig = GameMgr.GameDataConfig.getConfigData("data_reward", rewardId);
            switch ((RewardType)(int)(rewardConfig["type"])) {
                case RewardType.CLERK:
                    return GetClerkRoleSpr((String)(rewardConfig["icon"]));
                case RewardType.CUSTOMER:
                    return GetCustomerRoleSpr((String)(rewardConfig["icon"]));
                case RewardType.TABLE:
                    return GetTableSpr((String)(rewardConfig["icon"]));
                case RewardType.MENU:
                case RewardType.ITEM:
                case RewardType.STEP:
                case RewardType.COLLECT:
                case RewardType.BUFF:
                    return GameMgr.TextrueManager.GetUISpr("ItemIcon-" + (String)(rewardConfig["icon"]));
                default:
                    return GameMgr.TextrueManager.GetUISpr("ItemIcon-item_none");
            }
        }
    }
}
