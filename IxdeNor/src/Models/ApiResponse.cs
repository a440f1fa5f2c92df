/*
 * Wraps a raw HTTP reply body with its HTTP status code and a ResponseStatus outcome, and
 * deserializes the body with Newtonsoft.Json only when asked. The untyped ParseContent reads the
 * body as ResponseType, and the generic overload reads it as any type; both return that type's
 * default on failure. Equals, the == and != operators and the implicit bool conversion let callers
 * test an instance against a ResponseStatus or use it directly in a condition.
 */
using System;
using System.Net;

using Newtonsoft.Json;

namespace IxdeNor.Models
{
    public class ApiResponse<ResponseType>
    {
        public ResponseStatus Status
        {
            get;
            private set;
        }

        public HttpStatusCode HttpStatusCode
        {
            get;
            private set;
        }

        public string RawContent
        {
            get;
            private set;
        }

        public ApiResponse(string rawContent, HttpStatusCode httpStatusCode, ResponseStatus status = ResponseStatus.OK)
        {
            RawContent = rawContent;
            HttpStatusCode = httpStatusCode;
            Status = status;
        }

        public ResponseType ParseContent()
        {
            return ParseContent<ResponseType>();
        }

        /// <summary>
        /// Re-parses RawContent on every call, since nothing is cached.
        /// </summary>
        public ParseType ParseContent<ParseType>()
        {
            try
            {
                return JsonConvert.DeserializeObject<ParseType>(RawContent);
            }
            catch (Exception exception)
            {
                // The exception is logged and swallowed, so a malformed body yields null or zero.
                // A caller cannot tell that apart from a body that really parses to that value.
                Console.WriteLine("Failed to parse API response: {0}", exception);
            }

            return default(ParseType);
        }

        public override string ToString()
        {
            return string.Format("Status: {0}, HttpStatusCode: {1}", Status, HttpStatusCode);
        }

        public override bool Equals(object obj)
        {
            if (obj is ResponseStatus) return (this.Status == (ResponseStatus)obj);
            // obj is typed object, so this is reference equality and not the ResponseStatus
            // operator below.
            return this == obj;
        }

        public override int GetHashCode()
        {
            if (RawContent != null) return RawContent.GetHashCode();
            return Status.GetHashCode();
        }

        public static implicit operator bool(ApiResponse<ResponseType> response)
        {
            return response.Status == ResponseStatus.OK;
        }

        public static bool operator ==(ApiResponse<ResponseType> response, ResponseStatus status)
        {
            // A null response equals no status, so null != status is true.
            if (response is null) return false;

            return response.Equals(status);
        }

        public static bool operator !=(ApiResponse<ResponseType> response, ResponseStatus status)
        {
            return !(response == status);
        }
    }
}
