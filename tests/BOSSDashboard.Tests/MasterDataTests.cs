/*
 * Tests the user, profile, product, site setting and shift forms end to end. Each test signs in,
 * then either adds a row, reads it back by the id the host assigns, edits it and deletes it, or
 * posts values the server refuses and checks the failure toast and the unchanged list. Data seeds
 * the tables these pages read from JSON literals keyed to today's date. Product and Shift build
 * complete form posts, so each test changes only the fields it is about. Page returns the raw
 * body, so table asserts either quote a single cell or use a pattern that allows white space
 * between cells.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Xunit;

namespace BOSSDashboard.Tests
{
    public class MasterDataTests
    {
        /// <summary>
        /// The base data with two week days, one shift, one product and one site setting.
        /// </summary>
        private static JsonObject Data()
        {
            var data = TestHost.Data();
            var today = TestHost.Now.ToString("yyyy-MM-dd");
            // Days map daynumber to the day names that the shift form offers and the shift list
            // shows; only 0 Minggu and 1 Senin exist.
            data["days"] = JsonNode.Parse("""[{"id": 1, "daynumber": 0, "dayname": "Minggu"}, {"id": 2, "daynumber": 1, "dayname": "Senin"}]""");
            // The only shift is day 0, shift 1, 06:00 to 14:00, which the refused-shift test tries
            // to add a second time.
            data["shifts"] = JsonNode.Parse("""[{"id": 1, "site": "3412301", "shiftid": 1, "shiftname": "Shift Pagi", "openhour": "06:00:00", "closehour": "14:00:00", "nextshiftnumber": 2, "iscrossday": false, "daynumber": 0}]""");
            // Pertalite holds productnumber 1, so adding another product with number 1 is refused.
            // A new product becomes id 2.
            data["products"] = JsonNode.Parse($$"""[{"id": 1, "productnumber": 1, "productname": "Pertalite", "price": 10000, "site": "3412301", "pricefactor": 1, "color": "#2e7d32", "deleted": 0, "execution_schedule": "{{today}}", "execution_time": "00:00", "execution_status": 1}]""");
            // The seeded LIMITSETOR row is id 1, so an added setting becomes id 2. Any add or
            // rename to that name, in any letter case, is refused.
            data["siteconfig"] = JsonNode.Parse($$"""[{"id": 1, "paramname": "LIMITSETOR", "val": "1000000", "notes": "Batas setor", "site": "3412301", "createdby": "admin@spbu.id", "createddate": "{{today}} 08:00:00", "changeby": "", "changedate": "", "execution_schedule": "{{today}}", "execution_time": "08:00", "execution_status": 1}]""");
            return data;
        }

        private static async Task<string> Page(HttpResponseMessage response) => await response.Content.ReadAsStringAsync();

        /// <summary>
        /// Defaults to a 06:30 run time today at price 6800. Passing an empty time is how the
        /// refused update is produced.
        /// </summary>
        private static Dictionary<string, string> Product(string id, string number, string name, string time = "06:30")
        {
            return new Dictionary<string, string> { ["id"] = id, ["site"] = TestHost.SiteCode, ["productnumber"] = number, ["productname"] = name, ["price"] = "6800", ["pricefactor"] = "1", ["color"] = "#000000", ["execution_schedule"] = TestHost.Now.ToString("yyyy-MM-dd"), ["execution_time"] = time };
        }

        /// <summary>
        /// Every shift posted here is cross-day with next shift 1; only day, number, name and hours
        /// vary.
        /// </summary>
        private static Dictionary<string, string> Shift(string id, string day, string shift, string name, string open, string close)
        {
            return new Dictionary<string, string> { ["id"] = id, ["daynumber"] = day, ["shiftid"] = shift, ["shiftname"] = name, ["openhour"] = open, ["closehour"] = close, ["nextshiftnumber"] = "1", ["iscrossday"] = "true" };
        }

        [Fact]
        public async Task AddedUserIsListedEditedAndCanSignIn()
        {
            using var host = new TestHost(Data());
            await host.SignIn();
            // The add form is prefilled with the site code 3412301 that the seeded rows use.
            Assert.Contains("value=\"3412301\"", await host.Get("/Users/AddUsers"));
            // Role 2 with password kasir1; the form below shows that the new user is stored as id
            // 3.
            var added = await host.Post("/Users/AddUsers", new Dictionary<string, string> { ["email"] = "kasir@spbu.id", ["name"] = "Kasir Baru", ["password"] = "kasir1", ["site"] = TestHost.SiteCode, ["roleid"] = "2" }, "/Users/AddUsers");
            var list = await Page(added);
            // A successful add redirects to the user list, and the password never appears on it.
            Assert.Equal("/Users/Index", added.RequestMessage.RequestUri.AbsolutePath);
            Assert.Contains("Sukses Simpan Data", list);
            Assert.Contains("Kasir Baru", list);
            Assert.DoesNotContain("kasir1", list);

            // The edit form is opened by email and carries the user's id in a field.
            var form = await host.Get("/Users/Ubah?email=kasir@spbu.id");
            Assert.Contains("name=\"id\" value=\"3\"", form);
            Assert.Contains("value=\"Kasir Baru\"", form);
            // No password is posted here. Because the user still signs in below with kasir1 under
            // the new email, an edit without a password keeps the old one.
            var edited = await Page(await host.Post("/Users/Ubah", new Dictionary<string, string> { ["id"] = "3", ["email"] = "kasir2@spbu.id", ["name"] = "Kasir Dua", ["site"] = TestHost.SiteCode }, "/Users/Ubah?email=kasir@spbu.id"));
            Assert.Contains("Sukses Ubah Data", edited);
            Assert.Contains("kasir2@spbu.id", edited);
            Assert.DoesNotContain("Kasir Baru", edited);

            // Signs out first so the next sign-in is the new user's own. It lands on
            // /Home/dashboard, and the user list then shows Menu Supervisor for this account.
            await host.Client.GetAsync("/Auth/Logout");
            var signedIn = await host.SignIn("kasir2@spbu.id", "kasir1");
            Assert.Equal("/Home/dashboard", signedIn.RequestMessage.RequestUri.AbsolutePath);
            Assert.Contains("Menu Supervisor", await host.Get("/Users/Index"));
        }

        [Fact]
        public async Task RefusedUserSavesShowTheFailureToast()
        {
            using var host = new TestHost(Data());
            await host.SignIn();
            var taken = await host.Post("/Users/AddUsers", new Dictionary<string, string> { ["email"] = "spv@spbu.id", ["name"] = "Kembar", ["password"] = "x1", ["site"] = TestHost.SiteCode, ["roleid"] = "2" }, "/Users/AddUsers");
            var form = await Page(taken);
            Assert.Equal("/Users/AddUsers", taken.RequestMessage.RequestUri.AbsolutePath);
            Assert.Contains("Gagal Simpan Data", form);
            Assert.Contains("name=\"password\"", form);
            Assert.Contains("Menu Akun", form);

            var clash = await Page(await host.Post("/Users/Ubah", new Dictionary<string, string> { ["id"] = "2", ["email"] = TestHost.Email, ["name"] = "Spv Uji", ["site"] = TestHost.SiteCode }, "/Users/Ubah?email=spv@spbu.id"));
            Assert.Contains("Gagal Ubah Data", clash);
            Assert.Contains("spv@spbu.id", clash);
        }

        [Fact]
        public async Task ProfileSavesTheEditedSiteAndRefusesABlankName()
        {
            using var host = new TestHost(Data());
            await host.SignIn();
            // The profile form shows the address from the base data's site.
            Assert.Contains("value=\"Jl. Uji 1\"", await host.Get("/Profile/Index"));
            var fields = new Dictionary<string, string> { ["id"] = "1", ["site"] = TestHost.SiteCode, ["name"] = "SPBU Baru", ["address"] = "Jl. Baru 2", ["city"] = "Bandung", ["phone"] = "022", ["utc"] = "7" };
            var saved = await host.Post("/Profile/Update", fields, "/Profile/Index");
            var profile = await Page(saved);
            // Equal compares case-sensitively, so the redirect must target /Profile/index in lower
            // case.
            Assert.Equal("/Profile/index", saved.RequestMessage.RequestUri.AbsolutePath);
            Assert.Contains("Sukses Ubah Data", profile);
            Assert.Contains("value=\"Jl. Baru 2\"", profile);

            // A blank name is refused, and the form keeps the name saved by the first post.
            fields["name"] = "";
            var refused = await Page(await host.Post("/Profile/Update", fields, "/Profile/Index"));
            Assert.Contains("Gagal Ubah Data", refused);
            Assert.Contains("value=\"SPBU Baru\"", refused);
        }

        [Fact]
        public async Task ProductIsAddedEditedAndDeletedAfterConfirming()
        {
            using var host = new TestHost(Data());
            await host.SignIn();
            // Id 0 marks a new product. It is stored as id 2 after Pertalite, and its detail page
            // is found by productnumber 4.
            var added = await Page(await host.Post("/Product/AddProd", Product("0", "4", "Solar"), "/Product/AddProd"));
            Assert.Contains("Sukses Tambah Data", added);
            Assert.Contains("<td>Solar</td>", added);
            Assert.Contains("Detail Produk 4", await host.Get("/Product/Detail?productnumber=4"));

            Assert.Contains("value=\"Solar\"", await host.Get("/Product/UpdateProd?id=2"));
            var edited = await Page(await host.Post("/Product/UpdateProd", Product("2", "4", "Biosolar"), "/Product/UpdateProd?id=2"));
            Assert.Contains("Sukses Ubah Data", edited);
            Assert.Contains("<td>Biosolar</td>", edited);

            Assert.Contains("Biosolar", await host.Get("/Product/DeleteProd?id=2"));
            // The GET DeleteProd above only shows the product; this POST removes it and leaves
            // Pertalite in the list.
            var deleted = await Page(await host.Post("/Product/DeleteProd", new Dictionary<string, string> { ["id"] = "2" }, "/Product/DeleteProd?id=2"));
            Assert.Contains("Sukses Delete Data", deleted);
            Assert.DoesNotContain("Biosolar", deleted);
            Assert.Contains("<td>Pertalite</td>", deleted);
        }

        [Fact]
        public async Task RefusedProductSavesShowTheFailureToast()
        {
            using var host = new TestHost(Data());
            await host.SignIn();
            // productnumber 1 is taken by Pertalite, so the add is refused and the name is not
            // listed.
            var taken = await Page(await host.Post("/Product/AddProd", Product("0", "1", "Kembar"), "/Product/AddProd"));
            Assert.Contains("Gagal Tambah Data", taken);
            Assert.DoesNotContain("Kembar", taken);

            // An empty execution_time is refused, and Pertalite stays listed unchanged.
            var noTime = await Page(await host.Post("/Product/UpdateProd", Product("1", "1", "Tanpa Jam", ""), "/Product/UpdateProd?id=1"));
            Assert.Contains("Gagal Ubah Data", noTime);
            Assert.Contains("<td>Pertalite</td>", noTime);

            // No product has id 9.
            var gone = await Page(await host.Post("/Product/DeleteProd", new Dictionary<string, string> { ["id"] = "9" }, "/Product/DeleteProd?id=9"));
            Assert.Contains("Gagal Delete Data", gone);
        }

        [Fact]
        public async Task SiteConfigIsAddedFromTheListEditedAndDeleted()
        {
            using var host = new TestHost(Data());
            await host.SignIn();
            // createdby is posted from the form, and the schedule is today at 07:00.
            var fields = new Dictionary<string, string> { ["id"] = "0", ["site"] = TestHost.SiteCode, ["createdby"] = TestHost.Email, ["paramname"] = "MAXPRESET", ["val"] = "500000", ["notes"] = "Batas preset", ["execution_schedule"] = TestHost.Now.ToString("yyyy-MM-dd"), ["execution_time"] = "07:00" };
            var added = await Page(await host.Post("/SiteConfig/Add", fields, "/SiteConfig/Index"));
            Assert.Contains("Sukses Tambah Data", added);
            Assert.Contains("<td>MAXPRESET</td>", added);

            // The lowercase form of the seeded LIMITSETOR is refused, so setting names are
            // compared without regard to case.
            fields["paramname"] = "limitsetor";
            Assert.Contains("Gagal Tambah Data", await Page(await host.Post("/SiteConfig/Add", fields, "/SiteConfig/Index")));

            Assert.Contains("value=\"MAXPRESET\"", await host.Get("/SiteConfig/Edit?id=2"));
            fields["id"] = "2";
            fields["paramname"] = "MAXPRESET";
            fields["val"] = "750000";
            // The edit keeps MAXPRESET and raises its value. The later rename to LIMITSETOR is
            // refused with the same Gagal Tambah Data toast that the add uses.
            var edited = await Page(await host.Post("/SiteConfig/Edit", fields, "/SiteConfig/Edit?id=2"));
            Assert.Contains("<td>750000</td>", edited);
            fields["paramname"] = "LIMITSETOR";
            Assert.Contains("Gagal Tambah Data", await Page(await host.Post("/SiteConfig/Edit", fields, "/SiteConfig/Edit?id=2")));
            Assert.DoesNotContain("<td>500000</td>", edited);
            // The edited row shows who changed it and when: the signed-in email followed by
            // today's date.
            Assert.Contains(TestHost.Email + " " + TestHost.Now.ToString("yyyy-MM-dd"), edited);

            Assert.Contains("750000", await host.Get("/SiteConfig/Delete?id=2"));
            var deleted = await Page(await host.Post("/SiteConfig/Delete", new Dictionary<string, string> { ["id"] = "2" }, "/SiteConfig/Delete?id=2"));
            Assert.Contains("Sukses Delete Data", deleted);
            Assert.DoesNotContain("MAXPRESET", deleted);
            // Deleting id 2 a second time fails because that row is already gone, while LIMITSETOR
            // stays listed.
            Assert.Contains("Gagal Delete Data", await Page(await host.Post("/SiteConfig/Delete", new Dictionary<string, string> { ["id"] = "2" }, "/SiteConfig/Delete?id=1")));
            Assert.Contains("<td>LIMITSETOR</td>", deleted);
        }

        [Fact]
        public async Task ShiftIsAddedWithItsDayNameEditedAndDeleted()
        {
            using var host = new TestHost(Data());
            await host.SignIn();
            // The add form lists the seeded days by name and offers shift numbers up to 3.
            var form = await host.Get("/Shift/AddShift");
            Assert.Contains("<option value=\"1\">Senin</option>", form);
            Assert.Contains("<option value=\"3\">Shift 3</option>", form);
            // Posts Monday, shift 3, 22:00 to 06:00. Page keeps white space, so the list row is
            // matched with a pattern.
            var added = await Page(await host.Post("/Shift/AddShift", Shift("0", "1", "3", "Shift Malam", "22:00", "06:00"), "/Shift/AddShift"));
            Assert.Contains("Sukses Tambah Data", added);
            Assert.Matches("<td>Senin</td>\\s*<td class=\"num\">3</td>\\s*<td>Shift Malam</td>", added);

            var stored = await host.Get("/Shift/UpdateShift?id=2");
            // Hours posted as HH:mm come back with seconds, so 22:00 reads 22:00:00, and the day
            // list preselects Monday.
            Assert.Contains("value=\"22:00:00\"", stored);
            Assert.Contains("<option selected=\"selected\" value=\"1\">Senin</option>", stored);
            // This update posts hours that already include seconds, and the list shows them as
            // posted.
            var edited = await Page(await host.Post("/Shift/UpdateShift", Shift("2", "1", "3", "Shift Larut", "21:30:00", "05:30:00"), "/Shift/UpdateShift?id=2"));
            Assert.Contains("Sukses Ubah Data", edited);
            Assert.Contains("<td>Shift Larut</td>", edited);
            Assert.Contains("<td>21:30:00</td>", edited);

            Assert.Contains("Shift Larut", await host.Get("/Shift/DeleteShift?id=2"));
            var deleted = await Page(await host.Post("/Shift/DeleteShift", new Dictionary<string, string> { ["id"] = "2" }, "/Shift/DeleteShift?id=2"));
            Assert.Contains("Sukses Delete Data", deleted);
            Assert.DoesNotContain("Shift Larut", deleted);
            Assert.Contains("<td>Shift Pagi</td>", deleted);
        }

        [Fact]
        public async Task RefusedShiftSavesShowTheFailureToast()
        {
            using var host = new TestHost(Data());
            await host.SignIn();
            // Day 0, shift 1 already exists, so a second one is refused and not listed.
            var twice = await Page(await host.Post("/Shift/AddShift", Shift("0", "0", "1", "Shift Kembar", "06:00", "14:00"), "/Shift/AddShift"));
            Assert.Contains("Gagal Tambah Data", twice);
            Assert.DoesNotContain("Shift Kembar", twice);

            // 25:00 is not a valid hour, so the update is refused and the list still shows
            // 06:00:00.
            var badHour = await Page(await host.Post("/Shift/UpdateShift", Shift("1", "0", "1", "Shift Pagi", "25:00", "14:00"), "/Shift/UpdateShift?id=1"));
            Assert.Contains("Gagal Ubah Data", badHour);
            Assert.Contains("<td>06:00:00</td>", badHour);
        }
    }
}
