/*
 * A plain TextBox subclass that adds no behaviour of its own.
 */
using System.Windows.Controls;

namespace Brinotec.Client.Infrastructure.Controls.WordProcessingTextBox
{
    public class WordProcessingTextBox : TextBox
    {
        public WordProcessingTextBox()
        {
        }
    }
}
