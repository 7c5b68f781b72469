/*
 * Payment options for a package nest several levels deep. The reply lists payment types, each type
 * lists validity periods, and each period lists vendors with price and item details. String fields
 * start empty, while the three lists have no initializer and stay null when the reply omits them.
 * JsonProperty attributes map the capitalized JSON keys onto the lowercase fields.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Dramevio.Common.Requests.Purchase
{
    public class PackagePaymentResponse
    {
        [JsonProperty("PaymentTypes")]
        public List<PaymentType> paymentTypes;
        [JsonProperty("packageName")]
        public string packageName = string.Empty;
        public string packagePhoto = string.Empty;
    }

	public class PaymentType
    {
		public string Name = string.Empty;
        public string Description = string.Empty;
        [JsonProperty("ValidityPeriods")]
        public List<ValidityPeriod> validityPeriods;
    }

    public class ValidityPeriod
    {
        public string optionId = string.Empty;
        public string validDays = string.Empty;
        public string price = string.Empty;
        public string durationHours = string.Empty;
        [JsonProperty("Vendors")]
        public List<Vendor> vendors;
    }

	public class Vendor
    {
        public string paymentURL = string.Empty;
        public string displayAmount = string.Empty;
        public string itemGroupId = string.Empty;
        public string venderId = string.Empty;
        public string itemId = string.Empty;
        public string currency = string.Empty;
        public string venderName = string.Empty;        
    }
}
