/*
 * Models for a user's licence and feature limits. Most features share FeatureRespModel, which
 * holds an enabled flag with used and total limits, while storage has its own model and a separate
 * one-field class carries the message of an increment call. Unlike the other reply models, these
 * use PascalCase properties, and each one is still bound to a camelCase JSON key.
 */
using System;
using Newtonsoft.Json;

namespace TELVAREN.Web.Flow.ApiModels
{
    public class UserFeatLicIncrementResp
    {
        [JsonProperty("message")] public string Message;
    }

    public class UserFeatureLicenseResp
    {
        [JsonProperty("casting")] public FeatureRespModel Casting { get; set; }
        [JsonProperty("screenRecording")] public FeatureRespModel ScreenRecording { get; set; }
        [JsonProperty("handwritingRecognition")] public FeatureRespModel HandwritingRecognition { get; set; }
        [JsonProperty("pdfGeneration")] public FeatureRespModel PdfGeneration { get; set; }
        [JsonProperty("class")] public FeatureRespModel Class { get; set; }
        [JsonProperty("lessonPlan")] public FeatureRespModel LessonPlan { get; set; }
        [JsonProperty("teacher")] public FeatureRespModel Teacher { get; set; }
        [JsonProperty("student")] public FeatureRespModel Student { get; set; }
        [JsonProperty("pages")] public FeatureRespModel Pages { get; set; }
        [JsonProperty("storage")] public StorageRespModel Storage { get; set; }
        [JsonProperty("accountType")] public string AccountType { get; set; }
        [JsonProperty("isActivated")] public bool IsActivated { get; set; }
        [JsonProperty("instituteId")] public string InstituteId { get; set; }
        [JsonProperty("contentSearch")] public FeatureRespModel ContentSearch { get; set; }
        [JsonProperty("curriculumContentSearch")] public FeatureRespModel CurriculumContentSearch { get; set; }
        /// <summary>
        /// A non-nullable DateTimeOffset: a missing key leaves the default value, and a JSON null
        /// makes deserialization throw.
        /// </summary>
        [JsonProperty("expiresAt")] public DateTimeOffset ExpiresAt { get; set; }
        [JsonProperty("liveConferenceWithAudio")] public FeatureRespModel LiveConferenceWithAudio { get; set; }
        [JsonProperty("liveConferenceWithAudioAndVideo")] public FeatureRespModel LiveConferenceWithAudioAndVideo { get; set; }
        [JsonProperty("planName")] public string PlanName { get; set; }
    }

    public class FeatureRespModel
    {
        [JsonProperty("enabled")] public bool Enabled { get; set; }
        /// <summary>
        /// Both limits are long, and nothing here checks that UsedLimit stays at or below
        /// TotalLimit.
        /// </summary>
        [JsonProperty("usedLimit")] public long UsedLimit { get; set; }
        [JsonProperty("totalLimit")] public long TotalLimit { get; set; }
        /// <summary>
        /// UnitForLimit and LimitInMinutes are left out of written JSON when null; because
        /// LimitInMinutes is nullable, an absent limit stays distinct from zero.
        /// </summary>
        [JsonProperty("unitForLimit", NullValueHandling = NullValueHandling.Ignore)] public string UnitForLimit { get; set; }
        [JsonProperty("limitInMinutes", NullValueHandling = NullValueHandling.Ignore)] public long? LimitInMinutes { get; set; }
    }

    public class StorageRespModel
    {
        /// <summary>
        /// The s3uuid value must be a parsable GUID string, or deserializing the whole reply
        /// throws.
        /// </summary>
        [JsonProperty("s3uuid")] public Guid S3Uuid { get; set; }
        [JsonProperty("restrictByUserType")] public string RestrictByUserType { get; set; }
        [JsonProperty("perUserStorageLimit")] public long PerUserStorageLimit { get; set; }
        [JsonProperty("maxLimit")] public long MaxLimit { get; set; }
        [JsonProperty("storageUsed")] public long StorageUsed { get; set; }
        [JsonProperty("storageLimit")] public long StorageLimit { get; set; }
    }
}
