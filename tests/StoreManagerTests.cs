/*
 * Integration tests that call the StoreManager endpoints over HTTP on a local server with Basic
 * credentials and check substrings of the returned HTML or JSON. xUnit builds a new instance for
 * each test, so each test gets its own random token and embeds it in every title or name it
 * creates to tell its rows apart.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using Xunit;

namespace RazorApp.Tests;

// Talks HTTP, signed in with Basic, to the site that `./start dotnet test tests` runs.
public class StoreManagerTests
{
    /// <summary>
    /// Relative urls resolve under StoreManager/, and the Basic header is sent with every request
    /// made through this client.
    /// </summary>
    private readonly HttpClient client = new HttpClient
    {
        BaseAddress = new Uri("http://127.0.0.1:8080/StoreManager/"),
        DefaultRequestHeaders = { Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.UTF8.GetBytes("admin:admin"))) }
    };
    /// <summary>
    /// The N format gives 32 hex digits without hyphens, so the token needs no escaping in form
    /// bodies, JSON or the regex in the search test.
    /// </summary>
    private readonly string unique = Guid.NewGuid().ToString("N");

    private async Task<string> Send(string url, string body, string method = "POST")
    {
        // A body starting with { is sent as JSON, and anything else, an empty body included, is
        // sent as form data.
        var content = new StringContent(body, Encoding.UTF8, body.StartsWith("{") ? "application/json" : "application/x-www-form-urlencoded");
        var response = await client.SendAsync(new HttpRequestMessage(new HttpMethod(method), url) { Content = content });
        // Any non-2xx status throws, which fails the test.
        response.EnsureSuccessStatusCode();
        return await response.Content.ReadAsStringAsync();
    }

    private async Task<JsonElement> CreateAlbum(string title, int genre = 1, int artist = 1)
    {
        await Send("DoCreateAlbum", $"GenreId={genre}&ArtistId={artist}&Title={title}&Price=9.99");
        // Reads the id from the first search row for the title; as a JsonElement, it prints as the
        // bare number when appended to a url.
        return JsonDocument.Parse(await Send("DoAlbumSearch", "SearchTitle=" + title)).RootElement.GetProperty("Data")[0].GetProperty("id");
    }

    [Fact]
    public async Task Refuses_without_sign_in()
    {
        // A bare client sends no credentials, so a 401 is expected.
        var response = await new HttpClient().GetAsync("http://127.0.0.1:8080/StoreManager/GenreList");
        Assert.Equal(HttpStatusCode.Unauthorized, response.StatusCode);
    }

    [Fact]
    public async Task DoAlbumSearch_filters_by_genre_artist_and_title_and_counts_pages()
    {
        await CreateAlbum(unique + "x", genre: 2, artist: 3);
        for (var i = 0; i < 10; i++) await CreateAlbum(unique + i);
        var title = "SearchTitle=" + unique.ToUpper();
        // The upper-cased prefix still finds all 11 albums, and -1 means no filter; 2 pages for 11
        // results puts the page size between 6 and 10.
        Assert.Contains("{\"noOfPages\":2,\"noOfResult\":11,", await Send("DoAlbumSearch", title + "&SearchGenreId=-1&SearchArtistId=-1"));
        // Only the x album has genre 2 or artist 3, so each filter on its own leaves one result.
        foreach (var filter in new[] { "&SearchGenreId=2", "&SearchArtistId=3" })
            Assert.Matches($"\"noOfResult\":1,.*\"{unique}x\"", await Send("DoAlbumSearch", title + filter));
    }

    [Fact]
    public async Task GenreList_lists_reads_creates_updates_and_deletes()
    {
        // JSON without a GenreId creates a genre, and the reply carries its new GenreId.
        var id = JsonDocument.Parse(await Send("GenreList", $"{{\"Name\":\"{unique}\"}}")).RootElement.GetProperty("GenreId");
        Assert.Contains(unique, await client.GetStringAsync("GenreList"));
        // PUT replaces the whole record, so the omitted Name reads back as null.
        await Send("GenreList/" + id, "{\"Description\":\"by PUT\"}", "PUT");
        Assert.Contains("\"Name\":null,\"Description\":\"by PUT\"", await client.GetStringAsync("GenreList/" + id));
        // Posting an existing GenreId updates that genre instead of creating one.
        await Send("GenreList", $"{{\"GenreId\":{id},\"Name\":\"{unique}\"}}");
        Assert.Contains(unique, await client.GetStringAsync("GenreList/" + id));
        await Send("GenreList/" + id, "", "DELETE");
        Assert.DoesNotContain(unique, await client.GetStringAsync("GenreList"));
    }

    [Fact]
    public async Task Index_offers_the_seeded_lists_and_SearchAlbums_keeps_the_criteria()
    {
        var index = await client.GetStringAsync("Index");
        Assert.Contains("<option value=\"-1\"></option><option value=\"1\">Rock</option>", index);
        Assert.Contains("<option value=\"2\">Ben Rowe</option>", index);
        // Criteria from the query string come back as hidden fields.
        Assert.Contains("name=\"SearchGenreId\" type=\"hidden\" value=\"2\"", await client.GetStringAsync("SearchAlbums?SearchGenreId=2"));
    }

    [Fact]
    public async Task CreateAlbum_inserts_a_valid_album_and_refuses_one_without_a_title()
    {
        Assert.Contains("DoCreateAlbum", await client.GetStringAsync("CreateAlbum"));
        var created = await Send("DoCreateAlbum", $"GenreId=1&ArtistId=1&Title={unique}&Price=9.99");
        Assert.Contains($"Album {unique} has been inserted successfully", created);
        // After an insert, the form is shown again with Title emptied.
        Assert.Contains("name=\"Title\" type=\"text\" value=\"\"", created);
        var albums = await Send("DoAlbumSearch", "");
        Assert.Contains(unique, albums);
        Assert.Contains("Please correct these Errors:", await Send("DoCreateAlbum", "GenreId=1&ArtistId=1&Title=&Price=9.99"));
        // The album without a title is rejected, so the unfiltered search returns the same result
        // as before.
        Assert.Equal(albums, await Send("DoAlbumSearch", ""));
    }

    [Fact]
    public async Task EditAlbum_shows_the_album_and_saves_new_values()
    {
        var id = await CreateAlbum(unique, genre: 3);
        var form = await client.GetStringAsync("EditAlbum/" + id);
        Assert.Contains("<option selected=\"selected\" value=\"3\">", form);
        Assert.DoesNotContain("Please correct these Errors:", form);
        var edited = await Send("DoEditAlbum", $"AlbumId={id}&GenreId=2&ArtistId=2&Title=new{unique}&Price=1");
        Assert.Contains($"Album new{unique} has been updated successfully", edited);
        // Rows list genre, artist and title in that order, and ids 2 are the seeded Jazz and Ben
        // Rowe.
        Assert.Contains($"[\"Jazz\",\"Ben Rowe\",\"new{unique}\"", await Send("DoAlbumSearch", "SearchTitle=" + unique));
    }

    [Fact]
    public async Task Details_shows_the_genre_and_artist()
    {
        var details = await client.GetStringAsync("Details/" + await CreateAlbum(unique, genre: 2, artist: 3));
        // Genre 2 and artist 3 are the seeded Jazz and Cleo Park.
        Assert.Contains("Genre: Jazz</p>\n<p>Artist: Cleo Park", details);
    }

    [Fact]
    public async Task DeleteAlbum_confirms_then_deletes()
    {
        var id = await CreateAlbum(unique);
        // The GET only asks for confirmation, and the POST to DoDeleteAlbum does the delete.
        Assert.Contains($"Delete album {unique}?", await client.GetStringAsync("DeleteAlbum/" + id));
        Assert.Contains($"Album {unique} deleted Successfully", await Send("DoDeleteAlbum/" + id, ""));
        Assert.DoesNotContain(unique, await Send("DoAlbumSearch", ""));
    }

    [Fact]
    public async Task Genres_page_opens()
    {
        Assert.Contains("GenreList", await client.GetStringAsync("Genres"));
    }
}
