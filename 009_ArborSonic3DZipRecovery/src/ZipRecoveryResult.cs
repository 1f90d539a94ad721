/*
 * Defines three outcome values: healthy zip, recovery success, recovery error.
 */
namespace ArborSonic3DZipRecovery
{
    public enum ZipRecoveryResult
    {
        HealthyZip,
        RecoverySuccess,
        RecoveryError
    }
}
