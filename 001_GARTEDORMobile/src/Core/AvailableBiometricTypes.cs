namespace GARTEDOR.Mobile.Core
{
    /// <summary>
    /// Fingerprint means the same sensor as TouchId.
    /// </summary>
    public enum AvailableBiometricTypes
    {
        None = 0,
        TouchId,
        FaceId,
        Fingerprint
    }
}
