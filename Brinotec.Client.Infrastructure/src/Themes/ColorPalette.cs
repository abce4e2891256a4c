/*
 * Holds one named set of theme colors as dependency properties, so that XAML can bind to them. The
 * three-argument constructor takes a dark and a light color and derives four accent colors from
 * the dark one by lowering only its alpha. The parameterless constructor leaves every property at
 * its registered default.
 */
using System.Windows;
using System.Windows.Media;

namespace Brinotec.Client.Infrastructure.Themes
{
    public class ColorPalette : DependencyObject
    {
        public static readonly DependencyProperty NameProperty = 
            DependencyProperty.Register("Name", typeof(string), typeof(ColorPalette), new PropertyMetadata(string.Empty));

        /// <summary>
        /// All six color properties share the same opaque default, and a palette built with the
        /// parameterless constructor reports that color for each of them.
        /// </summary>
        public static readonly DependencyProperty HighlightColorProperty =
            DependencyProperty.Register("HighlightColor", typeof(Color), typeof(ColorPalette), new PropertyMetadata(Color.FromArgb(255, 37, 160, 218)));

        public static readonly DependencyProperty HighlightLightColorProperty =
            DependencyProperty.Register("HighlightLightColor", typeof(Color), typeof(ColorPalette), new PropertyMetadata(Color.FromArgb(255, 37, 160, 218)));
        
        public static readonly DependencyProperty AccentColorProperty =
            DependencyProperty.Register("AccentColor", typeof(Color), typeof(ColorPalette), new PropertyMetadata(Color.FromArgb(255, 37, 160, 218)));

        public static readonly DependencyProperty AccentColor2Property =
            DependencyProperty.Register("AccentColor2", typeof(Color), typeof(ColorPalette), new PropertyMetadata(Color.FromArgb(255, 37, 160, 218)));

        public static readonly DependencyProperty AccentColor3Property =
            DependencyProperty.Register("AccentColor3", typeof(Color), typeof(ColorPalette), new PropertyMetadata(Color.FromArgb(255, 37, 160, 218)));
        
        public static readonly DependencyProperty AccentColor4Property =
            DependencyProperty.Register("AccentColor4", typeof(Color), typeof(ColorPalette), new PropertyMetadata(Color.FromArgb(255, 37, 160, 218)));

        /// <summary>
        /// Each wrapper reads and writes through GetValue and SetValue, so values set here are the
        /// ones that bindings see.
        /// </summary>
        public string Name
        {
            get { return (string)GetValue(NameProperty); }
            set { SetValue(NameProperty, value); }
        }

        public Color HighlightColor
        {
            get { return (Color)GetValue(HighlightColorProperty); }
            set { SetValue(HighlightColorProperty, value); }
        }
        
        public Color HighlightLightColor
        {
            get { return (Color)GetValue(HighlightLightColorProperty); }
            set { SetValue(HighlightLightColorProperty, value); }
        }
        
        public Color AccentColor
        {
            get { return (Color)GetValue(AccentColorProperty); }
            set { SetValue(AccentColorProperty, value); }
        }

        public Color AccentColor2
        {
            get { return (Color)GetValue(AccentColor2Property); }
            set { SetValue(AccentColor2Property, value); }
        }

        public Color AccentColor3
        {
            get { return (Color)GetValue(AccentColor3Property); }
            set { SetValue(AccentColor3Property, value); }
        }

        public Color AccentColor4
        {
            get { return (Color)GetValue(AccentColor4Property); }
            set { SetValue(AccentColor4Property, value); }
        }

        /// <summary>
        /// darkColor becomes the highlight and the source of every accent; lightColor is used only
        /// for HighlightLightColor.
        /// </summary>
        internal ColorPalette(string name, Color darkColor, Color lightColor)
        {
            this.Name = name;

            this.HighlightColor = darkColor;
            this.HighlightLightColor = lightColor;

            // Accent alphas step down through 204, 153, 102 and 51, which is 80, 60, 40 and 20
            // percent of 255, and keep the dark color's RGB. For the Blue palette, dark (255, 27,
            // 161, 226) gives AccentColor (204, 27, 161, 226) and AccentColor4 (51, 27, 161, 226).
            this.AccentColor = Color.FromArgb(204, darkColor.R, darkColor.G, darkColor.B);
            this.AccentColor2 = Color.FromArgb(153, darkColor.R, darkColor.G, darkColor.B);
            this.AccentColor3 = Color.FromArgb(102, darkColor.R, darkColor.G, darkColor.B);
            this.AccentColor4 = Color.FromArgb(51, darkColor.R, darkColor.G, darkColor.B);
        }

        /// <summary>
        /// Leaves every property at its default: an empty Name and the shared default color.
        /// </summary>
        internal ColorPalette()
        { }
    }
}
