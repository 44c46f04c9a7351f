/*
 * Oauth2AuthResponse holds the three fields of an OAuth 2.0 token reply, named in snake_case to
 * match the JSON keys; GetOauth2TokenResponse wraps one as a read-only Token set at construction.
 */
namespace Autodesk.ProcessPower.CloudService.Web
{
    public class Oauth2AuthResponse
    {
        public string token_type { get; set; }
        public int expires_in { get; set; }
        public string access_token { get; set; }
    }

    public class GetOauth2TokenResponse : P360Response
    {
        private Oauth2AuthResponse m_token;

        public GetOauth2TokenResponse(Oauth2AuthResponse token)
        {
            m_token = token;
        }

        public Oauth2AuthResponse Token
        {
            get { return m_token; }
        }
    }
}
