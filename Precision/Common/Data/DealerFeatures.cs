namespace Precision.Common.Data
{
	/// <summary>
	/// Dealer feature values; Default is 32767, the largest Int16 value.
	/// </summary>
	public enum DealerFeatures
	{
		/// <summary>
		/// Orders flow through an inventory enabled System
		/// </summary>
		Wholesale = 1,
		Default = 32767,
	}
}
