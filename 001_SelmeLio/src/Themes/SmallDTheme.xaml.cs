/*
 * Registers named colors, a font size and Label, Button and SearchBar styles in this resource
 * dictionary.
 */
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;


namespace SelmeLio.Themes
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SmallDTheme : ResourceDictionary
    {
        public SmallDTheme()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Styles look colors up by key through DynamicResource, so redefining a key restyles their
        /// controls.
        /// </summary>
        private void InitializeComponent()
        {
            // common
            Add("Primary", Color.White);
            Add("NavigationBarColor", Color.WhiteSmoke);
            Add("TransparentColor", Color.Transparent);
            Add("BottomNewsDateColor", Color.FromHex("#DEDEDE"));
            Add("BottomNewsModelColor", Color.FromHex("#DEDEDE"));

            Add("BlackColor", Color.Black);
            Add("WhiteColor", Color.White);
            Add("WhiteInColor", Color.FromHex("#88FFFFFF"));
            Add("TabBarBackgroundColor", Color.White);
            Add("TabBarForegroundColor", Color.Black);
            Add("TabBarUnselectedColor", Color.FromHex("#868686"));

            Add("TabBarTitleColor", Color.Black);
            Add("NTopBackgroundColor", Color.White);
            Add("NTopForegroundColor", Color.Black);
            Add("TinyColor", Color.Red);


            Add("FontSize", new FontTypeConverter().ConvertFromInvariantString("14") as Font?);

            Add("TopNewsDLabelStyle", new Style(typeof(Label))
            {
                Setters =
                {
                    new Setter
                    {
                        Property = Label.TextColorProperty,
                        Value = new DynamicResource("BlackColor")
                    },
                    new Setter
                    {
                        Property = Label.FontSizeProperty,
                        Value = 14d
                    },

                    new Setter {Property = Label.FontFamilyProperty, Value = "SHR"}
                }
            });

            Add("LBDLabelStyle", new Style(typeof(Label))
            {
                Setters =
                {
                    new Setter
                    {
                        Property = Label.TextColorProperty,
                        Value = new DynamicResource("BlackColor")
                    },
                    new Setter
                    {
                        Property = Label.FontSizeProperty,
                        Value = 16d
                    },

                    new Setter {Property = Label.FontFamilyProperty, Value = "SHR"}
                }
            });

            Add("BottomNewsTitleLabelStyle", new Style(typeof(Label))
            {
                Setters =
                {
                    new Setter
                    {
                        Property = Label.TextColorProperty,
                        Value = new DynamicResource("BlackColor")
                    },
                    new Setter
                    {
                        Property = Label.FontSizeProperty,
                        Value = 14d
                    },

                    new Setter {Property = Label.FontFamilyProperty, Value = "SHR"}
                }
            });

            Add("BottomNewsContLabelStyle", new Style(typeof(Label))
            {
                Setters =
                {
                    new Setter
                    {
                        Property = Label.TextColorProperty,
                        Value = new DynamicResource("BlackColor")
                    },
                    new Setter
                    {
                        Property = Label.FontSizeProperty,
                        Value = 14d
                    },

                    new Setter {Property = Label.FontFamilyProperty, Value = "SHR"}
                }
            });


            Add("BottomNewsDateLabelStyle", new Style(typeof(Label))
            {
                Setters =
                {
                    new Setter
                    {
                        Property = Label.TextColorProperty,
                        Value = new DynamicResource("BottomNewsDateColor")
                    },
                    new Setter
                    {
                        Property = Label.FontSizeProperty,
                        Value = 12d
                    },

                    new Setter {Property = Label.FontFamilyProperty, Value = "SHR"}
                }
            });

            Add("BottomNewsModelLabelStyle", new Style(typeof(Label))
            {
                Setters =
                {
                    new Setter
                    {
                        Property = Label.TextColorProperty,
                        Value = new DynamicResource("BottomNewsModelColor")
                    },
                    new Setter
                    {
                        Property = Label.FontSizeProperty,
                        Value = 12d
                    },

                    new Setter {Property = Label.FontFamilyProperty, Value = "SHR"}
                }
            });

            Add("ExTinyLabelStyle", new Style(typeof(Label))
            {
                Setters =
                {
                    new Setter
                    {
                        Property = Label.TextColorProperty,
                        Value = new DynamicResource("BlackColor")
                    },
                    new Setter
                    {
                        Property = Label.FontSizeProperty,
                        Value = 10d
                    },

                    new Setter {Property = Label.FontFamilyProperty, Value = "SHR"}
                }
            });


            Add("ExTiny1LabelStyle", new Style(typeof(Label))
            {
                Setters =
                {
                    new Setter
                    {
                        Property = Label.TextColorProperty,
                        Value = new DynamicResource("BlackColor")
                    },
                    new Setter
                    {
                        Property = Label.FontSizeProperty,
                        Value = 11d
                    },

                    new Setter {Property = Label.FontFamilyProperty, Value = "SHR"}
                }
            });


            Add("TinyLabelStyle", new Style(typeof(Label))
            {
                Setters =
                {
                    new Setter
                    {
                        Property = Label.TextColorProperty,
                        Value = new DynamicResource("BlackColor")
                    },
                    new Setter
                    {
                        Property = Label.FontSizeProperty,
                        Value = 12d
                    },

                    new Setter {Property = Label.FontFamilyProperty, Value = "SHR"}
                }
            });


            Add("StandardLabelStyle", new Style(typeof(Label))
            {
                Setters =
                {
                    new Setter
                    {
                        Property = Label.TextColorProperty,
                        Value = new DynamicResource("BlackColor")
                    },
                    new Setter
                    {
                        Property = Label.FontSizeProperty,
                        Value = 14d
                    },
                    new Setter
                    {
                        Property = Label.CharacterSpacingProperty,
                        Value = 1d
                    },

                    new Setter {Property = Label.FontFamilyProperty, Value = "SHR"}
                }
            });

            Add("SmallLabelStyle", new Style(typeof(Label))
            {
                Setters =
                {
                    new Setter
                    {
                        Property = Label.TextColorProperty,
                        Value = new DynamicResource("BlackColor")
                    },
                    new Setter
                    {
                        Property = Label.CharacterSpacingProperty,
                        Value = 0d
                    },
                    new Setter
                    {
                        Property = Label.FontSizeProperty,
                        Value = 16d
                    },

                    new Setter {Property = Label.FontFamilyProperty, Value = "SHR"}
                }
            });



            Add("SmallPLabelStyle", new Style(typeof(Label))
            {
                Setters =
                {
                    new Setter
                    {
                        Property = Label.TextColorProperty,
                        Value = new DynamicResource("BlackColor")
                    },
                    new Setter
                    {
                        Property = Label.LineHeightProperty,
                        Value = 1.2
                    },
                    new Setter
                    {
                        Property = Label.CharacterSpacingProperty,
                        Value = 1d
                    },
                    new Setter
                    {
                        Property = Label.FontSizeProperty,
                        Value = 16d
                    },

                    new Setter {Property = Label.FontFamilyProperty, Value = "SHR"}
                }
            });

            
            Add("SmallTLabelStyle", new Style(typeof(Label))
            {
                Setters =
                {
                    new Setter
                    {
                        Property = Label.TextColorProperty,
                        Value = new DynamicResource("BlackColor")
                    },
                    new Setter
                    {
                        Property = Label.LineHeightProperty,
                        Value = 1.5
                    },
                    new Setter
                    {
                        Property = Label.CharacterSpacingProperty,
                        Value = 1d
                    },
                    new Setter
                    {
                        Property = Label.FontSizeProperty,
                        Value = 16d
                    },

                    new Setter {Property = Label.FontFamilyProperty, Value = "SHR"}
                }
            });

            Add("MediumLabelStyle", new Style(typeof(Label))
            {
                Setters =
                {
                    new Setter
                    {
                        Property = Label.TextColorProperty,
                        Value = new DynamicResource("BlackColor")
                    },
                    new Setter
                    {
                        Property = Label.CharacterSpacingProperty,
                        Value = 1d
                    },
                    new Setter
                    {
                        Property = Label.FontSizeProperty,
                        Value = 18d
                    },
                    new Setter {Property = Label.FontFamilyProperty, Value = "SHR"}
                }
            });


            
            Add("GoodstitleLabelStyle", new Style(typeof(Label))
            {
                Setters =
                {
                    new Setter
                    {
                        Property = Label.TextColorProperty,
                        Value = new DynamicResource("BlackColor")
                    },
                    new Setter
                    {
                        Property = Label.CharacterSpacingProperty,
                        Value = 1d
                    },
                    new Setter
                    {
                        Property = Label.FontSizeProperty,
                        Value = 18d
                    },
                    new Setter
                    {
                        Property = Label.LineHeightProperty,
                        Value = 1.2
                    },
                    new Setter {Property = Label.FontFamilyProperty, Value = "SHR"}
                }
            });


            Add("Goodstitle1LabelStyle", new Style(typeof(Label))
            {
                Setters =
                {
                    new Setter
                    {
                        Property = Label.TextColorProperty,
                        Value = new DynamicResource("BlackColor")
                    },
                    new Setter
                    {
                        Property = Label.CharacterSpacingProperty,
                        Value = 1d
                    },
                    new Setter
                    {
                        Property = Label.FontSizeProperty,
                        Value = 18d
                    },
                    new Setter
                    {
                        Property = Label.LineHeightProperty,
                        Value = 1.4
                    },

                    new Setter {Property = Label.FontFamilyProperty, Value = "SHR"}
                }
            });


            Add("LargeLabelStyle", new Style(typeof(Label))
            {
                Setters =
                {
                    new Setter
                    {
                        Property = Label.TextColorProperty,
                        Value = new DynamicResource("BlackColor")
                    },
                    new Setter
                    {
                        Property = Label.CharacterSpacingProperty,
                        Value = 1d
                    },
                    new Setter
                    {
                        Property = Label.FontSizeProperty,
                        Value = 20d
                    },

                    new Setter {Property = Label.FontFamilyProperty, Value = "SHR"}
                }
            });



            Add("BigLabelStyle", new Style(typeof(Label))
            {
                Setters =
                {
                    new Setter
                    {
                        Property = Label.TextColorProperty,
                        Value = new DynamicResource("BlackColor")
                    },
                    new Setter
                    {
                        Property = Label.CharacterSpacingProperty,
                        Value = 0d
                    },
                    new Setter
                    {
                        Property = Label.FontSizeProperty,
                        Value = 22d
                    },

                    new Setter {Property = Label.FontFamilyProperty, Value = "SHR"}
                }
            });


            Add("ExBigLabelStyle", new Style(typeof(Label))
            {
                Setters =
                {
                    new Setter
                    {
                        Property = Label.TextColorProperty,
                        Value = new DynamicResource("BlackColor")
                    },
                    new Setter
                    {
                        Property = Label.FontSizeProperty,
                        Value = 24d
                    },

                    new Setter {Property = Label.FontFamilyProperty, Value = "SHR"}
                }
            });


            Add("SmalButtonStyle", new Style(typeof(Button))
            {


                Setters =
                {
                    new Setter
                    {
                        Property = Button.TextColorProperty,
                        Value = new DynamicResource("WhiteColor")
                    },

                    new Setter
                    {
                        Property = Button.FontSizeProperty,
                        Value = 18d
                    },

                    new Setter {Property = Button.FontFamilyProperty, Value = "SHR"},


                    new Setter
                    {
                        Property = VisualStateManager.VisualStateGroupsProperty,
                        Value = new VisualStateGroupList
                        {
                            new VisualStateGroup
                            {
                                Name = "CommonStates",
                                States =
                                {
                                    new VisualState
                                    {
                                        Name = "Normal",
                                        Setters =
                                        {
                                            new Setter
                                            {
                                                Property  = Button.BackgroundColorProperty,
                                                Value = new DynamicResource("TinyColor")
                                            }
                                        }
                                    },
                                    new VisualState
                                    {
                                        Name = "Disabled",
                                        Setters =
                                        {
                                            new Setter
                                            {
                                                Property = Button.BackgroundColorProperty,
                                                Value = Color.FromHex("#FFC5C5")
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }


            });

            Add("SearchBarStyle", new Style(typeof(SearchBar))
            {
                Setters =
                {
                    new Setter
                    {
                        Property = SearchBar.TextColorProperty,
                        Value = new DynamicResource("WhiteColor")
                    },
                    new Setter {Property = SearchBar.FontFamilyProperty, Value = "SHR"},

                    new Setter
                    {
                        Property = SearchBar.FontSizeProperty,
                        Value = 16d
                    },

                    new Setter
                    {
                        Property = VisualElement.BackgroundColorProperty,
                        Value  = Color.Transparent
                    },

                    new Setter
                    {
                        Property = SearchBar.PlaceholderColorProperty,
                        Value  = new DynamicResource("WhiteInColor")
                    }
                }
            });

            Add("buttonStyle", new Style(typeof(Button))
            {
                Setters =
                {
                    new Setter {Property = Button.TextColorProperty, Value = new DynamicResource("TinyColor")},
                    new Setter {Property = Button.FontFamilyProperty, Value = "SHR"},

                    new Setter
                    {
                        Property = Button.FontSizeProperty,
                        Value = 16d
                    }
                }
            });


            Add("button1Style", new Style(typeof(Button))
            {
                Setters =
                {
                    new Setter {Property = Button.TextColorProperty, Value = new DynamicResource("TransparentColor")},
                    new Setter {Property = Button.FontFamilyProperty, Value = "SHR"},

                    new Setter
                    {
                        Property = Button.FontSizeProperty,
                        Value = 16d
                    }
                }
            });

            Add("button2Style", new Style(typeof(Button))
            {
                Setters =
                {
                    new Setter {Property = Button.FontFamilyProperty, Value = "SHR"},
                    new Setter
                    {
                        Property = Button.FontSizeProperty,
                        Value = 12d
                    },

                    new Setter
                    {
                        Property = VisualStateManager.VisualStateGroupsProperty,
                        Value = new VisualStateGroupList
                        {
                            new VisualStateGroup
                            {
                                Name = "CommonStates",
                                States =
                                {
                                    new VisualState
                                    {
                                        Name = "Normal",
                                        Setters =
                                        {
                                            new Setter
                                            {
                                                Property = Button.TextColorProperty,
                                                Value = Color.FromHex("#000000")
                                            }
                                        }
                                    },
                                    new VisualState
                                    {
                                        Name = "Disabled",
                                        Setters =
                                        {
                                            new Setter
                                            {
                                                Property = Button.TextColorProperty,
                                                Value = Color.FromHex("#BDBDBD")
                                            }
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
