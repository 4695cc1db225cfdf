/*
 * Requires implementers to expose settable OrderSource and OrderType strings.
 */
namespace Precision.Common.Data
{
	public interface IFilterable
	{
		public string OrderSource{ get; set; }
		public string OrderType{ get; set; }
	}
}
