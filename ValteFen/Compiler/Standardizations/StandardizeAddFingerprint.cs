/*
 * Derives a string fingerprint for each ValteFenRecord from its normalised descriptive fields plus
 * ConflictKey, and stores it in HashKey, which later steps group on to find duplicates. The
 * generator is built once into the shared CreateFingerprint delegate, so every caller hashes the
 * same property list.
 */
using System;
using System.Linq;
using ValteFen.Compiler.Data;
using Precision.Common;

namespace ValteFen.Compiler.Standardizations
{
    public static class StandardizeAddFingerprint
    {
        /// <summary>
        /// Computes the fingerprint for a single ValteFenRecord.
        /// </summary>
        /// <returns>Created fingerprint.</returns>
        public static Func<ValteFenRecord, string> CreateFingerprint = CreateValteFenFingerprintGenerater();


        /// <summary>
        /// Overwrites HashKey on every record and returns the same array so calls can chain.
        /// </summary>
        public static ValteFenRecord[] SetFingerprint(this ValteFenRecord[] records)
        {
            records.ForEach(x => x.HashKey = CreateFingerprint(x));
            return records;
        }

        public static ValteFenRecord[] SetFingerprintIfMissing(this ValteFenRecord[] data)
        {
            // The filtered copy holds the same record objects, so keys set on it land in data,
            // while records that already have a key keep it.
            data.Where(x => x.HashKey == null).ToArray().SetFingerprint();
            return data;
        }

        private static Func<ValteFenRecord, string> CreateValteFenFingerprintGenerater()
        {
            // Upper-casing and trimming make " abc" and "ABC" contribute the same value, and
            // ConflictKey is upper-cased so 'a' and 'A' match.
            var builder = MD5Hash.FingerprintBuilder<ValteFenRecord>.Empty
                .AddProperty(p => p.DealerCode, x => x.ToUpperInvariant().Trim())
                .AddProperty(p => p.VehicleName, x => x.ToUpperInvariant().Trim())
                .AddProperty(p => p.Family, x => x.ToUpperInvariant().Trim())
                .AddProperty(p => p.CategoryCode, x => x.ToUpperInvariant().Trim())
                .AddProperty(p => p.CategoryDescription, x => x.ToUpperInvariant().Trim())
                .AddProperty(p => p.SubCategory, x => x.ToUpperInvariant().Trim())
                .AddProperty(p => p.SubCategoryDescription, x => x.ToUpperInvariant().Trim())
                .AddProperty(p => p.ConflictKey,  // it is used  to add uniqueness
                    x => x.HasValue
                        ? char.ToUpperInvariant(x.Value)
                        : (char?)null);

            return builder.CreateFingerprint(MD5Hash.ComputeHash);
        }
    }
}
