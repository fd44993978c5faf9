using System;

using ValmeTec.Sports.Services.Utilities;
using ValmeTec.Sports.Services.TypeDefs.Request;

using Microsoft.AppEx.Sports.Schemas.Controls;
using System.Runtime.InteropServices.WindowsRuntime;

namespace ValmeTec.Sports.Services.Models.Common
{
    public sealed class MixedListControlDataModel : ISportsBaseDataModel
    {
        //
        // Summary:
        //     Default parser for list controller
        public MixedListControlDataModel(IUiQuery uiQuery, [ReadOnlyArray] Platform.ResponseData[] responseData)
        {
            IsValid = false;
            // Each check guards a null dereference; an empty array or a null first element leaves
            // the model invalid.
            if (responseData != null && responseData.Length > 0 && responseData[0] != null && responseData[0].DataObject != null)
            {
                BackendServiceName bsn = SportsHelperFunctions.GetServiceNameFromUiQuery(uiQuery);
                IViewControlSchema extendedData = SportsResponseParser.GetScenarioResponse<IViewControlSchema>(responseData[0].DataObject, uiQuery.LeagueName, bsn);

                if (extendedData == null)
                {
                    return;
                }

                // The fixed marker string is set only together with Data, so a null Type means no
                // parsed data.
                Type = "DataModelWrapper";
                Data = extendedData;
                IsValid = true;
            }
        }
        //
        // Summary:
        //     Gets or sets a value indicating whether this instance is valid.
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
