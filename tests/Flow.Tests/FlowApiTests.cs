using System;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using TELVAREN.Web.Flow;
using TELVAREN.Web.Flow.ApiModels;
using TELVAREN.Web.Flow.ApiUtils;
using TELVAREN.Web.Flow.ViewModels;
using TestSupport;
using Xunit;

namespace Flow.Tests
{
    // One class: the view models keep their clients and session in statics.
    public class FlowApiTests
    {
        /// <summary>
        /// The address is set before changeHttpClient(false), and the tests rely on that order so
        /// their requests reach this server.
        /// </summary>
        private static LoopbackServer StartLoginServer()
        {
            var server = new LoopbackServer();
            UrlUtils.welvitorLogin_URL = server.Url;
            WelvitorLoginViewModel.changeHttpClient(false);
            return server;
        }

        [Fact]
        public async Task Login_SendsNewtonsoftNames_AndMapsAnswer()
        {
            using (var server = StartLoginServer())
            {
                server.Body = "{\"data\":{\"access_token\":\"tok-1\",\"welvitor_id\":\"w-7\",\"userRoles\":[\"teacher\"]}}";

                // The request field names are checked as email, password and role.
                ExtendedAPIResponse resp = await WelvitorLoginViewModel.validateUserLogin("t@school.example", "secret", "teacher");

                Assert.Equal("POST", server.Method);
                Assert.Equal("/api/v1/galileo/login", server.Path);
                JObject sent = JObject.Parse(server.RequestBody);
                Assert.Equal("t@school.example", (string)sent["email"]);
                Assert.Equal("secret", (string)sent["password"]);
                Assert.Equal("teacher", (string)sent["role"]);

                Assert.True(resp.IsSuccessStatusCode);
                var login = Assert.IsType<WelvitorLoginResponse>(resp.Content);
                // data.access_token in the answer lands in publics.accessToken.
                Assert.Equal("tok-1", login.publics.accessToken);
                Assert.Equal("w-7", login.publics.welvitor_id);
            }
        }

        [Fact]
        public async Task UserClasses_SendsHeaders_AndMapsList()
        {
            using (var server = StartLoginServer())
            {
                server.Body = "{\"data\":[{\"name\":\"7A\",\"welvitorId\":\"c1\"},{\"name\":\"7B\",\"welvitorId\":\"c2\"}]}";

                ExtendedAPIResponse resp = await WelvitorLoginViewModel.getUserClasses("tok-1", "u-1", "inst-1");

                Assert.Equal("GET", server.Method);
                Assert.Equal("/api/v1/admin/class/getUserClasses", server.Path);
                Assert.Equal("tok-1", server.Headers["access_token"]);
                // The role header is always "instructor", whatever the caller.
                Assert.Equal("instructor", server.Headers["role"]);
                Assert.Equal("u-1", server.Headers["user_welvitor_id"]);
                Assert.Equal("inst-1", server.Headers["institute_welvitor_id"]);

                var classes = Assert.IsType<WelvitorUserClassesResponse>(resp.Content);
                // The classes keep the order they have in the answer.
                Assert.Equal(new[] { "c1", "c2" }, classes.listofclasses.Select(c => c.welvitorId));
            }
        }

        [Fact]
        public async Task HttpError_ReachesErrorAndStatus()
        {
            using (var server = StartLoginServer())
            {
                server.Status = 401;
                server.Body = "{\"message\":\"invalid token\"}";

                // An HTTP error throws nothing: the status is kept, Content is null, and Error
                // contains the code.
                ExtendedAPIResponse resp = await WelvitorLoginViewModel.getUserStudents("bad", "c1");

                Assert.False(resp.IsSuccessStatusCode);
                Assert.Equal(HttpStatusCode.Unauthorized, resp.StatusCode);
                Assert.Null(resp.Content);
                Assert.Contains("401", resp.Error);
            }
        }

        [Fact]
        public async Task NoServer_ExceptionReachesError()
        {
            // The server is disposed first, so the port refuses connections, and the exception
            // must end up in Error instead of being thrown.
            var server = new LoopbackServer();
            server.Dispose();
            UrlUtils.welvitorLogin_URL = server.Url;
            WelvitorLoginViewModel.changeHttpClient(false);

            ExtendedAPIResponse resp = await WelvitorLoginViewModel.logOutCurrentUser("tok");

            Assert.False(resp.IsSuccessStatusCode);
            Assert.False(string.IsNullOrEmpty(resp.Error));
        }

