/*
 * Builds this theme's named colors and keyed Label, Button and SearchBar styles in code.
 */
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.CommunityToolkit.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

using FFImageLoading.Forms;
using FFImageLoading.Svg.Forms;

namespace SelmeLio.Themes {
    public partial class SmallITheme : ResourceDictionary {

        /// <summary>
        /// Styles read colors through DynamicResource, so swapping a color key later restyles them.
        /// </summary>
        private void InitializeComponent() {
            Add("Primary", Color.FromHex("#FFFFFF"));
            Add("NavigationBarColor", Color.WhiteSmoke);
            Add("TransparentColor", Color.Transparent);
            Add("BottomNewsDateColor", Color.FromHex("#DEDEDE"));
            Add("BottomNewsModelColor", Color.FromHex("#DEDEDE"));
            Add("BlackColor", Color.FromHex("#000000"));
            Add("WhiteColor", Color.FromHex("#FFFFFF"));
            Add("WhiteInColor", Color.FromHex("#88FFFFFF"));
            Add("TinyColor", Color.Red);
            Add("FontSize", Font.SystemFontOfSize(14));

            Add("TopNewsDLabelStyle", new Style(typeof(Label)) {
                Setters = {
                    new Setter { Property = Label.TextColorProperty, Value = new DynamicResource("BlackColor") },
                    new Setter { Property = Label.FontSizeProperty, Value = 14d },
                    new Setter { Property = Label.FontFamilyProperty, Value = "FZYouHK_510M" }
                }
            });

            Add("LBDLabelStyle", new Style(typeof(Label)) {
                Setters = {
                    new Setter { Property = Label.TextColorProperty, Value = new DynamicResource("BlackColor") },
                    new Setter { Property = Label.FontSizeProperty, Value = 16d },
                    new Setter { Property = Label.FontFamilyProperty, Value = "FZYouHK_510M" }
                }
            });

            Add("BottomNewsTitleLabelStyle", new Style(typeof(Label)) {
                Setters = {
                    new Setter { Property = Label.TextColorProperty, Value = new DynamicResource("BlackColor") },
                    new Setter { Property = Label.FontSizeProperty, Value = 14d },
                    new Setter { Property = Label.FontFamilyProperty, Value = "FZYouHK_510M" }
                }
            });

            Add("BottomNewsContLabelStyle", new Style(typeof(Label)) {
                Setters = {
                    new Setter { Property = Label.TextColorProperty, Value = new DynamicResource("BlackColor") },
                    new Setter { Property = Label.FontSizeProperty, Value = 14d },
                    new Setter { Property = Label.FontFamilyProperty, Value = "FZYouHK_510M" }
                }
            });

            Add("BottomNewsDateLabelStyle", new Style(typeof(Label)) {
                Setters = {
                    new Setter { Property = Label.TextColorProperty, Value = new DynamicResource("BottomNewsDateColor") },
                    new Setter { Property = Label.FontSizeProperty, Value = 12d },
                    new Setter { Property = Label.FontFamilyProperty, Value = "FZYouHK_510M" }
                }
            });

            Add("BottomNewsModelLabelStyle", new Style(typeof(Label)) {
                Setters = {
                    new Setter { Property = Label.TextColorProperty, Value = new DynamicResource("BottomNewsModelColor") },
                    new Setter { Property = Label.FontSizeProperty, Value = 12d },
                    new Setter { Property = Label.FontFamilyProperty, Value = "FZYouHK_510M" }
                }
            });

            Add("ExTinyLabelStyle", new Style(typeof(Label)) {
                Setters = {
                    new Setter { Property = Label.TextColorProperty, Value = new DynamicResource("BlackColor") },
                    new Setter { Property = Label.FontSizeProperty, Value = 10d },
                    new Setter { Property = Label.FontFamilyProperty, Value = "FZYouHK_510M" }
                }
            });

            Add("ExTiny1LabelStyle", new Style(typeof(Label)) {
                Setters = {
                    new Setter { Property = Label.TextColorProperty, Value = new DynamicResource("BlackColor") },
                    new Setter { Property = Label.FontSizeProperty, Value = 11d },
                    new Setter { Property = Label.FontFamilyProperty, Value = "FZYouHK_510M" }
                }
            });

            Add("TinyLabelStyle", new Style(typeof(Label)) {
                Setters = {
                    new Setter { Property = Label.TextColorProperty, Value = new DynamicResource("BlackColor") },
                    new Setter { Property = Label.FontSizeProperty, Value = 12d },
                    new Setter { Property = Label.FontFamilyProperty, Value = "FZYouHK_510M" }
                }
            });

            Add("TinyPLabelStyle", new Style(typeof(Label)) {
                Setters = {
                    new Setter { Property = Label.TextColorProperty, Value = new DynamicResource("BlackColor") },
                    new Setter { Property = Label.LineHeightProperty, Value = 1.2 },
                    new Setter { Property = Label.CharacterSpacingProperty, Value = 1d },
                    new Setter { Property = Label.FontSizeProperty, Value = 12d },
                    new Setter { Property = Label.FontFamilyProperty, Value = "FZYouHK_510M" }
                }
            });

            Add("StandardLabelStyle", new Style(typeof(Label)) {
                Setters = {
                    new Setter { Property = Label.TextColorProperty, Value = new DynamicResource("BlackColor") },
                    new Setter { Property = Label.CharacterSpacingProperty, Value = 1d },
                    new Setter { Property = Label.FontSizeProperty, Value = 14d },
                    new Setter { Property = Label.FontFamilyProperty, Value = "FZYouHK_510M" }
                }
            });

            Add("SmallLabelStyle", new Style(typeof(Label)) {
                Setters = {
                    new Setter { Property = Label.TextColorProperty, Value = new DynamicResource("BlackColor") },
                    new Setter { Property = Label.CharacterSpacingProperty, Value = 0d },
                    new Setter { Property = Label.FontSizeProperty, Value = 16d },
                    new Setter { Property = Label.FontFamilyProperty, Value = "FZYouHK_510M" }
                }
            });

            Add("SmallPLabelStyle", new Style(typeof(Label)) {
                Setters = {
                    new Setter { Property = Label.TextColorProperty, Value = new DynamicResource("BlackColor") },
                    new Setter { Property = Label.LineHeightProperty, Value = 1.2 },
                    new Setter { Property = Label.CharacterSpacingProperty, Value = 1d },
                    new Setter { Property = Label.FontSizeProperty, Value = 16d },
                    new Setter { Property = Label.FontFamilyProperty, Value = "FZYouHK_510M" }
                }
            });

            Add("SmallTLabelStyle", new Style(typeof(Label)) {
                Setters = {
                    new Setter { Property = Label.TextColorProperty, Value = new DynamicResource("BlackColor") },
                    new Setter { Property = Label.LineHeightProperty, Value = 1.5 },
                    new Setter { Property = Label.CharacterSpacingProperty, Value = 1d },
                    new Setter { Property = Label.FontSizeProperty, Value = 16d },
                    new Setter { Property = Label.FontFamilyProperty, Value = "FZYouHK_510M" }
                }
            });

            Add("MediumLabelStyle", new Style(typeof(Label)) {
                Setters = {
                    new Setter { Property = Label.TextColorProperty, Value = new DynamicResource("BlackColor") },
                    new Setter { Property = Label.CharacterSpacingProperty, Value = 1d },
                    new Setter { Property = Label.FontSizeProperty, Value = 18d },
                    new Setter { Property = Label.FontFamilyProperty, Value = "FZYouHK_510M" }
                }
            });

            Add("GoodstitleLabelStyle", new Style(typeof(Label)) {
                Setters = {
                    new Setter { Property = Label.TextColorProperty, Value = new DynamicResource("BlackColor") },
                    new Setter { Property = Label.CharacterSpacingProperty, Value = 1d },
                    new Setter { Property = Label.FontSizeProperty, Value = 18d },
                    new Setter { Property = Label.LineHeightProperty, Value = 1.2 },
                    new Setter { Property = Label.FontFamilyProperty, Value = "FZYouHK_510M" }
                }
            });

            Add("Goodstitle1LabelStyle", new Style(typeof(Label)) {
                Setters = {
                    new Setter { Property = Label.TextColorProperty, Value = new DynamicResource("BlackColor") },
                    new Setter { Property = Label.CharacterSpacingProperty, Value = 1d },
                    new Setter { Property = Label.FontSizeProperty, Value = 18d },
                    new Setter { Property = Label.LineHeightProperty, Value = 1.4 },
                    new Setter { Property = Label.FontFamilyProperty, Value = "FZYouHK_510M" }
                }
            });

            Add("LargeLabelStyle", new Style(typeof(Label)) {
                Setters = {
                    new Setter { Property = Label.TextColorProperty, Value = new DynamicResource("BlackColor") },
                    new Setter { Property = Label.FontSizeProperty, Value = 20d },
                    new Setter { Property = Label.CharacterSpacingProperty, Value = 1d },
                    new Setter { Property = Label.FontFamilyProperty, Value = "FZYouHK_510M" }
                }
            });

            Add("BigLabelStyle", new Style(typeof(Label)) {
                Setters = {
                    new Setter { Property = Label.TextColorProperty, Value = new DynamicResource("BlackColor") },
                    new Setter { Property = Label.FontSizeProperty, Value = 22d },
                    new Setter { Property = Label.CharacterSpacingProperty, Value = 0d },
                    new Setter { Property = Label.FontFamilyProperty, Value = "FZYouHK_510M" }
                }
            });

            Add("ExBigLabelStyle", new Style(typeof(Label)) {
                Setters = {
                    new Setter { Property = Label.TextColorProperty, Value = new DynamicResource("BlackColor") },
                    new Setter { Property = Label.FontSizeProperty, Value = 24d },
                    new Setter { Property = Label.FontFamilyProperty, Value = "FZYouHK_510M" }
                }
            });

            Add("SmalButtonStyle", new Style(typeof(Button)) {
                Setters = {
                    new Setter { Property = Button.TextColorProperty, Value = new DynamicResource("WhiteColor") },
                    new Setter { Property = Button.FontSizeProperty, Value = 18d },
                    new Setter { Property = Button.FontFamilyProperty, Value = "FZYouHK_510M" },
                    new Setter {
                        Property = VisualStateManager.VisualStateGroupsProperty,
                        Value = new VisualStateGroupList {
                            new VisualStateGroup {
                                Name = "CommonStates",
                                States = {
                                    new VisualState {
                                        Name = "Normal",
                                        Setters = {
                                            new Setter { Property = VisualElement.BackgroundColorProperty, Value = new DynamicResource("TinyColor") }
                                        }
                                    },
                                    new VisualState {
                                        Name = "Disabled",
                                        Setters = {
                                            new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.FromHex("#FFC5C5") }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            });

            Add("SearchBarStyle", new Style(typeof(SearchBar)) {
                Setters = {
                    new Setter { Property = SearchBar.TextColorProperty, Value = new DynamicResource("WhiteColor") },
                    new Setter { Property = SearchBar.FontFamilyProperty, Value = "FZYouHK_510M" },
                    new Setter { Property = SearchBar.FontSizeProperty, Value = 16d },
                    new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.Transparent },
                    new Setter { Property = SearchBar.PlaceholderColorProperty, Value = new DynamicResource("WhiteInColor") }
                }
            });

            Add("buttonStyle", new Style(typeof(Button)) {
                Setters = {
                    new Setter { Property = Button.TextColorProperty, Value = new DynamicResource("TinyColor") },
                    new Setter { Property = Button.FontFamilyProperty, Value = "FZYouHK_510M" },
                    new Setter { Property = Button.FontSizeProperty, Value = 16d }
                }
            });

            Add("button1Style", new Style(typeof(Button)) {
                Setters = {
                    new Setter { Property = Button.TextColorProperty, Value = new DynamicResource("TransparentColor") },
                    new Setter { Property = Button.FontFamilyProperty, Value = "FZYouHK_510M" },
                    new Setter { Property = Button.FontSizeProperty, Value = 16d }
                }
            });

            Add("button2Style", new Style(typeof(Button)) {
                Setters = {
                    new Setter { Property = Button.FontFamilyProperty, Value = "FZYouHK_510M" },
                    new Setter { Property = Button.FontSizeProperty, Value = 12d },
                    new Setter {
                        Property = VisualStateManager.VisualStateGroupsProperty,
                        Value = new VisualStateGroupList {
                            new VisualStateGroup {
                                Name = "CommonStates",
                                States = {
                                    new VisualState {
                                        Name = "Normal",
                                        Setters = {
                                            new Setter { Property = Button.TextColorProperty, Value = Color.FromHex("#000000") }
                                        }
                                    },
                                    new VisualState {
                                        Name = "Disabled",
                                        Setters = {
                                            new Setter { Property = Button.TextColorProperty, Value = Color.FromHex("#BDBDBD") }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            });
        }
    }
}
