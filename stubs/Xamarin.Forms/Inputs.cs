// Stand-in for Xamarin.Forms, which no registry here serves: only the members this app calls (multi-line text, pickers, check boxes, focus, list rows' context actions).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Xamarin.Forms
{
    public class FocusEventArgs : EventArgs
    {
        public FocusEventArgs(VisualElement visualElement, bool isFocused)
        {
            VisualElement = visualElement;
            IsFocused = isFocused;
        }

        public VisualElement VisualElement { get; private set; }
        public bool IsFocused { get; private set; }
    }

    // Multi-line text; the phone types into it as into an Entry.
    public class Editor : InputView
    {
        public static readonly BindableProperty FontSizeProperty = TextElement.FontSizeProperty;
        public static readonly BindableProperty FontFamilyProperty = TextElement.FontFamilyProperty;

        public double FontSize
        {
            get { return (double)GetValue(FontSizeProperty); }
            set { SetValue(FontSizeProperty, value); }
        }

        public string FontFamily
        {
            get { return (string)GetValue(FontFamilyProperty); }
            set { SetValue(FontFamilyProperty, value); }
        }
    }

    // A list of strings (Items); SelectedIndex and SelectedItem follow each other (pick NAME INDEX).
    public class Picker : View
    {
        public static readonly BindableProperty TitleProperty = BindableProperty.Create(nameof(Title), typeof(string), typeof(Picker), null);
        /// <summary>
        /// SelectedIndex has no coercion here, so a value past either end stays as set (5 with
        /// three items keeps index 5 and gives SelectedItem null), unlike Xamarin.Forms, which
        /// clamps SelectedIndex to between -1 and Items.Count - 1.
        /// </summary>
        public static readonly BindableProperty SelectedIndexProperty = BindableProperty.Create(nameof(SelectedIndex), typeof(int), typeof(Picker), -1, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((Picker)b).OnSelectedIndexChanged());
        public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create(nameof(SelectedItem), typeof(object), typeof(Picker), null, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((Picker)b).OnSelectedItemChanged(n));
        public static readonly BindableProperty TextColorProperty = TextElement.TextColorProperty;
        public static readonly BindableProperty FontSizeProperty = TextElement.FontSizeProperty;
        public static readonly BindableProperty FontFamilyProperty = TextElement.FontFamilyProperty;
        public static readonly BindableProperty FontAttributesProperty = TextElement.FontAttributesProperty;
        public static readonly BindableProperty HorizontalTextAlignmentProperty = BindableProperty.Create(nameof(HorizontalTextAlignment), typeof(TextAlignment), typeof(Picker), TextAlignment.Start);
        public static readonly BindableProperty VerticalTextAlignmentProperty = BindableProperty.Create(nameof(VerticalTextAlignment), typeof(TextAlignment), typeof(Picker), TextAlignment.Center);

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        public IList<string> Items { get; } = new ObservableCollection<string>();

        public BindingBase ItemDisplayBinding { get; set; }

        public int SelectedIndex
        {
            get { return (int)GetValue(SelectedIndexProperty); }
            set { SetValue(SelectedIndexProperty, value); }
        }

        public object SelectedItem
        {
            get { return GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }

        public Color TextColor
        {
            get { return (Color)GetValue(TextColorProperty); }
            set { SetValue(TextColorProperty, value); }
        }

        public double FontSize
        {
            get { return (double)GetValue(FontSizeProperty); }
            set { SetValue(FontSizeProperty, value); }
        }

        public string FontFamily
        {
            get { return (string)GetValue(FontFamilyProperty); }
            set { SetValue(FontFamilyProperty, value); }
        }

        public FontAttributes FontAttributes
        {
            get { return (FontAttributes)GetValue(FontAttributesProperty); }
            set { SetValue(FontAttributesProperty, value); }
        }

        public TextAlignment HorizontalTextAlignment
        {
            get { return (TextAlignment)GetValue(HorizontalTextAlignmentProperty); }
            set { SetValue(HorizontalTextAlignmentProperty, value); }
        }

        public TextAlignment VerticalTextAlignment
        {
            get { return (TextAlignment)GetValue(VerticalTextAlignmentProperty); }
            set { SetValue(VerticalTextAlignmentProperty, value); }
        }

        object ItemAt(int index)
        {
            return index >= 0 && index < Items.Count ? Items[index] : null;
        }

        void OnSelectedIndexChanged()
        {
            SelectedItem = ItemAt(SelectedIndex);
        }

        void OnSelectedItemChanged(object item)
        {
            SelectedIndex = item is string text ? Items.IndexOf(text) : -1;
        }
    }

    public class CheckBox : View
    {
        public static readonly BindableProperty IsCheckedProperty = BindableProperty.Create(nameof(IsChecked), typeof(bool), typeof(CheckBox), false, BindingMode.TwoWay);
        public static readonly BindableProperty ColorProperty = BindableProperty.Create(nameof(Color), typeof(Color), typeof(CheckBox), Color.Default);

        public bool IsChecked
        {
            get { return (bool)GetValue(IsCheckedProperty); }
            set { SetValue(IsCheckedProperty, value); }
        }

        public Color Color
        {
            get { return (Color)GetValue(ColorProperty); }
            set { SetValue(ColorProperty, value); }
        }
    }

    // An on/off switch (the phone's check NAME toggles it).
    public class Switch : View
    {
        public static readonly BindableProperty IsToggledProperty = BindableProperty.Create(nameof(IsToggled), typeof(bool), typeof(Switch), false, BindingMode.TwoWay);

        public bool IsToggled
        {
            get { return (bool)GetValue(IsToggledProperty); }
            set { SetValue(IsToggledProperty, value); }
        }

        /// <summary>
        /// OnColor and ThumbColor are plain properties here, so no binding or style setter can
        /// target them, unlike Xamarin.Forms, where both are bindable properties.
        /// </summary>
        public Color OnColor { get; set; }
        public Color ThumbColor { get; set; }
    }

    // A list row's context action (menu LIST INDEX TEXT).
    public class MenuItem : Element
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(MenuItem), null);
        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(MenuItem), null);

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public object CommandParameter
        {
            get { return GetValue(CommandParameterProperty); }
            set { SetValue(CommandParameterProperty, value); }
        }

        public bool IsDestructive { get; set; }

        public event EventHandler Clicked;

        // Called by the phone.
        public void SendClicked()
        {
            // Only Clicked is raised: CommandParameter is held but no command runs, unlike
            // Xamarin.Forms, where activating a menu item also executes its Command with that
            // parameter.
            Clicked?.Invoke(this, EventArgs.Empty);
        }
    }
}
