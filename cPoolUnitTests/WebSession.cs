/*
 * Plays a browser against the site under test. Get fetches a page relative to the WebUrl app
 * setting, and Post rebuilds the current page's form fields from the last response and sends them
 * back. NameOf and Text read control names and text out of that same Html. Every request goes
 * through Send, which follows redirects and shares one cookie container, so a sign-in cookie
 * carries over to later calls. Post reads Html and resolves its address against Url, so a Get must
 * come first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Configuration;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;

namespace cPoolUnitTests
{
    /// <summary>
    /// A browser's part against the running site: gets a page, posts its form back with the fields
    /// a browser would send, follows redirects and keeps the cookies (forms authentication).
    /// </summary>
    public class WebSession
    {
        #region Attributes
        /// <summary>
        /// One container for the whole session: Send gives it to each request, so cookies from any
        /// response, redirect responses included, go out with later requests.
        /// </summary>
        private readonly CookieContainer _cookies = new CookieContainer();
        /// <summary>
        /// Address of the last response read, after any redirects; Post resolves the form's action
        /// against it.
        /// </summary>
        private Uri _url;
        #endregion

        #region Properties
        public string Html { get; private set; }

        public Uri Url { get { return _url; } }
        #endregion

        #region Methods
        public string Get(string path)
        {
            // Uri combining: with a base ending in a slash the path is appended; without one, the
            // base's last segment is replaced.
            return Send(new Uri(new Uri(ConfigurationManager.AppSettings["WebUrl"]), path), null);
        }

        /// <summary>
        /// Posts the page's form back: its hidden, text and password inputs, selected options,
        /// text areas and ticked check boxes, then the given fields over them (a button's name,
        /// __EVENTTARGET for a link or an auto-postback control; a null value leaves a field out).
        /// </summary>
        public string Post(IDictionary<string, string> fields)
        {
            Dictionary<string, string> form = new Dictionary<string, string>();
            foreach (Match input in Regex.Matches(Html, "<input[^>]*>"))
            {
                // An input with no type attribute counts as a text box.
                string type = Attribute(input.Value, "type") ?? "text";
                string name = Attribute(input.Value, "name");
                // Unnamed inputs, and any whose tag contains disabled=", are never posted.
                if (name == null || input.Value.Contains("disabled=\""))
                    continue;
                // Submit buttons, radio buttons and other types are left out, so a clicked
                // button's name must come in fields; a ticked check box posts "on" whatever its
                // value attribute says.
                if (type == "hidden" || type == "text" || type == "password")
                    form[name] = Attribute(input.Value, "value") ?? "";
                else if (type == "checkbox" && input.Value.Contains("checked=\""))
                    form[name] = "on";
            }
            foreach (Match select in Regex.Matches(Html, "<select[^>]*name=\"([^\"]+)\"[^>]*>(.*?)</select>", RegexOptions.Singleline))
            {
                // First looks for an option written exactly as selected="selected" followed by
                // value; failing that, the first option with a value is posted. A select whose
                // opening tag contains disabled is skipped.
                Match option = Regex.Match(select.Groups[2].Value, "<option selected=\"selected\" value=\"([^\"]*)\"");
                if (!option.Success)
                    option = Regex.Match(select.Groups[2].Value, "<option[^>]*value=\"([^\"]*)\"");
                if (option.Success && !select.Value.Substring(0, select.Value.IndexOf('>')).Contains("disabled"))
                    form[select.Groups[1].Value] = WebUtility.HtmlDecode(option.Groups[1].Value);
            }
            // TrimStart drops every leading CR and LF, not just one newline after the opening tag.
            foreach (Match area in Regex.Matches(Html, "<textarea[^>]*name=\"([^\"]+)\"[^>]*>(.*?)</textarea>", RegexOptions.Singleline))
                form[area.Groups[1].Value] = WebUtility.HtmlDecode(area.Groups[2].Value.TrimStart('\r', '\n'));
            // Given fields win: a value replaces the scraped one, and a null removes the field.
            foreach (KeyValuePair<string, string> field in fields)
            {
                if (field.Value == null)
                    form.Remove(field.Key);
                else
                    form[field.Key] = field.Value;
            }
            StringBuilder body = new StringBuilder();
            // UrlEncode turns a space into + and $ into %24, so key ctl00$x with value "a b" goes
            // as ctl00%24x=a+b.
            foreach (KeyValuePair<string, string> field in form)
                body.Append(body.Length == 0 ? "" : "&").Append(WebUtility.UrlEncode(field.Key)).Append('=').Append(WebUtility.UrlEncode(field.Value));
            // Only the first form tag is used; its action is HTML-decoded because &amp; may appear
            // in it.
            string action = WebUtility.HtmlDecode(Attribute(Regex.Match(Html, "<form[^>]*>").Value, "action"));
            return Send(new Uri(_url, action), body.ToString());
        }

        /// <summary>
        /// The full name of the control whose ID ends the given one, as a postback names it.
        /// </summary>
        public string NameOf(string id, int occurrence = 0)
        {
            // Three alternatives: a name attribute, a __doPostBack call with &#39; quotes, or one
            // with plain quotes. Only one group matches per hit, so joining the three groups
            // yields it. The id must follow a $, so for btnGo, name="ctl00$Main$btnGo" gives
            // ctl00$Main$btnGo. Occurrences count across all alternatives in page order, and too
            // few throws. The id goes into the regex unescaped.
            return Regex.Matches(Html, "name=\"([^\"]*\\$" + id + ")\"|__doPostBack\\(&#39;([^&]*\\$" + id + ")&#39;|__doPostBack\\('([^']*\\$" + id + ")'")
                .Cast<Match>().Select(m => m.Groups[1].Value + m.Groups[2].Value + m.Groups[3].Value).ElementAt(occurrence);
        }

        /// <summary>
        /// The text of the element with the given ID ending, without its markup.
        /// </summary>
        public string Text(string id)
        {
            // Captures from the end of the first tag whose id ends with the given text up to the
            // first "</" after it; null when no id matches.
            Match m = Regex.Match(Html, "id=\"[^\"]*" + id + "\"[^>]*>(.*?)</", RegexOptions.Singleline);
            return m.Success ? WebUtility.HtmlDecode(m.Groups[1].Value) : null;
        }

        private string Send(Uri url, string body)
        {
            // Up to five requests; if the fifth is still a 302, its body is returned as the page.
            for (int redirects = 0; redirects < 5; redirects++)
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                request.CookieContainer = _cookies;
                // Redirects are followed here so that Url records each address and a POST turns
                // into a GET after the first hop.
                request.AllowAutoRedirect = false;
                if (body != null)
                {
                    request.Method = "POST";
                    request.ContentType = "application/x-www-form-urlencoded";
                    byte[] bytes = Encoding.UTF8.GetBytes(body);
                    using (Stream stream = request.GetRequestStream())
                        stream.Write(bytes, 0, bytes.Length);
                }
                HttpWebResponse response;
                try
                {
                    response = (HttpWebResponse)request.GetResponse();
                }
                catch (WebException ex) when (ex.Response != null)
                {
                    // A status such as 404 or 500 raises WebException; its response is read like
                    // any other, so error pages land in Html. With no response at all, the
                    // exception goes on to the caller.
                    response = (HttpWebResponse)ex.Response;
                }
                using (response)
                using (StreamReader reader = new StreamReader(response.GetResponseStream()))
                {
                    Html = reader.ReadToEnd();
                    _url = url;
                    // Only 302 is followed; 301, 303 and any other status return their body as the
                    // page.
                    if ((int)response.StatusCode != 302)
                        return Html;
                    url = new Uri(url, response.Headers["Location"]);
                    body = null;
                }
            }
            return Html;
        }

        private static string Attribute(string tag, string name)
        {
            // The name must follow whitespace and the value must be in double quotes. In <input
            // data-name="a" name="b">, asking for name gives b, since data-name has no whitespace
            // right before name.
            Match m = Regex.Match(tag, "\\s" + name + "=\"([^\"]*)\"");
            return m.Success ? WebUtility.HtmlDecode(m.Groups[1].Value) : null;
        }
        #endregion
    }
}
