extern alias stub;
using System.Net;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.AspNetCore.TestHost;
using Microsoft.Data.Sqlite;
using Microsoft.Extensions.DependencyInjection;

namespace SatuSehatUI.Tests
{
    /// <summary>
    /// One program for all tests (Hangfire's storage is process-wide), on a temporary SQLite file
    /// loaded with schema.sql and stubs/sample-data.sql, calling the SatuSehat stand-in hosted here.
    /// </summary>
    public class AppFixture : WebApplicationFactory<Program>
    {
        public static readonly string Root = FindRoot();
        public readonly WebApplicationFactory<stub::Program> Stub = new();
        private readonly string dbPath = Path.Combine(Path.GetTempPath(), $"satusehat-test-{Guid.NewGuid():N}.db");

        public AppFixture()
        {
            Sql(File.ReadAllText(Path.Combine(Root, "src/Database/schema.sql")) + File.ReadAllText(Path.Combine(Root, "stubs/sample-data.sql")));
        }

        protected override void ConfigureWebHost(IWebHostBuilder builder)
        {
            builder.UseSetting("ConnectionStrings:Default", $"Data Source={dbPath};Pooling=False");
            builder.ConfigureTestServices(services => services.AddHttpClient("SatuSehat").ConfigurePrimaryHttpMessageHandler(() => Stub.Server.CreateHandler()));
        }

        /// <summary>Runs SQL on the program's database and answers the first value.</summary>
        public object? Sql(string sql, params (string, object?)[] args)
        {
            using var conn = new SqliteConnection($"Data Source={dbPath};Pooling=False");
            conn.Open();
            using var cmd = conn.CreateCommand();
            cmd.CommandText = sql;
            foreach (var (name, value) in args) cmd.Parameters.AddWithValue(name, value ?? DBNull.Value);
            return cmd.ExecuteScalar();
        }

        /// <summary>Waits for a background job's result to reach the database.</summary>
        public async Task<object> WaitFor(string sql, params (string, object?)[] args)
        {
            for (var i = 0; i < 150; i++)
            {
                if (Sql(sql, args) is { } value and not DBNull) return value;
                await Task.Delay(200);
            }
            throw new TimeoutException(sql);
        }

        /// <summary>
        /// The visit's Encounter id; sends its room and the visit through their links first when
        /// the visit has none.
        /// </summary>
        public async Task<string> SentVisit(HttpClient client, string caseId)
        {
            const string encounter = "SELECT EncounterSatuSehatId FROM kunjungan WHERE CaseId = @caseId";
            if (Sql(encounter, ("@caseId", caseId)) is string id) return id;
            var visit = ((string)Sql("SELECT ActivityClass || '|' || PatientNik || '|' || Kategori FROM kunjungan WHERE CaseId = @caseId", ("@caseId", caseId))!).Split('|');
            await client.GetAsync($"/Sumber/KirimLokasi?activityClass={visit[0]}");
            await client.GetAsync($"/Pelayanan/KirimKunjungan?caseId={caseId}&patientNik={visit[1]}&kategori={visit[2]}");
            return (string)Sql(encounter, ("@caseId", caseId))!;
        }

        /// <summary>A resource the stand-in stored, or null.</summary>
        public async Task<JsonNode?> Stored(string type, string id)
        {
            var response = await Stub.CreateClient().GetAsync($"/fhir-r4/v1/{type}/{id}");
            return response.IsSuccessStatusCode ? JsonNode.Parse(await response.Content.ReadAsStringAsync()) : null;
        }

        /// <summary>A browser in the test's place: its own cookies, redirects followed.</summary>
        public HttpClient Browser() => CreateClient(new WebApplicationFactoryClientOptions { HandleCookies = true, AllowAutoRedirect = true });

        /// <summary>Signs in through the real login form and answers the page it lands on.</summary>
        public async Task<(HttpClient Client, HttpResponseMessage Page)> SignIn(string user = "admin", string pass = "admin123")
        {
            var client = Browser();
            var page = await PostForm(client, "/Account/Login", "/Account/Login", ("UserName", user), ("Pass", pass));
            return (client, page);
        }

        /// <summary>Opens formPage, takes its antiforgery token and posts the fields to action.</summary>
        public static async Task<HttpResponseMessage> PostForm(HttpClient client, string formPage, string action, params (string, string)[] fields)
        {
            var html = await client.GetStringAsync(formPage);
            var token = Regex.Match(html, "name=\"__RequestVerificationToken\" type=\"hidden\" value=\"([^\"]+)\"").Groups[1].Value;
            var form = fields.Select(f => new KeyValuePair<string, string>(f.Item1, f.Item2)).Append(new("__RequestVerificationToken", token));
            return await client.PostAsync(action, new FormUrlEncodedContent(form));
        }

        public static async Task<string> Text(HttpResponseMessage response) => WebUtility.HtmlDecode(await response.Content.ReadAsStringAsync());

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            Stub.Dispose();
            File.Delete(dbPath);
        }

        private static string FindRoot()
        {
            var dir = AppContext.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "stubs", "sample-data.sql"))) dir = Path.GetDirectoryName(dir)!;
            return dir;
        }
    }

    [CollectionDefinition("app")]
    public class AppCollection : ICollectionFixture<AppFixture> { }
}
