/*
 * Artist entity, holding an ArtistId key and a display name.
 */
namespace RazorApp.Models
{
    public class Artist
    {
        public int ArtistId { get; set; }
        public string Name { get; set; }
    }
}
