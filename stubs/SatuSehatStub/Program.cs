// Stand-in for the SatuSehat platform, for local runs and tests; it is not the platform itself.
// It answers the token call, the Patient and Practitioner searches by NIK (from nik.json), and a
// POST of any resource: it checks the bearer token, that resourceType matches the path and that
// every reference names a resource it stored or knows, then stores it under a new id (201).
// GET {type}/{id} reads a stored resource back. Everything is kept in memory.
using System.Collections.Concurrent;
using System.Text.Json.Nodes;

var app = WebApplication.CreateBuilder(args).Build();
var config = app.Configuration;
var nik = JsonNode.Parse(File.ReadAllText(Path.Combine(app.Environment.ContentRootPath, "nik.json")))!.AsObject();
var tokens = new ConcurrentDictionary<string, bool>();
var stored = new ConcurrentDictionary<string, JsonObject>();

bool Authorized(HttpRequest request) =>
    request.Headers.Authorization.ToString() is var header && header.StartsWith("Bearer ") && tokens.ContainsKey(header[7..]);

bool Known(string reference)
{
    var parts = reference.Split('/');
    return parts.Length == 2 && (stored.ContainsKey(reference)
        || (parts[0] == "Organization" && parts[1] == config["OrganizationId"])
        || (nik[parts[0]]?.AsObject().Any(p => p.Value!.ToString() == parts[1]) ?? false));
}

IEnumerable<string> References(JsonNode? node) => node switch
{
    JsonObject o => o.SelectMany(p => p.Key == "reference" ? [p.Value?.ToString() ?? ""] : References(p.Value)),
    JsonArray a => a.SelectMany(References),
    _ => []
};

app.MapPost("/oauth2/v1/accesstoken", async (HttpRequest request) =>
{
    var form = await request.ReadFormAsync();
    if (request.Query["grant_type"] != "client_credentials" || form["client_id"] != config["ClientId"] || form["client_secret"] != config["ClientSecret"])
        return Results.Json(new { error = "invalid_client", error_description = "Client id atau secret salah" }, statusCode: 401);
    var token = Guid.NewGuid().ToString("N");
    tokens[token] = true;
    return Results.Json(new { access_token = token, token_type = "BearerToken", expires_in = "3599" });
});

app.MapGet("/fhir-r4/v1/{type}", (string type, string? identifier, HttpRequest request) =>
{
    if (!Authorized(request)) return Results.Unauthorized();
    var parts = (identifier ?? "").Split('|');
    var id = parts.Length == 2 && parts[0] == "https://fhir.kemkes.go.id/id/nik" ? nik[type]?[parts[1]]?.ToString() : null;
    var entry = id == null ? new JsonArray() : new JsonArray(new JsonObject { ["resource"] = new JsonObject { ["resourceType"] = type, ["id"] = id } });
    return Results.Json(new JsonObject { ["resourceType"] = "Bundle", ["type"] = "searchset", ["total"] = entry.Count, ["entry"] = entry });
});

app.MapPost("/fhir-r4/v1/{type}", async (string type, HttpRequest request) =>
{
    if (!Authorized(request)) return Results.Unauthorized();
    var resource = (await JsonNode.ParseAsync(request.Body)) as JsonObject;
    if (resource?["resourceType"]?.ToString() != type)
        return Results.BadRequest(new { error = $"resourceType harus {type}" });
    var unknown = References(resource).Where(r => !Known(r)).ToList();
    if (unknown.Count > 0)
        return Results.BadRequest(new { error = "Reference tidak dikenal: " + string.Join(", ", unknown) });
    resource["id"] = Guid.NewGuid().ToString();
    stored[$"{type}/{resource["id"]}"] = resource;
    app.Logger.LogInformation("Stored {Type}/{Id}", type, resource["id"]);
    return Results.Json(resource, statusCode: 201);
});

app.MapGet("/fhir-r4/v1/{type}/{id}", (string type, string id) =>
    stored.TryGetValue($"{type}/{id}", out var resource) ? Results.Json(resource) : Results.NotFound());

app.Run();

public partial class Program { }
