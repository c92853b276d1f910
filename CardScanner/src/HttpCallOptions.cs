/*
 * Authorized or unauthorized calls; IRestClient's GetAsync and PostAsync default to UnAuthorized.
 */
namespace CardScanner
{
    public enum HttpCallOptions
    {
        Authorized, 
        UnAuthorized,
    }
}
