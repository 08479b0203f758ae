/*
 * Administrator-only album and genre management, with one MusicStoreEntities context per
 * controller instance that is disposed along with the controller. Album screens fill genre and
 * artist dropdowns through ViewBag. Their create, edit and delete forms post back to Do* actions,
 * which save the change and re-render the same partial view with a status message. DoAlbumSearch
 * filters albums and returns JSON rows with a page count. The GenreList overloads are chosen by
 * HTTP verb and list, update, create or remove genres as JSON.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using RazorApp.Models;
using RazorApp.ViewModels;
using Microsoft.EntityFrameworkCore;

namespace RazorApp.Controllers
{
    [Authorize(Roles = "Administrator")]
    public class StoreManagerController : Controller
    {
        /// <summary>
        /// Shared by every action of this controller instance and released in Dispose.
        /// </summary>
        private MusicStoreEntities db = new MusicStoreEntities();
        //
        // GET: /StoreManager/

        public ViewResult Index()
        {
            ViewBag.GenreId = new SelectList(db.Genres, "GenreId", "Name");
            ViewBag.ArtistId = new SelectList(db.Artists, "ArtistId", "Name");
            return View();
        }
        
        public ActionResult SearchAlbums(SearchAlbumViewModel model)
        {
            return PartialView("SearchAlbums", model);
        }

        public ActionResult DoAlbumSearch(SearchAlbumViewModel Criteria)
        {
            IQueryable<Album> query = db.Albums
                .Include(a => a.Genre)
                .Include(a => a.Artist);

            // A value of -1 is treated like no value and means any genre; the artist filter below
            // follows the same rule.
            if (Criteria.SearchGenreId.HasValue && Criteria.SearchGenreId.Value != -1) query = query.Where(x => x.GenreId == Criteria.SearchGenreId.Value);
            if (Criteria.SearchArtistId.HasValue && Criteria.SearchArtistId.Value != -1) query = query.Where(x => x.ArtistId == Criteria.SearchArtistId.Value);
            // Both sides are lowercased, so the title match ignores case; an empty or null title
            // adds no filter.
            if (!string.IsNullOrEmpty(Criteria.SearchTitle)) query = query.Where(x => x.Title.ToLower().Contains(Criteria.SearchTitle.ToLower()));
            // The Include calls above load Genre and Artist with each album, so the projection
            // below can read their names after the query has run.
            var albums = query.ToList();

            // Rows come back at ten per page, rounded up: 23 albums give 23/10 = 2.3, which is 3
            // pages, and 0 albums give 0 pages. Data still holds every matching row, not just one
            // page.
            var result = new 
            {
                noOfPages = Math.Ceiling((double)albums.Count() / 10),
                noOfResult = albums.Count(),
                Data = albums.Select(x => new { id = x.AlbumId, elements = new string[] { x.Genre.Name, x.Artist.Name, x.Title, x.Price.ToString() } }),
            };

            // This JsonResult keeps the default DenyGet behaviour, so MVC refuses it for GET
            // requests and the search must be posted.
            return new JsonResult()
            {
               Data = result
            };
        }
        //
        // GET: /StoreManager/Details/5

        public ViewResult Details(int id)
        {
            Album album = db.Albums.Find(id) ?? throw new HttpException(404, "Not found");
            return View(album);
        }

        public ActionResult CreateAlbum()
        {
            ViewBag.Message = "";
            ViewBag.GenreId = new SelectList(db.Genres, "GenreId", "Name");
            ViewBag.ArtistId = new SelectList(db.Artists, "ArtistId", "Name");
            return PartialView("CreateAlbum");
            
        }

        [HttpPost]
        public PartialViewResult DoCreateAlbum(Album album)
        {
            ViewBag.Message = "";
            ViewBag.GenreId = new SelectList(db.Genres, "GenreId", "Name");
            ViewBag.ArtistId = new SelectList(db.Artists, "ArtistId", "Name");
            // The dropdown lists are set before validation, so the form re-renders correctly
            // whether the save happens or not.
            if (ModelState.IsValid)
            {

                    db.Albums.Add(album);
                    db.SaveChanges();
                    ViewBag.Message = string.Format("Album {0} has been inserted successfully. Use the window to add more albums.", album.Title);
                    // Clearing ModelState makes the form show the blank Album below instead of the
                    // values that were just posted, ready for the next entry.
                    ModelState.Clear();
                    return PartialView("CreateAlbum", new Album()
                    {
                        AlbumArtUrl = string.Empty,
                        Price = 0.0M,
                        Title = string.Empty
                    });

            }
            else return PartialView("CreateAlbum", album);
            
        }

        //
        // GET: /StoreManager/EditAlbum/5

        public ActionResult EditAlbum(int id)
        {
            Album album = db.Albums.Find(id) ?? throw new HttpException(404, "Not found");
            ViewBag.Message = "";
            // The last argument preselects the album's current genre and artist.
            ViewBag.GenreId = new SelectList(db.Genres, "GenreId", "Name", album.GenreId);
            ViewBag.ArtistId = new SelectList(db.Artists, "ArtistId", "Name", album.ArtistId);
            return PartialView("EditAlbum", album);
        }

        [HttpPost]
        public PartialViewResult DoEditAlbum(Album album)
        {
            ViewBag.GenreId = new SelectList(db.Genres, "GenreId", "Name");
            ViewBag.ArtistId = new SelectList(db.Artists, "ArtistId", "Name");
            if (ModelState.IsValid)
            {
                
                // Attaches the posted album and marks it as modified, so every column of that row
                // is overwritten with the posted values on save.
                db.Entry(album).State = EntityState.Modified;
                db.SaveChanges();
                ViewBag.Message = string.Format("Album {0} has been updated successfully. Use the window to update again.", album.Title);
            }
            // When validation fails, the posted album goes back with its ModelState errors and no
            // message is set.
            return PartialView("EditAlbum", album);
        }

        public ActionResult DeleteAlbum(int id)
        {
            Album album = db.Albums.Find(id);
            return PartialView(album);
        }

        [HttpPost]
        public PartialViewResult DoDeleteAlbum(int id)
        {
            Album album = db.Albums.Find(id) ?? throw new HttpException(404, "Not found");
            db.Albums.Remove(album);
            db.SaveChanges();
            ViewBag.Message = string.Format("Album {0} deleted Successfully. Click OK to reload the Grid.", album.Title);

            return PartialView("DeleteAlbum");
        }

        [HttpGet]
        public JsonResult GenreList(int? Id)
        {
            if (Id.HasValue)
            {
                // Each genre carries its key twice, as id and as GenreId. An unknown Id gives null
                // data.
                var genre = db.Genres.Where(x => x.GenreId == Id.Value).Select(x => new {id=x.GenreId, GenreId = x.GenreId, Name = x.Name, Description = x.Description }).FirstOrDefault();
                return Json(genre, JsonRequestBehavior.AllowGet);
            }
            else
            {
                var genres = db.Genres.Select(x => new { id = x.GenreId, GenreId = x.GenreId, Name = x.Name, Description = x.Description }).ToList();
                return Json(genres, JsonRequestBehavior.AllowGet);
            }
        }
        [HttpPut]
        public JsonResult GenreList(int Id, Genre UpdatedGenre)
        {
            // Only Name and Description are copied onto the tracked entity, so only those fields
            // change on save.
            Genre OldGenre = db.Genres.Where(x => x.GenreId == Id).FirstOrDefault() ?? throw new HttpException(404, "Not found");
            OldGenre.Name = UpdatedGenre.Name;
            OldGenre.Description = UpdatedGenre.Description;
            
            db.SaveChanges();

            return Json(OldGenre, JsonRequestBehavior.DenyGet);
            
        }

        [HttpPost]
        public JsonResult GenreList(Genre CreateGenre)
        {
            // A nonzero GenreId is handled as an update through the PUT overload, not as an
            // insert.
            if (CreateGenre.GenreId != 0) return GenreList(CreateGenre.GenreId, CreateGenre);
            else
            {
                // A zero GenreId means a new genre. The saved entity is returned as JSON.
                db.Genres.Add(CreateGenre);
                db.SaveChanges();
                return Json(CreateGenre, JsonRequestBehavior.DenyGet);
            }
        }
        [HttpDelete]
        public JsonResult GenreList(int Id)
        {
            
            Genre DeletedGenre = db.Genres.Where(x => x.GenreId == Id).FirstOrDefault() ?? throw new HttpException(404, "Not found");
            db.Genres.Remove(DeletedGenre);
            db.SaveChanges();

            return Json(DeletedGenre, JsonRequestBehavior.DenyGet);
        }


        [HttpGet]
        public ActionResult Genres(int? Id)
        {
            return View();
        }

        protected override void Dispose(bool disposing)
        {
            db.Dispose();
            base.Dispose(disposing);
        }

    }
}
