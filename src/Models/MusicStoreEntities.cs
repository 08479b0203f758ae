/*
 * EF Core context exposing albums, genres and artists, which opens SQLite with the
 * MusicStoreEntities connection string read from the application configuration each time a context
 * is configured.
 */
using System.Configuration;
using Microsoft.EntityFrameworkCore;

namespace RazorApp.Models
{
    public class MusicStoreEntities : DbContext
    {
        public DbSet<Album> Albums { get; set; }
        public DbSet<Genre> Genres { get; set; }
        public DbSet<Artist> Artists { get; set; }

        protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
        {
            optionsBuilder.UseSqlite(ConfigurationManager.ConnectionStrings["MusicStoreEntities"].ConnectionString);
        }
    }
}
