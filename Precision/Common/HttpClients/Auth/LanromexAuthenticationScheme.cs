/*
 * Authentication schemes; Default is zero, so an unset value means Default.
 */
namespace Precision.Common.HttpClients.Auth
{
    public enum LanromexAuthenticationScheme
    {
        Default,
        Wbdov3,
        CanadaOrderPricingGuides,
        RapidReplenishment,
        DealerHub
    }
}
