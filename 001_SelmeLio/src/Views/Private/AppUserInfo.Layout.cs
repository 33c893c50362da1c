/*
 * Builds a profile-editing page entirely in code, inside an AbsoluteLayout: a 55-unit title bar
 * pinned to the top, a stack of white 50-unit form rows starting 70 units down, and a 70-unit
 * button pinned to the bottom. The small factory methods below supply each row's grid, title,
 * entry and separator. PlatformThickness supplies the margins that differ between platforms. The
 * toolbar item and the bottom button share the OnItemClicked handler.
 */
#pragma warning disable 108 // new keyword hiding
#pragma warning disable 114 // new keyword hiding
using Xamarin.Forms;

namespace SelmeLio.Views
{
    public partial class AppUserInfo : global::Xamarin.Forms.ContentPage
    {
        private void InitializeComponent()
        {
            Shell.SetNavBarHasShadow(this, false);
            Shell.SetTabBarIsVisible(this, false);
            Shell.SetNavBarIsVisible(this, false);

            ti = new ToolbarItem
            {
                Text = "刷新",
                IconImageSource = "refresh.png"
            };
            ti.Clicked += OnItemClicked;
            ToolbarItems.Add(ti);

            var root = new AbsoluteLayout
            {
                BackgroundColor = Color.FromHex("#7FEAEAEA"),
                Margin = PlatformThickness(new Thickness(0, 40, 0, 0), new Thickness(0, 0, 0, 0))
            };

            // Title bar
            var topBar = new Grid
            {
                RowSpacing = 0,
                ColumnSpacing = 0,
                Margin = new Thickness(0)
            };
            topBar.SetDynamicResource(VisualElement.BackgroundColorProperty, "TabBarBackgroundColor");
            Grid.SetRow(topBar, 0);
            AbsoluteLayout.SetLayoutFlags(topBar, AbsoluteLayoutFlags.XProportional | AbsoluteLayoutFlags.YProportional | AbsoluteLayoutFlags.WidthProportional);
            AbsoluteLayout.SetLayoutBounds(topBar, new Rectangle(0.5, 0, 1, 55));
            topBar.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(80) });
            topBar.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            topBar.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(80) });

            var backButton = new Grid
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Start,
                Margin = new Thickness(0),
                WidthRequest = 40,
                HeightRequest = 40
            };
            Grid.SetColumn(backButton, 0);
            var backTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            backTap.Tapped += TapGestureRecognizerBack_Tapped;
            backButton.GestureRecognizers.Add(backTap);

            var backIcon = new Label
            {
                Text = "\uF104",
                FontFamily = "FA",
                FontSize = 35,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(0, 6, 0, 0),
                HorizontalOptions = LayoutOptions.Center
            };
            backIcon.SetDynamicResource(Label.TextColorProperty, "TabBarTitleColor");
            backButton.Children.Add(backIcon);
            topBar.Children.Add(backButton);

            topLab = new Label
            {
                Text = "全部频道",
                VerticalOptions = LayoutOptions.Center,
                FontAttributes = FontAttributes.Bold,
                HeightRequest = 40,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Margin = PlatformThickness(new Thickness(0, 20, 0, 0), new Thickness(0, 0, 0, 0))
            };
            topLab.SetDynamicResource(Label.TextColorProperty, "TabBarTitleColor");
            topLab.SetDynamicResource(VisualElement.StyleProperty, "MediumLabelStyle");
            Grid.SetColumn(topLab, 1);
            topBar.Children.Add(topLab);
            root.Children.Add(topBar);

            // Profile form
            var form = new StackLayout
            {
                Spacing = 0,
                Margin = new Thickness(0)
            };
            AbsoluteLayout.SetLayoutFlags(form, AbsoluteLayoutFlags.XProportional | AbsoluteLayoutFlags.WidthProportional | AbsoluteLayoutFlags.HeightProportional);
            AbsoluteLayout.SetLayoutBounds(form, new Rectangle(0.5, 70, 1, 1));

            // Avatar
            var avatarRow = CreateFormRow(new Thickness(0, 5, 0, 0), new GridLength(140), GridLength.Star, new GridLength(40));
            var avatarTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            avatarTap.Tapped += TapGestureRecognizer_Tapped;
            avatarRow.GestureRecognizers.Add(avatarTap);
            avatarRow.Children.Add(CreateRowTitle("头像"));

            tx = new ImageButton
            {
                Source = "user1.png",
                HorizontalOptions = LayoutOptions.End,
                BackgroundColor = Color.Transparent,
                VerticalOptions = LayoutOptions.Center,
                CornerRadius = 20,
                HeightRequest = 40,
                Margin = new Thickness(0, 0, 10, 0),
                Aspect = Aspect.Fill,
                WidthRequest = 40
            };
            Grid.SetColumn(tx, 1);
            avatarRow.Children.Add(tx);

            var avatarArrow = new Label
            {
                Text = "\uF054",
                FontFamily = "FA",
                TextColor = Color.FromHex("#BDBDBD"),
                FontSize = 18,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Start,
                Margin = new Thickness(10, 8, 10, 0)
            };
            Grid.SetColumn(avatarArrow, 2);
            avatarRow.Children.Add(avatarArrow);
            form.Children.Add(avatarRow);
            form.Children.Add(CreateSeparator());

            // Nickname
            var nicknameRow = CreateFormRow(new Thickness(0), new GridLength(140), GridLength.Star);
            nicknameRow.Children.Add(CreateRowTitle("昵称"));
            nc = CreateFormEntry("请输入昵称", PlatformThickness(new Thickness(10, 0, 50, 0), new Thickness(10, 0, 50, -13)));
            nicknameRow.Children.Add(nc);
            form.Children.Add(nicknameRow);
            form.Children.Add(CreateSeparator());

            // Gender
            var genderRow = CreateFormRow(new Thickness(0), new GridLength(100), GridLength.Star);
            genderRow.Children.Add(CreateRowTitle("性别"));

            var genderPanel = new StackLayout
            {
                Margin = new Thickness(10, 10, 50, 0),
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.End
            };
            Grid.SetColumn(genderPanel, 1);

            styleSwitch1 = new Switch
            {
                OnColor = Color.Orange,
                ThumbColor = Color.Green,
                Margin = new Thickness(5, 0),
                IsToggled = true
            };
            genderPanel.Children.Add(styleSwitch1);

            var genderLabel = new Label
            {
                Text = "女",
                HorizontalOptions = LayoutOptions.Center,
                Margin = PlatformThickness(new Thickness(0, 5, 0, 0), new Thickness(0, -8, 0, 0))
            };
            genderLabel.SetDynamicResource(VisualElement.StyleProperty, "SmallLabelStyle");
            var genderTrigger = new DataTrigger(typeof(Label))
            {
                Binding = new Binding("IsToggled", source: styleSwitch1),
                Value = "true"
            };
            genderTrigger.Setters.Add(new Setter { Property = Label.TextProperty, Value = "男" });
            genderLabel.Triggers.Add(genderTrigger);
            genderPanel.Children.Add(genderLabel);
            genderRow.Children.Add(genderPanel);
            form.Children.Add(genderRow);
            form.Children.Add(CreateSeparator());

            // Bio
            var bioRow = CreateFormRow(new Thickness(0), new GridLength(100), GridLength.Star);
            bioRow.Children.Add(CreateRowTitle("简介"));
            jj = CreateFormEntry("请输入个人简介", PlatformThickness(new Thickness(10, 0, 50, 0), new Thickness(10, 0, 50, -13)));
            bioRow.Children.Add(jj);
            form.Children.Add(bioRow);

            form.Children.Add(new StackLayout
            {
                WidthRequest = 100,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 10,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(0)
            });

            // Phone number
            sz = CreateFormRow(new Thickness(0), new GridLength(100), GridLength.Star);
            sz.Children.Add(CreateRowTitle("手机号码"));
            sjhm = new Label
            {
                Text = "133",
                TextColor = Color.FromHex("#BDBDBD"),
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(10, 0, 50, 0),
                HorizontalTextAlignment = TextAlignment.End
            };
            sjhm.SetDynamicResource(VisualElement.StyleProperty, "SmallLabelStyle");
            Grid.SetColumn(sjhm, 1);
            sz.Children.Add(sjhm);
            form.Children.Add(sz);
            form.Children.Add(CreateSeparator());

            // Password
            var passwordRow = CreateFormRow(new Thickness(0), new GridLength(100), GridLength.Star, new GridLength(40));
            passwordRow.Children.Add(CreateRowTitle("密码"));
            mm = CreateFormEntry("请输入密码", new Thickness(10, 0, 50, -13));
            mm.VerticalTextAlignment = TextAlignment.End;
            mm.IsPassword = true;
            passwordRow.Children.Add(mm);
            form.Children.Add(passwordRow);
            form.Children.Add(CreateSeparator());

            // Confirm password
            var confirmRow = CreateFormRow(new Thickness(0), new GridLength(100), GridLength.Star, new GridLength(40));
            confirmRow.Children.Add(CreateRowTitle("确认密码"));
            qrmm = CreateFormEntry("请输入确认密码", new Thickness(10, 0, 50, -13));
            qrmm.IsPassword = true;
            confirmRow.Children.Add(qrmm);
            form.Children.Add(confirmRow);

            zxs = CreateSeparator();
            form.Children.Add(zxs);

            // Referral code
            zx = CreateFormRow(new Thickness(0), new GridLength(100), GridLength.Star);
            zx.Children.Add(CreateRowTitle("推广码"));
            tg = new Label
            {
                Text = "123456",
                TextColor = Color.FromHex("#BDBDBD"),
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0, 0, 50, 0),
                HorizontalTextAlignment = TextAlignment.End
            };
            tg.SetDynamicResource(VisualElement.StyleProperty, "SmallLabelStyle");
            Grid.SetColumn(tg, 1);
            zx.Children.Add(tg);
            form.Children.Add(zx);
            root.Children.Add(form);

            // Update button
            dlb = new Button
            {
                BackgroundColor = Color.FromHex("#3956EF"),
                Text = "更新",
                FontSize = 16,
                TextColor = Color.White,
                HeightRequest = 50,
                Margin = new Thickness(0, 0, 0, 20),
                IsEnabled = true
            };
            dlb.Clicked += OnItemClicked;
            AbsoluteLayout.SetLayoutFlags(dlb, AbsoluteLayoutFlags.XProportional | AbsoluteLayoutFlags.YProportional | AbsoluteLayoutFlags.WidthProportional);
            AbsoluteLayout.SetLayoutBounds(dlb, new Rectangle(0.5, 1, 1, 70));
            root.Children.Add(dlb);

            Content = root;
        }

        /// <summary>
        /// Returns the margin for the running platform. Any platform other than iOS or Android gets
        /// a zero Thickness, so the root's 40-unit top inset, for example, applies only on iOS.
        /// </summary>
        private static Thickness PlatformThickness(Thickness iOS, Thickness android)
        {
            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                    return iOS;
                case Device.Android:
                    return android;
                default:
                    return default(Thickness);
            }
        }

        /// <summary>
        /// Adds the columns in the order the widths are given: the first width becomes column 0,
        /// which holds the row title, and later widths become columns 1 and 2. Passing no widths
        /// leaves the Grid without explicit columns.
        /// </summary>
        private static Grid CreateFormRow(Thickness margin, params GridLength[] columnWidths)
        {
            var row = new Grid
            {
                RowSpacing = 0,
                ColumnSpacing = 0,
                HeightRequest = 50,
                IsVisible = true,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = margin,
                BackgroundColor = Color.White
            };
            foreach (var width in columnWidths)
            {
                row.ColumnDefinitions.Add(new ColumnDefinition { Width = width });
            }
            return row;
        }

        private static Label CreateRowTitle(string text)
        {
            var label = new Label
            {
                Text = text,
                TextColor = Color.Black,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Start,
                Margin = new Thickness(20, 0, 0, 0)
            };
            label.SetDynamicResource(VisualElement.StyleProperty, "SmallLabelStyle");
            Grid.SetColumn(label, 0);
            return label;
        }

        private static MyEntry CreateFormEntry(string placeholder, Thickness margin)
        {
            var entry = new MyEntry
            {
                Placeholder = placeholder,
                TextColor = Color.Black,
                PlaceholderColor = Color.FromHex("#D4D4D4"),
                ClearButtonVisibility = ClearButtonVisibility.WhileEditing,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.End,
                Keyboard = Keyboard.Text,
                Margin = margin
            };
            entry.SetDynamicResource(VisualElement.StyleProperty, "SmallLabelStyle");
            // Starts the entry at column 1 and spans two columns, so in three-column rows such as
            // the password rows the entry also covers the 40-unit third column.
            Grid.SetColumnSpan(entry, 2);
            Grid.SetColumn(entry, 1);
            return entry;
        }

        /// <summary>
        /// Returns a grey bar one unit high, inset 10 units on each side, which is placed between
        /// form rows.
        /// </summary>
        private static StackLayout CreateSeparator()
        {
            return new StackLayout
            {
                WidthRequest = 100,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 1,
                BackgroundColor = Color.FromHex("#DBDBDB"),
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(10, 0),
                Padding = new Thickness(0)
            };
        }
    }
}
