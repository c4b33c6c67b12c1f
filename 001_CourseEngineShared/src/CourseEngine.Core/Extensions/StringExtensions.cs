using System.Net;
using System.Text.RegularExpressions;

namespace CourseEngine.Core.Extensions
{
    public static class StringExtensions
    {
        /// <summary>
        /// Plain text of an HTML string: tags removed, entities decoded, white space collapsed.
        /// </summary>
        public static string StripHtml(this string html)
        {
            if (html == null)
                return null;
            // Tags become a space rather than nothing, so "a<br>b" gives "a b". Decoding happens
            // after stripping, so an encoded &lt;b&gt; stays as text.
            var text = WebUtility.HtmlDecode(Regex.Replace(html, "<[^>]*>", " "));
            return Regex.Replace(text, @"\s+", " ").Trim();
        }

        /// <summary>
        /// Resolves the relative resource links of an HTML string against its content address.
        /// </summary>
        public static string ParseHtml(this string html, string address)
        {
            if (html == null || string.IsNullOrEmpty(address))
                return html;
            // Only double-quoted links are rewritten. Links starting with a scheme such as http:,
            // a slash or # are left alone. With src="img/a.png" and address "c/", the result is
            // src="c/img/a.png".
            return Regex.Replace(html, "(src|href)=\"(?![a-z]+:|/|#)([^\"]+)\"", m => $"{m.Groups[1].Value}=\"{address.TrimEnd('/')}/{m.Groups[2].Value}\"");
        }

        /// <summary>
        /// Plain text as HTML: line breaks become &lt;br&gt;.
        /// </summary>
        public static string ConvertToHTML(this string text)
        {
            if (text == null)
                return null;
            // CRLF is folded first so a Windows line end yields one <br> with no stray \r.
            return text.Replace("\r\n", "\n").Replace("\n", "<br>");
        }
    }
}
