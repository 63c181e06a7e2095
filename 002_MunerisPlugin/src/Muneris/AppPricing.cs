/// <summary>
/// How a store build is priced (SwitchPlatform.appPricing). Outside namespace Muneris because
/// CurrentPlatformSetting and SwitchPlatform name it without a using.
/// </summary>
public enum AppPricing
{
	Free,
	Paid
}
