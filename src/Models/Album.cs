/*
 * Album entity whose Genre and Artist navigations are loaded on first read through an injected
 * lazy loader, with the foreign keys held in GenreId and ArtistId.
 */
using System.ComponentModel.DataAnnotations;
using Microsoft.EntityFrameworkCore.Infrastructure;

namespace RazorApp.Models
{
    public class Album
    {
        private readonly ILazyLoader _lazyLoader;
        private Genre _genre;
        private Artist _artist;

        public Album() { }
        /// <summary>
        /// EF Core can bind a constructor parameter of type ILazyLoader, so albums it materializes
        /// get their loader through this constructor.
        /// </summary>
        private Album(ILazyLoader lazyLoader) { _lazyLoader = lazyLoader; }

        public int AlbumId { get; set; }
        public int GenreId { get; set; }
        public int ArtistId { get; set; }
        [Required]
        public string Title { get; set; }
        public decimal Price { get; set; }
        public string AlbumArtUrl { get; set; }
        public Genre Genre { get => _lazyLoader.Load(this, ref _genre); set => _genre = value; }
        public Artist Artist { get => _lazyLoader.Load(this, ref _artist); set => _artist = value; }
    }
}
