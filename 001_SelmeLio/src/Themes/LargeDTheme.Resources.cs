using Xamarin.Forms.Xaml;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace SelmeLio.Themes
{
    public partial class LargeDTheme : global::Xamarin.Forms.ResourceDictionary
    {
        private void InitializeComponent()
        {
            global::Xamarin.Forms.Color color = global::Xamarin.Forms.Color.FromRgba(1.0, 1.0, 1.0, 1.0);
            global::Xamarin.Forms.Color color2 = global::Xamarin.Forms.Color.FromHex("#F5F5F5");
            global::Xamarin.Forms.Color color3 = global::Xamarin.Forms.Color.FromHex("#00000000");
            global::Xamarin.Forms.Color color4 = global::Xamarin.Forms.Color.FromRgba(222, 222, 222, 255);
            global::Xamarin.Forms.Color color5 = global::Xamarin.Forms.Color.FromHex("#DEDEDE");
            global::Xamarin.Forms.Color color6 = global::Xamarin.Forms.Color.FromRgba(0, 0, 0, 255);
            global::Xamarin.Forms.Color color7 = global::Xamarin.Forms.Color.FromHex("#FFFFFF");
            global::Xamarin.Forms.Color color8 = global::Xamarin.Forms.Color.FromRgba(255, 255, 255, 136);
            global::Xamarin.Forms.Color color9 = global::Xamarin.Forms.Color.FromHex("#FF0000");
            global::Xamarin.Forms.Color color10 = global::Xamarin.Forms.Color.FromHex("#FFFFFF");
            global::Xamarin.Forms.Color color11 = global::Xamarin.Forms.Color.FromHex("#FFB68A");
            global::Xamarin.Forms.Color color12 = global::Xamarin.Forms.Color.FromRgb(255, 255, 255);
            global::Xamarin.Forms.Color color13 = global::Xamarin.Forms.Color.FromRgba(255, 0, 0, 255);
            global::Xamarin.Forms.Font font = new FontTypeConverter().ConvertFromInvariantString("18") is Font fontResult ? fontResult : default(Font);

            Add("Primary", color);
            Add("NavigationBarColor", color2);
            Add("TransparentColor", color3);
            Add("BottomNewsDateColor", color4);
            Add("BottomNewsModelColor", color5);
            Add("BlackColor", color6);
            Add("WhiteColor", color7);
            Add("WhiteInColor", color8);
            Add("TabBarBackgroundColor", color9);
            Add("TabBarForegroundColor", color10);
            Add("TabBarUnselectedColor", color11);
            Add("TabBarTitleColor", color12);
            Add("TinyColor", color13);
            Add("FontSize", font);

            global::Xamarin.Forms.Style style = new global::Xamarin.Forms.Style(typeof(global::Xamarin.Forms.Label)) { Setters = {
                new Setter { Property = Label.TextColorProperty, Value = new DynamicResource("BlackColor") },
                new Setter { Property = Label.FontSizeProperty, Value = 18d },
                new Setter { Property = Label.FontFamilyProperty, Value = "SHR" } } };
            Add("TopNewsDLabelStyle", style);

            global::Xamarin.Forms.Style style2 = new global::Xamarin.Forms.Style(typeof(global::Xamarin.Forms.Label)) { Setters = {
                new Setter { Property = Label.TextColorProperty, Value = new DynamicResource("BlackColor") },
                new Setter { Property = Label.FontSizeProperty, Value = 20d },
                new Setter { Property = Label.FontFamilyProperty, Value = "SHR" } } };
            Add("LBDLabelStyle", style2);

            global::Xamarin.Forms.Style style3 = new global::Xamarin.Forms.Style(typeof(global::Xamarin.Forms.Label)) { Setters = {
                new Setter { Property = Label.TextColorProperty, Value = new DynamicResource("BlackColor") },
                new Setter { Property = Label.FontSizeProperty, Value = 18d },
                new Setter { Property = Label.FontFamilyProperty, Value = "SHR" } } };
            Add("BottomNewsTitleLabelStyle", style3);

            global::Xamarin.Forms.Style style4 = new global::Xamarin.Forms.Style(typeof(global::Xamarin.Forms.Label)) { Setters = {
                new Setter { Property = Label.TextColorProperty, Value = new DynamicResource("BlackColor") },
                new Setter { Property = Label.FontSizeProperty, Value = 18d },
                new Setter { Property = Label.FontFamilyProperty, Value = "SHR" } } };
            Add("BottomNewsContLabelStyle", style4);

            global::Xamarin.Forms.Style style5 = new global::Xamarin.Forms.Style(typeof(global::Xamarin.Forms.Label)) { Setters = {
                new Setter { Property = Label.TextColorProperty, Value = new DynamicResource("BottomNewsDateColor") },
                new Setter { Property = Label.FontSizeProperty, Value = 16d },
                new Setter { Property = Label.FontFamilyProperty, Value = "SHR" } } };
            Add("BottomNewsDateLabelStyle", style5);

            global::Xamarin.Forms.Style style6 = new global::Xamarin.Forms.Style(typeof(global::Xamarin.Forms.Label)) { Setters = {
                new Setter { Property = Label.TextColorProperty, Value = new DynamicResource("BottomNewsModelColor") },
                new Setter { Property = Label.FontSizeProperty, Value = 16d },
                new Setter { Property = Label.FontFamilyProperty, Value = "SHR" } } };
            Add("BottomNewsModelLabelStyle", style6);

            global::Xamarin.Forms.Style style7 = new global::Xamarin.Forms.Style(typeof(global::Xamarin.Forms.Label)) { Setters = {
                new Setter { Property = Label.TextColorProperty, Value = new DynamicResource("BlackColor") },
                new Setter { Property = Label.FontSizeProperty, Value = 14d },
                new Setter { Property = Label.FontFamilyProperty, Value = "SHR" } } };
            Add("ExTinyLabelStyle", style7);

            global::Xamarin.Forms.Style style8 = new global::Xamarin.Forms.Style(typeof(global::Xamarin.Forms.Label)) { Setters = {
                new Setter { Property = Label.TextColorProperty, Value = new DynamicResource("BlackColor") },
                new Setter { Property = Label.FontSizeProperty, Value = 15d },
                new Setter { Property = Label.FontFamilyProperty, Value = "SHR" } } };
            Add("ExTiny1LabelStyle", style8);

            global::Xamarin.Forms.Style style9 = new global::Xamarin.Forms.Style(typeof(global::Xamarin.Forms.Label)) { Setters = {
                new Setter { Property = Label.TextColorProperty, Value = new DynamicResource("BlackColor") },
                new Setter { Property = Label.FontSizeProperty, Value = 16d },
                new Setter { Property = Label.FontFamilyProperty, Value = "SHR" } } };
            Add("TinyLabelStyle", style9);

            global::Xamarin.Forms.Style style10 = new global::Xamarin.Forms.Style(typeof(global::Xamarin.Forms.Label)) { Setters = {
                new Setter { Property = Label.TextColorProperty, Value = new DynamicResource("BlackColor") },
                new Setter { Property = Label.CharacterSpacingProperty, Value = 1d },
                new Setter { Property = Label.FontSizeProperty, Value = 18d },
                new Setter { Property = Label.FontFamilyProperty, Value = "SHR" } } };
            Add("StandardLabelStyle", style10);

            global::Xamarin.Forms.Style style11 = new global::Xamarin.Forms.Style(typeof(global::Xamarin.Forms.Label)) { Setters = {
                new Setter { Property = Label.TextColorProperty, Value = new DynamicResource("BlackColor") },
                new Setter { Property = Label.CharacterSpacingProperty, Value = 0d },
                new Setter { Property = Label.FontSizeProperty, Value = 20d },
                new Setter { Property = Label.FontFamilyProperty, Value = "SHR" } } };
            Add("SmallLabelStyle", style11);

            global::Xamarin.Forms.Style style12 = new global::Xamarin.Forms.Style(typeof(global::Xamarin.Forms.Label)) { Setters = {
                new Setter { Property = Label.TextColorProperty, Value = new DynamicResource("BlackColor") },
                new Setter { Property = Label.LineHeightProperty, Value = 1.2 },
                new Setter { Property = Label.CharacterSpacingProperty, Value = 1d },
                new Setter { Property = Label.FontSizeProperty, Value = 20d },
                new Setter { Property = Label.FontFamilyProperty, Value = "SHR" } } };
            Add("SmallPLabelStyle", style12);

            global::Xamarin.Forms.Style style13 = new global::Xamarin.Forms.Style(typeof(global::Xamarin.Forms.Label)) { Setters = {
                new Setter { Property = Label.TextColorProperty, Value = new DynamicResource("BlackColor") },
                new Setter { Property = Label.LineHeightProperty, Value = 1.5 },
                new Setter { Property = Label.CharacterSpacingProperty, Value = 1d },
                new Setter { Property = Label.FontSizeProperty, Value = 20d },
                new Setter { Property = Label.FontFamilyProperty, Value = "SHR" } } };
            Add("SmallTLabelStyle", style13);

            global::Xamarin.Forms.Style style14 = new global::Xamarin.Forms.Style(typeof(global::Xamarin.Forms.Label)) { Setters = {
                new Setter { Property = Label.TextColorProperty, Value = new DynamicResource("BlackColor") },
                new Setter { Property = Label.CharacterSpacingProperty, Value = 1d },
                new Setter { Property = Label.FontSizeProperty, Value = 22d },
                new Setter { Property = Label.FontFamilyProperty, Value = "SHR" } } };
            Add("MediumLabelStyle", style14);

            global::Xamarin.Forms.Style style15 = new global::Xamarin.Forms.Style(typeof(global::Xamarin.Forms.Label)) { Setters = {
                new Setter { Property = Label.TextColorProperty, Value = new DynamicResource("BlackColor") },
                new Setter { Property = Label.CharacterSpacingProperty, Value = 1d },
                new Setter { Property = Label.FontSizeProperty, Value = 22d },
                new Setter { Property = Label.LineHeightProperty, Value = 1.2 },
                new Setter { Property = Label.FontFamilyProperty, Value = "SHR" } } };
            Add("GoodstitleLabelStyle", style15);

            global::Xamarin.Forms.Style style16 = new global::Xamarin.Forms.Style(typeof(global::Xamarin.Forms.Label)) { Setters = {
                new Setter { Property = Label.TextColorProperty, Value = new DynamicResource("BlackColor") },
                new Setter { Property = Label.CharacterSpacingProperty, Value = 1d },
                new Setter { Property = Label.FontSizeProperty, Value = 22d },
                new Setter { Property = Label.LineHeightProperty, Value = 1.4 },
                new Setter { Property = Label.FontFamilyProperty, Value = "SHR" } } };
            Add("Goodstitle1LabelStyle", style16);

            global::Xamarin.Forms.Style style17 = new global::Xamarin.Forms.Style(typeof(global::Xamarin.Forms.Label)) { Setters = {
                new Setter { Property = Label.TextColorProperty, Value = new DynamicResource("BlackColor") },
                new Setter { Property = Label.FontSizeProperty, Value = 24d },
                new Setter { Property = Label.CharacterSpacingProperty, Value = 1d },
                new Setter { Property = Label.FontFamilyProperty, Value = "SHR" } } };
            Add("LargeLabelStyle", style17);

            global::Xamarin.Forms.Style style18 = new global::Xamarin.Forms.Style(typeof(global::Xamarin.Forms.Label)) { Setters = {
                new Setter { Property = Label.TextColorProperty, Value = new DynamicResource("BlackColor") },
                new Setter { Property = Label.FontSizeProperty, Value = 26d },
                new Setter { Property = Label.CharacterSpacingProperty, Value = 0d },
                new Setter { Property = Label.FontFamilyProperty, Value = "SHR" } } };
            Add("BigLabelStyle", style18);

            global::Xamarin.Forms.Style style19 = new global::Xamarin.Forms.Style(typeof(global::Xamarin.Forms.Label)) { Setters = {
                new Setter { Property = Label.TextColorProperty, Value = new DynamicResource("BlackColor") },
                new Setter { Property = Label.FontSizeProperty, Value = 28d },
                new Setter { Property = Label.FontFamilyProperty, Value = "SHR" } } };
            Add("ExBigLabelStyle", style19);

            global::Xamarin.Forms.Style style20 = new global::Xamarin.Forms.Style(typeof(global::Xamarin.Forms.Button)) { Setters = {
                new Setter { Property = Button.TextColorProperty, Value = new DynamicResource("WhiteColor") },
                new Setter { Property = Button.FontSizeProperty, Value = 22d },
                new Setter { Property = Button.FontFamilyProperty, Value = "SHR" },
                new Setter { Property = VisualStateManager.VisualStateGroupsProperty, Value = new VisualStateGroupList {
                    new VisualStateGroup { Name = "CommonStates", States = {
                        new VisualState { Name = "Normal", Setters = {
                            new Setter { Property = VisualElement.BackgroundColorProperty, Value = new DynamicResource("TinyColor") } } },
                        new VisualState { Name = "Disabled", Setters = {
                            new Setter { Property = VisualElement.BackgroundColorProperty, Value = global::Xamarin.Forms.Color.FromHex("#FFC5C5") } } } } } } } } };
            Add("SmalButtonStyle", style20);

            global::Xamarin.Forms.Style style21 = new global::Xamarin.Forms.Style(typeof(global::Xamarin.Forms.SearchBar)) { Setters = {
                new Setter { Property = SearchBar.TextColorProperty, Value = new DynamicResource("WhiteColor") },
                new Setter { Property = SearchBar.FontFamilyProperty, Value = "SHR" },
                new Setter { Property = SearchBar.FontSizeProperty, Value = 20d },
                new Setter { Property = VisualElement.BackgroundColorProperty, Value = global::Xamarin.Forms.Color.Transparent },
                new Setter { Property = SearchBar.PlaceholderColorProperty, Value = new DynamicResource("WhiteInColor") } } };
            Add("SearchBarStyle", style21);

            global::Xamarin.Forms.Style style22 = new global::Xamarin.Forms.Style(typeof(global::Xamarin.Forms.Button)) { Setters = {
                new Setter { Property = Button.TextColorProperty, Value = new DynamicResource("TinyColor") },
                new Setter { Property = Button.FontFamilyProperty, Value = "SHR" },
                new Setter { Property = Button.FontSizeProperty, Value = 20d } } };
            Add("buttonStyle", style22);

            global::Xamarin.Forms.Style style23 = new global::Xamarin.Forms.Style(typeof(global::Xamarin.Forms.Button)) { Setters = {
                new Setter { Property = Button.TextColorProperty, Value = new DynamicResource("TransparentColor") },
                new Setter { Property = Button.FontFamilyProperty, Value = "SHR" },
                new Setter { Property = Button.FontSizeProperty, Value = 20d } } };
            Add("button1Style", style23);

            global::Xamarin.Forms.Style style24 = new global::Xamarin.Forms.Style(typeof(global::Xamarin.Forms.Button)) { Setters = {
                new Setter { Property = Button.FontFamilyProperty, Value = "SHR" },
                new Setter { Property = Button.FontSizeProperty, Value = 16d },
                new Setter { Property = VisualStateManager.VisualStateGroupsProperty, Value = new VisualStateGroupList {
                    new VisualStateGroup { Name = "CommonStates", States = {
                        new VisualState { Name = "Normal", Setters = {
                            new Setter { Property = Button.TextColorProperty, Value = global::Xamarin.Forms.Color.FromHex("#000000") } } },
                        new VisualState { Name = "Disabled", Setters = {
                            new Setter { Property = Button.TextColorProperty, Value = global::Xamarin.Forms.Color.FromHex("#BDBDBD") } } } } } } } } };
            Add("button2Style", style24);
        }
    }
}
