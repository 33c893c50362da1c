/*
 * Builds in code the row template for a news list. Each row is a two-column grid: a picture on the
 * right that spans both rows, a title of up to two lines at top left, and two grey info texts
 * below the title. Each control binds to a property of the row's item (S4, Id, S1, S7 or S2). Taps
 * on the picture go to ImageButton_Clicked. The constructor only loads the XAML; the template is
 * returned to the caller rather than attached here.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SelmeLio.Models;
using SelmeLio.ViewModels;

namespace SelmeLio.Views
{
    [XamlFilePath("Views\\NewsPage.xaml")]
    public partial class NewsPage : ContentPage
    {
        public NewsPage()
        {
            InitializeComponent();
        }

        private DataTemplate CreateNewsItemTemplate()
        {
            // The lambda runs once for each cell the list creates, so every row gets its own grid
            // and controls, and the bindings resolve against that row's item.
            return new DataTemplate(() =>
            {
                var grid = new Grid
                {
                    Margin = new Thickness(0, 5, 0, 5),
                    RowSpacing = 0,
                    ColumnSpacing = 0
                };
                // Row 0 only takes effect if a parent Grid lays this grid out.
                Grid.SetRow(grid, 0);
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                // The picture column is fixed at 108 units, matching the button's WidthRequest;
                // the star column before it takes the rest of the width.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(108) });
                // The two rows add up to 100 units: 70 for the title and 30 for the info line.
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(70) });
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(30) });

                // The 78-unit picture is centred in the 100 units it spans, then shifted 10 units
                // up by the negative top margin.
                var imageButton = new ImageButton
                {
                    HeightRequest = 78,
                    WidthRequest = 108,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                    Aspect = Aspect.Fill,
                    CornerRadius = 10,
                    Margin = new Thickness(0, -10, 0, 0)
                };
                imageButton.SetBinding(ImageButton.SourceProperty, "S4");
                // The item's Id is put in the button's ClassId, so the sender of the Clicked event
                // carries it.
                imageButton.SetBinding(Element.ClassIdProperty, "Id");
                Grid.SetColumn(imageButton, 1);
                Grid.SetRowSpan(imageButton, 2);
                imageButton.Clicked += ImageButton_Clicked;
                grid.Children.Add(imageButton);

                var titleLabel = new Label
                {
                    MaxLines = 2,
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    VerticalOptions = LayoutOptions.StartAndExpand,
                    Margin = new Thickness(0, 0, 5, 0)
                };
                titleLabel.SetBinding(Label.TextProperty, "S1");
                titleLabel.SetDynamicResource(VisualElement.StyleProperty, "SmallPLabelStyle");
                Grid.SetColumn(titleLabel, 0);
                Grid.SetRow(titleLabel, 0);
                grid.Children.Add(titleLabel);

                var infoLayout = new StackLayout
                {
                    Margin = new Thickness(0, -10, 0, 0),
                    Orientation = StackOrientation.Horizontal,
                    VerticalOptions = LayoutOptions.StartAndExpand
                };
                Grid.SetColumn(infoLayout, 0);
                Grid.SetRow(infoLayout, 1);

                var leftInfoLabel = new Label
                {
                    VerticalOptions = LayoutOptions.Start,
                    Margin = new Thickness(0, 0, 0, 0),
                    TextColor = Color.FromRgb(130, 130, 130)
                };
                leftInfoLabel.SetBinding(Label.TextProperty, "S7");
                leftInfoLabel.SetDynamicResource(VisualElement.StyleProperty, "ExTiny1LabelStyle");
                infoLayout.Children.Add(leftInfoLabel);

                var rightInfoLabel = new Label
                {
                    VerticalOptions = LayoutOptions.Start,
                    Margin = new Thickness(3, 0, 0, 0),
                    TextColor = Color.FromRgb(130, 130, 130)
                };
                rightInfoLabel.SetBinding(Label.TextProperty, "S2");
                rightInfoLabel.SetDynamicResource(VisualElement.StyleProperty, "ExTiny1LabelStyle");
                infoLayout.Children.Add(rightInfoLabel);

                grid.Children.Add(infoLayout);

                // The grid is wrapped in a ViewCell, the cell type that hosts an arbitrary view.
                return new ViewCell { View = grid };
            });
        }
    }
}
