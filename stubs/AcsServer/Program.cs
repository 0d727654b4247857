// Stand-in for the ACS server that the component plugs into: it serves, under /Acs/Api/, each path
// the component calls, over HTTPS with a self-signed certificate, and refuses a wrong API key.
// On its first start it makes, in its state folder (ACS_STUB_STATE, default ./state): the server's
// certificate and its public part, the component's certificate (PFX, empty password), an API key,
// registry.json for the registry stand-in, settings.json and an empty cameras.json for the user to
// fill ([{"CameraId":{"Id":"..."},"Properties":{"Name":"...","Model":"...","MacAddress":"..."}}]).
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.Json.Nodes;
using BWC.In.Car.Common;

var state = Path.GetFullPath(Environment.GetEnvironmentVariable("ACS_STUB_STATE") ?? "state");
var port = int.Parse(Environment.GetEnvironmentVariable("ACS_STUB_PORT") ?? "29204");
Directory.CreateDirectory(state);
string StatePath(string name) => Path.Combine(state, name);

if (!File.Exists(StatePath("server.pfx")))
{
    File.WriteAllBytes(StatePath("server.pfx"), MakeCertificate().Export(X509ContentType.Pfx, ""));
    File.WriteAllBytes(StatePath("component.pfx"), MakeCertificate().Export(X509ContentType.Pfx, ""));
    File.WriteAllText(StatePath("apikey"), Guid.NewGuid().ToString());
    File.WriteAllText(StatePath("settings.json"), new JsonObject
    {
        ["telemetry"] = new JsonObject { ["MayShareAnonymousData"] = false, ["SessionId"] = Guid.NewGuid().ToString(), ["UserId"] = Guid.NewGuid().ToString(), ["DeploymentEnvironment"] = "Test" },
        ["system"] = new JsonObject { ["ServerDisplayVersion"] = "1.0.0" },
        ["plugins"] = new JsonObject { ["Plugins"] = new JsonArray(new JsonObject { ["Id"] = StringConstants.PluginId, ["Version"] = "1.0.0" }) }
    }.ToJsonString());
}

if (!File.Exists(StatePath("cameras.json")))
{
    File.WriteAllText(StatePath("cameras.json"), "[]");
}

var serverCertificate = new X509Certificate2(StatePath("server.pfx"), "");
File.WriteAllBytes(StatePath("server.cer"), serverCertificate.Export(X509ContentType.Cert));
var apiKey = File.ReadAllText(StatePath("apikey")).Trim();
File.WriteAllText(StatePath("registry.json"), new JsonObject
{
    [StringConstants.RegistryBaseAddress] = new JsonObject
    {
        ["PortNumberBase"] = port,
        ["ExternalApiPublicCertificatePath"] = StatePath("server.cer"),
        ["ComponentCertPath"] = StatePath("component.pfx")
    },
    [StringConstants.RegistryProtectedAddress] = new JsonObject { ["ExternalApiKey"] = apiKey }
}.ToJsonString());

var recording = new HashSet<string>();
var builder = WebApplication.CreateBuilder(args);
builder.Logging.ClearProviders();
builder.WebHost.ConfigureKestrel(o => o.Listen(IPAddress.Loopback, port, l => l.UseHttps(serverCertificate)));
var app = builder.Build();
var api = "/Acs/Api/";

app.Use(async (context, next) =>
{
    var expected = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes($":{apiKey}"));
    if (context.Request.Headers.Authorization != expected)
    {
        Console.WriteLine($"{context.Request.Path}: refused, wrong API key");
        context.Response.StatusCode = 401;
        return;
    }
    await next();
});

JsonNode Settings(string name) => JsonNode.Parse(File.ReadAllText(StatePath("settings.json")))![name]!;
JsonArray Cameras() => JsonNode.Parse(File.ReadAllText(StatePath("cameras.json")))!.AsArray();
JsonArray WebPages() => File.Exists(StatePath("webpages.json")) ? JsonNode.Parse(File.ReadAllText(StatePath("webpages.json")))!.AsArray() : new JsonArray();
async Task<JsonNode> Body(HttpRequest request) => JsonNode.Parse(await new StreamReader(request.Body).ReadToEndAsync())!;

