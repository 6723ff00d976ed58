// Replaces UniRx: WWWErrorException, the error for a failed WWW request. A status code at the
// start of the error text ("404 Not Found") marks that the server answered.
using System;
using System.Collections.Generic;
using System.Net;
using UnityEngine;

namespace UniRx
{
    public class WWWErrorException : Exception
    {
        public string RawErrorMessage { get; private set; }

        public bool HasResponse { get; private set; }

        public HttpStatusCode StatusCode { get; private set; }

        public Dictionary<string, string> ResponseHeaders { get; private set; }

        public WWW WWW { get; private set; }

        public WWWErrorException(WWW www)
        {
            WWW = www;
            RawErrorMessage = www.error;
            ResponseHeaders = www.responseHeaders;
            HasResponse = false;
            var parts = (RawErrorMessage ?? "").Split(' ', ':');
            if (parts.Length != 0 && int.TryParse(parts[0], out var statusCode))
            {
                HasResponse = true;
                StatusCode = (HttpStatusCode)statusCode;
            }
        }

        public override string Message => RawErrorMessage;

        public override string ToString() => RawErrorMessage;
    }
}
