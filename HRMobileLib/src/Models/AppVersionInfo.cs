/*
 * Version details returned to callers, with AppId kept as text.
 */
namespace HRMobileLib.Models;
public class AppVersionInfo
{
    public string Version { get; set; }
    public string AppId { get; set; }
    public bool AppNeedsUpdate { get; set; }
}
