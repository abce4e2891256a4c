/*
 * Supplies Web API help text from the documentation attributes. Actions and their responses share
 * the ApiDoc text, and a parameter takes the ApiParameterDoc whose Parameter equals its name.
 * Every lookup returns an empty string when no attribute matches.
 */
using System.Linq;
using System.Web.Http.Controllers;
using System.Web.Http.Description;

namespace Brinotec.Infrastructure.Documentation
{
    public class DocProvider : IDocumentationProvider
    {
        public string GetDocumentation(HttpParameterDescriptor parameterDescriptor)
        {
            var docMessage = "";
            // Uses an exact, case-sensitive match, and the first match wins. For example,
            // Parameter "id" documents a parameter named id but not one named Id.
            var doc = parameterDescriptor.ActionDescriptor.GetCustomAttributes<ApiParameterDocAttribute>().FirstOrDefault(p => p.Parameter == parameterDescriptor.ParameterName);
            if (doc != null)
            {
                docMessage = doc.Documentation;
            }
            return docMessage;
        }

        public string GetDocumentation(HttpActionDescriptor actionDescriptor)
        {
            var docMessage = "";
            var doc = actionDescriptor.GetCustomAttributes<ApiDocAttribute>().FirstOrDefault();
            if (doc != null)
            {
                docMessage = doc.Documentation;
            }
            return docMessage;
        }

        public string GetDocumentation(HttpControllerDescriptor controllerDescriptor)
        {
            var docMessage = "";
            var doc = controllerDescriptor.GetCustomAttributes<ApiParameterDocAttribute>().FirstOrDefault();
            if (doc != null)
            {
                docMessage = doc.Documentation;
            }
            return docMessage;
        }

        public string GetResponseDocumentation(HttpActionDescriptor actionDescriptor)
        {
            var message = "";
            // Returns the same text as the action documentation, so a response has no separate
            // description.
            var apiDoc = actionDescriptor.GetCustomAttributes<ApiDocAttribute>().FirstOrDefault();
            if (apiDoc != null)
            {
                message = apiDoc.Documentation;
            }
            return message;
        }
    }
}
