/*
 * Fills a resource dictionary with colors plus Label, Button and SearchBar styles.
 */
using Xamarin.Forms.Xaml;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace SelmeLio.Themes
{
    public partial class LargeDTheme : ResourceDictionary
    {
        /// <summary>
        /// Styles reference colors via DynamicResource, so replacing a color key restyles them.
        /// </summary>
        private void InitializeComponent()
        {
            Add("Primary", Color.White);
            Add("NavigationBarColor", Color.FromHex("#F5F5F5"));
            Add("TransparentColor", Color.FromHex("#00000000"));
            Add("BottomNewsDateColor", Color.FromRgba(222, 222, 222, 255));
            Add("BottomNewsModelColor", Color.FromHex("#DEDEDE"));
            Add("BlackColor", Color.Black);
            Add("WhiteColor", Color.FromHex("#FFFFFF"));
            Add("WhiteInColor", Color.FromRgba(255, 255, 255, 136));
            Add("TabBarBackgroundColor", Color.FromHex("#FF0000"));
            Add("TabBarForegroundColor", Color.FromHex("#FFFFFF"));
            Add("TabBarUnselectedColor", Color.FromHex("#FFB68A"));
            Add("TabBarTitleColor", Color.White);
            Add("TinyColor", Color.Red);
            Font font = new FontTypeConverter().ConvertFromInvariantString("18") is Font fontResult ? fontResult : default(Font);
            Add("FontSize", font);

            Add("TopNewsDLabelStyle", new Style(typeof(Label)) { Setters = {
                new Setter { Property = Label.TextColorProperty, Value = new DynamicResource("BlackColor") },
                new Setter { Property = Label.FontSizeProperty, Value = 18d },
                new Setter { Property = Label.FontFamilyProperty, Value = "SHR" } } });

            Add("LBDLabelStyle", new Style(typeof(Label)) { Setters = {
                new Setter { Property = Label.TextColorProperty, Value = new DynamicResource("BlackColor") },
                new Setter { Property = Label.FontSizeProperty, Value = 20d },
                new Setter { Property = Label.FontFamilyProperty, Value = "SHR" } } });

            Add("BottomNewsTitleLabelStyle", new Style(typeof(Label)) { Setters = {
                new Setter { Property = Label.TextColorProperty, Value = new DynamicResource("BlackColor") },
                new Setter { Property = Label.FontSizeProperty, Value = 18d },
                new Setter { Property = Label.FontFamilyProperty, Value = "SHR" } } });

            Add("BottomNewsContLabelStyle", new Style(typeof(Label)) { Setters = {
                new Setter { Property = Label.TextColorProperty, Value = new DynamicResource("BlackColor") },
                new Setter { Property = Label.FontSizeProperty, Value = 18d },
                new Setter { Property = Label.FontFamilyProperty, Value = "SHR" } } });

            Add("BottomNewsDateLabelStyle", new Style(typeof(Label)) { Setters = {
                new Setter { Property = Label.TextColorProperty, Value = new DynamicResource("BottomNewsDateColor") },
                new Setter { Property = Label.FontSizeProperty, Value = 16d },
                new Setter { Property = Label.FontFamilyProperty, Value = "SHR" } } });

            Add("BottomNewsModelLabelStyle", new Style(typeof(Label)) { Setters = {
                new Setter { Property = Label.TextColorProperty, Value = new DynamicResource("BottomNewsModelColor") },
                new Setter { Property = Label.FontSizeProperty, Value = 16d },
                new Setter { Property = Label.FontFamilyProperty, Value = "SHR" } } });

            Add("ExTinyLabelStyle", new Style(typeof(Label)) { Setters = {
                new Setter { Property = Label.TextColorProperty, Value = new DynamicResource("BlackColor") },
                new Setter { Property = Label.FontSizeProperty, Value = 14d },
                new Setter { Property = Label.FontFamilyProperty, Value = "SHR" } } });

            Add("ExTiny1LabelStyle", new Style(typeof(Label)) { Setters = {
                new Setter { Property = Label.TextColorProperty, Value = new DynamicResource("BlackColor") },
                new Setter { Property = Label.FontSizeProperty, Value = 15d },
                new Setter { Property = Label.FontFamilyProperty, Value = "SHR" } } });

            Add("TinyLabelStyle", new Style(typeof(Label)) { Setters = {
                new Setter { Property = Label.TextColorProperty, Value = new DynamicResource("BlackColor") },
                new Setter { Property = Label.FontSizeProperty, Value = 16d },
                new Setter { Property = Label.FontFamilyProperty, Value = "SHR" } } });

            Add("StandardLabelStyle", new Style(typeof(Label)) { Setters = {
                new Setter { Property = Label.TextColorProperty, Value = new DynamicResource("BlackColor") },
                new Setter { Property = Label.CharacterSpacingProperty, Value = 1d },
                new Setter { Property = Label.FontSizeProperty, Value = 18d },
                new Setter { Property = Label.FontFamilyProperty, Value = "SHR" } } });

            Add("SmallLabelStyle", new Style(typeof(Label)) { Setters = {
                new Setter { Property = Label.TextColorProperty, Value = new DynamicResource("BlackColor") },
                new Setter { Property = Label.CharacterSpacingProperty, Value = 0d },
                new Setter { Property = Label.FontSizeProperty, Value = 20d },
                new Setter { Property = Label.FontFamilyProperty, Value = "SHR" } } });

            Add("SmallPLabelStyle", new Style(typeof(Label)) { Setters = {
                new Setter { Property = Label.TextColorProperty, Value = new DynamicResource("BlackColor") },
                new Setter { Property = Label.LineHeightProperty, Value = 1.2 },
                new Setter { Property = Label.CharacterSpacingProperty, Value = 1d },
                new Setter { Property = Label.FontSizeProperty, Value = 20d },
                new Setter { Property = Label.FontFamilyProperty, Value = "SHR" } } });

            Add("SmallTLabelStyle", new Style(typeof(Label)) { Setters = {
                new Setter { Property = Label.TextColorProperty, Value = new DynamicResource("BlackColor") },
                new Setter { Property = Label.LineHeightProperty, Value = 1.5 },
                new Setter { Property = Label.CharacterSpacingProperty, Value = 1d },
                new Setter { Property = Label.FontSizeProperty, Value = 20d },
                new Setter { Property = Label.FontFamilyProperty, Value = "SHR" } } });

            Add("MediumLabelStyle", new Style(typeof(Label)) { Setters = {
                new Setter { Property = Label.TextColorProperty, Value = new DynamicResource("BlackColor") },
                new Setter { Property = Label.CharacterSpacingProperty, Value = 1d },
                new Setter { Property = Label.FontSizeProperty, Value = 22d },
                new Setter { Property = Label.FontFamilyProperty, Value = "SHR" } } });

            Add("GoodstitleLabelStyle", new Style(typeof(Label)) { Setters = {
                new Setter { Property = Label.TextColorProperty, Value = new DynamicResource("BlackColor") },
                new Setter { Property = Label.CharacterSpacingProperty, Value = 1d },
                new Setter { Property = Label.FontSizeProperty, Value = 22d },
                new Setter { Property = Label.LineHeightProperty, Value = 1.2 },
                new Setter { Property = Label.FontFamilyProperty, Value = "SHR" } } });

            Add("Goodstitle1LabelStyle", new Style(typeof(Label)) { Setters = {
                new Setter { Property = Label.TextColorProperty, Value = new DynamicResource("BlackColor") },
                new Setter { Property = Label.CharacterSpacingProperty, Value = 1d },
                new Setter { Property = Label.FontSizeProperty, Value = 22d },
                new Setter { Property = Label.LineHeightProperty, Value = 1.4 },
                new Setter { Property = Label.FontFamilyProperty, Value = "SHR" } } });

            Add("LargeLabelStyle", new Style(typeof(Label)) { Setters = {
                new Setter { Property = Label.TextColorProperty, Value = new DynamicResource("BlackColor") },
                new Setter { Property = Label.FontSizeProperty, Value = 24d },
                new Setter { Property = Label.CharacterSpacingProperty, Value = 1d },
                new Setter { Property = Label.FontFamilyProperty, Value = "SHR" } } });

            Add("BigLabelStyle", new Style(typeof(Label)) { Setters = {
                new Setter { Property = Label.TextColorProperty, Value = new DynamicResource("BlackColor") },
                new Setter { Property = Label.FontSizeProperty, Value = 26d },
                new Setter { Property = Label.CharacterSpacingProperty, Value = 0d },
                new Setter { Property = Label.FontFamilyProperty, Value = "SHR" } } });

            Add("ExBigLabelStyle", new Style(typeof(Label)) { Setters = {
                new Setter { Property = Label.TextColorProperty, Value = new DynamicResource("BlackColor") },
                new Setter { Property = Label.FontSizeProperty, Value = 28d },
                new Setter { Property = Label.FontFamilyProperty, Value = "SHR" } } });

            Add("SmalButtonStyle", new Style(typeof(Button)) { Setters = {
                new Setter { Property = Button.TextColorProperty, Value = new DynamicResource("WhiteColor") },
                new Setter { Property = Button.FontSizeProperty, Value = 22d },
                new Setter { Property = Button.FontFamilyProperty, Value = "SHR" },
                new Setter { Property = VisualStateManager.VisualStateGroupsProperty, Value = new VisualStateGroupList {
                    new VisualStateGroup { Name = "CommonStates", States = {
                        new VisualState { Name = "Normal", Setters = {
                            new Setter { Property = VisualElement.BackgroundColorProperty, Value = new DynamicResource("TinyColor") } } },
                        new VisualState { Name = "Disabled", Setters = {
                            new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.FromHex("#FFC5C5") } } } } } } } } });

            Add("SearchBarStyle", new Style(typeof(SearchBar)) { Setters = {
                new Setter { Property = SearchBar.TextColorProperty, Value = new DynamicResource("WhiteColor") },
                new Setter { Property = SearchBar.FontFamilyProperty, Value = "SHR" },
                new Setter { Property = SearchBar.FontSizeProperty, Value = 20d },
                new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.Transparent },
                new Setter { Property = SearchBar.PlaceholderColorProperty, Value = new DynamicResource("WhiteInColor") } } });

            Add("buttonStyle", new Style(typeof(Button)) { Setters = {
                new Setter { Property = Button.TextColorProperty, Value = new DynamicResource("TinyColor") },
                new Setter { Property = Button.FontFamilyProperty, Value = "SHR" },
                new Setter { Property = Button.FontSizeProperty, Value = 20d } } });

            Add("button1Style", new Style(typeof(Button)) { Setters = {
                new Setter { Property = Button.TextColorProperty, Value = new DynamicResource("TransparentColor") },
                new Setter { Property = Button.FontFamilyProperty, Value = "SHR" },
                new Setter { Property = Button.FontSizeProperty, Value = 20d } } });

            Add("button2Style", new Style(typeof(Button)) { Setters = {
                new Setter { Property = Button.FontFamilyProperty, Value = "SHR" },
                new Setter { Property = Button.FontSizeProperty, Value = 16d },
                new Setter { Property = VisualStateManager.VisualStateGroupsProperty, Value = new VisualStateGroupList {
                    new VisualStateGroup { Name = "CommonStates", States = {
                        new VisualState { Name = "Normal", Setters = {
                            new Setter { Property = Button.TextColorProperty, Value = Color.FromHex("#000000") } } },
                        new VisualState { Name = "Disabled", Setters = {
                            new Setter { Property = Button.TextColorProperty, Value = Color.FromHex("#BDBDBD") } } } } } } } } });
        }
    }
}
