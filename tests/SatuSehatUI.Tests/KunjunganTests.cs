/*
 * Tests the visit list filters, sending one visit as an Encounter, refused and failed sends,
 * background bulk sends, and sending disease history as Conditions. Results are checked in the
 * database and in the resources the SatuSehat stub stored, read back through the fixture's Stored.
 * Sent visits stay sent in the shared database, so tests that need an Encounter get it through
 * SentVisit instead of relying on test order.
 */
namespace SatuSehatUI.Tests
{
    [Collection("app")]
    public class KunjunganTests
    {
        /// <summary>
        /// The range is URL-encoded, with each + a space, so the app receives 2026-12-01 -
        /// 2026-12-03.
        /// </summary>
        private const string Days = "dateRange=2026-12-01+-+2026-12-03";
        private readonly AppFixture app;

        public KunjunganTests(AppFixture app)
        {
            this.app = app;
        }

        [Fact]
        public async Task KunjunganListsVisitsOnlyWithAllFilters()
        {
            var (client, _) = await app.SignIn();
            // Without dateRange no RJ rows show, even with status and kategori set.
            Assert.DoesNotContain("RJ-00", await client.GetStringAsync("/Pelayanan/Kunjungan?status=belum&kategori=RJ"));

            var html = await client.GetStringAsync("/Pelayanan/Kunjungan?dateRange=2026-12-03+-+2026-12-03&status=belum&kategori=RJ");
            // Each row's checkbox value is CaseId#PatientNik#Kategori, the same payload format the
            // bulk post sends.
            Assert.Contains("value=\"RJ-004#3201019999999999#RJ\"", html);
            Assert.DoesNotContain("RJ-001", html);
            // IGD-001 is not listed when kategori is RI.
            Assert.DoesNotContain("IGD-001", await client.GetStringAsync($"/Pelayanan/Kunjungan?{Days}&status=belum&kategori=RI"));
        }

        [Fact]
        public async Task LinkSendsVisitAsEncounterInItsRoom()
        {
            var (client, _) = await app.SignIn();
            // The room goes first so the Encounter can reference its Location, and an unsent room
            // fails, as the RJ-T1 case shows.
            await client.GetAsync("/Sumber/KirimLokasi?activityClass=POLI-UMUM");
            var page = await AppFixture.Text(await client.GetAsync("/Pelayanan/KirimKunjungan?caseId=RJ-001&patientNik=3201010101900001&kategori=RJ"));
            Assert.Contains("Kunjungan Berhasil Didaftarkan", page);

            var id = (string)app.Sql("SELECT EncounterSatuSehatId FROM kunjungan WHERE CaseId = 'RJ-001'")!;
            var encounter = (await app.Stored("Encounter", id))!;
            // An RJ visit is sent with class AMB, while the IGD visit in the bulk test gets EMER.
            Assert.Equal("AMB", encounter["class"]!["code"]!.ToString());
            // The Patient and Practitioner ids are the ones the stub's NIK searches answer.
            Assert.Equal("Patient/P02478375538", encounter["subject"]!["reference"]!.ToString());
            Assert.Equal("Practitioner/N10000001", encounter["participant"]![0]!["individual"]!["reference"]!.ToString());
            Assert.Equal($"Location/{app.Sql("SELECT LocationSatuSehatId FROM ruangan WHERE ActivityClass = 'POLI-UMUM'")}", encounter["location"]![0]!["location"]!["reference"]!.ToString());
            Assert.Contains(id, await client.GetStringAsync($"/Pelayanan/Kunjungan?{Days}&status=sudah&kategori=RJ"));
        }

        [Theory]
        [InlineData("admin", "12345", "Data NIK tidak benar / NIK belum tersedia")]
        [InlineData("admin", "", "Data NIK tidak ditemukan")]
        [InlineData("perawat", "3201010101900001", "NIK Nakes Tidak Ditemukan")]
        public async Task KirimKunjunganRefusesMissingNik(string user, string patientNik, string message)
        {
            // Sample passwords are the user name plus 123, and perawat has a valid patient NIK but
            // no practitioner NIK.
            var (client, _) = await app.SignIn(user, user + "123");
            var page = await client.GetAsync($"/Pelayanan/KirimKunjungan?caseId=RJ-003&patientNik={patientNik}&kategori=RJ");
            Assert.Contains("Kunjungan Gagal Didaftarkan : " + message, await AppFixture.Text(page));
        }

