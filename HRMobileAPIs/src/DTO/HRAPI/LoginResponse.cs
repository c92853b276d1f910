/*
 * Login result that holds the token, logo and refresh strings.
 */
namespace HRMobileAPIs.DTO.HRAPI
{
    public class LoginResponse
    {
        public string token { get; set; }
        public string logo { get; set; }

        public string refresh { get; set; }


    }
}
