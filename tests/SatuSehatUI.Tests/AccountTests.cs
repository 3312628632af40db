/*
 * Tests sign-in, sign-out, failed logins, the anonymous redirect, the home log order, saving the
 * credential and the fixed test page. Each test drives the app as a browser through the shared
 * fixture, so all of them see one database. A test that rewrites a shared table copies it aside
 * and puts it back.
 */
namespace SatuSehatUI.Tests
{
    /// <summary>
    /// Joins the one shared fixture, and xUnit runs the tests of a collection one at a time, not in
    /// parallel.
    /// </summary>
    [Collection("app")]
    public class AccountTests
    {
        private readonly AppFixture app;

        public AccountTests(AppFixture app)
        {
            this.app = app;
        }

        [Fact]
        public async Task SampleUserSignsInToHomeAndLogsOut()
        {
            // The defaults sign in as admin/admin123, and redirects are followed, so the page is
            // where sign-in ends.
            var (client, page) = await app.SignIn();
            Assert.Equal("/", page.RequestMessage!.RequestUri!.AbsolutePath);
            Assert.Contains("Log Pengiriman SatuSehat", await AppFixture.Text(page));

            var afterLogout = await client.GetAsync("/Account/Logout");
            Assert.Equal("/Account/Login", afterLogout.RequestMessage!.RequestUri!.AbsolutePath);
            // Home after logout lands on the login page again, so the auth cookie is gone.
            var home = await client.GetAsync("/");
            Assert.Equal("/Account/Login", home.RequestMessage!.RequestUri!.AbsolutePath);
        }

        /// <summary>
        /// An empty user name gets its own reason, different from a wrong password or an unknown
        /// user.
        /// </summary>
        [Theory]
        [InlineData("admin", "salah", "Username / Password Salah")]
        [InlineData("tidakada", "admin123", "Username / Password Salah")]
        [InlineData("", "admin123", "Username Wajib Diisi")]
        public async Task FailedLoginReturnsToLoginPageWithReason(string user, string pass, string reason)
        {
            var (client, page) = await app.SignIn(user, pass);
            Assert.Equal("/Account/Login", page.RequestMessage!.RequestUri!.AbsolutePath);
            Assert.Contains(reason, await AppFixture.Text(page));
            // The reason shows once, and not on the home page after a later sign-in.
            Assert.DoesNotContain(reason, await client.GetStringAsync("/Account/Login"));
            // A good sign-in from the same client then reaches home without the old reason.
            var home = await AppFixture.PostForm(client, "/Account/Login", "/Account/Login", ("UserName", "admin"), ("Pass", "admin123"));
            Assert.DoesNotContain(reason, await AppFixture.Text(home));
        }

        [Fact]
        public async Task AuthorizedPageSendsAnonymousUserToLogin()
        {
            // With no sign-in, the cookie scheme redirects to its LoginPath, /Account/Login.
            var page = await app.Browser().GetAsync("/Konfigurasi/Credential");
            Assert.Equal("/Account/Login", page.RequestMessage!.RequestUri!.AbsolutePath);
        }

        [Fact]
        public async Task HomeListsLogNewestFirst()
        {
            // Dates far in the past and future keep these rows at the two ends of the list,
            // whatever other tests logged.
            app.Sql("INSERT INTO satusehat_log (Module, CaseId, IsSuccess, Message, CreateDate) VALUES ('lokasi', 'LAMA', 1, 'x', '2000-01-01 00:00:00'), ('lokasi', 'BARU', 0, 'y', '2999-01-01 00:00:00')");
            var (client, _) = await app.SignIn();
            var html = await client.GetStringAsync("/");
            Assert.True(html.IndexOf("BARU") < html.IndexOf("LAMA"));
        }

        [Fact]
        public async Task CredentialIsCreatedAsProductionThenUpdated()
        {
            // Empties the table so the first post creates a row, and the finally block restores
            // the saved rows for the other tests.
            app.Sql("CREATE TABLE saved AS SELECT * FROM satusehat_credential; DELETE FROM satusehat_credential");
            try
            {
                var (client, _) = await app.SignIn();
                // No Id field means create, and the check expects the new credential to show as
                // PRODUCTION although DEV is posted.
                var created = await AppFixture.PostForm(client, "/Konfigurasi/Credential", "/Konfigurasi/Credential",
                    ("OrganizationId", "ORG-BARU"), ("ClientId", "c1"), ("ClientSecret", "s1"), ("Environment", "DEV"), ("AuthUrl", "http://auth"), ("BaseUrl", "http://base"));
                var html = await AppFixture.Text(created);
                Assert.Contains("Credential Berhasil Disimpan", html);
                Assert.Contains("value=\"ORG-BARU\"", html);
                Assert.Contains("value=\"PRODUCTION\"", html);

                var id = app.Sql("SELECT Id FROM satusehat_credential")!.ToString()!;
                var updated = await AppFixture.PostForm(client, "/Konfigurasi/Credential", "/Konfigurasi/Credential",
                    ("Id", id), ("OrganizationId", "ORG-UBAH"), ("ClientId", "c1"), ("ClientSecret", "s2"), ("Environment", "DEV"), ("AuthUrl", "http://auth"), ("BaseUrl", "http://base"));
                html = await AppFixture.Text(updated);
                Assert.Contains("Credential Berhasil Disimpan", html);
                Assert.Contains("value=\"ORG-UBAH\"", html);
                Assert.Contains("value=\"DEV\"", html);
                // SQLite's COUNT comes back as a long, and one row shows that the post with an Id
                // updated instead of inserting.
                Assert.Equal(1L, app.Sql("SELECT COUNT(*) FROM satusehat_credential"));
            }
            finally
            {
                app.Sql("DELETE FROM satusehat_credential; INSERT INTO satusehat_credential SELECT * FROM saved; DROP TABLE saved");
            }
        }

        [Fact]
        public async Task TesLoginAnswersFixedText()
        {
            Assert.Equal("TESSSS", await app.Browser().GetStringAsync("/Tes/Login"));
        }
    }
}
