/*
 * Menu placement options; Left and Top are the zero values and therefore the defaults.
 */
namespace Brinotec.Client.Infrastructure.Controls.MenuButton
{
    public enum MenuHorizontalAlingment
    {
        Left,
        Right
    }

    public enum MenuVerticalAlignment
    {
        Top,
        Bottom
    }
}
