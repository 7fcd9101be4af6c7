// Stand-in for the game's score server: the two calls that ScoreServerManager makes, with the rows kept in
// memory. Start it bound to this machine, e.g. --urls http://127.0.0.1:5080, and optionally --seed FILE, a
// JSON array of rows in the shape that all_score_of answers.
using System.Text.Json;

var app = WebApplication.CreateBuilder(args).Build();
var rows = new Dictionary<string, Dictionary<string, object>>();
string seed = app.Configuration["seed"];
if (seed != null)
	foreach (var row in JsonSerializer.Deserialize<List<Dictionary<string, object>>>(File.ReadAllText(seed)))
		rows[row["user_fb_id"].ToString()] = row;

const string api = "/aaa_gamescore/api_gamescore/";
app.MapGet(api + "save_new_user_score_for/{id}/{name}/{scores}", (string id, string name, string scores) =>
{
	string[] levels = scores.Split('_');
	var row = new Dictionary<string, object> { ["user_fb_id"] = id, ["user_name"] = name };
	for (int i = 1; i <= 9; i++)
		row["level_" + i] = i <= levels.Length && int.TryParse(levels[i - 1], out int score) ? score : 0;
	row["updated_time"] = DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss");
	lock (rows) rows[id] = row;
	return "saved";
});
app.MapGet(api + "all_score_of/{ids}", (string ids) =>
{
	lock (rows) return Results.Json(new { game_score = ids.Split('_').Where(rows.ContainsKey).Select(id => rows[id]).ToList() });
});
app.Run();
