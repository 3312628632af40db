/*
 * Walks the four pharmacy send screens in their required order, each of which depends on ids
 * written back by the step before. Sending the drug stores a Medication id on the obat row; the
 * request references that Medication and the visit's Encounter and stores its own id on the row,
 * and the dispense then points back at that request. Each step waits for successful log rows for
 * both cases before the next reads its ids. The failure test covers an empty post, a row short of
 * the dispense type field, and a request sent before its medication was.
 */
namespace SatuSehatUI.Tests
{
    [Collection("app")]
    public class PharmacyTests
    {
        private readonly AppFixture app;

        public PharmacyTests(AppFixture app)
        {
            this.app = app;
        }

        /// <summary>
        /// Waits for a successful log row for the case and returns its SatuSehatId, which may list
        /// several ids joined by commas.
        /// </summary>
        private async Task<string> Sent(string module, string caseId) =>
            (string)await app.WaitFor("SELECT SatuSehatId FROM satusehat_log WHERE Module = @module AND CaseId = @caseId AND IsSuccess = 1", ("@module", module), ("@caseId", caseId));

        [Fact]
        public async Task TwoCasesGoThroughTheFourScreensInOrder()
        {
            var (client, _) = await app.SignIn();
            var encounter = await app.SentVisit(client, "RJ-001");
            await app.SentVisit(client, "RJ-002");
            // Template for reading one column of drug row 1, where each step writes back the id of
            // the resource it created.
            const string drug = "SELECT {0} FROM obat WHERE Id = 1";

            Assert.Contains("Total : 2", await AppFixture.Text(await AppFixture.PostForm(client, "/Sumber/Pharmacy", "/Sumber/KirimPharmacyPost", ("payload", "RJ-001"), ("payload", "RJ-002"))));
            // Waiting on RJ-002, the second case posted, before reading the Medication id the send
            // wrote back.
            await Sent("drug", "RJ-002");
            var medication = (string)app.Sql(string.Format(drug, "MedicationSatuSehatId"))!;
            Assert.Equal("93000215", (await app.Stored("Medication", medication))!["code"]!["coding"]![0]!["code"]!.ToString());

            // Request rows carry the case id and a second field; the request can only be built
            // because the Medication id now exists.
            await AppFixture.PostForm(client, "/Sumber/PharmacyRequest", "/Sumber/KirimPharmacyRequestPost", ("payload", "RJ-001#3201010101900001"), ("payload", "RJ-002#3201010101900002"));
            await Sent("drugrequest", "RJ-002");
            var request = (string)app.Sql(string.Format(drug, "MedicationRequestSatuSehatId"))!;
            var json = (await app.Stored("MedicationRequest", request))!.ToJsonString();
            Assert.Contains($"Medication/{medication}", json);
            Assert.Contains($"Encounter/{encounter}", json);
            Assert.Contains("Patient/P02478375538", json);
            Assert.Contains("Practitioner/N10000001", json);
            // The detail page for a case must show both ids written back so far.
            var detail = await client.GetStringAsync("/Sumber/PharmacyDetail?caseId=RJ-001");
            Assert.Contains(medication, detail);
            Assert.Contains(request, detail);

            await AppFixture.PostForm(client, "/Sumber/PharmacyStatement", "/Sumber/KirimPharmacyStatementPost", ("payload", "RJ-001#3201010101900001"), ("payload", "RJ-002#3201010101900002"));
            Assert.Contains($"Medication/{medication}", (await app.Stored("MedicationStatement", (await Sent("drugstatement", "RJ-001")).Split(',')[0]))!.ToJsonString());
            await Sent("drugstatement", "RJ-002");

            // The third field becomes the dispense type code, as RF for RJ-001 shows below;
            // without it the row is too short.
            await AppFixture.PostForm(client, "/Sumber/PharmacyDispense", "/Sumber/KirimPharmacyDispensePost", ("payload", "RJ-001#3201010101900001#RF"), ("payload", "RJ-002#3201010101900002#FF"));
            var dispense = (await app.Stored("MedicationDispense", (await Sent("drugdispense", "RJ-001")).Split(',')[0]))!;
            Assert.Equal("RF", dispense["type"]!["coding"]![0]!["code"]!.ToString());
            // Ties the dispense back to the request id stored in the previous step.
            Assert.Equal($"MedicationRequest/{request}", dispense["authorizingPrescription"]![0]!["reference"]!.ToString());
            await Sent("drugdispense", "RJ-002");

            // After all four steps, every screen's sent list must link both cases.
            foreach (var screen in new[] { "Pharmacy", "PharmacyRequest", "PharmacyStatement", "PharmacyDispense" })
            {
                var sent = await client.GetStringAsync($"/Sumber/{screen}?status=sudah&kategori=RJ");
                Assert.Contains("caseId=RJ-001", sent);
                Assert.Contains("caseId=RJ-002", sent);
            }
        }

        [Fact]
        public async Task EmptySelectionShortRowAndUnsentMedicationFail()
        {
            var (client, _) = await app.SignIn();
            var empty = await AppFixture.PostForm(client, "/Sumber/PharmacyStatement", "/Sumber/KirimPharmacyStatementPost");
            Assert.Contains("Silahkan pilih data yang akan dikirim", await AppFixture.Text(empty));
            // This dispense row lacks the third field, so the page shows the index error.
            var shortRow = await AppFixture.PostForm(client, "/Sumber/PharmacyDispense", "/Sumber/KirimPharmacyDispensePost", ("payload", "RJ-001#3201010101900001"));
            Assert.Contains("Index was outside the bounds of the array", await AppFixture.Text(shortRow));

            // The RI-001 visit is sent but its medication never is, so the request fails on an
            // unknown Medication reference recorded only in the log.
            await app.SentVisit(client, "RI-001");
            await AppFixture.PostForm(client, "/Sumber/PharmacyRequest", "/Sumber/KirimPharmacyRequestPost", ("payload", "RI-001#3201010101900003"));
            Assert.Contains("Reference tidak dikenal: Medication/", (string)await app.WaitFor("SELECT Message FROM satusehat_log WHERE Module = 'drugrequest' AND CaseId = 'RI-001' AND IsSuccess = 0"));
        }
    }
}
