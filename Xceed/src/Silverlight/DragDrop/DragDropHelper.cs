/*
 * Treats a mouse move as a drag once it leaves an 8-by-8 rectangle centred on the press point, so
 * moving from (10, 10) to (14, 10) is not yet a drag.
 */
using System;
using System.Linq;
using System.Windows;

namespace Xceed.Silverlight.DragDrop
{
    class DragDropHelper
    {
        public static readonly Size DragSize = new Size( 4, 4 );

        public static bool IsMouseMoveDrag( Point initialPosition, Point currentPosition )
        {
            Rect dragSizeWithOrigo = new Rect( initialPosition.X - DragSize.Width, initialPosition.Y - DragSize.Height, DragSize.Width * 2, DragSize.Height * 2 );

            // If the mouse is still inside the drag rectangle,
            // return false;
            return !dragSizeWithOrigo.Contains( currentPosition );
        }
    }
}
