/*
 * Base exception that can carry the requested URL and the raw JSON response alongside the message.
 */
using System;

namespace Precision.Common.HttpClients
{
    public class LanromexAPIException : Exception
    {
        public string Url { get; set; }
        public string JsonResponse { get; set; }

        /// <summary>
        /// Leaves Url and JsonResponse null. Their public setters let them be filled later.
        /// </summary>
        public LanromexAPIException(string message, Exception innerException = null)
            : base(message, innerException)
        {
        }

        public LanromexAPIException(string url, string Json, string message, Exception innerException = null)
            : base(message, innerException)
        {
            Url = url;
            JsonResponse = Json;
        }
    }
}
