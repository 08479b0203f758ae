/*
 * Album search filters, where nullable ids let a missing field bind as null.
 */
namespace RazorApp.ViewModels
{
    public class SearchAlbumViewModel
    {
        public int? SearchGenreId { get; set; }
        public int? SearchArtistId { get; set; }
        public string SearchTitle { get; set; }
    }
}
