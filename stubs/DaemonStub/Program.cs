// Stand-in for the real file-transfer daemon, which can't be had here. It serves only the routes
// that Nimbus.Core calls, answering from daemon.json and upgrade.json in its folder.
using System.Text.Json.Nodes;

public static class DaemonStub
{
    public static void Main(string[] args)
    {
        Create(args).Run();
    }

    public static WebApplication Create(string[] args)
    {
        var app = WebApplication.CreateBuilder(args).Build();
        string folder = app.Configuration["folder"] ?? "data";
        JsonNode Daemon() => JsonNode.Parse(File.ReadAllText(Path.Combine(folder, "daemon.json")));
        JsonNode Entry(string profileIdentifier) => Daemon()["addressBook"].AsArray()
            .FirstOrDefault(entry => (string)entry["profileIdentifier"] == profileIdentifier);

        app.MapMethods("/swagger/index.html", new[] { "GET", "HEAD" },
            () => Results.Content("<html><body>Daemon stand-in</body></html>", "text/html"));
        app.MapGet("/upgrade.json", () => Results.File(Path.GetFullPath(Path.Combine(folder, "upgrade.json")), "application/json"));

        var api = app.MapGroup("/api/v1").AddEndpointFilter(async (context, next) =>
            context.HttpContext.Request.Headers["X-API-USER"] == (string)Daemon()["apiKey"] ? await next(context) : Results.Unauthorized());
        api.MapGet("/addressbook", () => Daemon()["addressBook"].AsArray()
            .Select(entry => new { profileIdentifier = (string)entry["profileIdentifier"], profileName = (string)entry["profileName"] }));
        api.MapGet("/liteaccount", () => Results.Content(Daemon()["liteAccounts"].ToJsonString(), "application/json"));
        api.MapGet("/addressbook/{profileIdentifier}/isonline",
            (string profileIdentifier) => Entry(profileIdentifier) is JsonNode entry ? Results.Json((bool)entry["online"]) : Results.NotFound());
        api.MapPost("/file/send", (SendRequest send) =>
        {
            if (Entry(send.ProfileIdentifier) == null)
                return Results.NotFound();
            string outbox = Path.Combine(folder, "outbox", send.ProfileIdentifier);
            Directory.CreateDirectory(outbox);
            File.WriteAllBytes(Path.Combine(outbox, send.FileName), Convert.FromBase64String(send.Data));
            return Results.Ok();
        });
        return app;
    }

    public record SendRequest(string ProfileIdentifier, string FileName, string Data);
}
