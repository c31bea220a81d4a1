/*
 * Checks the web controls' example page by loading it in a fresh WebSession, matching its rendered
 * HTML with regular expressions, and posting it back as a browser would. Each test opens its own
 * session, so no state passes between tests. Postbacks set __EVENTTARGET and __EVENTARGUMENT
 * directly, and the outcome is read from a label through WebSession.Text.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace cPoolUnitTests
{
    /// <summary>
    /// NorroVel's web controls through their example page (examples/Libraries/Controls.aspx), as a
    /// browser uses it.
    /// </summary>
    [TestClass]
    public class ControlsTest
    {
        #region Helpers
        /// <summary>
        /// Every test starts here, so each gets a session that already holds the page and can post
        /// back to it.
        /// </summary>
        private static WebSession Open()
        {
            WebSession web = new WebSession();
            web.Get("examples/Libraries/Controls.aspx");
            return web;
        }

        /// <summary>
        /// The rendered table of the grid with the given ID, from its start tag to its end.
        /// </summary>
        private static string Grid(WebSession web, string id)
        {
            // The lazy .*? with Singleline lets the match cross lines and end at the first
            // </table> after the grid's start tag. With no such table, Value is the empty string,
            // so the assertions that follow fail.
            return Regex.Match(web.Html, "<table[^>]*id=\"" + id + "\".*?</table>", RegexOptions.Singleline).Value;
        }
        #endregion

        #region Tests
        [TestMethod]
        public void GridsShowRowsOrTheirEmptyFrame()
        {
            WebSession web = Open();
            // The empty grid must still render its header, its empty-data text and its footer.
            string empty = Grid(web, "gvEmpty_gvEmpty");
            StringAssert.Contains(empty, "Car</th>");
            StringAssert.Contains(empty, "No rides today");
            StringAssert.Contains(empty, "Footer");

            string cars = Grid(web, "gvCars");
            StringAssert.Matches(cars, new Regex("<td>Golf</td><td>Dana</td>"));
            StringAssert.Matches(cars, new Regex("<td>Corolla</td><td>Avi</td>"));
            Assert.IsFalse(cars.Contains("No rides today"));
        }

        [TestMethod]
        public void WorkCalPadsItsWeeksAndPostsADayClick()
        {
            WebSession web = Open();
            Assert.AreEqual(1, Regex.Matches(web.Html, "id=\"calMonth_Month\"").Count);
            // April 2026 starts on a Wednesday (day 4) and ends on a Thursday (day 5).
            StringAssert.Matches(web.Html, new Regex("(<td id=\"calMonth_tdDay[0-2]\" class=\"padding\">&nbsp;</td>){3}<td id=\"calMonth_tdDay3\"[^>]*>01/04/2026"));
            // Day 1 sits in cell 3, so day 30 lands in cell 32, and cells 33 and 34 pad the last
            // week. The 35 cells make five full weeks before the row closes.
            StringAssert.Matches(web.Html, new Regex(">30/04/2026</td>(<td id=\"calMonth_tdDay3[34]\" class=\"padding\">&nbsp;</td>){2}\\s*</tr>"));
            StringAssert.Contains(web.Html, "class=\"luachShana_yomShabat\"");

            // Cell 9 holds day 9 - 3 + 1 = 7, which is why this argument is 07/04/2026.
            web.Post(new Dictionary<string, string> { { "__EVENTTARGET", "calMonth$tdDay9" }, { "__EVENTARGUMENT", "07/04/2026" } });
            Assert.AreEqual("07/04/2026", web.Text("lblDay"));
        }

        [TestMethod]
        public void DatePickerAndMaskedTextBoxes()
        {
            WebSession web = Open();
            StringAssert.Contains(web.Html, "src='/examples/Libraries/JS/popcalendar_en-US.js'");
            StringAssert.Contains(web.Html, "onclick=\"javascript:popUpCalendar(this, document.all.txtDate,&#39;dd/mm/yyyy&#39;,25,-20,");
            StringAssert.Matches(web.Html, new Regex("maxlength=\"10\" name=\"txtDate\"[^>]*onblur=\"CheckDateFormat\\(this\\)\""));
            StringAssert.Matches(web.Html, new Regex("value=\"\\d\\d:\\d\\d\" maxlength=\"5\" name=\"txtTime\"[^>]*onblur=\"CheckTime\\(this\\)\""));

            web.Post(new Dictionary<string, string> { { "txtDate", "15/04/2026" }, { "btnDate", "Read the date" } });
            Assert.AreEqual("2026-04-15", web.Text("lblDate"));
            // Month 31 cannot exist, so reading the date fails and the label reports it.
            web.Post(new Dictionary<string, string> { { "txtDate", "31/31/2026" }, { "btnDate", "Read the date" } });
            Assert.AreEqual("Not a date", web.Text("lblDate"));
        }

        [TestMethod]
        public void TreeviewOpensPaintsAndSelectsNodes()
        {
            WebSession web = Open();
            StringAssert.Contains(web.Html, "<span encoded='MTI=' depth='1' MismachMustar='0'>");
            Assert.AreEqual("1/12", web.Text("lblNode"));
            StringAssert.Matches(web.Html, new Regex("<img src=\"Images/folder_1.gif\"[^>]*/></a></td><td[^>]*><span encoded='MjE='"));

            // The event argument asks the tree to select node 1_0; the node label then changes
            // from 1/12 to 2/21.
            web.Post(new Dictionary<string, string> { { "__EVENTTARGET", "tvRoutes" }, { "__EVENTARGUMENT", "sel|1_0" } });
            Assert.AreEqual("2/21", web.Text("lblNode"));
        }

        [TestMethod]
        public void ValdenexTakesItsFolderFromTheAssembly()
        {
            Assert.AreEqual("Debug", Open().Text("lblHtcFolder"));
        }
        #endregion
    }
}
