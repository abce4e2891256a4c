/*
 * HTML helpers that wrap view text in emphasis markup.
 */
using System.Web.Mvc;

namespace Brinotec.Host.Models
{
    public static class HtmlHelperExtensions
    {
        public static MvcHtmlString QueryableString(this HtmlHelper helper, string value)
        {
            if (value.Contains("IQueryable"))
            {
                // Bolds from the first "IQueryable" through the end of the last one; the +10 is
                // the word's length. For "IQueryable<IQueryable<T>>" the result is
                // "<b>IQueryable<IQueryable</b><T>>".
                var start = value.IndexOf("IQueryable");
                var withOpeningTag = value.Insert(start,"<b>");
                int end = withOpeningTag.LastIndexOf("IQueryable") + 10;
                return new MvcHtmlString(withOpeningTag.Insert(end, "</b>"));
            }
            return new MvcHtmlString(value);
        }

        public static MvcHtmlString HotFixString(this HtmlHelper helper, string value)
        {
            // ToUpper makes the match case-insensitive, so "Hotfix" is also shown in red.
            if (value.ToUpper().Contains("HOTFIX"))
            {
                return new MvcHtmlString("<span style=\"color: red;\">" + value + "</span>");
            }
            return new MvcHtmlString(value);
        }

        public static MvcHtmlString BrinotecSetupStatusString(this HtmlHelper helper, string value)
        {
            // A status containing INCOMPLETE in any case is shown in red; every other status is
            // shown in green.
            if (value.ToUpper().Contains("INCOMPLETE"))
            {
                return new MvcHtmlString("<span style=\"color: red;\">" + value + "</span>");
            }
            return new MvcHtmlString("<span style=\"color: green;\">" + value + "</span>");
        }

    }
}
