#pragma warning disable 1591
// Resource ids of the files under Resources/, as the Android build writes them.

namespace Android
{
    public partial class Resource
    {
        public partial class Drawable
        {
            public const int arrow = 0x7f020000;
            public const int baseline_sync_black_18 = 0x7f020001;
            public const int ic_menu_white_24dp = 0x7f020002;
        }

        public partial class Id
        {
            // The framework's id of the action bar's home button.
            public const int Home = 16908332;
            public const int textViewNone = 0x7f080000;
            public const int downloadDictionaryProgress = 0x7f080001;
            public const int gridView1 = 0x7f080002;
            public const int drawer_layout = 0x7f080003;
            public const int webkit = 0x7f080004;
            public const int nav_view = 0x7f080005;
            public const int left_drawer = 0x7f080006;
            public const int rb_btn = 0x7f080007;
            public const int tv_txt = 0x7f080008;
            public const int download_image = 0x7f080009;
            public const int progressBar = 0x7f08000a;
            public const int txtChinese = 0x7f08000b;
            public const int txtBrowser = 0x7f08000c;
            public const int list = 0x7f08000d;
            public const int btnSeparate = 0x7f08000e;
            public const int btnCombine = 0x7f08000f;
            public const int chapterTitle = 0x7f080010;
            public const int chapterPinyin = 0x7f080011;
            public const int pinyin = 0x7f080012;
            public const int definition = 0x7f080013;
            public const int MenuPaste = 0x7f080014;
            public const int Language = 0x7f080015;
            public const int TermsOfService = 0x7f080016;
            public const int action_delete_cover = 0x7f080017;
            public const int MenuViewCovers = 0x7f080018;
            public const int MenuAnnotate = 0x7f080019;
            public const int MenuReload = 0x7f08001a;
            public const int MenuPrint = 0x7f08001b;
            public const int Settings = 0x7f08001c;
            public const int add_definition = 0x7f08001d;
        }

        public partial class Layout
        {
            public const int Covers = 0x7f030000;
            public const int Viewer = 0x7f030001;
            public const int DictionaryRow = 0x7f030002;
            public const int activity_edit_word = 0x7f030003;
            public const int ChapterRow = 0x7f030004;
            public const int add_word = 0x7f030005;
        }

        public partial class Menu
        {
            public const int covers_menu = 0x7f0c0000;
            public const int covers_delete_menu = 0x7f0c0001;
            public const int viewer_menu = 0x7f0c0002;
            public const int edit_entry_menu = 0x7f0c0003;
        }

        public partial class Mipmap
        {
            public const int ic_launcher = 0x7f040000;
        }

        public partial class String
        {
            public const int app_name = 0x7f090000;
            public const int dictionary_server = 0x7f090001;
            public const int license = 0x7f090002;
        }

        public partial class Xml
        {
            public const int preferences = 0x7f0e0000;
        }
    }
}
