using System;

namespace Assets.Scripts.Extensions
{
    public static class ExceptionExtentions
    {
        /// <summary>
        /// Anything that is not a LocationServiceHandledErrorException, including null, maps to
        /// Unknown.
        /// </summary>
        public static LocationServiceManager.ResultType GetLocationServiceResultType(this Exception exception)
        {
            var lsEx = exception as LocationServiceHandledErrorException;
            return (lsEx != null)
                ? lsEx.Result
                : LocationServiceManager.ResultType.Unknown;
        }
    }
}
