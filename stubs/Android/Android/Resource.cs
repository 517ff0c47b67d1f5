// Part of the plain stand-in of the Android framework: the framework's own resources (android.R) with fixed ids.
namespace Android
{
    public sealed class Resource
    {
        public sealed class Animation
        {
            public const int FadeIn = 0x010a0000;
            public const int FadeOut = 0x010a0001;
            public const int SlideInLeft = 0x010a0002;
            public const int SlideOutRight = 0x010a0003;
        }

        public sealed class Animator
        {
            public const int FadeIn = 0x010b0000;
            public const int FadeOut = 0x010b0001;
        }

        public sealed class Attribute
        {
            public const int TextAppearanceMedium = 0x01010041;
            public const int TextAppearanceMediumInverse = 0x01010042;
        }

        public sealed class Color
        {
            public const int Black = 0x0106000c;
            public const int Transparent = 0x0106000d;
            public const int White = 0x0106000b;
        }

        public sealed class Id
        {
            public const int Button1 = 0x01020019;
            public const int Button2 = 0x0102001a;
            public const int Button3 = 0x0102001b;
            public const int Content = 0x01020002;
            public const int DatePicker = 0x01020030;
            public const int Empty = 0x01020004;
            public const int Home = 0x0102002c;
            public const int List = 0x0102000a;
            public const int Message = 0x0102000b;
            public const int TabContent = 0x01020011;
            public const int TabHost = 0x01020012;
            public const int Tabs = 0x01020013;
            public const int Text1 = 0x01020014;
            public const int Text2 = 0x01020015;
            public const int Title = 0x01020016;
        }

        public sealed class Layout
        {
            public const int SelectDialogItem = 0x01090011;
            public const int SelectDialogMultiChoice = 0x01090010;
            public const int SelectDialogSingleChoice = 0x01090012;
            public const int SimpleDropDownItem1Line = 0x0109000a;
            public const int SimpleListItem1 = 0x01090003;
            public const int SimpleListItem2 = 0x01090004;
            public const int SimpleListItemChecked = 0x01090005;
            public const int SimpleListItemMultipleChoice = 0x01090010 + 0x100;
            public const int SimpleListItemSingleChoice = 0x0109000f;
            public const int SimpleSpinnerDropDownItem = 0x01090009;
            public const int SimpleSpinnerItem = 0x01090008;
        }

        public sealed class String
        {
            public const int Cancel = 0x01040000;
            public const int No = 0x01040009;
            public const int Ok = 0x0104000a;
            public const int Yes = 0x01040013;
        }

        public sealed class Style
        {
            public const int TextAppearanceMedium = 0x01030042;
            public const int TextAppearanceMediumInverse = 0x01030043;
            public const int ThemeDialog = 0x0103000b;
            public const int ThemeHoloDialog = 0x0103006f;
        }
    }
}
