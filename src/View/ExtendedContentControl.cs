/*
 * Defines a control with four string dependency properties, two texts, an Active value and an
 * image path, so a template or style can bind to them. Each defaults to an empty string.
 */
using System.Windows;
using System.Windows.Controls;

namespace RAMinator.View
{
	public class ExtendedContentControl : Control
	{
		/// <summary>
		/// Registering these as dependency properties rather than plain fields is what lets XAML
		/// bindings, styles and triggers set and observe the values.
		/// </summary>
		public static readonly DependencyProperty Text1Property =
			DependencyProperty.Register("Text1", typeof(string), typeof(ExtendedContentControl),
			new PropertyMetadata(""));

		public string Text1
		{
			get { return (string)GetValue(Text1Property); }
			set { SetValue(Text1Property, value); }
		}

		public static readonly DependencyProperty Text2Property =
			DependencyProperty.Register("Text2", typeof(string), typeof(ExtendedContentControl),
			new PropertyMetadata(""));

		public string Text2
		{
			get { return (string)GetValue(Text2Property); }
			set { SetValue(Text2Property, value); }
		}

		public static readonly DependencyProperty ActiveProperty =
			DependencyProperty.Register("Active", typeof(string), typeof(ExtendedContentControl),
			new PropertyMetadata(""));

		public string Active
		{
			get { return (string)GetValue(ActiveProperty); }
			set { SetValue(ActiveProperty, value); }
		}

		public static readonly DependencyProperty ImagePathProperty =
			DependencyProperty.Register("ImagePath", typeof(string), typeof(ExtendedContentControl),
			new PropertyMetadata(""));

		public string ImagePath
		{
			get { return (string)GetValue(ImagePathProperty); }
			set { SetValue(ImagePathProperty, value); }
		}

	}
}
