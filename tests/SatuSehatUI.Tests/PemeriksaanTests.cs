/*
 * Covers the clinical-record send screens under /Pelayanan, each of which takes ticked rows whose
 * payload is a "#"-joined field list beginning with the case id. The shared flow signs in, sends
 * the visits first so the Encounter reference exists, ticks rows from the unsent ("belum") list
 * and posts them, then waits for a successful log row and looks up the stored FHIR resource it
 * names. A log row's SatuSehatId can hold several comma-separated ids, so lookups take the first
 * one unless a test needs every one. Other tests post hand-built payloads to check flag parsing,
 * one resource per filled allergy, short rows and unknown references.
 */
using System.Net;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace SatuSehatUI.Tests
{
    [Collection("app")]
    public class PemeriksaanTests
    {
        /// <summary>
        /// Fixed date range and RJ category for the list pages; {0} takes the status, "belum" for
        /// rows still to send and "sudah" for rows already sent.
        /// </summary>
        private const string Filter = "?dateRange=2026-12-01+-+2026-12-03&status={0}&kategori=RJ";
        private readonly AppFixture app;

        public PemeriksaanTests(AppFixture app)
        {
            this.app = app;
        }

        /// <summary>Ticks the list rows of the cases, as they stand, and posts them.</summary>
        private static async Task<string> SendTicked(HttpClient client, string path, string post, params string[] cases)
        {
            var list = await client.GetStringAsync(path + string.Format(Filter, "belum"));
            // Rows are matched on case id plus "#" so that, for example, "RJ-001" cannot pick up a
            // row for "RJ-0010"; values are HTML-decoded so the posted text matches what the form
            // would submit.
            var rows = Regex.Matches(list, "name=\"payload\" value=\"([^\"]*)\"").Select(m => WebUtility.HtmlDecode(m.Groups[1].Value))
                .Where(p => cases.Any(c => p.StartsWith(c + "#"))).Select(p => ("payload", p)).ToArray();
            // Fails here, naming the missing row, when a case is absent from the unsent list,
            // rather than later with a confusing total.
            Assert.Equal(cases.Length, rows.Length);
            return await AppFixture.Text(await AppFixture.PostForm(client, path, post, rows));
        }

        private async Task<JsonNode> Resource(string key, string caseId, string type)
        {
            var ids = (string)await app.WaitFor("SELECT SatuSehatId FROM satusehat_log WHERE Module = @key AND CaseId = @caseId AND IsSuccess = 1 ORDER BY Id DESC", ("@key", key), ("@caseId", caseId));
            // Only the first id is used because a log row can name several resources joined by
            // commas.
            return (await app.Stored(type, ids.Split(',')[0]))!;
        }

        [Theory]
        [InlineData("/Pelayanan/Questioner/obat/pengkajian/resep", "KirimQuestionerPost", "questionnaire", "QuestionnaireResponse")]
        [InlineData("/Pelayanan/care/plan", "KirimCarePlanPost", "careplan", "CarePlan")]
        [InlineData("/Pelayanan/alergy/intolerance", "KirimAlergyIntolerancePost", "alergyintolerance", "AllergyIntolerance")]
        [InlineData("/Pelayanan/clinical/impression", "KirimClinicalImpressionPost", "clinicalimpression", "ClinicalImpression")]
        [InlineData("/Pelayanan/resume/diet", "KirimResumeDietPost", "resumediet", "Composition")]
        [InlineData("/Pelayanan/procedure", "KirimProcedurePost", "procedure", "Procedure")]
        [InlineData("/Pelayanan/service/request", "KirimServiceRequestPost", "servicerequest", "ServiceRequest")]
        [InlineData("/Pelayanan/specimen", "KirimSpecimenPost", "specimen", "Specimen")]
        [InlineData("/Pelayanan/diagnostic/report", "KirimDiagnosticReportPost", "diagnosticreport", "DiagnosticReport")]
        [InlineData("/Pelayanan/episodeofcares/report", "KirimEpisodeOfCaresReportPost", "episodeofcares", "EpisodeOfCare")]
        [InlineData("/Pelayanan/imagingstudy/report", "KirimImagingStudyReportPost", "imagingstudy", "ImagingStudy")]
        [InlineData("/Pelayanan/immunization/report", "KirimImmunizationReportPost", "immunization", "Immunization")]
        public async Task TickedRowsAreSentAndShowAsSent(string path, string post, string key, string type)
        {
            // Clears this module's log so the newest-success lookup can only find rows made in
            // this run, not ones left by earlier tests on the shared database.
            app.Sql("DELETE FROM satusehat_log WHERE Module = @key", ("@key", key));
            var (client, _) = await app.SignIn();
            // The visit is sent first so the Encounter id exists; it is kept to check that the
            // resource refers to it.
            var encounter = await app.SentVisit(client, "RJ-001");
            await app.SentVisit(client, "RJ-002");
            Assert.Contains("Total : 2", await SendTicked(client, path, "/Pelayanan/" + post, "RJ-001", "RJ-002"));

            var resource = (await Resource(key, "RJ-001", type)).ToJsonString();
            Assert.Contains(encounter, resource);
            Assert.Contains("Patient/P02478375538", resource);
            // The code check only runs when the module has a Code row for the case; the type
            // pattern also skips null and database nulls.
            if (app.Sql("SELECT Code FROM erm_pemeriksaan WHERE CaseId = 'RJ-001' AND Module = @key", ("@key", key)) is string code)
            {
                Assert.Contains($"\"code\":\"{code}\"", resource);
            }
            await Resource(key, "RJ-002", type);
            var sent = await client.GetStringAsync(path + string.Format(Filter, "sudah"));
            Assert.Contains("RJ-001#", sent);
            Assert.Contains("RJ-002#", sent);
        }

        [Fact]
        public async Task QuestionerAllergyFlagIsFalseOnlyWhenItHoldsDoubleZero()
        {
            var (client, _) = await app.SignIn();
            var encounter = await app.SentVisit(client, "RJ-002");
            // Traces the rule in the test name: "100" contains "00", so the answer must be false,
            // while "01" does not, so it must be true.
            foreach (var (flag, expected) in new[] { ("100", false), ("01", true) })
            {
                // The log row is cleared on each pass so Resource reads this pass's answer and not
                // the one from before.
                app.Sql("DELETE FROM satusehat_log WHERE Module = 'questionnaire' AND CaseId = 'RJ-002'");
                await AppFixture.PostForm(client, "/Pelayanan/care/plan", "/Pelayanan/KirimQuestionerPost", ("payload", $"RJ-002#3201010101900002#{flag}#{encounter}#RJ"));
                var response = await Resource("questionnaire", "RJ-002", "QuestionnaireResponse");
                Assert.Equal(expected, (bool)response["item"]![0]!["answer"]![0]!["valueBoolean"]!);
            }
        }

        [Fact]
        public async Task AllergyRowMakesOneResourcePerFilledAllergyAndFailsWhenNoneIs()
        {
            app.Sql("DELETE FROM satusehat_log WHERE Module = 'alergyintolerance'");
            var (client, _) = await app.SignIn();
            var rj = await app.SentVisit(client, "RJ-001");
            var ri = await app.SentVisit(client, "RI-001");
            // The RJ-001 row has three allergy fields after the date, the middle one empty, so two
            // resources are expected; the RI-001 row has all three empty.
            await AppFixture.PostForm(client, "/Pelayanan/care/plan", "/Pelayanan/KirimAlergyIntolerancePost",
                ("payload", $"RJ-001#3201010101900001#01#{rj}#RJ#2026-12-01#Udang##Amoksisilin"), ("payload", $"RI-001#3201010101900003#00#{ri}#RI#2026-12-02###"));
            var ids = (string)await app.WaitFor("SELECT SatuSehatId FROM satusehat_log WHERE Module = 'alergyintolerance' AND CaseId = 'RJ-001' AND IsSuccess = 1");
            var categories = new List<string>();
            // Both ids come from one comma-joined log row; their order gives food first and
            // medication second.
            foreach (var id in ids.Split(',')) categories.Add((await app.Stored("AllergyIntolerance", id))!["category"]![0]!.ToString());
            Assert.Equal(["food", "medication"], categories);
            Assert.Contains("kosong", (string)await app.WaitFor("SELECT Message FROM satusehat_log WHERE Module = 'alergyintolerance' AND CaseId = 'RI-001' AND IsSuccess = 0"));
        }

        [Fact]
        public async Task ShortRowFailsAndUnsentVisitIsRefused()
        {
            var (client, _) = await app.SignIn();
            // A payload with only two fields is refused on the page with the index error, before
            // any send.
            var page = await AppFixture.PostForm(client, "/Pelayanan/care/plan", "/Pelayanan/KirimCarePlanPost", ("payload", "RJ-001#3201010101900001"));
            Assert.Contains("CarePlan Gagal Didaftarkan : Index was outside the bounds of the array", await AppFixture.Text(page));

            // RJ-006 has had no visit sent in this test, so the service rejects its Encounter
            // reference and only the log shows why.
            await SendTicked(client, "/Pelayanan/clinical/impression", "/Pelayanan/KirimClinicalImpressionPost", "RJ-006");
            Assert.Contains("Reference tidak dikenal: Encounter/", (string)await app.WaitFor("SELECT Message FROM satusehat_log WHERE Module = 'clinicalimpression' AND CaseId = 'RJ-006' AND IsSuccess = 0"));
        }
    }
}
