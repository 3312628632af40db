/*
 * Drives the room-to-Location screens end to end through a signed-in HTTP client, then checks each
 * result in three places: the returned page, the ruangan and satusehat_log tables, and the
 * resource the fixture reports as stored. A single send answers in the same request, but the bulk
 * post only reports a total and carries on in the background, so its checks wait on the database
 * instead. The failure cases change the shared credential row and put it back, because every class
 * in the "app" collection shares one fixture.
 */
namespace SatuSehatUI.Tests
{
    [Collection("app")]
    public class LokasiTests
    {
        private readonly AppFixture app;

        public LokasiTests(AppFixture app)
        {
            this.app = app;
        }

        [Fact]
        public async Task LinkSendsRoomAsLocationAndListShowsItsId()
        {
            var (client, _) = await app.SignIn();
            var page = await AppFixture.Text(await client.GetAsync("/Sumber/KirimLokasi?activityClass=POLI-UMUM"));
            Assert.Contains("Lokasi Berhasil Didaftarkan", page);

            // The id written back to the room row is the anchor: the page, the newest successful
            // log row and the stored resource must all agree with it.
            var id = (string)app.Sql("SELECT LocationSatuSehatId FROM ruangan WHERE ActivityClass = 'POLI-UMUM'")!;
            Assert.Contains(id, page);
            Assert.Equal(id, app.Sql("SELECT SatuSehatId FROM satusehat_log WHERE Module = 'location' AND CaseId = 'POLI-UMUM' AND IsSuccess = 1 ORDER BY Id DESC"));
            var location = await app.Stored("Location", id);
            // The stored Location carries the activity class as its identifier, so a room can be
            // matched back to its resource.
            Assert.Equal("POLI-UMUM", location!["identifier"]![0]!["value"]!.ToString());
            Assert.Equal("Organization/10000004", location["managingOrganization"]!["reference"]!.ToString());
        }

        [Fact]
        public async Task BulkPostSendsTickedRoomsInBackground()
        {
            var (client, _) = await app.SignIn();
            // Each ticked room is a separate "payload" field, so two values give the "Total : 2"
            // count.
            var page = await AppFixture.PostForm(client, "/Sumber/Lokasi", "/Sumber/KirimLokasiPost", ("payload", "POLI-ANAK"), ("payload", "IGD"));
            Assert.Contains("Kirim Lokasi Berjalan Dalam Background Process - Total : 2", await AppFixture.Text(page));

            // WaitFor is used here rather than Sql because the rooms are written by the background
            // send after the page has returned.
            var id = (string)await app.WaitFor("SELECT LocationSatuSehatId FROM ruangan WHERE ActivityClass = 'IGD'");
            Assert.NotNull(await app.Stored("Location", id));
            await app.WaitFor("SELECT LocationSatuSehatId FROM ruangan WHERE ActivityClass = 'POLI-ANAK'");

            // A post with no payload fields at all gets the selection prompt instead of a total.
            var empty = await AppFixture.PostForm(client, "/Sumber/Lokasi", "/Sumber/KirimLokasiPost");
            Assert.Contains("Silahkan pilih data yang akan dikirim", await AppFixture.Text(empty));
        }

        [Theory]
        [InlineData("salah", "RANAP-MAWAR", "SatuSehat 401")]
        [InlineData("rsud-secret", "TIDAK-ADA", "Ruangan TIDAK-ADA tidak ditemukan")]
        public async Task FailedSendShowsFailureAndLogsReason(string secret, string room, string reason)
        {
            // "salah" makes the service refuse with 401; the second case keeps the normal secret
            // so the failure comes from the unknown room instead.
            app.Sql("UPDATE satusehat_credential SET ClientSecret = @secret", ("@secret", secret));
            try
            {
                var (client, _) = await app.SignIn();
                var page = await client.GetAsync($"/Sumber/KirimLokasi?activityClass={room}");
                Assert.Contains("Lokasi Gagal Didaftarkan", await AppFixture.Text(page));
                var log = (string)app.Sql("SELECT Message FROM satusehat_log WHERE CaseId = @room AND IsSuccess = 0 ORDER BY Id DESC", ("@room", room))!;
                Assert.Contains(reason, log);
            }
            finally
            {
                // Restores the secret even when an assertion fails, otherwise later tests in the
                // shared collection would send with a bad credential.
                app.Sql("UPDATE satusehat_credential SET ClientSecret = 'rsud-secret'");
            }
        }
    }
}
