/*
 * Lets a LINQ query opt into SQL Server NOLOCK hints. WithNoLock tags the query, and EF Core
 * writes that tag as a comment into the generated SQL. When this interceptor is registered on the
 * context, it spots the tag in the command text and rewrites each table reference. Only reader
 * executions are intercepted, so non-query and scalar commands are never changed.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Diagnostics;
using System.Data.Common;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;

namespace Precision.Common.Data
{
	/// <summary>
	/// Add to context.OnConfiguring(DbContextOptionsBuilder options)
	///
	/// if(context is EntryDataContext)
	///		options.AddInterceptors(new NoLockCommandInterceptor());
	/// </summary>
	public class NoLockCommandInterceptor : DbCommandInterceptor
	{
		/// <summary>
		/// The marker text searched for in the SQL; it must stay identical to what WithNoLock
		/// passes to TagWith.
		/// </summary>
		public const string NO_LOCK_TAG = "--NO_LOCK--";
		public override InterceptionResult<DbDataReader> ReaderExecuting(
		DbCommand command, CommandEventData eventData, InterceptionResult<DbDataReader> result)
		{
			AddNoLockHint(command);
			return base.ReaderExecuting(command, eventData, result);
		}

		public override ValueTask<InterceptionResult<DbDataReader>> ReaderExecutingAsync(DbCommand command, CommandEventData eventData, InterceptionResult<DbDataReader> result, CancellationToken cancellationToken = default)
		{
			AddNoLockHint(command);
			return base.ReaderExecutingAsync(command, eventData, result, cancellationToken);
		}

		/// <summary>
		/// The command text is rewritten in place before EF executes it; untagged commands are left
		/// untouched.
		/// </summary>
		private void AddNoLockHint(DbCommand command)
		{
			if (command.CommandText.Contains(NO_LOCK_TAG))
			{
				// Matches the whole name, single-part such as "[Orders]" or schema-qualified such as
				// "[dbo].[Orders]".
				Regex rg = new Regex("(FROM|JOIN)\\s+(\\[?\\w+\\]?\\.)*\\[?\\w+\\]?", RegexOptions.IgnoreCase);

				// Every FROM or JOIN match gets the hint, including those in subqueries. For
				// example, "FROM [dbo].[Orders] AS [o]" becomes "FROM [dbo].[Orders] WITH (NOLOCK)
				// AS [o]".
				command.CommandText = rg.Replace(command.CommandText, "$& WITH (NOLOCK)");
			}
		}
	}

	public static class NoLockExtension
	{
		/// <summary>
		/// See NoLockCommandInterceptor
		/// https://docs.microsoft.com/en-us/ef/core/logging-events-diagnostics/interceptors#example-command-interceptor-to-add-a-query-hint
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="query"></param>
		/// <returns></returns>
		public static IQueryable<T> WithNoLock<T>(this IQueryable<T> query)
		{
			// Has effect only when NoLockCommandInterceptor is added to the context's options.
			return query.TagWith(NoLockCommandInterceptor.NO_LOCK_TAG);
		}
	}
}
