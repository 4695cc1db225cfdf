/*
 * Extension methods that find the parts of a report page with XPath queries: section tables, their
 * header cells and body sections, the rows inside those, and the cover-page report info lines.
 * They also mark a row as skippable or as lacking its leading category cell. Each selector turns a
 * null match result into an empty array, so callers can enumerate without checks.
 */
using HtmlAgilityPack;
using System;
using System.Linq;

namespace ValteFen.Reader
{
    public static class HtmlExtensions
    {
        public static HtmlNode[] SelectSectionTables(this HtmlDocument doc)
        {
            return doc.DocumentNode.SelectNodes("//table[starts-with(@id, 'xltable-') and contains(@class, 'fixedHeader')]")?.ToArray() ?? Array.Empty<HtmlNode>();
        }

        public static HtmlNode[] SelectCategoriesFromSectionTable(this HtmlNode sectionTable)
        {
            // Prefixing the node's own absolute XPath keeps the search inside this table; a bare
            // path starting with // would search the whole document from its root.
            return sectionTable.SelectNodes(sectionTable.XPath + "//th[contains(@class, 'family')]")?.ToArray() ?? Array.Empty<HtmlNode>();
        }

        public static HtmlNode[] SelectChildTablesFromSectionTable(this HtmlNode sectionTable)
        {
            return sectionTable.SelectNodes(sectionTable.XPath + "//table[@class='dataTable']//tbody")?.ToArray() ?? Array.Empty<HtmlNode>();
        }

        public static HtmlNode[] SelectDataRows(this HtmlNode dataTable)
        {
            return dataTable.SelectNodes(dataTable.XPath + "//tr")?.ToArray() ?? Array.Empty<HtmlNode>();
        }

        public static string[] SelectReportInfo(this HtmlDocument doc)
        {
            var ri = doc.DocumentNode.SelectNodes("//div[@class='coverPage noBorders'][1]//div[@class='reportInfo']")?.ToArray();
      if (ri == null)
        return Array.Empty<string>();

      // Fewer than five lines only logs a warning with the cover page HTML; whatever lines were
      // found are still returned as their inner text.
      var hasEnoughHeaders = ri.Length > 4;
      if (!hasEnoughHeaders)
      {
        var hasInfoHeader = doc.DocumentNode.SelectSingleNode("//div[@class='coverPage noBorders']").InnerHtml;

        Serilog.Log.ForContext(Serilog.Core.Constants.SourceContextPropertyName, nameof(SelectReportInfo))
          .Warning("Malformed Report Headers. Expecting 8 rows but only found {cnt}\r\nGetting what I can, but it may not be correct.\r\n{html}", ri.Length, hasInfoHeader);        
      }

      return ri.Select(x => x.InnerText).ToArray();
        }

        public static bool ShouldSkipRow(this HtmlNode valteFenRow)
        {
            if (valteFenRow.Name != "tr")
                throw new ArgumentException("The input HtmlNode must be a table row (tr).");

            // The row's first cell decides: a groupEnd class marks a total row, and a tableLabel2
            // cell holding only the literal &nbsp; text marks a spacer. RawValteFenRow.Parse drops
            // both kinds.
            var td = valteFenRow.SelectSingleNode(valteFenRow.XPath + "//td[1]");
            if (td.HasClass("groupEnd"))
            {
                // "Grand Total" - Don't know why... When there is only one family (Car,Trk,etc..) - there is no "Grand Total" record
                return true;
            }

            if (td.HasClass("tableLabel2") && td.InnerText == "&nbsp;")
            {
                // empty row spacing
                return true;
            }            

            return false;
        }

        /// <summary>
        /// Unfortunately Volkswagen and Audi forgot how to write accurate markup.
        /// This is the only sign that the row should have a category description
        /// </summary>
        /// <param name="valteFenRow"></param>
        /// <returns></returns>
        /// <exception cref="ArgumentException"></exception>
        public static bool IsRowMissingCategoryDescription(this HtmlNode valteFenRow)
        {
            if (valteFenRow.Name != "tr")
                throw new ArgumentException("The input HtmlNode must be a table row (tr).");

            // This path is relative, unlike the selectors above, so it picks the row's first
            // direct td child. A row whose first cell lacks tableLabel1 gets an empty value
            // prepended in RawValteFenRow.Parse.
            var td = valteFenRow.SelectSingleNode("td");
            return !td.HasClass("tableLabel1");
        }
    }
}
