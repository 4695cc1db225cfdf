/*
 * Lets EF Core design-time tools create a DemoDb. Also tells a model builder to skip each entity
 * type exposed as a DbSet property on PoshDbContext.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Design;
using Microsoft.EntityFrameworkCore.Diagnostics;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Posh.Data;
using Serilog;
using System.Linq;
using System.Reflection;

namespace Posh.Pi;
public class SalesDbContextFactory : IDesignTimeDbContextFactory<DemoDb>
{
	public DemoDb CreateDbContext(string[] args)
	{
		return new DemoDb(true);
	}

	public static void IgnoreInheritedModels(ModelBuilder modelBuilder)
	{
		// DeclaredOnly limits this to public instance properties PoshDbContext declares itself,
		// not inherited ones.
		foreach (var property in typeof(PoshDbContext).GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly).Where(p => p.PropertyType.IsGenericType && p.PropertyType.GetGenericTypeDefinition() == typeof(DbSet<>)))
		{
			var entityType = property.PropertyType.GetGenericArguments()[0];
			modelBuilder.Ignore(entityType);
		}
	}
}
