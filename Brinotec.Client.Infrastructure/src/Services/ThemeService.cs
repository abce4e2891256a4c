/*
 * Picks the color palette saved in user settings, or the first palette in Theme.ColorPalettes if
 * none is saved or the saved name matches nothing. It then copies that palette's colors into the
 * shared theme palette and the Telerik accent, and stores the chosen name.
 */
namespace Brinotec.Client.Infrastructure.Services
{
    using System.ComponentModel.Composition;
    using System.Linq;
    using Brinotec.Client.Infrastructure.Themes;

    [Export(typeof(IThemeService))]
    public class ThemeService : IThemeService
    {		
		[Import]
		public IUserSettingsService UserSettingsService { get; set; }

		public void Load()
		{
			string paletteName = this.UserSettingsService.Get<string>("ColorPalette");

			ColorPalette colorPalette;

			if (paletteName == null)
			{
				colorPalette = this.LoadDefaultPalette();
			}
			else
			{
				// The match is on exact name. A renamed or removed palette falls back to the
				// default.
				colorPalette = Theme.ColorPalettes.FirstOrDefault(x => x.Name == paletteName);

				if (colorPalette == null)
				{
					colorPalette = this.LoadDefaultPalette();
				}
			}

			this.Apply(colorPalette);
		}

		private ColorPalette LoadDefaultPalette()
		{
			// Throws if Theme.ColorPalettes is empty.
			var colorPalette = Theme.ColorPalettes.First();
			this.PersistPaletteSelection(colorPalette);

			return colorPalette;
		}

		public void Apply(ColorPalette palette)
		{
			Theme.PaletteInstance.HighlightColor = palette.HighlightColor;
			Theme.PaletteInstance.HighlightLightColor = palette.HighlightLightColor;
			Theme.PaletteInstance.AccentColor = palette.AccentColor;
			Theme.PaletteInstance.AccentColor2 = palette.AccentColor2;
			Theme.PaletteInstance.AccentColor3 = palette.AccentColor3;
			Theme.PaletteInstance.AccentColor4 = palette.AccentColor4;
			// Telerik's accent takes HighlightColor, not AccentColor.
			Telerik.Windows.Controls.Windows8Palette.Palette.AccentColor = palette.HighlightColor;

			// On the default path the name is persisted twice. The second Add finds an equal value
			// and does not save again.
			this.PersistPaletteSelection(palette);
		}

		private void PersistPaletteSelection(ColorPalette palette)
		{
			this.UserSettingsService.Add("ColorPalette", palette.Name);
		}		
    }
}
