namespace Brimeto.ID
{
    /// <summary>
    /// Where a device sign-in stands. The names from AUTHORIZATION_PENDING on are the device flow's
    /// error codes, parsed from the token endpoint's "error".
    /// </summary>
    public enum DeviceAuthorizationStatus
    {
        NONE,
        ACCESS_GRANTED,
        AUTHORIZATION_PENDING,
        SLOW_DOWN,
        ACCESS_DENIED,
        EXPIRED_TOKEN,
        CODE_EXPIRED = EXPIRED_TOKEN
    }
}
