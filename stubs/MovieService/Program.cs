// Stand-in for the game's movie web service (http://movies.example/queveohoy/): answers its three
// calls in plain text from movies.txt, a genre a line, its name and then its titles split by '|'.
var genres = File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "movies.txt")).Select(line => line.Split('|')).ToArray();
IResult Pick(string[] titles) => Results.Text(titles[Random.Shared.Next(titles.Length)]);

var app = WebApplication.Create(args);
app.MapGet("/queveohoy/numerodegeneros.php", () => genres.Length.ToString());
app.MapGet("/queveohoy/getGenres.php", (int id) =>
    genres.ElementAtOrDefault(id - 1) is { } genre ? Results.Text(genre[0]) : Results.NotFound());
app.MapGet("/queveohoy/getMovie.php", (int? genreid) =>
    genreid == null ? Pick(genres.SelectMany(genre => genre[1..]).ToArray())
    : genres.ElementAtOrDefault(genreid.Value - 1) is { } genre ? Pick(genre[1..]) : Results.NotFound());
app.Run();
