namespace Precision.Common.HttpClients
{
    /// <summary>
    /// The API's reply envelope: its data, or the error message of a failed call.
    /// </summary>
    public class LanromexAPI_Response<T>
    {
        public T Data { get; set; }

        public string ErrorMessage { get; set; }
    }
}
