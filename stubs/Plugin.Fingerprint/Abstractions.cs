// Stand-in for Plugin.Fingerprint.Abstractions (a device sensor package, not served here): the
// request and result types FingerprintView uses.
namespace Plugin.Fingerprint.Abstractions;

public class AuthenticationRequestConfiguration
{
    public AuthenticationRequestConfiguration(string title, string reason)
    {
        Title = title;
        Reason = reason;
    }

    public string Title { get; }

    public string Reason { get; }

    // Lets the device unlock (PIN, pattern) stand in for a fingerprint.
    public bool AllowAlternativeAuthentication { get; set; }
}

public class FingerprintAuthenticationResult
{
    public FingerprintAuthenticationResultStatus Status { get; set; }

    public bool Authenticated => Status == FingerprintAuthenticationResultStatus.Succeeded;
}

public enum FingerprintAuthenticationResultStatus
{
    // First, so a result nobody filled in is a failure, never a success.
    Failed,
    Succeeded,
    Denied,
    Canceled,
    TooManyAttempts,
    NotAvailable
}
