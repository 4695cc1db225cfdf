using System.Text;

namespace Posh.Tests;

/// <summary>
/// Writes a hand-made ValteFen mix report in the layout that RawHtmlReader reads.
/// </summary>
public class ValteFenReport
{
    readonly StringBuilder html = new("<html><body><div class='coverPage noBorders'><div class='reportInfo'>D1</div><div class='reportInfo'>Mix</div><div class='reportInfo'>Scheduling 1/6/2025</div><div class='reportInfo'>x</div><div class='reportInfo'>01/05/2025</div></div>");
    int tables;

    /// <summary>
    /// One section table; each group is a tbody of rows (category description, subcategory
    /// description, dealer sales total, dealer sales mix %, dealer inventory volume); the first
    /// row of a group carries the category description, the others leave it out.
    /// </summary>
    public ValteFenReport Section(string category, string subCategory, params (string cat, string sub, int sales, decimal mix, int inventory)[][] groups)
    {
        html.Append($"<table id='xltable-{++tables}' class='fixedHeader'><tr><th class='family'>{category}</th><th class='family'>{subCategory}</th></tr><tr><td><table class='dataTable'>");
        foreach (var group in groups)
        {
            html.Append("<tbody>");
            for (int i = 0; i < group.Length; i++)
            {
                var r = group[i];
                var first = i == 0 ? $"<td class='tableLabel1'>{r.cat}</td>" : "";
                // 2-7 dealer, 8-9 ignored, 10-17 market area, 18-25 region
                html.Append($"<tr>{first}<td>{r.sub}</td><td>30</td><td>{r.sales}</td><td>{r.mix}%</td><td>40</td><td>{r.inventory}</td><td>1</td><td></td><td></td>"
                    + $"<td>20</td><td>{r.sales * 10}</td><td>{r.mix}%</td><td>25</td><td>{r.inventory * 10}</td><td>5</td><td>{r.inventory * 12}</td><td>{r.mix}%</td>"
                    + $"<td>21</td><td>{r.sales * 50}</td><td>{r.mix}%</td><td>26</td><td>{r.inventory * 50}</td><td>9</td><td>{r.inventory * 60}</td><td>{r.mix}%</td></tr>");
            }
            html.Append("<tr><td class='groupEnd'>Total</td></tr><tr><td class='tableLabel2'>&nbsp;</td></tr></tbody>");
        }
        html.Append("</table></td></tr></table>");
        return this;
    }

    public string Save(string directory, string fileName)
    {
        var path = Path.Combine(directory, fileName);
        File.WriteAllText(path, html + "</body></html>");
        return path;
    }
}
