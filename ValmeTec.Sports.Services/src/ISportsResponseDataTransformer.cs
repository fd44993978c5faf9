/*
 * Contract for rewriting a ResponseData result according to an IUiQuery.
 */
using Platform;
using ValmeTec.Sports.Services.TypeDefs.Request;

namespace ValmeTec.Sports.Services
{
    public interface ISportsResponseDataTransformer
    {
        ResponseData Transform(ResponseData dataResponse, IUiQuery uiQuery);
    }
}
