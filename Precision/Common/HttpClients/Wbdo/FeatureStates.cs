/*
 * Uppercase string constants for feature states; plain string equality against them is
 * case-sensitive.
 */
namespace Precision.Common.HttpClients.Wbdo
{
    public static class FeatureStates
    {
        public const string SELECTED = "SELECTED";
        public const string AVAILABLE = "AVAILABLE";
        public const string INCLUDED = "INCLUDED";
        public const string DEFAULT = "DEFAULT";
        public const string EXCLUDED = "EXCLUDED";
    }
}
