/*
 * Wraps an icon and a text label in one control. Each dependency property registered here has a
 * change callback that copies the new value onto the Icon or Label element from the XAML part.
 * Values flow one way only, from these properties to the inner elements, and nothing reads them
 * back.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Bootstrapper.Controls
{
    public partial class IconTextBlock : UserControl
    {
        public IconTextBlock()
        {
            InitializeComponent();
        }

        public string Source
        {
            get => (string)GetValue(SourceProperty);
            set => SetValue(SourceProperty, value);
        }

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public FontFamily FontFamily
        {
            get => (FontFamily)GetValue(FontFamilyProperty);
            set => SetValue(FontFamilyProperty, value);
        }

        public double FontSize
        {
            get => (double)GetValue(FontSizeProperty);
            set => SetValue(FontSizeProperty, value);
        }

        /// <summary>
        /// WPF calls these callbacks only when a value changes. While a property stays at its
        /// registered default, the inner element keeps whatever it was given in the XAML.
        /// </summary>
        public static readonly DependencyProperty SourceProperty = DependencyProperty.Register("Source", typeof(string), typeof(IconTextBlock), new PropertyMetadata(null, OnSourceChanged));
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(IconTextBlock), new PropertyMetadata(string.Empty, OnTextChanged));
        /// <summary>
        /// These FontFamily and FontSize registrations are separate from the ones Control inherits.
        /// Only changes to these two are forwarded to Label.
        /// </summary>
        public static readonly DependencyProperty FontFamilyProperty = DependencyProperty.Register("FontFamily", typeof(FontFamily), typeof(IconTextBlock), new PropertyMetadata(new FontFamily("Segoe UI"), OnFontFamilyChanged));
        public static readonly DependencyProperty FontSizeProperty = DependencyProperty.Register("FontSize", typeof(double), typeof(IconTextBlock), new PropertyMetadata(14.0, OnFontSizeChanged));

        private static void OnSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            IconTextBlock control = (IconTextBlock)d;
            string newUri = e.NewValue as string;
            // A null or empty string clears the image. Any other string is parsed as a relative or
            // absolute URI, and a malformed one makes the Uri constructor throw.
            if (!String.IsNullOrEmpty(newUri))
            {
                control.Icon.Source = new BitmapImage(new Uri(newUri, UriKind.RelativeOrAbsolute));
            }
            else
            {
                control.Icon.Source = null;
            }
        }

        private static void OnTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            IconTextBlock control = (IconTextBlock)d;
            // A null new value gives the label null text rather than an empty string.
            control.Label.Text = e.NewValue?.ToString();
        }

        private static void OnFontFamilyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            IconTextBlock control = (IconTextBlock)d;
            control.Label.FontFamily = (FontFamily)e.NewValue;
        }
        private static void OnFontSizeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            IconTextBlock control = (IconTextBlock)d;
            control.Label.FontSize = (double)e.NewValue;
        }
    }
}
