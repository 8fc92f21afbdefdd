using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using BOSSDashboard.Models;
using BOSSDashboard.ServiceApi;
using BOSSDashboard.ServiceModel.Model.FilteringReport;
using BOSSDashboard.ServiceModel.Response;
using Microsoft.Extensions.Configuration;

namespace BOSSDashboard.Service
{
    /// <summary>
    /// The reports of the Report screens: rows fetched from OnereportAPI, figures computed here,
    /// PDFs rendered from HTML.
    /// </summary>
    public class ReportService
    {
        private readonly IConfiguration _config;
        private readonly DataRequest _Dr;

        public ReportService(IConfiguration config)
        {
            _config = config;
            _Dr = new DataRequest(config);
        }

        public Task<List<TransactionDto>> GetTransactionReport(TransactionReq req, string token)
        {
            return _Dr.Read<List<TransactionDto>>(HttpMethod.Post, "report/gettransactionreport", req, token);
        }

        public Task<List<DetectedCardModel>> GetDetectedCar(FilterDetectedCar filter, string token)
        {
            return _Dr.Read<List<DetectedCardModel>>(HttpMethod.Post, "anpr/getdetectedcar", filter, token);
        }

        public Task<byte[]> GenerateReportEndShift(ReportFilter filter, string name, string role) => throw new NotImplementedException();
        public Task<byte[]> GenerateReportSettlement(ReportFilter filter, string name, string role) => throw new NotImplementedException();
        public Task<byte[]> GenerateReportEndOfDay(ReportFilter filter, string name, string role) => throw new NotImplementedException();
        public Task<byte[]> GenerateReportSales(ReportSales filter, string name, string role) => throw new NotImplementedException();
        public Task<byte[]> GenerateReportTotalisator(ReportFilter filter, string name, string role) => throw new NotImplementedException();
        public Task<byte[]> GenerateReportTotalisatorEndOfDay(ReportTotalizatorEndOfDay filter, string name, string role) => throw new NotImplementedException();
        public Task<byte[]> GenerateReportTotalisatorPeriod(ReportTotalizatorPeriod filter, string name, string role) => throw new NotImplementedException();
        public Task<byte[]> GenerateReportTotalisatorJam(ReportTotalizatorPeriod filter, string name, string role) => throw new NotImplementedException();
        public Task<byte[]> GenerateReportKurset(ReportFilter filter, string name, string role) => throw new NotImplementedException();
        public Task<byte[]> GenerateReportKursetPeriode(FilterReportPeriode filter, string name, string role) => throw new NotImplementedException();
        public Task<byte[]> GenerateReportProduktivitas(ReportFilter filter, string name, string role) => throw new NotImplementedException();
        public Task<byte[]> reportproduktivitasperiod(Reportproductivity filter, string name, string role) => throw new NotImplementedException();
        public Task<byte[]> GenerateReportMultiPos(ReportFilter filter, string name, string role) => throw new NotImplementedException();
        public Task<byte[]> GenerateReceipt(string transactionnumber, string tanggal, string site) => throw new NotImplementedException();
        public Task<byte[]> GenerateReceiptPPOB(string number, int shift, string site) => throw new NotImplementedException();
        public Task<byte[]> GenerateRefund(string transactionnumber, string site) => throw new NotImplementedException();
        public Task<byte[]> GenerateDepositStruk(string id, string site) => throw new NotImplementedException();
    }
}
