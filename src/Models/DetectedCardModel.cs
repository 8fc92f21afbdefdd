/*
 * Plain data holder for one detection record: a long id, transaction, operator, camera and license
 * text, a detection time, an int deleted field, and a validated license number and site that may
 * be null.
 */
using System;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Rendering;
using System.ComponentModel.DataAnnotations;

namespace BOSSDashboard.Models
{
    public class DetectedCardModel
    {
        public long id { get; set; }
        public string transaction_number { get; set; }
        public string operator_name { get; set; }

        public DateTime detection_time { get; set; }
        public string camera_source { get; set; }
        public string license_number { get; set; }
        public int deleted { get; set; }
        public string? validated_license_number { get; set; }
        public string? site { get; set; }
    }
}
