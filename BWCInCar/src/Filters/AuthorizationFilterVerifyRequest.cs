/*
 * Authorization filter that lets a request through only when both of these hold: its Host names
 * one of the Localhost entries (compared case-insensitively), and the connection's remote address
 * is loopback.
 */
using System;
using System.Linq;
using System.Net;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;

namespace BWC.In.Car.Filters
{
    public class AuthorizationFilterVerifyRequest : IAuthorizationFilter
    {
        private static readonly string[] Localhost = new[] { "127.0.0.1", "localhost", "[::1]" };
        public void OnAuthorization(AuthorizationFilterContext context)
        {
            var requestHost = context.HttpContext.Request.Host.Host;
            var isLocalhost = Localhost.Any(s => string.Equals(s, requestHost, StringComparison.InvariantCultureIgnoreCase));
            var remoteAddress = context.HttpContext.Connection.RemoteIpAddress;
            var isLoopbackConnection = remoteAddress != null && IPAddress.IsLoopback(remoteAddress);
            if (!isLocalhost || !isLoopbackConnection)
            {
                // A failed check, or a null remote address, sets a 403 result and stops the
                // request here.
                context.Result = new StatusCodeResult(403);
            }
        }
    }
}
