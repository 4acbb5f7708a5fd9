// Stand-in for the update server, not the real one: it serves the releases folder named at its start
// (--releases DIR), one folder a release named by its version, holding the release's files in the tree
// in which they are installed below APP, and the release's notes beside it in VERSION.txt.
// Start it on this machine only: --urls http://127.0.0.1:PORT
using System.Text;
using System.Text.Json;
using System.Xml.Linq;

var app = WebApplication.CreateBuilder(args).Build();
var releases = Path.GetFullPath(app.Configuration["releases"] ?? "releases");

// The version that the updater posts: the newest release answers with its manifest when it is newer, else d is empty.
app.MapPost("/HHM.aspx/PC_Version", async (HttpRequest request) =>
{
    var posted = Version.Parse((await JsonDocument.ParseAsync(request.Body)).RootElement.GetProperty("version").GetString()!);
    var newest = Directory.GetDirectories(releases)
        .Where(r => Version.TryParse(Path.GetFileName(r), out _))
        .MaxBy(r => Version.Parse(Path.GetFileName(r)));
    var d = "";
    if (newest != null && Version.Parse(Path.GetFileName(newest)) > posted)
    {
        var manifest = new XElement("update",
            new XElement("version", Path.GetFileName(newest)),
            new XElement("text", File.ReadAllText(newest + ".txt")),
            Directory.GetFiles(newest, "*", SearchOption.AllDirectories).Select(f =>
            {
                var dir = Path.GetRelativePath(newest, Path.GetDirectoryName(f)!);
                return new XElement("file", new XAttribute("name", Path.GetFileName(f)),
                    new XAttribute("dir", dir == "." ? "" : "\\" + dir.Replace('/', '\\')));
            }));
        d = Convert.ToBase64String(Encoding.UTF8.GetBytes(manifest.ToString()));
    }
    return Results.Text("{\"d\":\"" + d + "\"}", "application/json");
});

// A release's file, found by its name anywhere in the release's tree.
app.MapGet("/SoftWare/pc/{version}/{name}", (string version, string name) =>
{
    var dir = Path.Combine(releases, version);
    var file = Directory.Exists(dir)
        ? Directory.GetFiles(dir, "*", SearchOption.AllDirectories).FirstOrDefault(f => Path.GetFileName(f) == name)
        : null;
    return file == null ? Results.NotFound() : Results.File(file);
});

app.Run();
