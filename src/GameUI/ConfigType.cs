/*
 * String constants whose values match their own names, so code can name a config table through a
 * checked identifier instead of a bare literal.
 */
namespace GameUI
{
    /// <summary>
    /// Names of the config tables, as GameDataConfig.getConfigData takes them.
    /// </summary>
    public static class ConfigType
    {
        /// <summary>
        /// Each value is used as the table name as written, so editing a string sends every user of
        /// that constant to another table.
        /// </summary>
        public const string data_clerk = "data_clerk";
        public const string data_item = "data_item";
        public const string data_menu = "data_menu";
        public const string data_menu_research = "data_menu_research";
        public const string data_reward = "data_reward";
        public const string data_travel_game1 = "data_travel_game1";
        public const string data_travel_game3 = "data_travel_game3";
    }
}
