/*
 * Checks and uses feature licenses with the session token and the first institution ID stored in
 * WelvitorAcademyViewModel. It asks for the user's license and reads the feature's entry from it.
 * A feature counts as valid only while it is enabled and under its limit.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using TELVAREN.Web.Flow.ApiModels;
using TELVAREN.Web.Flow.ApiUtils;

namespace TELVAREN.Web.Flow.ViewModels
{
    public class FeatureLicenseHelper
    {
        /// <summary>
        /// The values are the property names in the license response. A FeatureType missing from
        /// this dictionary throws KeyNotFoundException in IsUserFeatureLicenseValid.
        /// </summary>
        public static Dictionary<FeatureType, string> FEATURE_DICT = new Dictionary<FeatureType, string>()
        {
            { FeatureType.FEAT_CASTING, "casting" },
            { FeatureType.FEAT_SCREEN_RECORDING, "screenRecording" },
            { FeatureType.FEAT_HANDWRITING_RECO, "handwritingRecognition" },
            { FeatureType.FEAT_PDF_GENERATION, "pdfGeneration" },
            { FeatureType.FEAT_CLASS, "class" },
            { FeatureType.FEAT_LESSON_PLAN, "lessonPlan" },
            { FeatureType.FEAT_TEACHER, "teacher" },
            { FeatureType.FEAT_STUDENT, "student" },
            { FeatureType.FEAT_PAGES, "pages" },
            { FeatureType.FEAT_STORAGE, "storage" },
            { FeatureType.FEAT_CONTENT_SEARCH, "contentSearch" },
            { FeatureType.FEAT_CURR_CONTENT_SEARCH, "curriculumContentSearch" },
            { FeatureType.FEAT_LIVE_CONF_AUDIO, "liveConferenceWithAudio" },
            { FeatureType.FEAT_LIVE_CONF_AUDIO_VIDEO, "liveConferenceWithAudioAndVideo" },
        };

        public static async Task<bool> IsUserFeatureLicenseValid(FeatureType featureType)
        {
            // Login must have set AccessToken and InstitutionWelvitorID[0] before this call. Until
            // then the first ID is null.
            ExtendedAPIResponse resp = await WelvitorLoginViewModel.getUserFeatureLicense(
                WelvitorAcademyViewModel.AccessToken, WelvitorAcademyViewModel.InstitutionWelvitorID[0]);
            UserFeatureLicenseResp license = resp.Content as UserFeatureLicenseResp;
            if (!resp.IsSuccessStatusCode || license == null)
                return false;

            // The license object is turned into JSON and the feature's property is looked up by
            // name. A missing property gives null.
            FeatureRespModel feature = JObject.FromObject(license)[FEATURE_DICT[featureType]]?.ToObject<FeatureRespModel>();
            // Example: with UsedLimit 5 and TotalLimit 5 the result is false. With UsedLimit 4 and
            // the feature enabled it is true.
            return feature != null && feature.Enabled && feature.UsedLimit < feature.TotalLimit;
        }

        public static async Task IncrementFeatureLicense(FeatureType featureType)
        {
            // The response of the increment is not checked.
            await WelvitorLoginViewModel.IncrementFeatureLicense(
                new FeatureIncrementRequest(WelvitorAcademyViewModel.InstitutionWelvitorID[0], featureType),
                WelvitorAcademyViewModel.AccessToken);
        }
    }
}
