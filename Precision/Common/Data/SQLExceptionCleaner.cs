/*
 * Recognises database errors caused by truncated data and repairs pending changes so they can be
 * saved again. Clean validates every Added or Modified entity in a DbContext with data-annotation
 * attributes. Each StringLength violation is cut down to its maximum length through the change
 * tracker, and any other violation becomes an ApplicationException.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.ChangeTracking;
using Microsoft.EntityFrameworkCore.Metadata;
using Serilog;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace Precision.Common.Data
{
	public static class SQLExceptionCleaner
	{
		/// <summary>
		/// TruncateError is a const, so its value is already fixed when this static array is built,
		/// even though it is declared afterwards.
		/// </summary>
		private static string[] FixableErrors = new[] { TruncateError };
		private const string TruncateError = "truncated";
		/// <summary>
		/// Walks the exception and each inner exception in turn and returns the first fixable
		/// marker found, compared case-insensitively. If none is found, category is empty.
		/// </summary>
		public static bool IsAFixableError(Exception ex, out string category)
		{
			while (ex != null)
			{
				category = FixableErrors.FirstOrDefault(x => ex.Message.Contains(x, StringComparison.OrdinalIgnoreCase));
				if (category != null)
					return true;

				ex = ex.InnerException;
			}
			category = string.Empty;
			return false;
		}

		public static void Clean(DbContext ctx)
		{
			var invalids = ctx.ChangeTracker.Entries()
				.Where(k => k.State == EntityState.Added || k.State == EntityState.Modified);
			var results = new List<ValidationResult>();
			// Notify Users about Invalid Data
			foreach (var entry in invalids)
			{
				var context = new ValidationContext(entry.Entity, serviceProvider: null, items: null);
				Validator.TryValidateObject(entry.Entity, context, results, validateAllProperties: true);
			}

			// Try Saving and correcting
			foreach (var entry in invalids)
			{
				ValidateAndFix(entry);
			}
		}

		/// <summary>
		/// ValidateObject throws on the first failing attribute. After each fix the method calls
		/// itself again, so an entity with several long strings is repaired one property per pass
		/// until validation succeeds.
		/// </summary>
		private static void ValidateAndFix(EntityEntry entry)
		{
			try
			{
				ValidationContext context = new ValidationContext(entry.Entity, serviceProvider: null, items: null);
				Validator.ValidateObject(entry.Entity, context, validateAllProperties: true);
			}
			catch (ValidationException ex)
			{
				FixIt(ex, entry);
				// Re-run to ensure it is valid
				ValidateAndFix(entry);
			}
		}

		/// <summary>
		/// For a StringLength(10) property holding 14 characters, the first 10 are kept. Any other
		/// attribute failure throws with the message and the offending value.
		/// </summary>
		public static void FixIt(ValidationException ex, EntityEntry entry)
		{
			if (ex.ValidationAttribute is StringLengthAttribute)
				TruncateIt(ex, entry);
			else
				throw new ApplicationException(ex.Message + System.Environment.NewLine + ex.Value?.ToString(), ex);
		}

		private static void TruncateIt(ValidationException ex, EntityEntry entry)
		{
			if (entry == null) throw new NullReferenceException(nameof(entry));
			// Only the first member named in the validation result is truncated.
			var name = ex.ValidationResult.MemberNames.First();
			int limit = ((StringLengthAttribute)ex.ValidationAttribute).MaximumLength;

			// Writing CurrentValue goes through the change tracker, so the next validation pass
			// sees the shortened value.
			entry.Property(name).CurrentValue = ex.Value.ToString().Substring(0, limit);
			Log.Warning("Truncating {p} to {m} Original value:{v}", name, limit, ex.Value);
		}
	}
}
