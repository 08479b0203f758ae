// Stand-in for the sign-in service: checks HTTP Basic against the users in Web.config's
// <forms><credentials> and signs a user so checked in as an Administrator.
using System;
using System.Security.Principal;
using System.Text;
using System.Web;
using System.Web.Security;

namespace RazorApp.Stubs
{
    public class BasicAuthenticationModule : IHttpModule
    {
        public void Init(HttpApplication context)
        {
            context.AuthenticateRequest += (sender, e) =>
            {
                var header = context.Request.Headers["Authorization"];
                if (header == null || !header.StartsWith("Basic ")) return;
                var pair = Encoding.UTF8.GetString(Convert.FromBase64String(header.Substring(6))).Split(new[] { ':' }, 2);
                if (pair.Length == 2 && FormsAuthentication.Authenticate(pair[0], pair[1]))
                    context.Context.User = new GenericPrincipal(new GenericIdentity(pair[0]), new[] { "Administrator" });
            };
            context.EndRequest += (sender, e) =>
            {
                if (context.Response.StatusCode == 401) context.Response.AddHeader("WWW-Authenticate", "Basic realm=\"Store\"");
            };
        }

        public void Dispose() { }
    }
}
