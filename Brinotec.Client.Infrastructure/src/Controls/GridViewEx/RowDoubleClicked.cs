/*
 * Declares the delegate for row double-click events; it takes a sender and plain EventArgs, which
 * carry no row data.
 */
using System;

namespace Brinotec.Client.Infrastructure.Controls.GridViewEx
{
    public delegate void RowDoubleClickedEventHandler(object sender, EventArgs e);
}
