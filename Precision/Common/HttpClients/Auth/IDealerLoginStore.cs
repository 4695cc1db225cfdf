using Precision.Common.Data;
using System.Threading.Tasks;

namespace Precision.Common.HttpClients.Auth
{
    /// <summary>
    /// cache and persist file for dealer login credentials.  Allows graceful handling of Dealer.Password and pwd file being out of sync    
    /// </summary>
    public interface IDealerLoginStore
    {
        /// <summary>
        /// by default only the credential fields are populated.  See GetDealerCredentials notes
        /// </summary>
        Dealer Dealer { get; }

        /// <summary>
        /// The return type is the concrete DealerLoginStore, which ties this interface to that
        /// implementation.
        /// </summary>
        DealerLoginStore WithDealerID(int dealerId);

        /// <summary>
        /// credentail values are loaded from the local pwd file if available 
        /// and synced with remote storage as configured.        
        /// Only the fields used by credentials are populated - ID, Code, Username, Password        
        /// </summary>
        Task<Dealer> GetDealerCredentials();

        /// <summary>
        /// sets the password to expired to force saved password update
        /// </summary>
        Task SetPasswordExpired();

        /// <summary>
        /// Returns the new password as a string, so callers use that value for the next login
        /// attempt.
        /// </summary>
        Task<string> TryIncrementPassword();

        /// <summary>
        /// This is internal, so only this assembly can write passwords back to the store.
        /// </summary>
        internal Task SavePassword(Dealer dealer);
    }
   
}
