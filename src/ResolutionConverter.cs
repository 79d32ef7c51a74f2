/*
 * Multiplies a bound number by the converter parameter and returns the product as text.
 * ProvideValue hands XAML one shared instance.
 */
using System;
using System.Windows.Data;
using System.Windows.Markup;
using System.Globalization;

namespace RAMinator
{
    [ValueConversion(typeof(string), typeof(string))]
    public class ResolutionConverter : MarkupExtension, IValueConverter
    {
        private static ResolutionConverter _instance;
        #region IValueConverter Members
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value is read with the current culture and the parameter with the invariant one.
            // For example, 1920 with parameter "0.5" gives "960". A null value counts as 0.
            return (System.Convert.ToDouble(value) * System.Convert.ToDouble(parameter, CultureInfo.InvariantCulture)).ToString("G0", CultureInfo.InvariantCulture);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The conversion works one way only.
            throw new NotSupportedException();
        }
        #endregion IValueConverter Members

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return _instance ?? (_instance = new ResolutionConverter());
        }
    }
}
