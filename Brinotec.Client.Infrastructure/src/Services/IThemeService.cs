/*
 * Loads themes and applies a ColorPalette.
 */
using Brinotec.Client.Infrastructure.Themes;

namespace Brinotec.Client.Infrastructure.Services
{
    public interface IThemeService
    {
        void Load();
        void Apply(ColorPalette theme);
    }
}
