// Stand-in for the EFCore.BulkExtensions package, which is not served here. Only the members the
// program calls, handed on to EF Core: rows inserted untracked in one transaction, an upsert by
// primary key, and a set-based delete.
using Microsoft.EntityFrameworkCore;

namespace EFCore.BulkExtensions;

public static class BulkExtensions
{
    /// <summary>
    /// Inserts the rows in one transaction; the context tracks none of them afterwards.
    /// </summary>
    public static async Task BulkInsertAsync<T>(this DbContext context, IEnumerable<T> entities, CancellationToken cancellationToken = default)
        where T : class
    {
        var rows = entities.ToArray();
        await using var transaction = context.Database.CurrentTransaction == null
            ? await context.Database.BeginTransactionAsync(cancellationToken) : null;
        context.Set<T>().AddRange(rows);
        await context.SaveChangesAsync(cancellationToken);
        foreach (var row in rows)
            context.Entry(row).State = EntityState.Detached;
        if (transaction != null)
            await transaction.CommitAsync(cancellationToken);
    }

    /// <summary>
    /// Inserts the rows whose key is not stored yet and updates the others.
    /// </summary>
    public static async Task BulkInsertOrUpdateAsync<T>(this DbContext context, IEnumerable<T> entities, CancellationToken cancellationToken = default)
        where T : class
    {
        var key = context.Model.FindEntityType(typeof(T))!.FindPrimaryKey()!.Properties;
        var rows = entities.ToArray();
        await using var transaction = context.Database.CurrentTransaction == null
            ? await context.Database.BeginTransactionAsync(cancellationToken) : null;
        foreach (var row in rows)
        {
            var keyValues = key.Select(p => p.PropertyInfo!.GetValue(row)).ToArray();
            var stored = await context.Set<T>().FindAsync(keyValues, cancellationToken);
            if (stored == null)
                context.Set<T>().Add(row);
            else
                context.Entry(stored).CurrentValues.SetValues(row);
        }
        await context.SaveChangesAsync(cancellationToken);
        context.ChangeTracker.Clear();
        if (transaction != null)
            await transaction.CommitAsync(cancellationToken);
    }

    /// <summary>
    /// Deletes the query's rows in the database; returns how many.
    /// </summary>
    public static int BatchDelete<T>(this IQueryable<T> query) where T : class => query.ExecuteDelete();
}
