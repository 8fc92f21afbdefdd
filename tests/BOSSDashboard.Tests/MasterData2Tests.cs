/*
 * Runs add, edit and delete round trips for depots, tankers, dongles and calibration (terra)
 * records through their forms, then checks the failure toasts for saves the server refuses and for
 * records that are not there. With seeds a single table into TestHost's base data, and Text awaits
 * a request and reads its body, so each step asserts on the page the request lands on. Each test
 * signs in first. The ids used in the edit steps are the ones the host gives each newly added row,
 * one past the seeded ids.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Xunit;

namespace BOSSDashboard.Tests
{
    public class MasterData2Tests
    {
        /// <summary>
        /// Replaces only the named table, so every other table keeps the rows of the base data.
        /// </summary>
        private static JsonObject With(string table, params JsonObject[] rows)
        {
            var data = TestHost.Data();
            data[table] = new JsonArray(rows);
            return data;
        }

        /// <summary>
        /// Takes the request task before it is awaited, so a post can be wrapped inline inside an
        /// assert.
        /// </summary>
        private static async Task<string> Text(Task<HttpResponseMessage> response)
        {
            return await (await response).Content.ReadAsStringAsync();
        }

        [Fact]
        public async Task DepotIsAddedEditedAndDeletedInTheSiteList()
        {
            // The second depot carries another site code, so it must stay out of the signed-in
            // site's list.
            using var host = new TestHost(With("depots",
                new JsonObject { ["id"] = 1, ["site"] = TestHost.SiteCode, ["depocode"] = "D1", ["deponame"] = "Depo Lama", ["address"] = "Jl. A" },
                new JsonObject { ["id"] = 2, ["site"] = "9999999", ["depocode"] = "D9", ["deponame"] = "Depo Lain", ["address"] = "Jl. Z" }));
            await host.SignIn();
            var fields = new Dictionary<string, string> { ["site"] = TestHost.SiteCode, ["depocode"] = "D3", ["deponame"] = "Depo Baru", ["address"] = "Jl. B" };
            // The response is the list page with a success toast. It holds the seeded depot and
            // the new one, but not the other site's depot.
            var added = await Text(host.Post("/Depo/InsertDepo", fields, "/Depo/InsertDepo"));
            Assert.Contains("Sukses Tambah Data", added);
            Assert.Contains("Depo Lama", added);
            Assert.Contains("Depo Baru", added);
            Assert.DoesNotContain("Depo Lain", added);

            // The new depot is read back as id 3, after the two seeded ids. The update then posts
            // the same fields with that id and a new name.
            Assert.Contains("value=\"Depo Baru\"", await host.Get("/Depo/UpdateDepo?id=3"));
            fields["id"] = "3";
            fields["deponame"] = "Depo Ubah";
            var edited = await Text(host.Post("/Depo/UpdateDepo", fields));
            Assert.Contains("Sukses Update Data", edited);
            Assert.Contains("Depo Ubah", edited);
            Assert.DoesNotContain("Depo Baru", edited);

            // The GET only shows a confirmation page with the record; the POST deletes it, and the
            // list keeps the seeded depot.
            Assert.Contains("Depo Ubah", await host.Get("/Depo/DeleteDepo?id=3"));
            var deleted = await Text(host.Post("/Depo/DeleteDepo", new Dictionary<string, string> { ["id"] = "3" }));
            Assert.Contains("Sukses Hapus Data", deleted);
            Assert.DoesNotContain("Depo Ubah", deleted);
            Assert.Contains("Depo Lama", deleted);
        }

        [Fact]
        public async Task TankerIsAddedEditedAndDeletedInTheList()
        {
            // capacity is a number in the seed but is posted as a form string below.
            using var host = new TestHost(With("tankers", new JsonObject { ["id"] = 1, ["site"] = TestHost.SiteCode, ["platnumber"] = "B 1 AA", ["drivername"] = "Joko", ["capacity"] = 8000 }));
            await host.SignIn();
            var fields = new Dictionary<string, string> { ["site"] = TestHost.SiteCode, ["platnumber"] = "B 2 BB", ["drivername"] = "Agus", ["capacity"] = "16000" };
            var added = await Text(host.Post("/Tanker/InsertTanker", fields, "/Tanker/InsertTanker"));
            Assert.Contains("Sukses Tambah Data", added);
            Assert.Contains("Joko", added);
            Assert.Contains("B 2 BB", added);

            // The added tanker is id 2, after the single seeded one.
            Assert.Contains("value=\"Agus\"", await host.Get("/Tanker/UpdateTanker?id=2"));
            fields["id"] = "2";
            fields["drivername"] = "Dedi";
            var edited = await Text(host.Post("/Tanker/UpdateTanker", fields));
            Assert.Contains("Sukses Update Data", edited);
            Assert.Contains("Dedi", edited);
            Assert.DoesNotContain("Agus", edited);

            Assert.Contains("Dedi", await host.Get("/Tanker/DeleteTanker?id=2"));
            // Deleting tanker 2 removes its plate, B 2 BB, from the list.
            var deleted = await Text(host.Post("/Tanker/DeleteTanker", new Dictionary<string, string> { ["id"] = "2" }));
            Assert.Contains("Sukses Hapus Data", deleted);
            Assert.DoesNotContain("B 2 BB", deleted);
        }

        [Fact]
        public async Task DongleIsAddedEditedAndDeletedInTheList()
        {
            var start = TestHost.Now.Date;
            using var host = new TestHost(With("dongles", new JsonObject { ["id"] = 1, ["site"] = TestHost.SiteCode, ["skid"] = "SK01", ["dongleid"] = "DGL-1", ["startdate"] = start.AddDays(-30).ToString("yyyy-MM-dd"), ["isactive"] = 1 }));
            await host.SignIn();
            // Dongle fields are posted with capitalised names, unlike the depot and tanker forms,
            // and dates are posted as yyyy-MM-dd.
            var fields = new Dictionary<string, string> { ["Site"] = TestHost.SiteCode, ["Skid"] = "SK02", ["DongleId"] = "DGL-2", ["StartDate"] = start.ToString("yyyy-MM-dd"), ["EndDate"] = start.AddYears(1).ToString("yyyy-MM-dd"), ["IsActive"] = "1" };
            var added = await Text(host.Post("/Dongle/Add", fields, "/Dongle/Add"));
            Assert.Contains("Sukses Simpan Data", added);
            Assert.Contains("DGL-1", added);
            Assert.Contains("<td>DGL-2</td>", added);
            // The list shows the end date reformatted as dd-MM-yyyy.
            Assert.Contains("<td>" + start.AddYears(1).ToString("dd-MM-yyyy") + "</td>", added);

            // The edit form gives the start date back as an input value in yyyy-MM-dd.
            Assert.Contains("value=\"" + start.ToString("yyyy-MM-dd") + "\"", await host.Get("/Dongle/Update?id=2"));
            fields["Id"] = "2";
            // IsActive 0 is listed as Tidak Aktif.
            fields["IsActive"] = "0";
            var edited = await Text(host.Post("/Dongle/Update", fields));
            Assert.Contains("Sukses Update Data", edited);
            Assert.Contains("Tidak Aktif", edited);

            Assert.Contains("DGL-2", await host.Get("/Dongle/Del?id=2"));
            // Dongle deletes also post Id with a capital letter, like the other dongle fields.
            var deleted = await Text(host.Post("/Dongle/Del", new Dictionary<string, string> { ["Id"] = "2" }));
            Assert.Contains("Sukses Delete Data", deleted);
            Assert.DoesNotContain("DGL-2", deleted);
        }

        [Fact]
        public async Task TerraIsAddedAndItsStatusChanged()
        {
            // lastupdate uses the sortable s format, yyyy-MM-ddTHH:mm:ss.
            using var host = new TestHost(With("terra", new JsonObject { ["id"] = 1, ["site"] = TestHost.SiteCode, ["status"] = 0, ["notes"] = "Tera lama", ["updateby"] = "spv@spbu.id", ["lastupdate"] = TestHost.Now.AddDays(-7).ToString("s") }));
            await host.SignIn();
            // No site is posted, yet the new record is listed alongside the seeded one.
            var added = await Text(host.Post("/Terra/AddTerra", new Dictionary<string, string> { ["status"] = "0", ["notes"] = "Tera nozzle 1.1" }, "/Terra/AddTerra"));
            Assert.Contains("Sukses Simpan Data", added);
            Assert.Contains("Tera lama", added);
            Assert.Contains("Tera nozzle 1.1", added);

            // The status form is opened by site, and it shows the notes of the added record, id 2.
            var form = "/Terra/UpdateStatus?site=" + TestHost.SiteCode;
            Assert.Contains("value=\"Tera nozzle 1.1\"", await host.Get(form));
            // Status 1 is listed as Sedang Tera, updateby becomes the signed-in account's email,
            // and the new notes replace the old ones on record 2.
            var changed = await Text(host.Post(form, new Dictionary<string, string> { ["id"] = "2", ["status"] = "1", ["notes"] = "Sedang ditera" }, form));
            Assert.Contains("Sukses Ubah Data", changed);
            Assert.Contains("<td>Sedang Tera</td>", changed);
            Assert.Contains("<td>" + TestHost.Email + "</td>", changed);
            Assert.DoesNotContain("Tera nozzle 1.1", changed);
        }

        [Fact]
        public async Task SavesThatTheServerRefusesShowTheFailureToast()
        {
            using var host = new TestHost(With("depots", new JsonObject { ["id"] = 1, ["site"] = TestHost.SiteCode, ["depocode"] = "D1", ["deponame"] = "Depo Lama" }));
            await host.SignIn();
            // A depot without depocode is refused and not listed. Each later post leaves out a
            // field of its own: depocode on the depot update, platnumber on both tanker saves, and
            // notes on the terra add.
            var depot = await Text(host.Post("/Depo/InsertDepo", new Dictionary<string, string> { ["site"] = TestHost.SiteCode, ["deponame"] = "Tanpa Kode" }, "/Depo/InsertDepo"));
            Assert.Contains("Gagal Tambah Data", depot);
            Assert.DoesNotContain("Tanpa Kode", depot);
            Assert.Contains("Gagal Update Data", await Text(host.Post("/Depo/UpdateDepo", new Dictionary<string, string> { ["id"] = "1", ["deponame"] = "Depo Ubah" })));
            Assert.Contains("Gagal Tambah Data", await Text(host.Post("/Tanker/InsertTanker", new Dictionary<string, string> { ["site"] = TestHost.SiteCode, ["drivername"] = "Agus" })));
            Assert.Contains("Gagal Update Data", await Text(host.Post("/Tanker/UpdateTanker", new Dictionary<string, string> { ["id"] = "1", ["drivername"] = "Agus" })));
            Assert.Contains("Gagal Simpan Data", await Text(host.Post("/Terra/AddTerra", new Dictionary<string, string> { ["status"] = "1" }, "/Terra/AddTerra")));
        }

        [Fact]
        public async Task SavesOfRecordsThatAreGoneShowTheFailureToast()
        {
            // Only the base data is loaded, so id 5 matches no depot, tanker or dongle.
            using var host = new TestHost();
            await host.SignIn();
            Assert.Contains("Gagal Update Data", await Text(host.Post("/Depo/UpdateDepo", new Dictionary<string, string> { ["id"] = "5", ["depocode"] = "D5", ["deponame"] = "Depo" })));
            Assert.Contains("Gagal Hapus Data", await Text(host.Post("/Tanker/DeleteTanker", new Dictionary<string, string> { ["id"] = "5" })));

            // DongleService reads the failure from the envelope's status false.
            Assert.Contains("Gagal Update Data", await Text(host.Post("/Dongle/Update", new Dictionary<string, string> { ["Id"] = "5", ["DongleId"] = "DGL-5" })));
            Assert.Contains("Gagal Delete Data", await Text(host.Post("/Dongle/Del", new Dictionary<string, string> { ["Id"] = "5" })));

            // A site without a calibration record has nothing to change.
            var form = "/Terra/UpdateStatus?site=" + TestHost.SiteCode;
            Assert.Contains("Gagal Ubah Data", await Text(host.Post(form, new Dictionary<string, string> { ["id"] = "0", ["status"] = "1" }, form)));
        }
    }
}
