using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SelmeLio.Views {
    public partial class NewsPage : ContentPage {

        private sealed partial class NewsItemTemplate {
            internal object LoadDataTemplate() {
                var _PractViewCell = new global::Xamarin.Forms.ViewCell();
                var _PractItemLayout = new global::Xamarin.Forms.StackLayout();
                var __ParentDataTemplate = new global::Xamarin.Forms.StackLayout();
                var _PractShiftLabel = new global::Xamarin.Forms.Label();
                var _PractLabel = new global::Xamarin.Forms.Label();
                var _PractTimeLabel = new global::Xamarin.Forms.Label();
                var _PractDateLabel = new global::Xamarin.Forms.Label();

                _PractItemLayout.SetValue(global::Xamarin.Forms.View.MarginProperty, new global::Xamarin.Forms.Thickness(0));
                __ParentDataTemplate.SetValue(global::Xamarin.Forms.View.MarginProperty, new global::Xamarin.Forms.Thickness(0));
                __ParentDataTemplate.SetValue(global::Xamarin.Forms.StackLayout.OrientationProperty, global::Xamarin.Forms.StackOrientation.Horizontal);
                __ParentDataTemplate.SetValue(global::Xamarin.Forms.VisualElement.HeightRequestProperty, 30d);

                _PractShiftLabel.SetValue(global::Xamarin.Forms.Label.TextProperty, "\uf007");
                _PractShiftLabel.SetValue(global::Xamarin.Forms.Label.FontFamilyProperty, "FA");
                _PractShiftLabel.SetValue(global::Xamarin.Forms.Label.MaxLinesProperty, 2);
                _PractShiftLabel.SetValue(global::Xamarin.Forms.View.HorizontalOptionsProperty, global::Xamarin.Forms.LayoutOptions.Start);
                _PractShiftLabel.SetValue(global::Xamarin.Forms.View.VerticalOptionsProperty, global::Xamarin.Forms.LayoutOptions.End);
                _PractShiftLabel.SetValue(global::Xamarin.Forms.View.MarginProperty, new global::Xamarin.Forms.Thickness(20, 0, 10, 0));
                _PractShiftLabel.SetValue(global::Xamarin.Forms.Label.FontSizeProperty, 24d);
                _PractShiftLabel.SetValue(global::Xamarin.Forms.Label.TextColorProperty, global::Xamarin.Forms.Color.Blue);
                __ParentDataTemplate.Children.Add(_PractShiftLabel);

                _PractLabel.SetBinding(global::Xamarin.Forms.Label.TextProperty, "S1");
                _PractLabel.SetDynamicResource(global::Xamarin.Forms.VisualElement.StyleProperty, "SmallPLabelStyle");
                _PractLabel.SetValue(global::Xamarin.Forms.Label.MaxLinesProperty, 2);
                _PractLabel.SetValue(global::Xamarin.Forms.View.HorizontalOptionsProperty, global::Xamarin.Forms.LayoutOptions.StartAndExpand);
                _PractLabel.SetValue(global::Xamarin.Forms.View.VerticalOptionsProperty, global::Xamarin.Forms.LayoutOptions.End);
                _PractLabel.SetValue(global::Xamarin.Forms.View.MarginProperty, new global::Xamarin.Forms.Thickness(0, -5, 10, 0));
                __ParentDataTemplate.Children.Add(_PractLabel);

                _PractTimeLabel.SetBinding(global::Xamarin.Forms.Label.TextProperty, "S4");
                _PractTimeLabel.SetValue(global::Xamarin.Forms.View.VerticalOptionsProperty, global::Xamarin.Forms.LayoutOptions.Start);
                _PractTimeLabel.SetDynamicResource(global::Xamarin.Forms.VisualElement.StyleProperty, "TinyLabelStyle");
                _PractTimeLabel.SetValue(global::Xamarin.Forms.View.MarginProperty, new global::Xamarin.Forms.Thickness(0, 0, 10, 0));
                _PractTimeLabel.SetValue(global::Xamarin.Forms.Label.TextColorProperty, new global::Xamarin.Forms.Color(0.5098039507865906, 0.5098039507865906, 0.5098039507865906, 1D));
                _PractTimeLabel.SetValue(global::Xamarin.Forms.View.HorizontalOptionsProperty, global::Xamarin.Forms.LayoutOptions.End);
                __ParentDataTemplate.Children.Add(_PractTimeLabel);

                _PractItemLayout.Children.Add(__ParentDataTemplate);

                _PractDateLabel.SetBinding(global::Xamarin.Forms.Label.TextProperty, "S2");
                _PractDateLabel.SetValue(global::Xamarin.Forms.View.VerticalOptionsProperty, global::Xamarin.Forms.LayoutOptions.Start);
                _PractDateLabel.SetDynamicResource(global::Xamarin.Forms.VisualElement.StyleProperty, "StandardLabelStyle");
                _PractDateLabel.SetValue(global::Xamarin.Forms.View.MarginProperty, new global::Xamarin.Forms.Thickness(40, -5, 10, 0));
                _PractDateLabel.SetValue(global::Xamarin.Forms.Label.TextColorProperty, new global::Xamarin.Forms.Color(0.5098039507865906, 0.5098039507865906, 0.5098039507865906, 1D));
                _PractItemLayout.Children.Add(_PractDateLabel);

                _PractViewCell.View = _PractItemLayout;
                return _PractViewCell;
            }
        }
    }
}