        /// <summary>
        /// A feature is valid only when it is enabled and used is below total: 2 of 3 passes, 3 of
        /// 3 fails, and a disabled feature always fails.
        /// </summary>
        [Theory]
        [InlineData(true, 2, 3, true)]
        [InlineData(true, 3, 3, false)]
        [InlineData(false, 0, 3, false)]
        public async Task FeatureLicense_ValidOnlyWhenEnabledAndUnderLimit(bool enabled, int used, int total, bool expected)
        {
            using (var server = StartLoginServer())
            {
                // The helper reads the token and the institute id from these statics, and the id
                // comes back in the instituteid header.
                WelvitorAcademyViewModel.AccessToken = "tok-1";
                WelvitorAcademyViewModel.InstitutionWelvitorID[0] = "inst-1";
                // Math is read from the handwritingRecognition entry. The pages entry, always
                // valid, shows that the right key is picked.
                server.Body = "{\"handwritingRecognition\":{\"enabled\":" + enabled.ToString().ToLower() +
                    ",\"usedLimit\":" + used + ",\"totalLimit\":" + total + "},\"pages\":{\"enabled\":true,\"usedLimit\":0,\"totalLimit\":9}}";

                bool valid = await FeatureLicenseHelper.IsUserFeatureLicenseValid(FeatureType.Math);

                Assert.Equal(expected, valid);
                Assert.Equal("/api/v1/license/read", server.Path);
                Assert.Equal("inst-1", server.Headers["instituteid"]);
            }
        }

        [Fact]
        public async Task FeatureLicense_RefusedWhenServerFails()
        {
            using (var server = StartLoginServer())
            {
                server.Status = 500;
                // A failing server counts as not licensed.
                Assert.False(await FeatureLicenseHelper.IsUserFeatureLicenseValid(FeatureType.FEAT_PAGES));
            }
        }

        [Fact]
        public async Task FeatureIncrement_SendsDictName()
        {
            using (var server = StartLoginServer())
            {
                WelvitorAcademyViewModel.AccessToken = "tok-1";
                WelvitorAcademyViewModel.InstitutionWelvitorID[0] = "inst-1";
                server.Body = "{\"message\":\"ok\"}";

                await FeatureLicenseHelper.IncrementFeatureLicense(FeatureType.Math);

                Assert.Equal("/api/v1/license/increment", server.Path);
                JObject sent = JObject.Parse(server.RequestBody);
                // The type is sent under its dictionary name, with a step of 1.
                Assert.Equal("handwritingRecognition", (string)sent["type"]);
                Assert.Equal("inst-1", (string)sent["instituteId"]);
                Assert.Equal(1, (int)sent["incrementBy"]);
            }
        }

        [Fact]
        public async Task ProductRegistered_PostsToRegisterUrl_AndReadsRefusal()
        {
            using (var server = new LoopbackServer())
            {
                // This client uses its own address, so StartLoginServer is not needed.
                UrlUtils.tutorPlusProductRegisterUrl = server.Url + "default/REGISTER";
                server.Body = "{\"exists\":false}";

                bool registered = await new TutorPlusRegisterViewModel().IsProductRegistered(
                    new IsProductRegisteredReqBody() { productSerial = "SN-1", hardwareId = "HW-1" });

                // An answer of "exists": false means not registered.
                Assert.False(registered);
                Assert.Equal("/default/REGISTER", server.Path);
                // The Auth header is the fixed value "allow".
                Assert.Equal("allow", server.Headers["Auth"]);
                JObject sent = JObject.Parse(server.RequestBody);
                Assert.Equal("deviceExist", (string)sent["operation"]);
                Assert.Equal("SN-1", (string)sent["productSerial"]);
            }
        }

        [Fact]
        public void FeatureDict_NamesEveryFeature()
        {
            // A FeatureType added without a name fails here, not at its first lookup.
            foreach (FeatureType t in Enum.GetValues(typeof(FeatureType)))
                Assert.True(FeatureLicenseHelper.FEATURE_DICT.ContainsKey(t), t.ToString());
        }
    }
}
