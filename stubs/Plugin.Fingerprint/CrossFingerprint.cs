// Stand-in for Plugin.Fingerprint's CrossFingerprint (a device sensor, not served here): there is
// no fingerprint sensor, so every prompt gets the answer held in Answer; unless a test or host
// sets it, that is NotAvailable and no fingerprint is accepted.
using Plugin.Fingerprint.Abstractions;

namespace Plugin.Fingerprint;

public static class CrossFingerprint
{
    public static FingerprintSensor Current { get; } = new FingerprintSensor();
}

public class FingerprintSensor
{
    // The outcome of every following prompt (test/host hook).
    public FingerprintAuthenticationResultStatus Answer { get; set; } = FingerprintAuthenticationResultStatus.NotAvailable;

    public async Task<FingerprintAuthenticationResult> AuthenticateAsync(AuthenticationRequestConfiguration authRequestConfig)
    {
        ArgumentNullException.ThrowIfNull(authRequestConfig);

        // Like the plugin, which checks availability first, no prompt opens without a sensor:
        // NotAvailable comes back inside the call.
        if (Answer == FingerprintAuthenticationResultStatus.NotAvailable)
            return new FingerprintAuthenticationResult { Status = Answer };

        // A real prompt answers later, never inside the call that opened it.
        await Task.Yield();

        return new FingerprintAuthenticationResult { Status = Answer };
    }
}
