/*
 * Turns a raw response string into a ResponseData for the platform download pipeline. With
 * pass-through on, no data object is kept and only the failure flag is set, which is checked only
 * for the AppConfigV1 service. Otherwise the JSON is parsed as an SdiResponse, and its results
 * become the data object and list. AppConfigV1 responses are judged more loosely on the parsing
 * path and more strictly on the pass-through path.
 */
using Microsoft.AppEx.Sports.SportsEnums;
using ValmeTec.Sports.Services.TypeDefs.Request;
using ValmeTec.Sports.Services.Utilities;
using Platform.Utilities;
using Platform;
using SportsSchemas = Microsoft.AppEx.Sports.Schemas;

namespace ValmeTec.Sports.Services
{
    public sealed class SportsDataTransformer : IDataTransform
    {
        public SportsDataTransformer(League leagueType, BackendServiceName backendService, bool passThroughTransform)
        {
            LeagueType = leagueType;
            BackendService = backendService;
            PassThroughTransform = passThroughTransform;
        }

        public League LeagueType { get; private set; }
        public BackendServiceName BackendService { get; private set; }
        public bool PassThroughTransform { get; private set; }

        public ResponseData TransformData(string data)
        {
            if (PassThroughTransform)
            {
                return PassThroughTransformer(data);
            }

            // Starts as failed, so every early return below reports failure; only the success
            // branch clears it.
            var responseData = new ResponseData
            {
                ResponseFailed = true
            };
            var sdiResponse = Json.Deserialize<SportsSchemas.Sdi.SdiResponse>(data);
            if (sdiResponse != null && sdiResponse.Results != null && sdiResponse.Results.Count > 0)
            {
                // Results count as valid when at least one entry is non-null; for example [null,
                // r] passes, while [null, null] does not.
                var hasValidResults = false;
                foreach (var result in sdiResponse.Results)
                {
                    if (result != null)
                    {
                        hasValidResults = true;
                        break;
                    }
                }
                // AppConfigV1 skips the null-entry check, so a list holding only nulls still
                // succeeds for that service.
                if (BackendService != BackendServiceName.AppConfigV1 && !hasValidResults)
                {
                    return responseData;
                }
                responseData.DataObject = sdiResponse;
                responseData.DataObjectList = sdiResponse.Results;
                responseData.ResponseFailed = false;
                return responseData;
            }

            return responseData;
        }

        /// <summary>
        /// Platform will ask to transform data to a type which is needed by the DataManager, even if raw data is needed.
        /// </summary>
        private ResponseData PassThroughTransformer(string data)
        {
            var responseData = new ResponseData
            {
                ResponseFailed = false
            };

            //Even if passthrough is set to true, AppConfig V1 needs to be checked for valid response else 404 does not fire
            if (BackendService == BackendServiceName.AppConfigV1)
            {
                responseData.ResponseFailed = !IsValidSdiResponse(data);
            }

            return responseData;
        }

        private bool IsValidSdiResponse(string data)
        {
            // This is stricter than TransformData: only the first entry is checked, so [null, r]
            // fails here, and null or empty data fails without being parsed.
            SportsSchemas.Sdi.SdiResponse sdiResponse = string.IsNullOrEmpty(data) ? null : Json.Deserialize<SportsSchemas.Sdi.SdiResponse>(data);

            if (sdiResponse != null && sdiResponse.Results != null &&
                sdiResponse.Results.Count > 0 && sdiResponse.Results[0] != null)
            {
                return true;
            }
            return false;
        }
    }
}
