/*
 * Constants pin the embedded package and launcher; the hashes are uppercase hex, which the ordinal
 * compare at extraction needs.
 */
namespace LorneRia;

static class SetupPayloadInfo
{
    public const long Size = 9728;
    public const string Sha256 = "7876ABCCAE6C4C781D637277FC0950057E581FBF963F9F1EC3C483A8EB1491E2";
    public const long LauncherSize = 89604931;
    public const string LauncherSha256 = "01356088E84B3C16D53899AAE8328132B94BE63A911DC92BEC13439F98B619CA";
    public const string LauncherUrl = "https://downloads.example/releases/2.8.5/01356088e84b3c16/RALNETEC%20Online.exe";
}