        [Theory]
        [InlineData("RJ-004", "Patient dengan NIK 3201019999999999 tidak ditemukan")]
        [InlineData("RJ-T1", "Reference tidak dikenal: Location/")]
        public async Task UnknownPatientOrUnsentRoomFailsWithLoggedReason(string caseId, string reason)
        {
            // INSERT OR IGNORE lets these rows be added by both theory cases on the shared
            // database. Room BARU is never sent, so the Encounter's Location reference has no id
            // and the stub rejects it.
            app.Sql("INSERT OR IGNORE INTO ruangan (ActivityClass, Name) VALUES ('BARU', 'Ruang Baru'); INSERT OR IGNORE INTO kunjungan (CaseId, PatientNik, PatientName, ActivityClass, Kategori, VisitDate) VALUES ('RJ-T1', '3201010101900001', 'Uji', 'BARU', 'RJ', '2025-01-01')");
            var (client, _) = await app.SignIn();
            var nik = app.Sql("SELECT PatientNik FROM kunjungan WHERE CaseId = @caseId", ("@caseId", caseId));
            var page = await client.GetAsync($"/Pelayanan/KirimKunjungan?caseId={caseId}&patientNik={nik}&kategori=RJ");
            Assert.Contains("Kunjungan Gagal Didaftarkan", await AppFixture.Text(page));
            // Ordering by Id descending gives the newest log row for the case, since Sql answers
            // only the first value.
            Assert.Contains(reason, (string)app.Sql("SELECT Message FROM satusehat_log WHERE Module = 'encounter' AND CaseId = @caseId ORDER BY Id DESC", ("@caseId", caseId))!);
        }

        [Fact]
        public async Task BulkPostSendsTickedVisitsInBackground()
        {
            var (client, _) = await app.SignIn();
            await client.GetAsync("/Sumber/KirimLokasi?activityClass=POLI-ANAK");
            await client.GetAsync("/Sumber/KirimLokasi?activityClass=IGD");
            // Repeated payload fields make the ticked list, and the page reports the count at once
            // while jobs send in the background.
            var page = await AppFixture.PostForm(client, "/Pelayanan/Kunjungan", "/Pelayanan/KirimKunjunganPost", ("payload", "RJ-002#3201010101900002#RJ"), ("payload", "IGD-001#3201010101900004#IGD"));
            Assert.Contains("Total : 2", await AppFixture.Text(page));

            // WaitFor polls every 200 ms, up to 150 times (30 seconds), until the id is set.
            var id = (string)await app.WaitFor("SELECT EncounterSatuSehatId FROM kunjungan WHERE CaseId = 'IGD-001'");
            Assert.Equal("EMER", (await app.Stored("Encounter", id))!["class"]!["code"]!.ToString());
            await app.WaitFor("SELECT EncounterSatuSehatId FROM kunjungan WHERE CaseId = 'RJ-002'");
        }

        [Fact]
        public async Task RiwayatPenyakitLinkSendsModuleRowsAndBulkSendsAll()
        {
            var (client, _) = await app.SignIn();
            var rj = await app.SentVisit(client, "RJ-001");
            var ri = await app.SentVisit(client, "RI-001");
            var list = await client.GetStringAsync($"/Pelayanan/Anamnesis/Riwayat/Penyakit?{Days}&status=belum&kategori=RI&module=RPK");
            // History rows add the Encounter id, as CaseId#PatientNik#EncounterId#Kategori.
            Assert.Contains($"value=\"RI-001#3201010101900003#{ri}#RI\"", list);
            Assert.Contains("moduleType=RPK", list);

            var page = await client.GetAsync($"/Pelayanan/KirimRiwayatPenyakit?caseId=RJ-001&patientNik=3201010101900001&encounterSatuSehatId={rj}&kategori=RJ&moduleType=RPD");
            Assert.Contains("Riwayat Penyakit Berhasil Didaftarkan", await AppFixture.Text(page));
            // The success log row keeps the Condition id the stub created.
            var condition = (await app.Stored("Condition", (string)app.Sql("SELECT SatuSehatId FROM satusehat_log WHERE Module = 'riwayatpenyakit' AND CaseId = 'RJ-001' AND IsSuccess = 1")!))!;
            Assert.Equal("E11.9", condition["code"]!["coding"]![0]!["code"]!.ToString());
            Assert.Equal($"Encounter/{rj}", condition["encounter"]!["reference"]!.ToString());

            await AppFixture.PostForm(client, "/Pelayanan/Kunjungan", "/Pelayanan/KirimRiwayatPenyakitPost", ("payload", $"RI-001#3201010101900003#{ri}#RI"));
            var ids = (string)await app.WaitFor("SELECT SatuSehatId FROM satusehat_log WHERE Module = 'riwayatpenyakit' AND CaseId = 'RI-001' AND IsSuccess = 1");
            // The bulk send records two Condition ids, comma-separated, in one success log row.
            Assert.Equal(2, ids.Split(',').Length);
            // After the bulk send, RI-001 is listed as sent under module RPS as well.
            Assert.Contains("RI-001", await client.GetStringAsync($"/Pelayanan/Anamnesis/Riwayat/Penyakit?{Days}&status=sudah&kategori=RI&module=RPS"));
        }
    }
}
