/*
 * Feature contract: ID, description and owning catalog ID.
 */
namespace Precision.Common.HttpClients.Wbdo
{    
    public interface ILanromexFeature
    {
        string Id { get; set; }
        string Description { get; set; }        
        string CatalogId { get; set; }
    }
}
