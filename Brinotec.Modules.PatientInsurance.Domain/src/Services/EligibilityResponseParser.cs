/*
 * Turns a 271 eligibility response stream into an EligibilityBenefitDocument using the OopFactory
 * X12 HIPAA transformation service. A private helper also renders benefit responses as HTML
 * fragments and wraps each one in a fixed page template with inline styles.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using OopFactory.X12.Hipaa.Eligibility;
using OopFactory.X12.Hipaa.Eligibility.Services;

namespace Brinotec.Modules.PatientInsurance.Domain.Services
{
    public class EligibilityResponseParser : ITransactionParser
    {
        /// <summary>
        /// This is a composite format template. The literal CSS braces are doubled so that
        /// string.Format emits single braces, and {0} inside body receives one rendered response.
        /// Adding a brace that is not doubled would make string.Format throw a FormatException at
        /// runtime.
        /// </summary>
        private const string HtmlConstant = @"<html>
    <head>
        <title>Eligibility Response</title>
    <style type=""text/css"">
        h1
        {{
            color: #003B64;
            margin: 4px 0 4px 0;
            font-size: 16px;
            font-style: italic;
            font-weight: bold;
            font-family: Arial, Helvetica, sans-serif;
            width: 600px;
        }}
        /*START Eligibility Table Layout*/div.eligibilityTable table
        {{
            width: 600px;
            margin-bottom: 16px;
            border: none;
        }}
        div.eligibilityTable th, div.eligibilityTable td
        {{
            font-size: 10px;
            font-family: Verdana, ""Lucida Grande"" , Geneva, Tahoma, Sans-Serif;
            font-weight: bold;
            padding: 4px 2px 2px 2px;
            vertical-align: top;
            border: none;
        }}
        div.eligibilityTable th
        {{
            font-weight: normal;
            color: #5a5b51;
            text-align: left;
        }}
        div.eligibilityTable th.col1
        {{
            width: 120px;
        }}
        div.eligibilityTable td.col2
        {{
            width: 180px;
        }}
        div.eligibilityTable th.col3
        {{
            width: 110px;
        }}
        div.eligibilityTable td.col4
        {{
            width: 190px;
        }}
        /*END Eligibility Table Layout*//*START Eligibility Grid Layout*/div.eligibilityGrid th, div.eligibilityGrid td
        {{
            font-size: 10px;
            font-family: Verdana, ""Lucida Grande"" , Geneva, Tahoma, Sans-Serif;
            padding: 4px 2px 2px 2px;
            border: none;
        }}
        div.eligibilityGrid table
        {{
            border-collapse: collapse;
            width: 600px;
            margin-bottom: 16px;
            border: solid 1px #003b64;
        }}
        div.eligibilityGrid td, div.eligibilityGrid th
        {{
            border: solid 1px #003b64;
            padding-bottom: 4px;
        }}
        div.eligibilityGrid td
        {{
            font-weight: normal;
            vertical-align: top;
        }}
        div.eligibilityGrid th
        {{
            background-color: #003b64;
            color: White !important;
            text-align: left;
            vertical-align: middle;
            font-weight: bold;
            border-right: solid 1px white;
        }}
        div.eligibilityGrid th.end
        {{
            border-right: solid 1px #003b64;
        }}
        div.eligibilityGrid td.right, div.eligibilityGrid th.right
        {{
            text-align: right;
        }}
        /*END Eligibility Grid Layout*//*START One column table layout*/div.oneColumnTable table
        {{
            width: 600px;
            margin-bottom: 16px;
            border: none;
        }}
        div.oneColumnTable td, div.oneColumnTable th
        {{
            font-size: 10px;
            font-family: Verdana, ""Lucida Grande"" , Geneva, Tahoma, Sans-Serif;
            font-weight: normal;
            padding: 4px 2px 2px 2px;
            vertical-align: top;
            border: none;
        }}
        div.oneColumnTable th
        {{
            text-align: left;
            font-weight: bold;
        }}
        /*END One column table layout*/div.disclaimer
        {{
            width: 600px;
            font-family: Verdana, ""Lucida Grande"" , Geneva, Tahoma, Sans-Serif;
            font-size: 10px;
            color: #5a5b51;
            line-height: 1.7em;
        }}
    </style>
    </head>
    <body>{0}</body>
</html>";

        /// <summary>
        /// Creates a fresh transformation service on every call and passes the stream straight
        /// through. The stream is not disposed here, so the caller stays responsible for opening,
        /// positioning and closing it.
        /// </summary>
        public EligibilityBenefitDocument ParseTransaction(Stream stream)
        {
            var transformer = new EligibilityTransformationService();
            return transformer.Transform271ToBenefitResponse(stream);
        }

        /// <summary>
        /// Each response first becomes an HTML fragment through the transformation service, and
        /// each fragment is then placed into the body of HtmlConstant, giving one complete page per
        /// response.
        /// </summary>
        private void ParseToHtml(IEnumerable<EligibilityBenefitResponse> responses)
        {
            var parser = new EligibilityTransformationService();

            var html = responses.Select(parser.TransformBenefitResponseToHtml);
            // Only placeholder {0} is substituted, so each page holds exactly one response
            // fragment.
            var result = html.Select(x => string.Format(HtmlConstant, x));
        }
    }
}
