namespace Brinotec.Client.Infrastructure.Controls.ListBoxEx
{
    /// <summary>
    /// Set on a ListBoxEx to let it group its items: without one, a chosen group expression
    /// only clears the grouping.
    /// </summary>
    public class GroupHeaderConfiguration
    {
    }
}
