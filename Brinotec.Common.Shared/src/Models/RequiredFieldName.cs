namespace Brinotec.Common.Models
{
    /// <summary>
    /// One field of a <see cref="MandatoryFieldsSite"/> and whether it is required.
    /// </summary>
    public class RequiredFieldName : Model<string>
    {
        public string RequiredField { get; set; }

        public bool Required { get; set; }
    }
}
