/*
 * Genre entity, holding a GenreId key, a name and a description.
 */
namespace RazorApp.Models
{
    public class Genre
    {
        public int GenreId { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
    }
}
