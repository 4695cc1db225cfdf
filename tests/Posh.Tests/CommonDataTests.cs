/*
 * Checks that NoLockCommandInterceptor adds WITH (NOLOCK) to a tagged query after each table name,
 * schema-qualified or not, before its alias.
 */
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore.Diagnostics;
using Precision.Common.Data;
using Xunit;

namespace Posh.Tests;

public class CommonDataTests
{
    [Fact]
    public void A_no_lock_query_gets_the_hint_after_each_whole_table_name()
    {
        using var command = new SqliteCommand($"-- {NoLockCommandInterceptor.NO_LOCK_TAG}\nSELECT * FROM [dbo].[Orders] AS [o] JOIN [Lines] AS [l] ON 1 = 1");

        new NoLockCommandInterceptor().ReaderExecuting(command, null, default);

        // The hint follows the whole [dbo].[Orders] name.
        Assert.EndsWith("FROM [dbo].[Orders] WITH (NOLOCK) AS [o] JOIN [Lines] WITH (NOLOCK) AS [l] ON 1 = 1", command.CommandText);
    }
}