IResult Get(string path, JsonNode result)
{
    Console.WriteLine($"{path}: read");
    return Results.Text(result.ToJsonString(), "application/json");
}

app.MapGet(api + StringConstants.GetCamerasUrl, () => Get(StringConstants.GetCamerasUrl, Cameras()));
app.MapGet(api + StringConstants.GetServerTelemetrySettings, () => Get(StringConstants.GetServerTelemetrySettings, Settings("telemetry")));
app.MapGet(api + StringConstants.GetSystemInformation, () => Get(StringConstants.GetSystemInformation, Settings("system")));
app.MapGet(api + StringConstants.GetPlugins, () => Get(StringConstants.GetPlugins, Settings("plugins")));

async Task<IResult> Recording(HttpRequest request, bool start)
{
    var cameraId = (string?)(await Body(request))["CameraId"]?["Id"];
    var name = start ? "StartRecording" : "StopRecording";
    if (!Cameras().Any(c => (string?)c!["CameraId"]?["Id"] == cameraId))
    {
        Console.WriteLine($"{name} {cameraId}: refused, unknown camera");
        return Results.NotFound();
    }
    lock (recording)
    {
        if (start) recording.Add(cameraId!); else recording.Remove(cameraId!);
        Console.WriteLine($"{name} {cameraId}: recording now [{string.Join(", ", recording)}]");
    }
    return Results.Text(new JsonObject { ["AuditLogId"] = Guid.NewGuid().ToString() }.ToJsonString(), "application/json");
}

app.MapPost(api + StringConstants.StartRecordingUrl, (HttpRequest request) => Recording(request, true));
app.MapPost(api + StringConstants.StopRecordingUrl, (HttpRequest request) => Recording(request, false));

app.MapPost(api + StringConstants.AddBookmarkUrl, async (HttpRequest request) =>
{
    var bookmark = await Body(request);
    Console.WriteLine($"AddBookmark {bookmark["CameraId"]?["Id"]}: bookmark \"{bookmark["Name"]}\" added");
    return Results.Text(new JsonObject { ["BookmarkId"] = Guid.NewGuid().ToString() }.ToJsonString(), "application/json");
});

app.MapPost(api + StringConstants.WebPageFacadeListPath, () => Get(StringConstants.WebPageFacadeListPath, new JsonObject { ["WebPages"] = WebPages() }));

app.MapPost(api + StringConstants.WebPageFacadeAddPath, async (HttpRequest request) =>
{
    var page = (await Body(request))["addWebPageRequest"]!;
    var added = new JsonObject
    {
        ["WebPageId"] = new JsonObject { ["Id"] = Guid.NewGuid().ToString() },
        ["Names"] = page["names"]?.DeepClone(),
        ["Key"] = page["key"]?.DeepClone(),
        ["Uri"] = page["uri"]?.DeepClone(),
        ["ToolTips"] = page["toolTips"]?.DeepClone(),
        ["GroupNames"] = page["groupNames"]?.DeepClone(),
        ["Icon"] = page["icon"]?.DeepClone()
    };
    var pages = WebPages();
    pages.Add(added);
    File.WriteAllText(StatePath("webpages.json"), pages.ToJsonString());
    Console.WriteLine($"AddWebPage {page["uri"]}: page added, {pages.Count} pages now");
    return Results.Text(added.ToJsonString(), "application/json");
});

app.MapPost(api + StringConstants.AddAuditLogEntryUrl, async (HttpRequest request) =>
{
    var entry = await Body(request);
    Console.WriteLine($"AddAuditEntry from {entry["pluginId"]}: {entry["message"]}");
    return Results.Text(new JsonObject { ["AuditEntryId"] = Guid.NewGuid().ToString() }.ToJsonString(), "application/json");
});

Console.WriteLine($"ACS stand-in listening on https://127.0.0.1:{port}, state in {state}");
app.Run();

static X509Certificate2 MakeCertificate()
{
    using var key = RSA.Create(2048);
    var request = new CertificateRequest("CN=127.0.0.1", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
    var names = new SubjectAlternativeNameBuilder();
    names.AddIpAddress(IPAddress.Loopback);
    request.CertificateExtensions.Add(names.Build());
    return request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(5));
}
