/*
 * A binding converter that passes values through but turns null into
 * DependencyProperty.UnsetValue, so the target falls back to its fallback or default value.
 * ProvideValue lets XAML use it as a markup extension that shares one lazily created instance.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using System.Globalization;

namespace RAMinator
{
    public class NullToImageConverter : MarkupExtension, IValueConverter
    {
        private static NullToImageConverter _instance;

        public object Convert(object value, Type targetType,
            object parameter, CultureInfo culture)
        {
            if (value == null) return DependencyProperty.UnsetValue;
            return value;
        }

        public object ConvertBack(object value, Type targetType,
            object parameter, CultureInfo culture)
        {
            // Target-to-source updates leave the source unchanged.
            return Binding.DoNothing;
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return _instance ?? (_instance = new NullToImageConverter());
        }
    }
}
