// Stand-in for the website API the main app reads (Services/ApiService.cs): every URL is
// {base}/{lang}/eua{path}; collections (with a category filter), categories, one collection with
// its models, one model with its dimensions, and the manuals catalogue. The manual files are
// served too (/files/manuals/{file}.pdf, a one-page PDF of exactly the declared size), and the
// images (/files/images/{name}.png, one placeholder picture). Unknown ids answer 404.
using System.Text;

namespace IxdeNor.StandInServer
{
    public class Website
    {
        private readonly WebsiteCatalogue catalogue;
        // A manual's updatedAt can be moved on (POST /_admin/manuals/{id}/touch), so the app sees
        // an updated manual and downloads it again.
        private readonly Dictionary<int, long> updatedAt;

        // A 1x1 grey PNG: the stand-in's picture for every image.
        private static readonly byte[] PlaceholderImage = Convert.FromBase64String(
            "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAIAAACQd1PeAAAADElEQVR4nGM4ceIEAAS0AlkWLoFAAAAAAElFTkSuQmCC");

        public Website(WebsiteCatalogue catalogue)
        {
            this.catalogue = catalogue;
            updatedAt = catalogue.Manuals.ToDictionary(m => m.Id, m => m.UpdatedAt);
        }

        public void Map(WebApplication app)
        {
            var site = app.MapGroup("/{lang}/eua");

            site.MapGet("/radiator-collections", (HttpContext context) =>
            {
                string category = context.Request.Query["category"];
                var collections = catalogue.Collections.Where(c => string.IsNullOrEmpty(category) || c.Categories.Contains(category));
                return Results.Json(collections.Select(c => new { id = c.Id, name = c.Name, image = StandInServer.ImageUrl(context, c.Image) }));
            });

            site.MapGet("/radiator-collection-categories", () => Results.Json(catalogue.Categories.Select(c => new { id = c.Id, name = c.Name })));

            site.MapGet("/radiator-collection/{id}", (HttpContext context, string id) =>
            {
                var collection = catalogue.Collections.FirstOrDefault(c => c.Id == id);
                if (collection == null)
                {
                    return NotFound("radiator collection", id);
                }
                return Results.Json(new
                {
                    id = collection.Id,
                    name = collection.Name,
                    image = StandInServer.ImageUrl(context, collection.Image),
                    darkImage = collection.DarkImage,
                    subtitle = collection.Subtitle,
                    models = Models(collection).Select(m => new { id = m.Id, name = m.Name, image = StandInServer.ImageUrl(context, m.Image) })
                });
            });

            site.MapGet("/radiator-model/{id}", (HttpContext context, string lang, string id) =>
            {
                var model = catalogue.Models.FirstOrDefault(m => m.Id == id);
                if (model == null)
                {
                    return NotFound("radiator model", id);
                }
                return Results.Json(new
                {
                    id = model.Id,
                    name = model.Name,
                    image = StandInServer.ImageUrl(context, model.Image),
                    subtitle = model.Subtitle,
                    dealerLocatorLink = StandInServer.Origin(context) + "/" + lang + "/dealer-locator?model=" + model.Id,
                    dimensions = model.Dimensions.Select(d => new { id = d.Id, width = d.Width, height = d.Height, depth = d.Depth, hasArModel = d.HasArModel })
                });
            });

            site.MapGet("/manuals", (HttpContext context) => Results.Json(new
            {
                radiators = catalogue.Collections.Select(c => new
                {
                    id = int.Parse(c.Id),
                    name = c.Name,
                    models = Models(c).Select(m => new
                    {
                        id = int.Parse(m.Id),
                        name = m.Name,
                        manuals = m.Manuals.Select(Manual).Select(manual => new
                        {
                            id = manual.Id,
                            name = manual.Name,
                            url = StandInServer.Origin(context) + "/files/manuals/" + manual.File + ".pdf",
                            fileSize = manual.FileSize,
                            updatedAt = UpdatedAt(manual.Id)
                        }),
                        connectionDiagrams = m.ConnectionDiagrams.Select(d => new { id = d.Id, image = StandInServer.ImageUrl(context, d.Image) })
                    })
                })
            }));

            app.MapGet("/files/manuals/{file}.pdf", (string file) =>
            {
                var manual = catalogue.Manuals.FirstOrDefault(m => m.File == file);
                if (manual == null)
                {
                    return NotFound("manual file", file);
                }
                return Results.Bytes(ManualPdf(manual, UpdatedAt(manual.Id)), "application/pdf");
            });

            app.MapGet("/files/images/{name}.png", () => Results.Bytes(PlaceholderImage, "image/png"));

            app.MapPost("/_admin/manuals/{id:int}/touch", (int id) =>
            {
                lock (updatedAt)
                {
                    if (!updatedAt.ContainsKey(id))
                    {
                        return NotFound("manual", id.ToString());
                    }
                    updatedAt[id] = Math.Max(DateTimeOffset.UtcNow.ToUnixTimeSeconds(), updatedAt[id] + 1);
                    return Results.Json(new { id, updatedAt = updatedAt[id] });
                }
            });
        }

