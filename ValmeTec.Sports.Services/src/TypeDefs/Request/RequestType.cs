/*
 * Enumerates two HTTP methods, POST with value 0 and GET with value 1.
 */
namespace ValmeTec.Sports.Services.TypeDefs.Request
{
    public enum RequestType
    {
        POST ,
        GET
    }    
}
