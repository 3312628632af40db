/*
 * Wraps each SatuSehat call in Send, which signs in with the active stored credential, runs the
 * caller's work and then writes one satusehat_log row whatever happened. SignIn fills the http and
 * credential fields that PatientId, PractitionerId, Create and OrganizationId read, so those work
 * only inside a work delegate given to Send, and every Send replaces them. An unexpected HTTP
 * status becomes an exception, which Send records as a failed log row.
 */
using System.Net;
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using CoreEntities.Model;
using CoreRepositories.Interfacases;
using Dapper;

namespace CoreRepositories.Services
{
    /// <summary>
    /// Calls SatuSehat with the stored credential (named HttpClient "SatuSehat") and writes the
    /// send log. Used by both send services.
    /// </summary>
    public class SatuSehatClient
    {
        private const string NikSystem = "https://fhir.kemkes.go.id/id/nik";
        private readonly DbConnectionFactory db;
        private readonly ICoreService coreService;
        private readonly IHttpClientFactory httpClientFactory;
        private readonly ILogger<SatuSehatClient> logger;
        /// <summary>
        /// Null until SignIn runs, as is credential below; every Send overwrites both.
        /// </summary>
        private HttpClient http = null!;
        private SatuSehatCredential credential = null!;

        public SatuSehatClient(DbConnectionFactory db, ICoreService coreService, IHttpClientFactory httpClientFactory, ILogger<SatuSehatClient> logger)
        {
            this.db = db;
            this.coreService = coreService;
            this.httpClientFactory = httpClientFactory;
            this.logger = logger;
        }

        public string OrganizationId => credential.OrganizationId ?? string.Empty;

        /// <summary>
        /// One send: takes a token, runs work (which creates the resources and answers the ids
        /// to log) and writes the log row under module, with success as its message when work
        /// went through. True only then.
        /// </summary>
        public async Task<bool> Send(string module, string caseId, string? kategori, string createBy, Func<Task<string>> work, string success = "Berhasil")
        {
            string? satuSehatId = null;
            string message = success;
            bool isSuccess = false;
            try
            {
                // Signing in first means a missing credential or a refused token fails the send
                // before any resource is created.
                await SignIn();
                // If work throws midway, satuSehatId stays null, so any resources it already
                // created are not named in the log.
                satuSehatId = await work();
                isSuccess = true;
            }
            catch (Exception ex)
            {
                message = ex.Message;
                logger.LogWarning(ex, "[Satu Sehat] Kirim {Module} {CaseId} Gagal : {Message}", module, caseId, ex.Message);
            }

            // The log row is written after success and failure alike; an error from this insert is
            // not caught and reaches the caller.
            using var conn = db.Create();
            // CreateDate is local time as yyyy-MM-dd HH:mm:ss, which sorts as text in time order.
            await conn.ExecuteAsync(
                "INSERT INTO satusehat_log (Module, CaseId, Kategori, SatuSehatId, IsSuccess, Message, CreateBy, CreateDate) VALUES (@module, @caseId, @kategori, @satuSehatId, @isSuccess, @message, @createBy, @createDate)",
                new { module, caseId, kategori, satuSehatId, isSuccess, message, createBy, createDate = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") });
            return isSuccess;
        }

        public Task<string> PatientId(string nik) => FindByNik("Patient", nik);

        public Task<string> PractitionerId(string nik) => FindByNik("Practitioner", nik);

        /// <summary>
        /// Posts the resource to its type's path and answers the id SatuSehat gave it.
        /// </summary>
        public async Task<string> Create(object resource)
        {
            // The resourceType property picks the path, so resourceType Encounter posts to
            // BaseUrl/Encounter. Only 201 Created is accepted.
            var node = JsonSerializer.SerializeToNode(resource)!;
            var response = await http.PostAsync($"{credential.BaseUrl}/{node["resourceType"]}", new StringContent(node.ToJsonString(), Encoding.UTF8, "application/json"));
            var body = await Read(response, HttpStatusCode.Created);
            return JsonNode.Parse(body)!["id"]!.ToString();
        }

        private async Task SignIn()
        {
            credential = await coreService.GetCredentialSatuSehat(true) ?? throw new ArgumentException("Credential SatuSehat belum disimpan");
            http = httpClientFactory.CreateClient("SatuSehat");
            var form = new FormUrlEncodedContent(new Dictionary<string, string>
            {
                ["client_id"] = credential.ClientId ?? string.Empty,
                ["client_secret"] = credential.ClientSecret ?? string.Empty
            });
            // Expects 200 and reads access_token; the Bearer header goes on the client just taken
            // from the factory.
            var body = await Read(await http.PostAsync($"{credential.AuthUrl}/accesstoken?grant_type=client_credentials", form), HttpStatusCode.OK);
            http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", JsonNode.Parse(body)!["access_token"]!.ToString());
        }

        private async Task<string> FindByNik(string type, string nik)
        {
            // The identifier is the NIK system and nik joined by '|' and escaped. The first
            // entry's resource id wins, and an empty bundle throws.
            var response = await http.GetAsync($"{credential.BaseUrl}/{type}?identifier={Uri.EscapeDataString(NikSystem + "|" + nik)}");
            var bundle = JsonNode.Parse(await Read(response, HttpStatusCode.OK));
            return (bundle?["entry"] as JsonArray)?.FirstOrDefault()?["resource"]?["id"]?.ToString()
                ?? throw new ArgumentException($"{type} dengan NIK {nik} tidak ditemukan di SatuSehat");
        }

        private static async Task<string> Read(HttpResponseMessage response, HttpStatusCode expected)
        {
            // Read before the status check so that the exception message carries SatuSehat's
            // reply.
            var body = await response.Content.ReadAsStringAsync();
            if (response.StatusCode != expected)
            {
                throw new HttpRequestException($"SatuSehat {(int)response.StatusCode} : {body}");
            }
            return body;
        }
    }
}
