namespace Brimeto.ID
{
    /// <summary>
    /// The token endpoint's JSON answer; expires_in is in seconds.
    /// </summary>
    public class TokenResponse
    {
        public string access_token { get; set; }
        public string refresh_token { get; set; }
        public string id_token { get; set; }
        public int expires_in { get; set; }
    }
}
