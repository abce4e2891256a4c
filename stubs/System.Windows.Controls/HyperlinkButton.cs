// Stand-in for Silverlight's System.Windows.Controls.HyperlinkButton: a button (WPF's Button look) that opens its
// NavigateUri.
using System.Windows.Browser;

namespace System.Windows.Controls
{
    /// <summary>
    /// A button that shows a link; a click opens NavigateUri in the TargetName window.
    /// </summary>
    public class HyperlinkButton : Button
    {
        public static readonly DependencyProperty NavigateUriProperty =
            DependencyProperty.Register("NavigateUri", typeof(Uri), typeof(HyperlinkButton), null);

        public static readonly DependencyProperty TargetNameProperty =
            DependencyProperty.Register("TargetName", typeof(string), typeof(HyperlinkButton), null);

        public Uri NavigateUri
        {
            get { return (Uri)this.GetValue(NavigateUriProperty); }
            set { this.SetValue(NavigateUriProperty, value); }
        }

        public string TargetName
        {
            get { return (string)this.GetValue(TargetNameProperty); }
            set { this.SetValue(TargetNameProperty, value); }
        }

        protected override void OnClick()
        {
            base.OnClick();
            if (this.NavigateUri != null)
            {
                HtmlPage.Window.Navigate(this.NavigateUri, this.TargetName);
            }
        }
    }
}
