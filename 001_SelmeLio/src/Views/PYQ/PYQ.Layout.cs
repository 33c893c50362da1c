using FFImageLoading.Forms;
using FFImageLoading.Transformations;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
using SelmeLio.Models;
using SelmeLio.Services;

namespace SelmeLio.Views
{
    public partial class PYQ : ContentPage
    {
        Grid Gtop;
        CollectionView sampUn;
        CollectionView sampUn1;
        CollectionView MenuSc;
        ListView samp2;
        Frame ShareF;
        ActivityIndicator a1;

        /// <summary>
        /// Platforms other than iOS and Android get a zero margin.
        /// </summary>
        static Thickness OnPlatformThickness(Thickness iOS, Thickness android)
        {
            if (Device.RuntimePlatform == Device.iOS)
                return iOS;
            if (Device.RuntimePlatform == Device.Android)
                return android;
            return new Thickness(0);
        }

        /// <summary>
        /// The page is built in code. Each named element is also registered in a NameScope so
        /// lookups by name find these instances.
        /// </summary>
        private void InitializeComponent()
        {
            Shell.SetNavBarIsVisible(this, false);
            Shell.SetNavBarHasShadow(this, false);

            var page = new AbsoluteLayout
            {
                BackgroundColor = Color.FromHex("#33E5E5E5"),
                Margin = OnPlatformThickness(new Thickness(0, 40, 0, 0), new Thickness(0))
            };

            // Header bar
            var header = new Grid { RowSpacing = 0, ColumnSpacing = 0, Margin = new Thickness(0) };
            Grid.SetRow(header, 0);
            header.SetDynamicResource(VisualElement.BackgroundColorProperty, "TabBarBackgroundColor");
            AbsoluteLayout.SetLayoutFlags(header, AbsoluteLayoutFlags.PositionProportional | AbsoluteLayoutFlags.WidthProportional);
            AbsoluteLayout.SetLayoutBounds(header, new Rectangle(0.5, 0, 1, 55));
            header.ColumnDefinitions.Add(new ColumnDefinition { Width = 80 });
            header.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            header.ColumnDefinitions.Add(new ColumnDefinition { Width = 80 });

            var headerTitle = new Label
            {
                Text = "活动秀",
                VerticalOptions = LayoutOptions.Center,
                FontAttributes = FontAttributes.Bold,
                HeightRequest = 40,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Margin = OnPlatformThickness(new Thickness(0, 20, 0, 0), new Thickness(0, 20, 0, 0))
            };
            headerTitle.SetDynamicResource(Label.TextColorProperty, "TabBarTitleColor");
            headerTitle.SetDynamicResource(VisualElement.StyleProperty, "MediumLabelStyle");
            Grid.SetColumn(headerTitle, 1);
            header.Children.Add(headerTitle);
            page.Children.Add(header);

            // Main content
            Gtop = new Grid { Margin = new Thickness(0), RowSpacing = 0, ColumnSpacing = 0 };
            AbsoluteLayout.SetLayoutFlags(Gtop, AbsoluteLayoutFlags.XProportional | AbsoluteLayoutFlags.WidthProportional | AbsoluteLayoutFlags.HeightProportional);
            AbsoluteLayout.SetLayoutBounds(Gtop, new Rectangle(0.5, 55, 1, 1));
            Gtop.RowDefinitions.Add(new RowDefinition { Height = 0 });
            Gtop.RowDefinitions.Add(new RowDefinition { Height = 0 });
            Gtop.RowDefinitions.Add(new RowDefinition { Height = 3 });
            Gtop.RowDefinitions.Add(new RowDefinition { Height = 110 });
            Gtop.RowDefinitions.Add(new RowDefinition { Height = 3 });
            Gtop.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            // Popular circles
            var hotGrid = new Grid { Margin = new Thickness(0), RowSpacing = 0, ColumnSpacing = 0, BackgroundColor = Color.White };
            Grid.SetRow(hotGrid, 1);
            hotGrid.RowDefinitions.Add(new RowDefinition { Height = 40 });
            hotGrid.RowDefinitions.Add(new RowDefinition { Height = 40 });
            hotGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            var hotIcon = new Label
            {
                Text = "\uf005",
                FontFamily = "FA",
                FontSize = 20,
                TextColor = Color.FromHex("#FCB820"),
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(10, -5, 0, 0),
                HorizontalOptions = LayoutOptions.Start
            };
            Grid.SetRow(hotIcon, 0);
            hotGrid.Children.Add(hotIcon);

            var hotTitle = new Label
            {
                Text = "热门圈子",
                TextColor = Color.FromHex("#333333"),
                VerticalOptions = LayoutOptions.Center,
                FontAttributes = FontAttributes.Bold,
                HeightRequest = 40,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Margin = OnPlatformThickness(new Thickness(34, 10, 0, 0), new Thickness(34, -5, 0, 0))
            };
            hotTitle.SetDynamicResource(VisualElement.StyleProperty, "StandardLabelStyle");
            Grid.SetRow(hotTitle, 0);
            hotGrid.Children.Add(hotTitle);

            sampUn = new CollectionView
            {
                SelectionMode = SelectionMode.Single,
                Margin = new Thickness(10, -5, 10, 0),
                ItemsLayout = new GridItemsLayout(ItemsLayoutOrientation.Vertical) { Span = 4, VerticalItemSpacing = 5, HorizontalItemSpacing = 3 }
            };
            sampUn.SetBinding(ItemsView.ItemsSourceProperty, "TopNM");
            Grid.SetRow(sampUn, 1);
            var hotCirclesLoader = new HotCirclesTemplateLoader { root = this };
            var hotCirclesTemplate = new DataTemplate(hotCirclesLoader.LoadDataTemplate);
            hotCirclesLoader.parentValues = new object[] { hotCirclesTemplate, sampUn, hotGrid, Gtop, page, this };
            sampUn.ItemTemplate = hotCirclesTemplate;
            hotGrid.Children.Add(sampUn);

            sampUn1 = new CollectionView
            {
                SelectionMode = SelectionMode.Single,
                Margin = new Thickness(10, -5, 10, 0),
                ItemsLayout = new GridItemsLayout(ItemsLayoutOrientation.Vertical) { Span = 4, VerticalItemSpacing = 5, HorizontalItemSpacing = 3 }
            };
            sampUn1.SetBinding(ItemsView.ItemsSourceProperty, "TopNM1");
            Grid.SetRow(sampUn1, 2);
            var moreHotCirclesLoader = new MoreHotCirclesTemplateLoader { root = this };
            var moreHotCirclesTemplate = new DataTemplate(moreHotCirclesLoader.LoadDataTemplate);
            moreHotCirclesLoader.parentValues = new object[] { moreHotCirclesTemplate, sampUn1, hotGrid, Gtop, page, this };
            sampUn1.ItemTemplate = moreHotCirclesTemplate;
            hotGrid.Children.Add(sampUn1);

            Gtop.Children.Add(hotGrid);

            // Activity circles
            var activityGrid = new Grid { Margin = new Thickness(0), RowSpacing = 0, ColumnSpacing = 0, BackgroundColor = Color.White };
            Grid.SetRow(activityGrid, 3);
            activityGrid.RowDefinitions.Add(new RowDefinition { Height = 40 });
            activityGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            var activityIcon = new Label
            {
                Text = "\uf130",
                FontFamily = "FA",
                FontSize = 20,
                TextColor = Color.Red,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(10, 6, 0, 0),
                HorizontalOptions = LayoutOptions.Start
            };
            Grid.SetRow(activityIcon, 0);
            activityGrid.Children.Add(activityIcon);

            var activityTitle = new Label
            {
                Text = "活动圈 +",
                TextColor = Color.FromHex("#333333"),
                VerticalOptions = LayoutOptions.Center,
                FontAttributes = FontAttributes.Bold,
                HeightRequest = 40,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Margin = OnPlatformThickness(new Thickness(30, 15, 0, 0), new Thickness(30, 13, 0, 0))
            };
            activityTitle.SetDynamicResource(VisualElement.StyleProperty, "StandardLabelStyle");
            Grid.SetRow(activityTitle, 0);
            activityGrid.Children.Add(activityTitle);

            MenuSc = new CollectionView
            {
                VerticalOptions = LayoutOptions.Start,
                HeightRequest = 72,
                Margin = new Thickness(10, -3, 0, 0),
                ItemsLayout = new LinearItemsLayout(ItemsLayoutOrientation.Horizontal) { ItemSpacing = 20 }
            };
            MenuSc.SetBinding(ItemsView.ItemsSourceProperty, "TopZB");
            Grid.SetRow(MenuSc, 1);
            var activityCirclesLoader = new ActivityCirclesTemplateLoader { root = this };
            var activityCirclesTemplate = new DataTemplate(activityCirclesLoader.LoadDataTemplate);
            activityCirclesLoader.parentValues = new object[] { activityCirclesTemplate, MenuSc, activityGrid, Gtop, page, this };
            MenuSc.ItemTemplate = activityCirclesTemplate;
            activityGrid.Children.Add(MenuSc);

            Gtop.Children.Add(activityGrid);

            // Post list
            samp2 = new ListView
            {
                BackgroundColor = Color.White,
                RowHeight = 110,
                VerticalScrollBarVisibility = ScrollBarVisibility.Never,
                SeparatorVisibility = SeparatorVisibility.Default,
                SelectionMode = ListViewSelectionMode.None,
                Margin = new Thickness(0, 0, 0, 30)
            };
            samp2.SetBinding(ListView.ItemsSourceProperty, "TopNews");
            samp2.SetBinding(ListView.IsRefreshingProperty, "IsLVRefreshing");
            samp2.ItemTapped += samp2_ItemTapped;
            samp2.ItemAppearing += samp2_ItemAppearing;
            Grid.SetRow(samp2, 5);
            var postListLoader = new PostListTemplateLoader { root = this };
            var postListTemplate = new DataTemplate(postListLoader.LoadDataTemplate);
            postListLoader.parentValues = new object[] { postListTemplate, samp2, Gtop, page, this };
            samp2.ItemTemplate = postListTemplate;

            var footer = new StackLayout { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.CenterAndExpand };
            footer.Children.Add(new Label
            {
                Text = "到底了",
                Margin = new Thickness(0, 20, 0, 20),
                TextColor = Color.Gray,
                FontSize = 16,
                FontAttributes = FontAttributes.Bold | FontAttributes.Italic,
                HorizontalOptions = LayoutOptions.CenterAndExpand
            });
            samp2.Footer = footer;
            Gtop.Children.Add(samp2);

            page.Children.Add(Gtop);

            // Floating button that opens the post composer
            ShareF = new Frame
            {
                BackgroundColor = Color.FromHex("#4E80CF"),
                HeightRequest = 50,
                HorizontalOptions = LayoutOptions.End,
                WidthRequest = 50,
                VerticalOptions = LayoutOptions.EndAndExpand,
                Padding = new Thickness(0),
                CornerRadius = 25,
                Margin = OnPlatformThickness(new Thickness(0, 0, 5, 100), new Thickness(0, 0, 5, 20))
            };
            AbsoluteLayout.SetLayoutFlags(ShareF, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(ShareF, new Rectangle(1, 1, 1, 1));

            var composeIcon = new Label
            {
                Text = "\uf040",
                FontFamily = "FA",
                FontSize = 26,
                TextColor = Color.White,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(15, 0, 0, 0),
                HorizontalOptions = LayoutOptions.Start
            };
            Grid.SetRow(composeIcon, 0);
            var composeTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            composeTap.Tapped += TapGestureRecognizerP_Tapped;
            composeIcon.GestureRecognizers.Add(composeTap);
            ShareF.Content = composeIcon;
            page.Children.Add(ShareF);

            a1 = new ActivityIndicator { IsRunning = true, VerticalOptions = LayoutOptions.CenterAndExpand };
            AbsoluteLayout.SetLayoutBounds(a1, new Rectangle(0.5, 0.5, 50, 50));
            AbsoluteLayout.SetLayoutFlags(a1, AbsoluteLayoutFlags.PositionProportional);
            page.Children.Add(a1);

            var nameScope = new NameScope();
            NameScope.SetNameScope(this, nameScope);
            RegisterCellName(nameScope, "Gtop", Gtop);
            RegisterCellName(nameScope, "sampUn", sampUn);
            RegisterCellName(nameScope, "sampUn1", sampUn1);
            RegisterCellName(nameScope, "MenuSc", MenuSc);
            RegisterCellName(nameScope, "samp2", samp2);
            RegisterCellName(nameScope, "ShareF", ShareF);
            RegisterCellName(nameScope, "a1", a1);

            Content = page;
        }
    }
}
