/*
 * Login payload made of four strings: username, password, afm and code.
 */
namespace HRMobileAPIs.DTO.HRAPI
{
    public class LoginRequest
    {
        public string username { get; set; }

        public string password { get; set; }

        public string afm { get; set; }

        public string code { get; set; }
    }
}