        private IEnumerable<WebModel> Models(WebCollection collection)
        {
            return collection.Models.Select(id => catalogue.Models.First(m => m.Id == id));
        }

        private WebManual Manual(int id)
        {
            return catalogue.Manuals.First(m => m.Id == id);
        }

        private long UpdatedAt(int id)
        {
            lock (updatedAt)
            {
                return updatedAt[id];
            }
        }

        private static IResult NotFound(string what, string id)
        {
            return Results.Json(new { error = "unknown " + what + " " + id }, statusCode: 404);
        }

        /// <summary>
        /// A one-page PDF naming the manual and its revision date, padded with a comment line to
        /// the manual's declared file size.
        /// </summary>
        private static byte[] ManualPdf(WebManual manual, long revision)
        {
            string title = new string(manual.Name.Select(c => c < 128 && c != '(' && c != ')' && c != '\\' ? c : '?').ToArray());
            string text = title + ", revision " + DateTimeOffset.FromUnixTimeSeconds(revision).ToString("yyyy-MM-dd");
            int padding = 0;
            string pdf = Pdf(text, padding);
            // The padding's own length changes the figures after it, so settle it in a few passes.
            for (int i = 0; i < 4 && pdf.Length != manual.FileSize; i++)
            {
                padding = Math.Max(2, padding + (int)(manual.FileSize - pdf.Length));
                pdf = Pdf(text, padding);
            }
            return Encoding.ASCII.GetBytes(pdf);
        }

        private static string Pdf(string text, int padding)
        {
            string content = "BT /F1 16 Tf 56 780 Td (" + text + ") Tj ET";
            string[] objects =
            {
                "<< /Type /Catalog /Pages 2 0 R >>",
                "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
                "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Resources << /Font << /F1 5 0 R >> >> /Contents 4 0 R >>",
                "<< /Length " + content.Length + " >>\nstream\n" + content + "\nendstream",
                "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica >>"
            };
            var pdf = new StringBuilder("%PDF-1.4\n");
            // Comment lines of 72 characters, the last one taking the rest.
            for (int left = padding; left >= 2;)
            {
                int line = left >= 144 ? 72 : left;
                pdf.Append('%').Append('-', line - 2).Append('\n');
                left -= line;
            }
            var offsets = new List<int>();
            for (int i = 0; i < objects.Length; i++)
            {
                offsets.Add(pdf.Length);
                pdf.Append(i + 1).Append(" 0 obj\n").Append(objects[i]).Append("\nendobj\n");
            }
            int xref = pdf.Length;
            pdf.Append("xref\n0 ").Append(objects.Length + 1).Append("\n0000000000 65535 f \n");
            foreach (int offset in offsets)
            {
                pdf.Append(offset.ToString("D10")).Append(" 00000 n \n");
            }
            pdf.Append("trailer\n<< /Size ").Append(objects.Length + 1).Append(" /Root 1 0 R >>\nstartxref\n").Append(xref).Append("\n%%EOF\n");
            return pdf.ToString();
        }
    }
}
