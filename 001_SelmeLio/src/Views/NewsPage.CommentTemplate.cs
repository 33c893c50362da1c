/*
 * Builds, in code, the view for one comment row: a ViewCell holding a vertical stack whose first
 * child is a horizontal header row (an icon glyph, a name label bound to "S1" and a time label
 * bound to "S4") and whose second child is a comment label bound to "S2". The bindings resolve
 * against the cell's binding context, so the same method serves every row. Three of the labels
 * take their styles from dynamic resources, so those keys must be defined where the cell is shown.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SelmeLio.Views {
    public partial class NewsPage : ContentPage {

        private sealed partial class CommentTemplate {
            /// <summary>
            /// Each call creates a new, unshared set of controls, so every row gets its own cell
            /// rather than sharing views with other rows.
            /// </summary>
            internal object LoadDataTemplate() {
                var viewCell = new ViewCell();
                var itemLayout = new StackLayout();
                var headerLayout = new StackLayout();
                var userIconLabel = new Label();
                var userNameLabel = new Label();
                var timeLabel = new Label();
                var commentLabel = new Label();

                itemLayout.SetValue(View.MarginProperty, new Thickness(0));
                headerLayout.SetValue(View.MarginProperty, new Thickness(0));
                headerLayout.SetValue(StackLayout.OrientationProperty, StackOrientation.Horizontal);
                // The header row is held at 30 units tall whatever its labels contain.
                headerLayout.SetValue(VisualElement.HeightRequestProperty, 30d);

                // The glyph is fixed rather than bound, and it draws only if a font is registered
                // under the family name "FA".
                userIconLabel.SetValue(Label.TextProperty, "\uf007");
                userIconLabel.SetValue(Label.FontFamilyProperty, "FA");
                userIconLabel.SetValue(Label.MaxLinesProperty, 2);
                userIconLabel.SetValue(View.HorizontalOptionsProperty, LayoutOptions.Start);
                userIconLabel.SetValue(View.VerticalOptionsProperty, LayoutOptions.End);
                userIconLabel.SetValue(View.MarginProperty, new Thickness(20, 0, 10, 0));
                userIconLabel.SetValue(Label.FontSizeProperty, 24d);
                userIconLabel.SetValue(Label.TextColorProperty, Color.Blue);
                headerLayout.Children.Add(userIconLabel);

                // Binds by the path "S1" against the row's binding context; no converter is set,
                // so the bound value's string form is shown.
                userNameLabel.SetBinding(Label.TextProperty, "S1");
                // A dynamic resource is looked up by key at runtime and re-applied if that
                // resource changes later.
                userNameLabel.SetDynamicResource(VisualElement.StyleProperty, "SmallPLabelStyle");
                userNameLabel.SetValue(Label.MaxLinesProperty, 2);
                // StartAndExpand lets the name take the spare width, which pushes the time label,
                // laid out with End, to the right edge.
                userNameLabel.SetValue(View.HorizontalOptionsProperty, LayoutOptions.StartAndExpand);
                userNameLabel.SetValue(View.VerticalOptionsProperty, LayoutOptions.End);
                userNameLabel.SetValue(View.MarginProperty, new Thickness(0, -5, 10, 0));
                headerLayout.Children.Add(userNameLabel);

                timeLabel.SetBinding(Label.TextProperty, "S4");
                timeLabel.SetValue(View.VerticalOptionsProperty, LayoutOptions.Start);
                timeLabel.SetDynamicResource(VisualElement.StyleProperty, "TinyLabelStyle");
                timeLabel.SetValue(View.MarginProperty, new Thickness(0, 0, 10, 0));
                timeLabel.SetValue(Label.TextColorProperty, new Color(0.5098039507865906, 0.5098039507865906, 0.5098039507865906, 1D));
                timeLabel.SetValue(View.HorizontalOptionsProperty, LayoutOptions.End);
                headerLayout.Children.Add(timeLabel);

                itemLayout.Children.Add(headerLayout);

                commentLabel.SetBinding(Label.TextProperty, "S2");
                commentLabel.SetValue(View.VerticalOptionsProperty, LayoutOptions.Start);
                commentLabel.SetDynamicResource(VisualElement.StyleProperty, "StandardLabelStyle");
                // The 40-unit left margin indents the comment further than the icon's 20, and the
                // -5 top margin pulls it up toward the header.
                commentLabel.SetValue(View.MarginProperty, new Thickness(40, -5, 10, 0));
                commentLabel.SetValue(Label.TextColorProperty, new Color(0.5098039507865906, 0.5098039507865906, 0.5098039507865906, 1D));
                itemLayout.Children.Add(commentLabel);

                // Only the outer stack becomes the cell's view; the header was added to it first,
                // so it sits above the comment.
                viewCell.View = itemLayout;
                return viewCell;
            }
        }
    }
}
