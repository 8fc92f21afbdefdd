// Stand-in for the NToastNotify package, which no registry here serves: only the members that the
// dashboard calls. A message added during a request is kept in TempData, so it survives a redirect,
// and the layout draws it through the NToastNotify view component on the next page it renders.
using System.Collections.Generic;
using System.Text.Encodings.Web;
using System.Text.Json;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Html;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.ViewComponents;
using Microsoft.AspNetCore.Mvc.ViewFeatures;
using Microsoft.Extensions.DependencyInjection;

namespace NToastNotify
{
    /// <summary>
    /// Timeout: seconds that the message stays on the page.
    /// </summary>
    public class NotyOptions
    {
        public int Timeout { get; set; }
    }

    public class ToastrOptions
    {
        /// <summary>
        /// This stub stores ProgressBar but never draws it; in NToastNotify with toastr, true shows
        /// a progress bar on each message.
        /// </summary>
        public bool ProgressBar { get; set; }
        public string PositionClass { get; set; }
    }

    public static class ToastPositions
    {
        public const string TopRight = "toast-top-right";
    }

    public interface IToastNotification
    {
        void AddSuccessToastMessage(string message, NotyOptions options = null);
        void AddErrorToastMessage(string message, NotyOptions options = null);
    }

    public class Toast
    {
        public string Type { get; set; }
        public string Message { get; set; }
        public int Timeout { get; set; }
    }

    internal class ToastNotification : IToastNotification
    {
        internal const string Key = "NToastNotify";
        private readonly IHttpContextAccessor _accessor;
        private readonly ITempDataDictionaryFactory _tempData;

        public ToastNotification(IHttpContextAccessor accessor, ITempDataDictionaryFactory tempData)
        {
            _accessor = accessor;
            _tempData = tempData;
        }

        public void AddSuccessToastMessage(string message, NotyOptions options = null) => Add("success", message, options);

        public void AddErrorToastMessage(string message, NotyOptions options = null) => Add("error", message, options);

        private void Add(string type, string message, NotyOptions options)
        {
            var tempData = _tempData.GetTempData(_accessor.HttpContext);
            var toasts = Read(tempData);
            toasts.Add(new Toast { Type = type, Message = message, Timeout = options?.Timeout ?? 3 });
            tempData[Key] = JsonSerializer.Serialize(toasts);
        }

        internal static List<Toast> Read(ITempDataDictionary tempData)
        {
            return tempData[Key] is string json ? JsonSerializer.Deserialize<List<Toast>>(json) : new List<Toast>();
        }
    }

    /// <summary>
    /// Draws the pending messages, each removed after its timeout, and clears them.
    /// </summary>
    public class NToastNotifyViewComponent : ViewComponent
    {
        private readonly ToastrOptions _options;

        public NToastNotifyViewComponent(ToastrOptions options)
        {
            _options = options;
        }

        public IViewComponentResult Invoke()
        {
            var html = "";
            foreach (var toast in ToastNotification.Read(TempData))
            {
                html += $"<div class=\"toast toast-{toast.Type}\" data-timeout=\"{toast.Timeout}\">{HtmlEncoder.Default.Encode(toast.Message)}</div>";
            }
            // This stub writes plain divs plus a timer script that removes them. NToastNotify
            // instead emits script that shows each message through the toastr JavaScript library,
            // which supplies the styling for the position class.
            return new HtmlContentViewComponentResult(new HtmlString(
                $"<div class=\"toast-container {_options.PositionClass}\">{html}</div>" +
                "<script>document.querySelectorAll('.toast[data-timeout]').forEach(t => setTimeout(() => t.remove(), t.dataset.timeout * 1000));</script>"));
        }
    }

    public static class MvcBuilderExtensions
    {
        public static IMvcBuilder AddNToastNotifyToastr(this IMvcBuilder builder, ToastrOptions options)
        {
            builder.Services.AddHttpContextAccessor();
            builder.Services.AddSingleton(options);
            builder.Services.AddScoped<IToastNotification, ToastNotification>();
            builder.AddApplicationPart(typeof(NToastNotifyViewComponent).Assembly);
            return builder;
        }
    }
}
