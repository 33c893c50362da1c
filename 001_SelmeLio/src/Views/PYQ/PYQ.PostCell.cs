/*
 * Builds, in code, the list cell for one post: a round avatar on the left, and on the right a
 * name, a time, up to two lines of text and a row of like, favourite and comment actions with
 * counts. Every visual is bound by property path to the cell's binding context, so one cell can
 * show whichever item it is given. CreatePostCell assembles the tree with the small factory
 * methods below. Once the view is set, it gives the cell its own name scope holding the three
 * action icons.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Cryptography;
using Newtonsoft.Json;
using SelmeLio.Models;
using System.Linq.Expressions;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using FFImageLoading;

namespace SelmeLio.Views
{
    public partial class PYQ : ContentPage
    {
        private static readonly Color SecondaryTextColor = Color.FromHex("#77333333");
        private static readonly Color IconColor = Color.FromHex("#998282FF");

        /// <summary>
        /// Returns the requested thickness only on iOS and Android; on every other platform it
        /// returns default(Thickness), which is zero on all sides. For example, MobileMargin(0,
        /// -10, 5, 0) lifts the time label by 10 on Android but leaves it unshifted elsewhere.
        /// </summary>
        private static Thickness MobileMargin(double left, double top, double right, double bottom)
        {
            return Device.RuntimePlatform == Device.iOS || Device.RuntimePlatform == Device.Android
                ? new Thickness(left, top, right, bottom)
                : default(Thickness);
        }

        private ViewCell CreatePostCell()
        {
            var cell = new ViewCell();

            var outerGrid = new Grid
            {
                Margin = new Thickness(10, 5, 10, 5),
                RowSpacing = 0,
                ColumnSpacing = 0
            };
            Grid.SetRow(outerGrid, 0);
            // Two columns: a fixed 35-wide column matching the 35x35 avatar, and a star column
            // taking the remaining width for the content grid.
            outerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(35) });
            outerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            var avatar = new ImageButton
            {
                BackgroundColor = Color.Transparent,
                CornerRadius = 20,
                HeightRequest = 35,
                WidthRequest = 35,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Start,
                Aspect = Aspect.AspectFill,
                Margin = new Thickness(0)
            };
            // The avatar image comes from path S4, and its ClassId carries the bound item's Id for
            // the click handler.
            avatar.SetBinding(ImageButton.SourceProperty, "S4");
            avatar.SetBinding(Element.ClassIdProperty, "Id");
            Grid.SetColumn(avatar, 0);
            Grid.SetRowSpan(avatar, 2);
            avatar.Clicked += ImageButton_Clicked;
            outerGrid.Children.Add(avatar);

            var contentGrid = new Grid
            {
                RowSpacing = 0,
                ColumnSpacing = 0,
                Margin = new Thickness(10, 0, 0, 0)
            };
            Grid.SetColumn(contentGrid, 1);
            // Four fixed-height rows, 35, 10, 35 and 25, so the content block is 105 high: name,
            // time, text, then the action bar.
            contentGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(35) });
            contentGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(10) });
            contentGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(35) });
            contentGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(25) });

            var nameLabel = new Label
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand,
                Margin = MobileMargin(0, 3, 5, 0)
            };
            nameLabel.SetBinding(Label.TextProperty, "S9");
            nameLabel.SetDynamicResource(VisualElement.StyleProperty, "SmallLabelStyle");
            Grid.SetRow(nameLabel, 0);
            contentGrid.Children.Add(nameLabel);

            // On mobile the -10 top margin pulls the time up into the gap under the name;
            // elsewhere the margin is zero and it sits at the top of its 10-high row.
            var timeLabel = new Label
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.Start,
                TextColor = SecondaryTextColor,
                Margin = MobileMargin(0, -10, 5, 0)
            };
            timeLabel.SetBinding(Label.TextProperty, "S6");
            timeLabel.SetDynamicResource(VisualElement.StyleProperty, "ExTinyLabelStyle");
            Grid.SetRow(timeLabel, 1);
            contentGrid.Children.Add(timeLabel);

            // Text is capped at two lines so it stays within its fixed 35-high row.
            var textLabel = new Label
            {
                FontAttributes = FontAttributes.Bold,
                MaxLines = 2,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.Start,
                Margin = MobileMargin(0, -5, 5, 0)
            };
            textLabel.SetBinding(Label.TextProperty, "S1");
            textLabel.SetDynamicResource(VisualElement.StyleProperty, "TinyPLabelStyle");
            Grid.SetRow(textLabel, 2);
            contentGrid.Children.Add(textLabel);

            // The bar requests 30 in a 25-high row and is aligned to the row's end.
            var actionBar = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Margin = new Thickness(0),
                VerticalOptions = LayoutOptions.End,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                HeightRequest = 30
            };
            Grid.SetRow(actionBar, 3);

            // Each action is a tappable grid holding an icon label, followed by a label bound to
            // that action's count path.
            var likeGrid = CreateActionGrid(new Thickness(0), TapGestureRecognizerDZ_Tapped);
            var likeIcon = CreateActionIcon("\uF164", 24);
            likeGrid.Children.Add(likeIcon);
            actionBar.Children.Add(likeGrid);
            actionBar.Children.Add(CreateCountLabel("I10"));

            // The favourite grid and its count label are built, bound and named like the others
            // but start hidden.
            var favouriteGrid = CreateActionGrid(new Thickness(20, 0, 0, 0), TapGestureRecognizerSC_Tapped);
            favouriteGrid.IsVisible = false;
            var favouriteIcon = CreateActionIcon("\uF005", 24);
            favouriteGrid.Children.Add(favouriteIcon);
            actionBar.Children.Add(favouriteGrid);
            var favouriteCount = CreateCountLabel("I11");
            favouriteCount.IsVisible = false;
            actionBar.Children.Add(favouriteCount);

            var commentGrid = CreateActionGrid(new Thickness(20, 0, 0, 0), TapGestureRecognizerComm_Tapped);
            var commentIcon = CreateActionIcon("\uF075", 16);
            commentGrid.Children.Add(commentIcon);
            actionBar.Children.Add(commentGrid);
            actionBar.Children.Add(CreateCountLabel("I12"));

            contentGrid.Children.Add(actionBar);
            outerGrid.Children.Add(contentGrid);
            cell.View = outerGrid;

            // A scope per cell keeps the names DZ, SC and comm separate for each cell; a single
            // shared scope would receive the same three names once for every cell.
            var scope = new NameScope();
            NameScope.SetNameScope(cell, scope);
            RegisterCellName(scope, "DZ", likeIcon);
            RegisterCellName(scope, "SC", favouriteIcon);
            RegisterCellName(scope, "comm", commentIcon);

            return cell;
        }

        /// <summary>
        /// Registers the element under the name in the given scope, and copies the name into
        /// StyleId only when StyleId is null, so an existing StyleId is kept.
        /// </summary>
        private static void RegisterCellName(INameScope scope, string name, Element element)
        {
            scope.RegisterName(name, element);
            if (element.StyleId == null)
            {
                element.StyleId = name;
            }
        }

        /// <summary>
        /// Makes a 30x30 grid with a single-tap recognizer wired to the given handler. The
        /// recognizer sits on the grid, so a tap anywhere in the 30x30 area raises it, not only on
        /// the icon. ClassId is bound to the item's Id like the avatar's.
        /// </summary>
        private static Grid CreateActionGrid(Thickness margin, EventHandler tapped)
        {
            var grid = new Grid
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Start,
                Margin = margin,
                WidthRequest = 30,
                HeightRequest = 30
            };
            grid.SetBinding(Element.ClassIdProperty, "Id");
            var tap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            tap.Tapped += tapped;
            grid.GestureRecognizers.Add(tap);
            return grid;
        }

        /// <summary>
        /// The glyph is drawn as text in the font family "FA" at the given size. The -10 left and
        /// -5 top margins nudge it toward the grid's top-left corner.
        /// </summary>
        private static Label CreateActionIcon(string glyph, double fontSize)
        {
            return new Label
            {
                Text = glyph,
                FontFamily = "FA",
                FontSize = fontSize,
                TextColor = IconColor,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(-10, -5, 0, 0),
                HorizontalOptions = LayoutOptions.Center
            };
        }

        /// <summary>
        /// Builds a count label bound to the given path in the secondary text colour. On mobile,
        /// the -10 left margin draws it closer to the icon grid before it, and the 6 top margin
        /// lowers it; elsewhere both are zero.
        /// </summary>
        private static Label CreateCountLabel(string path)
        {
            var label = new Label
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand,
                TextColor = SecondaryTextColor,
                Margin = MobileMargin(-10, 6, 0, 0)
            };
            label.SetBinding(Label.TextProperty, path);
            label.SetDynamicResource(VisualElement.StyleProperty, "ExTinyLabelStyle");
            return label;
        }
    }
}
