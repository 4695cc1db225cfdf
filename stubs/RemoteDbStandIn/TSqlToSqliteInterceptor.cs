// Stand-in for the remote SQL Server database Precision_App_Config, which cannot be had here.
// The database is SQLite; this EF Core command interceptor rewrites just the T-SQL forms that the
// program's own SQL uses into SQLite's, and SQLite does the real work:
//   three-part names  Precision_App_Config.dbo.X, [Db].[dbo].[X]  ->  X
//   SELECT TOP n ...                                            ->  SELECT * FROM (SELECT ... LIMIT n)
//   GETDATE()                                                   ->  CURRENT_TIMESTAMP
// ([brackets] are understood by SQLite as they are.)
using System.Data.Common;
using System.Text.RegularExpressions;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Diagnostics;

namespace RemoteDbStandIn;

public class TSqlToSqliteInterceptor : DbCommandInterceptor
{
    static readonly Regex ThreePartName = new(@"(\[?\w+\]?)\.\[?dbo\]?\.", RegexOptions.IgnoreCase);
    static readonly Regex Top = new(@"\bSELECT\s+TOP\s+(\d+)\s+", RegexOptions.IgnoreCase);

    public static string Rewrite(string sql)
    {
        sql = ThreePartName.Replace(sql, "");
        sql = Regex.Replace(sql, @"\bGETDATE\(\)", "CURRENT_TIMESTAMP", RegexOptions.IgnoreCase);
        Match m;
        while ((m = Top.Match(sql)).Success)
        {
            // The TOP query runs to the end of its parentheses, to a UNION, or to the end.
            int depth = 0, end = m.Index + m.Length;
            for (; end < sql.Length; end++)
            {
                if (sql[end] == '(') depth++;
                else if (sql[end] == ')' && depth-- == 0) break;
                else if (depth == 0 && string.Compare(sql, end, "UNION", 0, 5, StringComparison.OrdinalIgnoreCase) == 0) break;
            }
            var body = sql[(m.Index + m.Length)..end].TrimEnd();
            sql = sql[..m.Index] + $"SELECT * FROM (SELECT {body} LIMIT {m.Groups[1].Value}) " + sql[end..];
        }
        return sql;
    }

    public override InterceptionResult<DbDataReader> ReaderExecuting(DbCommand command, CommandEventData eventData, InterceptionResult<DbDataReader> result)
    {
        command.CommandText = Rewrite(command.CommandText);
        return result;
    }

    public override ValueTask<InterceptionResult<DbDataReader>> ReaderExecutingAsync(DbCommand command, CommandEventData eventData, InterceptionResult<DbDataReader> result, CancellationToken cancellationToken = default)
    {
        command.CommandText = Rewrite(command.CommandText);
        return ValueTask.FromResult(result);
    }

    public override InterceptionResult<int> NonQueryExecuting(DbCommand command, CommandEventData eventData, InterceptionResult<int> result)
    {
        command.CommandText = Rewrite(command.CommandText);
        return result;
    }

    public override ValueTask<InterceptionResult<int>> NonQueryExecutingAsync(DbCommand command, CommandEventData eventData, InterceptionResult<int> result, CancellationToken cancellationToken = default)
    {
        command.CommandText = Rewrite(command.CommandText);
        return ValueTask.FromResult(result);
    }
}

public static class RemoteDbStandInExtensions
{
    /// <summary>
    /// Points the options at a SQLite file that stands in for the remote SQL Server.
    /// </summary>
    public static DbContextOptionsBuilder UseRemoteDbStandIn(this DbContextOptionsBuilder builder, string sqliteFile)
        => builder.UseSqlite($"Data Source={sqliteFile}").AddInterceptors(new TSqlToSqliteInterceptor());
}
