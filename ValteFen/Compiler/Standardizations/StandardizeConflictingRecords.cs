/*
 * Resolves records that share a HashKey. Exact copies, as judged by ValteFenComparer, are merged,
 * and distinct records in the same group get ConflictKey letters 'A', 'B', ... and are rehashed so
 * each has its own key, after which one record per key is kept. The static similar counter and
 * sameFingerprint total are never reset here, so they accumulate over every call.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using ValteFen.Compiler.Data;
using Serilog;

namespace ValteFen.Compiler.Standardizations
{
    public static class StandardizeConflictingRecords
    {
        /// <summary>
        /// Keyed by vehicle, period and the category fields of a group's first distinct record, and
        /// each call adds that group's distinct count to the value.
        /// </summary>
        public static readonly ConcurrentDictionary<string, int> similar = new ConcurrentDictionary<string, int>();
        public static int sameFingerprint = 0;

        public static ValteFenRecord[] HandleConflictingRecords(this ValteFenRecord[] valteFens)
        {
            ILogger logger = Serilog.Log.ForContext("SourceContext", nameof(HandleConflictingRecords));
            logger.Verbose("Searching {cnt} records for duplicates", valteFens.Length);

            // GroupBy accepts null keys, so records without a fingerprint all fall into one group,
            // which means fingerprints should be set first.
            var duplicates = valteFens
                .GroupBy(x => x.HashKey)
                .Where(x => x.Count() > 1)
                .ToArray();

            int dupsCnt = duplicates.Length;
            logger.Debug("Cleaning {cnt} fingerprints with more than one record",dupsCnt);

            int remainingCnt = 0;
            foreach (var group in duplicates)
            {
                // Letters restart at 'A' for each group, so the same letter recurs under different
                // fingerprints.
                int nextConflictKey = 'A';

                // Exact duplicates by ValteFenComparer collapse here; only groups left with more
                // than one distinct record get letters.
                var comparer = new ValteFenComparer();
                // Distinct keeps the first of each equal set, so each original is the earliest of
                // its copies.
                ValteFenRecord[] uniqueEntries = group.Distinct(comparer).ToArray();
                // Each exact copy with the record it copies, taken before relettering changes them.
                var copies = group.Where(x => !uniqueEntries.Contains(x, ReferenceEqualityComparer.Instance))
                    .Select(x => (Copy: x, Original: uniqueEntries.First(u => comparer.Equals(u, x)))).ToArray();

                remainingCnt += uniqueEntries.Length;
                // Example: R1 and R2 are identical, R3 differs, and all share one key.
                // uniqueEntries is R1, R3 and copies holds (R2, R1); R1 gets 'A', R3 gets 'B', R2
                // takes R1's new key, and the final grouping keeps R1 and R3.
                if (uniqueEntries.Length > 1)
                {
                    var first = uniqueEntries.First();
                    similar.AddOrUpdate($"{first.VehicleName}|{first.Period}|{first.Category}|{first.CategoryDescription}|{first.SubCategory}|{first.SubCategoryDescription}", uniqueEntries.Length,
                    (_, count) => count + uniqueEntries.Length);

                    foreach (ValteFenRecord item in uniqueEntries)
                    {
                        item.ConflictKey = (char)nextConflictKey++;
                        item.HashKey = StandardizeAddFingerprint.CreateFingerprint(item);
                        sameFingerprint++;
                    }
                    // Copies take their original's letter and key, so they collapse with it below.
                    foreach (var (copy, original) in copies)
                    {
                        copy.ConflictKey = original.ConflictKey;
                        copy.HashKey = original.HashKey;
                    }
                }
            }

            // Every duplicate group adds at least one distinct entry, so this is positive exactly
            // when some key was shared.
            if (remainingCnt > 0)
            {
                logger.Warning("Found {c} duplicate FT records (with different %'s).", remainingCnt);

                // Keeps the first record per key in array order, dropping exact copies while each
                // lettered record keeps its own key.
                var finalRecords = valteFens
                .GroupBy(group => group.HashKey)
                .Select(group => group.First())
                .ToArray();

                logger.Warning("Returning {c} distinct FT records.", finalRecords.Length);

                return finalRecords;
            }

            logger.Information("No duplicate FT records found.");
            return valteFens;
        }

        public static ValteFenRecord[] RemoveDuplicates(this ValteFenRecord[] records)
        {
            // Same keep-first rule by HashKey as above, without any relettering.
            var finalRecords = records
                              .GroupBy(group => group.HashKey)
                              .Select(group => group.First())
                              .ToArray();

            if (records.Length != finalRecords.Length)
                Serilog.Log.Warning("<" + nameof(RemoveDuplicates) + "> Final Cleanup removing {c} duplicate ValteFenRecords", records.Length - finalRecords.Length);

            return finalRecords;
        }
    }
}
