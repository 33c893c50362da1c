/*
 * Builds list-cell templates in which each cell holds a single rounded, fixed-size button bound to
 * the cell's data item. The light and accent templates share one builder and differ only in
 * colours and in which click handler they attach.
 */
using System;
using System.Net.Http;

using System.Timers;
using Xamarin.Essentials;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SelmeLio.Models;
using Xamarin.CommunityToolkit.UI.Views.Options;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.CommunityToolkit.UI.Views;
using FFImageLoading.Transformations;
using Newtonsoft.Json;


namespace SelmeLio.Views
{
    public partial class PYQ : ContentPage
    {
        internal DataTemplate CreateLightButtonTemplate()
        {
            // The factory lambda runs once per realised cell, so each cell gets its own grid,
            // button and handler subscription.
            return new DataTemplate(() => CreateButtonCell(Color.PaleTurquoise, new Color(0.2, 0.2, 0.2), Button_Clicked));
        }

        internal DataTemplate CreateAccentButtonTemplate()
        {
            return new DataTemplate(() => CreateButtonCell(Color.OrangeRed, Color.White, Button_Clicked1));
        }

        private Grid CreateButtonCell(Color background, Color textColor, EventHandler clicked)
        {
            var grid = new Grid
            {
                Margin = new Thickness(0),
                RowSpacing = 0,
                ColumnSpacing = 0,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };

            var button = new Button
            {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                FontSize = 14,
                BackgroundColor = background,
                HeightRequest = 35,
                Padding = new Thickness(0),
                WidthRequest = 100,
                TextColor = textColor,
                CornerRadius = 20,
                Margin = Device.RuntimePlatform == Device.Android
                    ? new Thickness(0, -5, 0, -50)
                    : new Thickness(0)
            };
            // The item's S1 becomes the button text, and its Id goes to ClassId, so a click
            // handler can read the sender's ClassId to tell which item was tapped.
            button.SetBinding(Button.TextProperty, "S1");
            button.SetBinding(Element.ClassIdProperty, "Id");
            button.Clicked += clicked;

            grid.Children.Add(button);
            return grid;
        }
    }
}
