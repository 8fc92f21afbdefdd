/*
 * Wraps the API's shift endpoints behind DataRequest. It reads a site's shift work days, the shift
 * definitions of a site and one shift by id, and it creates, updates and deletes a shift. Each
 * call forwards the caller's token. Reads go through Read with the expected type named per call;
 * writes go through Save and return the int it gives back.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using BOSSDashboard.Models;
using BOSSDashboard.ServiceApi;
using BOSSDashboard.ServiceModel.Model;
using BOSSDashboard.ServiceModel.Model.FilteringReport;
using Microsoft.Extensions.Configuration;

namespace BOSSDashboard.Service
{
    /// <summary>
    /// The shift definitions of a site and the shift windows of a business date.
    /// </summary>
    public class ShiftService
    {
        private readonly DataRequest _Dr;

        public ShiftService(IConfiguration config)
        {
            _Dr = new DataRequest(config);
        }

        public Task<List<ShiftWorkDay>> GetShiftSite(ReportFilter filter, string token)
        {
            return _Dr.Read<List<ShiftWorkDay>>(HttpMethod.Post, "shift/getshiftworkday", filter, token);
        }

        public Task<List<ShiftSite>> GetShiftSiteDetail(string site, string token)
        {
            // The site code is URL-escaped, with null sent as an empty query value.
            return _Dr.Read<List<ShiftSite>>(HttpMethod.Get, "shift/getbysite?site=" + Uri.EscapeDataString(site ?? ""), null, token);
        }

        public Task<ShiftData> GetShiftById(int id, string token)
        {
            // The id is an int, so it is placed in the query without escaping.
            return _Dr.Read<ShiftData>(HttpMethod.Get, "shift/getbyid?id=" + id, null, token);
        }

        public Task<int> SaveShift(ShiftData shift, string token)
        {
            return _Dr.Save(HttpMethod.Post, "shift", shift, token);
        }

        public Task<int> UpdateShift(ShiftData shift, string token)
        {
            return _Dr.Save(HttpMethod.Put, "shift", shift, token);
        }

        public Task<int> DeleteShift(ShiftData shift, string token)
        {
            // Delete sends only the shift's id in the query string and no body; the other fields
            // of the ShiftData are not used.
            return _Dr.Save(HttpMethod.Delete, "shift?id=" + shift.id, null, token);
        }
    }
}
