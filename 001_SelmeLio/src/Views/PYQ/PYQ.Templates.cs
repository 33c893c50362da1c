/*
 * Builds the item views for the PYQ page's lists: the hot-circle groups, the activity circles and
 * the post list. Each nested loader holds a reference to the page in root, and its
 * LoadDataTemplate returns one new view for a list item. Three loaders hand off to page methods
 * that build the view. The activity-circle loader builds its view in place, binds it to the item's
 * Id, S3 and S1 properties, and wires its taps and clicks to handlers on the page.
 */
using SelmeLio.ViewModels;
using SelmeLio.Views;
using SelmeLio.Models;

using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.CommunityToolkit.Effects;
using Xamarin.CommunityToolkit.UI.Views.Options;
using FFImageLoading.Svg.Forms;
using Xamarin.CommunityToolkit.Extensions;

namespace SelmeLio.Views
{
    public partial class PYQ : ContentPage
    {
        //热门圈子（sampUn）的模板
        private sealed class HotCirclesTemplateLoader
        {
            internal object[] parentValues;
            /// <summary>
            /// Must be assigned before LoadDataTemplate runs, since every loader dereferences it
            /// there and would throw a NullReferenceException otherwise.
            /// </summary>
            internal PYQ root;

            internal object LoadDataTemplate()
            {
                // CreateContent is called on each load, so every list item gets its own view
                // instance rather than a shared one.
                return root.CreateLightButtonTemplate().CreateContent();
            }
        }

        //热门圈子第二组（sampUn1）的模板
        private sealed class MoreHotCirclesTemplateLoader
        {
            internal object[] parentValues;
            internal PYQ root;

            internal object LoadDataTemplate()
            {
                // Same pattern as the first group, but built from the accent-button template.
                return root.CreateAccentButtonTemplate().CreateContent();
            }
        }

        //活动圈（MenuSc）的模板
        private sealed class ActivityCirclesTemplateLoader
        {
            internal object[] parentValues;
            internal PYQ root;

            internal object LoadDataTemplate()
            {
                StackLayout stackLayout = new StackLayout
                {
                    Orientation = StackOrientation.Vertical,
                    Margin = new Thickness(10.0, 0.0, 0.0, 0.0),
                    Padding = new Thickness(0.0),
                    HeightRequest = 70.0,
                    VerticalOptions = LayoutOptions.Center
                };
                // The layout, image button and label all bind ClassId to the same Id, so whichever
                // of them raises an event carries the item's Id.
                stackLayout.SetBinding(Element.ClassIdProperty, "Id");

                TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
                // Subscribes a handler on the page instance for each item built.
                tapGestureRecognizer.Tapped += root.TapGestureRecognizer_Tapped;
                stackLayout.GestureRecognizers.Add(tapGestureRecognizer);

                ImageButton imageButton = new ImageButton
                {
                    BackgroundColor = Color.Transparent,
                    CornerRadius = 25,
                    HeightRequest = 50.0,
                    WidthRequest = 50.0,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Start,
                    Aspect = Aspect.AspectFill,
                    Margin = new Thickness(0.0, 0.0, 0.0, 0.0)
                };
                // S3 supplies the image and S1 the caption text.
                imageButton.SetBinding(ImageButton.SourceProperty, "S3");
                imageButton.SetBinding(Element.ClassIdProperty, "Id");
                imageButton.Clicked += root.ImageButton_Clicked_1;
                stackLayout.Children.Add(imageButton);

                Label label = new Label
                {
                    TextColor = new Color(0.2, 0.2, 0.2, 1.0),
                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                    FontAttributes = FontAttributes.None,
                    VerticalOptions = LayoutOptions.Center,
                    Margin = new Thickness(0.0, -5.0, 0.0, 0.0),
                    HorizontalOptions = LayoutOptions.Center
                };
                label.SetBinding(Label.TextProperty, "S1");
                label.SetBinding(Element.ClassIdProperty, "Id");

                // The label gets its own recognizer, which routes its taps to a different page
                // handler than the layout's recognizer uses.
                TapGestureRecognizer tapGestureRecognizer2 = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
                tapGestureRecognizer2.Tapped += root.TapGestureRecognizer_Tapped_1;
                label.GestureRecognizers.Add(tapGestureRecognizer2);
                stackLayout.Children.Add(label);
                return stackLayout;
            }
        }

        //帖子列表（samp2）的模板
        private sealed class PostListTemplateLoader
        {
            internal object[] parentValues;
            internal PYQ root;

            internal object LoadDataTemplate()
            {
                // The page method returns the item view directly, without going through a
                // DataTemplate's CreateContent.
                return root.CreatePostCell();
            }
        }
    }
}
