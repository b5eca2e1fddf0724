/*
 * Offers the languages as a scrolling list and passes the chosen one, as a language index, to the
 * ChangeLanguage level at menu slot 31. Menu positions follow display order, which differs from
 * language index order, so Select translates one to the other before the transition. The back item
 * and cancel both return to menu level 19.
 */
using DialogEdit;
using ProjectTower.player;
using Microsoft.Xna.Framework;

namespace ProjectTower.menu.levels
{
    public class LanguageOptions : MenuLevel
    {
        /// <summary>
        /// These are menu positions of the entries, not language indices; Select maps each position
        /// to its index.
        /// </summary>
        public const int ENGLISH = 0;
        public const int FRENCH = 1;
        public const int ITALIAN = 2;
        public const int GERMAN = 3;
        public const int SPANISH = 4;
        public const int PORTUGUESE = 5;
        public const int JAPANESE = 6;
        public const int CHINESE_SIMPLIFIED = 7;
        public const int CHINESE_TRADITIONAL = 8;
		public const int KOREAN = 9;
		public const int RUSSIAN = 10;
		public const int POLISH = 11;
		public const int TURKISH = 12;
		public const int BACK = 13;

		public LanguageOptions()
        {
            title = LocStrings.GetLocString(325);
            showTitle = true;
            // Each language is listed under its own name as a literal rather than a localized
            // string, so these labels do not change with the active language; only the back item
            // is localized.
            item = new MenuItem[]
            {
                new MenuItem(ENGLISH, "English"),
                new MenuItem(FRENCH, "Français"),
                new MenuItem(ITALIAN, "Italiano"),
                new MenuItem(GERMAN, "Deutsch"),
                new MenuItem(SPANISH, "Español"),
                new MenuItem(PORTUGUESE, "Português"),
                new MenuItem(JAPANESE, "日本語"),
                new MenuItem(CHINESE_SIMPLIFIED, "简体中文"),
                new MenuItem(CHINESE_TRADITIONAL, "繁體中文"),
                new MenuItem(KOREAN, "한국어"),
                new MenuItem(RUSSIAN, "Русский"),
                new MenuItem(POLISH, "Polski"),
                new MenuItem(TURKISH, "Türkçe"),
				new MenuItem(BACK, LocStrings.GetLocStr(223))
            };
            optionScroll = true;
        }

        public void Init()
        {

        }

        public override void Select(Player p, int o)
        {
            // Menu positions 0 to 7 map to the same index. Korean, Russian and Polish shift down
            // to 8, 9 and 10, Traditional Chinese becomes 11 and Turkish 12. BACK leaves curLang
            // at 0, which is not used.
            int curLang = 0;
            switch (selected)
            {
                case ENGLISH:
                    curLang = 0;
                    break;
                case FRENCH:
                    curLang = 1;
                    break;
                case ITALIAN:
                    curLang = 2;
                    break;
                case GERMAN:
                    curLang = 3;
                    break;
                case SPANISH:
                    curLang = 4;
                    break;
                case PORTUGUESE:
                    curLang = 5;
                    break;
                case JAPANESE:
                    curLang = 6;
                    break;
                case CHINESE_SIMPLIFIED:
                    curLang = 7;
                    break;
                case CHINESE_TRADITIONAL:
                    curLang = 11;
                    break;
                case KOREAN:
                    curLang = 8;
                    break;
                case RUSSIAN:
                    curLang = 9;
                    break;
                case POLISH:
                    curLang = 10;
                    break;
                case TURKISH:
                    curLang = 12;
                    break;
            }


            switch (selected)
            {
                case ENGLISH:
                case FRENCH:
                case ITALIAN:
                case GERMAN:
                case SPANISH:
                case PORTUGUESE:
                case JAPANESE:
                case CHINESE_SIMPLIFIED:
                case CHINESE_TRADITIONAL:
                case KOREAN:
                case RUSSIAN:
                case POLISH:
                case TURKISH:
					((ChangeLanguage)p.menuMgr.menuLevel[31]).Init(curLang);
                    p.menuMgr.DoLevelTrans(31);
                    break;
                case BACK:
                    p.menuMgr.DoLevelTrans(19);
                    break;
            }
            base.Select(p, o);
        }

        public override void Cancel(Player p, int o)
        {
            p.menuMgr.DoLevelTrans(19);
            base.Cancel(p, o);
        }
    }
}
