/*
 * Tests sign-in, sign-out and password change end to end through TestHost, which starts the
 * dashboard against the stub data and exposes an HTTP client that keeps its session between
 * requests. Each test builds its own host, so a changed password or a signed-in session never
 * carries into another test. Most assertions check the path of the last request, which is where
 * sign-in or a guard sent the client, plus text in the rendered page.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Xunit;

namespace BOSSDashboard.Tests
{
    public class AuthTests
    {
        [Fact]
        public async Task SignInLandsOnDashboardWithTheRoleMenu()
        {
            using var host = new TestHost();
            var response = await host.SignIn();
            var page = await response.Content.ReadAsStringAsync();
            // The request URI of the final response, not the posted one, shows where the sign-in
            // led.
            Assert.Equal("/Home/dashboard", response.RequestMessage.RequestUri.AbsolutePath);
            Assert.Contains("Menu Akun", page);
            // The test user's role gets the account menu but not the supervisor menu, so this pins
            // the menu to the role.
            Assert.DoesNotContain("Menu Supervisor", page);
            Assert.Contains("Admin Uji", page);
        }

        [Fact]
        public async Task WrongPasswordOrSiteStaysOnTheForm()
        {
            using var host = new TestHost();
            // A wrong password and an unknown site must give the same message and stay on the same
            // form, so the page does not reveal which field was wrong.
            foreach (var response in new[] { await host.SignIn(password: "salah"), await host.SignIn(site: "9999999") })
            {
                Assert.Equal("/Auth/LoginWebBoss", response.RequestMessage.RequestUri.AbsolutePath);
                Assert.Contains("User ID tidak ditemukan / Password tidak sesuai.", await response.Content.ReadAsStringAsync());
            }
        }

        [Fact]
        public async Task EmptyFieldShowsItsValidationMessage()
        {
            using var host = new TestHost();
            var page = await (await host.SignIn(password: "")).Content.ReadAsStringAsync();
            // Matching the closing tag checks the text inside the rendered validation span. The
            // username is filled, so only the password message may appear.
            Assert.Contains(">Password belum diisi !</span>", page);
            Assert.DoesNotContain(">Username belum diisi !</span>", page);
        }

        [Fact]
        public async Task OlderSignInChecksTheSite()
        {
            var data = TestHost.Data();
            // The data is changed before the host is built, so the store loads the second user row
            // with cookie set to false.
            data["users"][1]["cookie"] = false;
            using var host = new TestHost(data);
            var fields = new Dictionary<string, string> { ["employeeNumber"] = TestHost.Email, ["password"] = TestHost.Password, ["terminalCode"] = "0000000" };
            var unknown = await host.Post("/Auth/Login", fields);
            Assert.Contains("Data SPBU Tidak Terdaftar", await unknown.Content.ReadAsStringAsync());

            // The same credentials that were refused for an unknown site pass once the terminal
            // code is a known site.
            fields["terminalCode"] = TestHost.SiteCode;
            var known = await host.Post("/Auth/Login", fields);
            Assert.Equal("/Home/Index", known.RequestMessage.RequestUri.AbsolutePath);
            Assert.Contains("Admin Uji", await known.Content.ReadAsStringAsync());

            fields["employeeNumber"] = "spv@spbu.id";
            fields["password"] = "spv123";
            var noCookie = await host.Post("/Auth/Login", fields);
            Assert.Equal("/Home/Index", noCookie.RequestMessage.RequestUri.AbsolutePath);
            Assert.Contains("Spv Uji", await noCookie.Content.ReadAsStringAsync());
        }

        [Fact]
        public async Task OlderSignInHasNoMenuSoOtherScreensSendItToLogin()
        {
            using var host = new TestHost();
            await host.Post("/Auth/Login", new Dictionary<string, string> { ["employeeNumber"] = TestHost.Email, ["password"] = TestHost.Password, ["terminalCode"] = TestHost.SiteCode });
            // Every screen listed here ends on Home/Index after the older sign-in, so a screen
            // added to that flow belongs in this list.
            foreach (var url in new[] { "/Depo/Index", "/Tanker/Index", "/Dongle/Index", "/Shift/Shift", "/SiteConfig/Index", "/Terra/DataTerra", "/Product/Products", "/Profile/Index", "/Users/Index", "/Report/ReportHarian", "/ReportRecap/Index" })
            {
                // LoginWebBoss sends a signed-in session on to Home/Index.
                Assert.Equal("/Home/Index", (await host.Client.GetAsync(url)).RequestMessage.RequestUri.AbsolutePath);
            }
        }

        [Fact]
        public async Task SignOutGuardsTheProtectedPages()
        {
            using var host = new TestHost();
            await host.SignIn();
            var signedOut = await host.Client.GetAsync("/Auth/Logout");
            // The terminalCode field shows that the sign-in form came back after logout.
            Assert.Contains("name=\"terminalCode\"", await signedOut.Content.ReadAsStringAsync());
            var guarded = await host.Client.GetAsync("/Home/dashboard");
            Assert.Equal("/Auth/LoginWebBoss", guarded.RequestMessage.RequestUri.AbsolutePath);
        }

        [Fact]
        public async Task ChangedPasswordReplacesTheOldOne()
        {
            using var host = new TestHost();
            await host.SignIn();
            // A wrong old password is refused and leaves the stored password unchanged, which the
            // sign-in below relies on.
            var wrong = await host.Post("/Auth/UserAccount", new Dictionary<string, string> { ["employeeNumber"] = TestHost.Email, ["oldPassword"] = "salah", ["newPassword"] = "baru456" });
            Assert.Contains("Gagal Ubah Password", await wrong.Content.ReadAsStringAsync());
            var changed = await host.Post("/Auth/UserAccount", new Dictionary<string, string> { ["employeeNumber"] = TestHost.Email, ["oldPassword"] = TestHost.Password, ["newPassword"] = "baru456" });
            Assert.Contains("Sukses Ubah Password", await changed.Content.ReadAsStringAsync());
            // Signing out first makes the next sign-ins check the stored password rather than
            // reuse the session.
            await host.Client.GetAsync("/Auth/Logout");

            Assert.Contains("User ID tidak ditemukan", await (await host.SignIn()).Content.ReadAsStringAsync());
            Assert.Equal("/Home/dashboard", (await host.SignIn(password: "baru456")).RequestMessage.RequestUri.AbsolutePath);
        }
    }
}
