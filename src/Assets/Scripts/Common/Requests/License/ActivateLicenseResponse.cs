/*
 * Reply to license activation: status strings, count fields kept as strings, lists of granted
 * packages and features, and a role with its congratulation message.
 */
using Dramevio.Common.Requests.Core;
using System.Collections.Generic;

namespace Dramevio.Common.Requests.License
{
    public class ActivateLicenseResponse : DataResponse
    {
        public string LicenseType;
        public string Result;
        public string Description;
        public string ErrorCode;
        /// <summary>
        /// These counts arrive as strings and need parsing before use as numbers.
        /// </summary>
        public string ValidNum;
        public string ValidFeatureNum;
        public List<LicensePackage> Packages;
        public List<LicenseFeature> Features;
        public LicenseRole Role;

        /// <summary>
        /// Packages and features share the same four-string shape and differ only in PackageId
        /// versus FeatureId.
        /// </summary>
        public class LicensePackage
        {
            public string Name;
            public string Duration;
            public string LimitHour;
            public string PackageId;
        }
        public class LicenseFeature
        {
            public string Name;
            public string Duration;
            public string LimitHour;
            public string FeatureId;
        }
        public class LicenseRole
        {
            public string role;            
            public string congratulationMessage;
        }
    }
}
