/*
 * Supplies a fixed list of named color palettes and a single shared palette that is chosen lazily
 * from that list.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace Brinotec.Client.Infrastructure.Themes
{
    public class Theme
    {
        /// <summary>
        /// Static, so every Theme instance and every PaletteInstance caller share one palette.
        /// </summary>
        static ColorPalette _palette;

        /// <summary>
        /// Instance wrapper over the static palette, so the palette can be bound through a Theme
        /// object.
        /// </summary>
        public ColorPalette Palette
        {
            get
            {
                return PaletteInstance;
            }
        }

        public static ColorPalette PaletteInstance
        {
            get
            {
                // Set on first access to the first listed palette, Blue, and not reassigned in
                // this class.
                if (_palette == null)
                    _palette = ColorPalettes.First();
                return _palette;
            }
        }

        /// <summary>
        /// An iterator, so each enumeration builds new ColorPalette objects, and palettes taken
        /// from two enumerations are different instances.
        /// </summary>
        public static IEnumerable<ColorPalette> ColorPalettes
        {
            get
            {
                yield return new ColorPalette("Blue", Color.FromArgb(255, 27, 161, 226), Color.FromArgb(255, 128, 204, 245));
                yield return new ColorPalette("Olive Green", Color.FromArgb(255, 115, 123, 74), Color.FromArgb(255, 157, 171, 122));
                yield return new ColorPalette("Teal Blue", Color.FromArgb(255, 54, 117, 136), Color.FromArgb(255, 169, 213, 225));
                yield return new ColorPalette("Saddle Brown", Color.FromArgb(255, 139, 69, 19), Color.FromArgb(255, 225, 191, 167));
                yield return new ColorPalette("Slate Gray", Color.FromArgb(255, 47, 79, 79), Color.FromArgb(255, 185, 211, 211));
                yield return new ColorPalette("Magenta", Color.FromArgb(255, 216, 0, 115), Color.FromArgb(255, 251, 193, 223));
                // Its light color has alpha 100, so unlike the other light colors it is partly
                // transparent.
                yield return new ColorPalette("High Contrast", Color.FromArgb(255, 0, 0, 0), Color.FromArgb(100, 0, 0, 0));
            }
        }
    }
}
