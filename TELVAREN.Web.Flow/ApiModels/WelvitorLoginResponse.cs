/*
 * Login reply shapes. WelvitorLoginResponse wraps a WelvitorLoginRespModel under "data" with
 * token, user, institute, role and notification fields; WelvitorQrLoginResponse nests the same
 * model two levels down; WelvitorDefaultLoginResponse is a flat token and email pair.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace TELVAREN.Web.Flow.ApiModels
{
    public class WelvitorLoginRespModel
    {
        [JsonProperty("message")]
        public string message;

        [JsonProperty("access_token")]
        public string accessToken;

        [JsonProperty("welvitor_id")]
        public string welvitor_id;

        [JsonProperty("userId")]
        public string userId;

        [JsonProperty("first_name")]
        public string first_name;

        [JsonProperty("last_name")]
        public string last_name;

        [JsonProperty("user_photo")]
        public string user_photo;

        [JsonProperty("instituteId")]
        public string instituteId;

        [JsonProperty("instituteName")]
        public string instituteName;

        [JsonProperty("instituteWelvitorId")]
        public string instituteWelvitorId;

        [JsonProperty("institute_photo")]
        public string institute_photo;

        /// <summary>
        /// userRoles stays null when the key is absent, so a role membership check needs a null
        /// guard first.
        /// </summary>
        [JsonProperty("userRoles")]
        public List<string> userRoles;

        [JsonProperty("notificationToken")]
        public string notificationToken;

        [JsonProperty("cbmsToken")]
        public string cbmsToken;
    }

    public class WelvitorLoginResponse
    {
        [JsonProperty("data")]
        public WelvitorLoginRespModel publics;
    }

    /// <summary>
    /// The outer "message" key holds this object and its own "message" key holds the full login
    /// model, so the token is read at message.message.accessToken.
    /// </summary>
    public class WelvitorQrLoginRespModel
    {
        [JsonProperty("message", NullValueHandling = NullValueHandling.Ignore)]
        public WelvitorLoginRespModel message;

        [JsonProperty("title", NullValueHandling = NullValueHandling.Ignore)]
        public string title;

        [JsonProperty("instituteName", NullValueHandling = NullValueHandling.Ignore)]
        public string instituteName;

        [JsonProperty("deviceName", NullValueHandling = NullValueHandling.Ignore)]
        public string deviceName;

        /// <summary>
        /// date is a non-nullable DateTime; Ignore lets a JSON null pass by leaving
        /// DateTime.MinValue instead of throwing.
        /// </summary>
        [JsonProperty("date", NullValueHandling = NullValueHandling.Ignore)]
        public DateTime date;

        [JsonProperty("instituteId", NullValueHandling = NullValueHandling.Ignore)]
        public string instituteId;

        [JsonProperty("id", NullValueHandling = NullValueHandling.Ignore)]
        public string id;
    }

    public class WelvitorQrLoginResponse
    {
        [JsonProperty("message")]
        public WelvitorQrLoginRespModel message;
    }

    public class WelvitorDefaultLoginResponse
    {
        [JsonProperty("access_token")]
        public string accessToken;

        [JsonProperty("email")]
        public string email;
    }
}
