/*
 * Builds the body for a feature-count increment, turning a FeatureType into its string through
 * FeatureLicenseHelper.FEATURE_DICT.
 */
using TELVAREN.Web.Flow.ViewModels;
using Newtonsoft.Json;
using System;

namespace TELVAREN.Web.Flow.ApiModels
{
    public class FeatureIncrementRequest
    {
        [JsonProperty("instituteId")]
        public String instituteId;
        [JsonProperty("type")]
        public String type;
        [JsonProperty("incrementBy")]
        public int incrementBy;

        /// <summary>
        /// incrBy defaults to 1, so passing only the institute and feature type asks for an
        /// increment of one.
        /// </summary>
        public FeatureIncrementRequest(String institute_id, FeatureType featuretype, int incrBy = 1)
        {
            instituteId = institute_id;
            type = FeatureLicenseHelper.FEATURE_DICT[featuretype];
            incrementBy = incrBy;
        }
    }
}
