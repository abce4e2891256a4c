namespace Brinotec.Client.Infrastructure.RelativeBinding
{
    /// <summary>
    /// An entry of a BindingList.
    /// </summary>
    public class RelativeSourceBinding : RelativeSourceBase
    {
    }
}
