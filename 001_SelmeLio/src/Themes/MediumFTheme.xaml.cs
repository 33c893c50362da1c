/*
 * Fills a resource dictionary with named colors and with Label, SearchBar and Button styles, most
 * of which take their text colors from these keys.
 */
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;


namespace SelmeLio.Themes {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MediumFTheme : ResourceDictionary {
        public MediumFTheme() {
            InitializeComponent();
		}

        /// <summary>
        /// Styles use DynamicResource, so their colors are looked up by key when applied, and a
        /// later change to a color entry reaches controls that use them.
        /// </summary>
        private void InitializeComponent() {
			Add("Primary", Color.White);
			Add("NavigationBarColor", Color.WhiteSmoke);
			Add("TransparentColor", Color.Transparent);
            Add("BottomNewsDateColor", Color.FromHex("#DEDEDE"));
            Add("BottomNewsModelColor", Color.FromHex("#DEDEDE"));
            Add("BlackColor", Color.FromHex("#000000"));
            Add("WhiteColor", Color.FromHex("#FFFFFF"));
            Add("WhiteInColor", Color.FromHex("#88FFFFFF"));
            Add("TabBarBackgroundColor", Color.White);
            Add("TabBarForegroundColor", Color.Black);
            Add("TabBarUnselectedColor", Color.FromHex("#868686"));
            Add("TabBarTitleColor", Color.Black);
            Add("NTopBackgroundColor", Color.White);
            Add("NTopForegroundColor", Color.Black);
            Add("TinyColor", Color.Red);
            Add("FontSize", Font.SystemFontOfSize(16));
            Style LabelStyle = new Style(typeof(Label)) {
                Setters = {
                    new Setter { Property = Label.TextColorProperty, Value = new DynamicResource("BlackColor") },
                    new Setter { Property = Label.FontSizeProperty, Value = 14d },
                    new Setter { Property = Label.FontFamilyProperty, Value = "FZ2"}
                }
            };
            Add("TopNewsDLabelStyle", LabelStyle);
            LabelStyle = new Style(typeof(Label)) {
                Setters = {
                    new Setter { Property = Label.TextColorProperty, Value = new DynamicResource("BlackColor") },
                    new Setter { Property = Label.FontSizeProperty, Value = 16d },
                    new Setter { Property = Label.FontFamilyProperty, Value = "FZ2"}
                }
            };
            Add("LBDLabelStyle", LabelStyle);
            LabelStyle = new Style(typeof(Label)) {
                Setters = {
                    new Setter { Property = Label.TextColorProperty, Value = new DynamicResource("BlackColor") },
                    new Setter { Property = Label.FontSizeProperty, Value = 14d },
                    new Setter { Property = Label.FontFamilyProperty, Value = "FZ2"}
                }
            };
            Add("BottomNewsTitleLabelStyle", LabelStyle);
            LabelStyle = new Style(typeof(Label)) {
                  Setters = {
                    new Setter { Property = Label.TextColorProperty, Value = new DynamicResource("BlackColor") },
                    new Setter { Property = Label.FontSizeProperty, Value = 14d },
                    new Setter { Property = Label.FontFamilyProperty, Value = "FZ2"}
                }
            };
            Add("BottomNewsContLabelStyle", LabelStyle);
            LabelStyle = new Style(typeof(Label)) {
                Setters = {
                    new Setter { Property = Label.TextColorProperty, Value = new DynamicResource("BottomNewsDateColor") },
                    new Setter { Property = Label.FontSizeProperty, Value = 12d },
                    new Setter { Property = Label.FontFamilyProperty, Value = "FZ2"}
                }
            };
            Add("BottomNewsDateLabelStyle", LabelStyle);
            LabelStyle = new Style(typeof(Label)) {
                Setters = {
                    new Setter { Property = Label.TextColorProperty, Value = new DynamicResource("BottomNewsModelColor") },
                    new Setter { Property = Label.FontSizeProperty, Value = 12d },
                    new Setter { Property = Label.FontFamilyProperty, Value = "FZ2"}
                }
            };
            Add("BottomNewsModelLabelStyle", LabelStyle);
            LabelStyle = new Style(typeof(Label)) {
                Setters = {
                    new Setter { Property = Label.TextColorProperty, Value = new DynamicResource("BlackColor") },
                    new Setter { Property = Label.FontSizeProperty, Value = 10d },
                    new Setter { Property = Label.FontFamilyProperty, Value = "FZ2"}
                }
            };
            Add("ExTinyLabelStyle", LabelStyle);
            LabelStyle = new Style(typeof(Label)) {
                Setters = {
                    new Setter { Property = Label.TextColorProperty, Value = new DynamicResource("BlackColor") },
                    new Setter { Property = Label.FontSizeProperty, Value = 11d },
                    new Setter { Property = Label.FontFamilyProperty, Value = "FZ2"}
                }
            };
            Add("ExTiny1LabelStyle", LabelStyle);
            LabelStyle = new Style(typeof(Label)) {
                Setters = {
                    new Setter { Property = Label.TextColorProperty, Value = new DynamicResource("BlackColor") },
                    new Setter { Property = Label.FontSizeProperty, Value = 12d },
                    new Setter { Property = Label.FontFamilyProperty, Value = "FZ2"}
                }
            };
            Add("TinyLabelStyle", LabelStyle);
            LabelStyle = new Style(typeof(Label)) {
                Setters = {
                    new Setter { Property = Label.TextColorProperty, Value = new DynamicResource("BlackColor") },
                    new Setter { Property = Label.LineHeightProperty, Value = 1.2 },
                    new Setter { Property = Label.CharacterSpacingProperty, Value = 1d },
                    new Setter { Property = Label.FontSizeProperty, Value = 12d },
                    new Setter { Property = Label.FontFamilyProperty, Value = "FZ2"}
                }
            };
            Add("TinyPLabelStyle", LabelStyle);
            LabelStyle = new Style(typeof(Label)) {
                Setters = {
                    new Setter { Property = Label.TextColorProperty, Value = new DynamicResource("BlackColor") },
                    new Setter { Property = Label.CharacterSpacingProperty, Value = 1d },
                    new Setter { Property = Label.FontSizeProperty, Value = 14d },
                    new Setter { Property = Label.FontFamilyProperty, Value = "FZ2"}
                }
            };
            Add("StandardLabelStyle", LabelStyle);
            LabelStyle = new Style(typeof(Label)) {
                Setters = {
                    new Setter { Property = Label.TextColorProperty, Value = new DynamicResource("BlackColor") },
                    new Setter { Property = Label.CharacterSpacingProperty, Value = 0d },
                    new Setter { Property = Label.FontSizeProperty, Value = 16d },
                    new Setter { Property = Label.FontFamilyProperty, Value = "FZ1"}
                }
            };
            Add("SmallLabelStyle", LabelStyle);
            LabelStyle = new Style(typeof(Label)) {
                Setters = {
                    new Setter { Property = Label.TextColorProperty, Value = new DynamicResource("BlackColor") },
                    new Setter { Property = Label.LineHeightProperty, Value = 1d },
                    new Setter { Property = Label.CharacterSpacingProperty, Value = 1d },
                    new Setter { Property = Label.FontSizeProperty, Value = 16d },
                    new Setter { Property = Label.FontFamilyProperty, Value = "FZ1"}
                }
            };
            Add("SmallPLabelStyle", LabelStyle);
            LabelStyle = new Style(typeof(Label)) {
                Setters = {
                    new Setter { Property = Label.TextColorProperty, Value = new DynamicResource("BlackColor") },
                    new Setter { Property = Label.LineHeightProperty, Value = 1.5 },
                    new Setter { Property = Label.CharacterSpacingProperty, Value = 1d },
                    new Setter { Property = Label.FontSizeProperty, Value = 16d },
                    new Setter { Property = Label.FontFamilyProperty, Value = "FZ2"}
                }
            };
            Add("SmallTLabelStyle", LabelStyle);
            LabelStyle = new Style(typeof(Label)) {
                Setters = {
                    new Setter { Property = Label.TextColorProperty, Value = new DynamicResource("BlackColor") },
                    new Setter { Property = Label.CharacterSpacingProperty, Value = 1d },
                    new Setter { Property = Label.FontSizeProperty, Value = 16d },
                    new Setter { Property = Label.FontFamilyProperty, Value = "FZ1"}
                }
            };
            Add("MediumFZLabelStyle", LabelStyle);
            LabelStyle = new Style(typeof(Label)) {
                Setters = {
                    new Setter { Property = Label.TextColorProperty, Value = new DynamicResource("BlackColor") },
                    new Setter { Property = Label.CharacterSpacingProperty, Value = 1d },
                    new Setter { Property = Label.FontSizeProperty, Value = 18d },
                    new Setter { Property = Label.FontFamilyProperty, Value = "FZ1"}
                }
            };
            Add("MediumLabelStyle", LabelStyle);
            LabelStyle = new Style(typeof(Label)) {
                Setters = {
                    new Setter { Property = Label.TextColorProperty, Value = new DynamicResource("BlackColor") },
                    new Setter { Property = Label.CharacterSpacingProperty, Value = 1d },
                    new Setter { Property = Label.FontSizeProperty, Value = 18d },
                    new Setter { Property = Label.LineHeightProperty, Value = 1.2 },
                    new Setter { Property = Label.FontFamilyProperty, Value = "FZ2"}
                }
            };
            Add("GoodstitleLabelStyle", LabelStyle);
            LabelStyle = new Style(typeof(Label)) {
                Setters = {
                    new Setter { Property = Label.TextColorProperty, Value = new DynamicResource("BlackColor") },
                    new Setter { Property = Label.CharacterSpacingProperty, Value = 1d },
                    new Setter { Property = Label.FontSizeProperty, Value = 18d },
                    new Setter { Property = Label.LineHeightProperty, Value = 1.4 },
                    new Setter { Property = Label.FontFamilyProperty, Value = "FZ2"}
                }
            };
            Add("Goodstitle1LabelStyle", LabelStyle);
            LabelStyle = new Style(typeof(Label)) {
                Setters = {
                    new Setter { Property = Label.TextColorProperty, Value = new DynamicResource("BlackColor") },
                    new Setter { Property = Label.FontSizeProperty, Value = 20d },
                    new Setter { Property = Label.CharacterSpacingProperty, Value = 1d },
                    new Setter { Property = Label.FontFamilyProperty, Value = "FZ2"}
                }
            };
            Add("LargeLabelStyle", LabelStyle);
            LabelStyle = new Style(typeof(Label)) {
                Setters = {
                    new Setter { Property = Label.TextColorProperty, Value = new DynamicResource("BlackColor") },
                    new Setter { Property = Label.FontSizeProperty, Value = 22d },
                    new Setter { Property = Label.CharacterSpacingProperty, Value = 0d },
                    new Setter { Property = Label.FontFamilyProperty, Value = "FZ2"}
                }
            };
            Add("BigLabelStyle", LabelStyle);
            LabelStyle = new Style(typeof(Label)) {
                Setters = {
                    new Setter { Property = Label.TextColorProperty, Value = new DynamicResource("BlackColor") },
                    new Setter { Property = Label.FontSizeProperty, Value = 24d },
                    new Setter { Property = Label.FontFamilyProperty, Value = "FZ2"}
                }
            };
            Add("ExBigLabelStyle", LabelStyle);
            // 搜索控件样式
            var searchbarStyle = new Style(typeof(SearchBar)) {
                Setters = {
                    new Setter { Property = SearchBar.TextColorProperty, Value = new DynamicResource("WhiteColor") },
                    new Setter { Property = SearchBar.FontFamilyProperty, Value = "FZ1"},
                    new Setter { Property = SearchBar.FontSizeProperty, Value = 18d},
                    new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.Transparent},
                    new Setter { Property = SearchBar.PlaceholderColorProperty, Value = new DynamicResource("WhiteInColor") },
                }
            };
            Add("SearchBarStyle", searchbarStyle);
            // 按钮样式
            var buttonStyle = new Style(typeof(Button)) {
                Setters = {
                    new Setter { Property = Button.TextColorProperty, Value = new DynamicResource("TinyColor") },
                    new Setter { Property = Button.FontFamilyProperty, Value = "FZ1"},
                    new Setter { Property = Button.FontSizeProperty, Value = 18d},
                }
            };
            Add("buttonStyle", buttonStyle);
            var button1Style = new Style(typeof(Button)) {
                Setters = {
                    new Setter { Property = Button.TextColorProperty, Value = new DynamicResource("TransparentColor") },
                    new Setter { Property = Button.FontFamilyProperty, Value = "FZ1"},
                    new Setter { Property = Button.FontSizeProperty, Value = 18d},
                }
            };
            Add("button1Style", button1Style);
            var button2Style = new Style(typeof(Button)) {
                Setters = {
                    new Setter { Property = Button.FontFamilyProperty, Value = "FZ1"},
                    new Setter { Property = Button.FontSizeProperty, Value = 14d},
                    new Setter { 
                        Property = VisualStateManager.VisualStateGroupsProperty,
                        Value = new VisualStateGroupList {
                            new VisualStateGroup {
                                Name = "CommonStates",
                                States = {
                                    new VisualState {
                                        Name = "Normal",
                                        Setters = {
                                            new Setter{
                                                Property = Button.TextColorProperty,
                                                Value = Color.FromHex("#000000")
                                            }
                                        }
                                    },
                                    new VisualState {
                                        Name = "Disabled",
                                        Setters = {
                                            new Setter{
                                                Property = Button.TextColorProperty,
                                                Value = Color.FromHex("#BDBDBD")
                                            }
                                        }
                                    }
                                }
                            }
                        },
                    }, 
                }
            };
            Add("button2Style", button2Style);
		}
	}
}
