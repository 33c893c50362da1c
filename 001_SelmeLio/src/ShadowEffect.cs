/*
 * Defines five attached bindable properties that XAML can set on any view to describe a drop
 * shadow: a flag, a blur radius, a colour and two offsets. Each static Get/Set pair reads or
 * writes the value stored on that one view. This code draws nothing; it only holds per-view values
 * for whatever reads them.
 */
using Xamarin.Forms;

namespace SelmeLio
{
    //阴影效果：XAML 里设置的附加属性（HasShadow、Radius、Color、DistanceX、DistanceY）
    public static class ShadowEffect
    {
        /// <summary>
        /// Defaults to false, so a view without the attribute has no shadow even though the other
        /// four properties have defaults.
        /// </summary>
        public static readonly BindableProperty HasShadowProperty =
            BindableProperty.CreateAttached("HasShadow", typeof(bool), typeof(ShadowEffect), false);

        public static readonly BindableProperty RadiusProperty =
            BindableProperty.CreateAttached("Radius", typeof(float), typeof(ShadowEffect), 1.0f);

        public static readonly BindableProperty ColorProperty =
            BindableProperty.CreateAttached("Color", typeof(Color), typeof(ShadowEffect), Color.Black);

        /// <summary>
        /// Both offsets default to 1, and Radius also defaults to 1 and Color to black.
        /// </summary>
        public static readonly BindableProperty DistanceXProperty =
            BindableProperty.CreateAttached("DistanceX", typeof(float), typeof(ShadowEffect), 1.0f);

        public static readonly BindableProperty DistanceYProperty =
            BindableProperty.CreateAttached("DistanceY", typeof(float), typeof(ShadowEffect), 1.0f);

        /// <summary>
        /// XAML finds an attached property through static methods named Get&lt;Name&gt; and
        /// Set&lt;Name&gt;, so renaming these breaks XAML that uses the attribute.
        /// </summary>
        public static bool GetHasShadow(BindableObject view)
        {
            return (bool)view.GetValue(HasShadowProperty);
        }

        public static void SetHasShadow(BindableObject view, bool value)
        {
            view.SetValue(HasShadowProperty, value);
        }

        public static float GetRadius(BindableObject view)
        {
            return (float)view.GetValue(RadiusProperty);
        }

        public static void SetRadius(BindableObject view, float value)
        {
            view.SetValue(RadiusProperty, value);
        }

        public static Color GetColor(BindableObject view)
        {
            return (Color)view.GetValue(ColorProperty);
        }

        public static void SetColor(BindableObject view, Color value)
        {
            view.SetValue(ColorProperty, value);
        }

        public static float GetDistanceX(BindableObject view)
        {
            return (float)view.GetValue(DistanceXProperty);
        }

        public static void SetDistanceX(BindableObject view, float value)
        {
            view.SetValue(DistanceXProperty, value);
        }

        public static float GetDistanceY(BindableObject view)
        {
            return (float)view.GetValue(DistanceYProperty);
        }

        public static void SetDistanceY(BindableObject view, float value)
        {
            view.SetValue(DistanceYProperty, value);
        }
    }
}
