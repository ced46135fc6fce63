// Stands in for the Resource class that the Xamarin.Android build generates from the files in
// src/Resources (resource ids). Written by hand: it mirrors layout/Tabbar.xml, layout/Toolbar.xml,
// the ids declared in them (@+id/...), values/styles.xml, values/strings.xml and mipmap/icon.png;
// keep it in step with those files. The Android host stand-in maps these ids back to the files.
namespace CareWorker.Droid
{
    public partial class Resource
    {
        public partial class Id
        {
            public const int sliding_tabs = 0x7f080000;
            public const int toolbar = 0x7f080001;
        }

        public partial class Layout
        {
            public const int Tabbar = 0x7f0b0000;
            public const int Toolbar = 0x7f0b0001;
        }

        public partial class Mipmap
        {
            public const int icon = 0x7f0d0000;
        }

        public partial class String
        {
            public const int app_name = 0x7f0e0000;
            public const int channel_description = 0x7f0e0001;
            public const int channel_name = 0x7f0e0002;
        }

        public partial class Style
        {
            public const int MainTheme = 0x7f0f0000;
            public const int MainTheme_Base = 0x7f0f0001;
        }
    }
}
