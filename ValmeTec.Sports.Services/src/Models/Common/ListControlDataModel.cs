using System;

using ValmeTec.Sports.Services.Utilities;
using ValmeTec.Sports.Services.TypeDefs.Request;

using Microsoft.AppEx.Sports.Schemas.Controls;

using System.Runtime.InteropServices.WindowsRuntime;

namespace ValmeTec.Sports.Services.Models.Common
{
    public sealed class ListControlDataModel : ISportsBaseDataModel
    {
        // Summary:
        //     Default parser for list controller
        public ListControlDataModel(IUiQuery uiQuery, [ReadOnlyArray] Platform.ResponseData[] responseData)
        {
            IsValid = false;
            // Each of these checks guards a null dereference on the way to DataObject; an empty
            // array or a null first element leaves the model invalid.
            if (responseData != null && responseData.Length > 0 && responseData[0] != null && responseData[0].DataObject != null)
            {
                BackendServiceName bsn = SportsHelperFunctions.GetServiceNameFromUiQuery(uiQuery);
                IViewControlSchema extendedData = SportsResponseParser.GetScenarioResponse<IViewControlSchema>(responseData[0].DataObject, uiQuery.LeagueName, bsn);

                if (extendedData == null)
                {
                    return;
                }

                // Type is a fixed marker set only on success, so a null Type goes with an invalid
                // model.
                Type = "DataModelWrapper";
                Data = extendedData;
                IsValid = true;
            }
        }

        /// <summary>
        /// HashCode is never set here and keeps its default of zero.
        /// </summary>
        public bool IsValid { get; set; }
        //
        // Summary:
        //     Gets or sets the type.
        public string Type { get; set; }
        //
        // Summary:
        //     Gets the data.
        public IViewControlSchema Data { get; private set; }
        //
        // Summary:
        //     Gets or sets the hash code.
        public long HashCode { get; set; }
        //
        // Summary:
        //     Flag determines whether the response is stale or not
        public bool IsStaleResponse { get; set; }
        //
        // Summary:
        //     Last Update time in the response
        public DateTimeOffset LastUpdateTime { get; set; }
        //
        // Summary:
        //     Flag to determine if the progress response already exists.
        public bool ProgressResponseNotModified { get; set; } 
    }
}
