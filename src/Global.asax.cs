/*
 * Maps the default route to StoreManager/Index at startup, then creates the database if it is
 * missing and seeds three genres and three artists.
 */
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using RazorApp.Models;

namespace RazorApp
{
    public class MvcApplication : HttpApplication
    {
        protected void Application_Start()
        {
            RouteTable.Routes.MapRoute("Default", "{controller}/{action}/{id}",
                new { controller = "StoreManager", action = "Index", id = UrlParameter.Optional });

            using (var db = new MusicStoreEntities())
            {
                // EnsureCreated returns true only when it built the schema, so a database that
                // already exists is not seeded again.
                if (db.Database.EnsureCreated())
                {
                    db.Genres.AddRange(new Genre { Name = "Rock" }, new Genre { Name = "Jazz" }, new Genre { Name = "Classical" });
                    db.Artists.AddRange(new Artist { Name = "Ada Stone" }, new Artist { Name = "Ben Rowe" }, new Artist { Name = "Cleo Park" });
                    db.SaveChanges();
                }
            }
        }
    }
}
