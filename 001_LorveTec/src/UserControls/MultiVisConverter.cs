using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace LorveTec.UserControls
{
	//==================================================================================
	public class MultiVisConverter : IMultiValueConverter
	{
		//--------------------------------------------------------------------------
		public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture) => 
			values.All(value => (bool)value) ? Visibility.Visible : Visibility.Collapsed;
		//--------------------------------------------------------------------------
		public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture) => throw new NotSupportedException();
		//--------------------------------------------------------------------------
	}
	//==================================================================================
}
