using System.Linq.Expressions;
using System.Security.Cryptography;
using System.Text;

namespace ValteFen.Compiler;

public static class MD5Hash
{
    /// <summary>
    /// One shared builder is cleared and reused on every call, so ComputeHash must not run on
    /// several threads at once.
    /// </summary>
    private static StringBuilder _hashStringBuilder = new StringBuilder();

    /// <summary>
    /// Compute a MD5 hash of a byte array.
    /// </summary>
    /// <param name="serializedBytes">The byte array to compute the hash from.</param>
    /// <returns>The hash-ed string of the byte array.</returns>
    public static string ComputeHash(byte[] serializedBytes)
    {
        var hashedByteArray = MD5.HashData(serializedBytes);

        _hashStringBuilder.Clear();
        for (var i = 0; i < hashedByteArray.Length; i++)
        {
            // "X2" gives two uppercase hex digits per byte, so a 16-byte MD5 produces a
            // 32-character string.
            _hashStringBuilder.Append(hashedByteArray[i].ToString("X2"));
        }

        return _hashStringBuilder.ToString();
    }

    public class FingerprintBuilder<T>
    {
        public static FingerprintBuilder<T> Empty => new();

        private readonly List<(string, Func<T, object?>)> _propertiesToUse = new();

        public FingerprintBuilder<T> AddProperty<TProperty>(
            Expression<Func<T, TProperty?>> memberExpression,
            Expression<Func<TProperty?, TProperty?>> valueExpression)
        {
            var getProperty = memberExpression.Compile();
            var getValue = valueExpression.Compile();

            // The member name is the sort key. The cast assumes the first lambda is a plain member
            // access such as x => x.Code.
            _propertiesToUse.Add((((MemberExpression)memberExpression.Body).Member.Name,
                                 obj =>
                                 {
                                     var propertyValue = getProperty(obj);

                                     // The value transform is skipped for null members.
                                     return propertyValue is null ? null : getValue(propertyValue);
                                 }));

            return this;
        }

        public Func<T, string> CreateFingerprint(Func<byte[], string> computeHash)
        {
            return (obj) =>
            {
                using var memoryStream = new MemoryStream();

                using (var sw = new StreamWriter(memoryStream))
                {
                    // Properties are ordered by name, case-insensitive, so the hash does not
                    // depend on the order of AddProperty calls.
                    foreach (var (_, getMemberValue) in _propertiesToUse.OrderBy(e => e.Item1, StringComparer.OrdinalIgnoreCase))
                    {
                        var value = getMemberValue(obj);

                        if (value is not null)
                        {
                            sw.Write(value);
                        }
                        else
                        {
                            sw.Write('\0');
                        }
                        // Each value ends in a separator, so "ab"+"c" and "a"+"bc" give different
                        // hashes, and a null value, marked above, differs from an empty one.
                        sw.Write('\u001F');
                    }
                }

                // The writer is disposed first so its buffer is flushed into the stream before the
                // bytes are read.
                var bytes = memoryStream.ToArray();

                return computeHash(bytes);
            };
        }
    }
}
