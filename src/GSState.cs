/// <summary>
/// Internal enum for the login state: not available, available, authenticating, authenticated.
/// </summary>
internal enum GSState
{
	NotAvailable,
	Available,
	Authenticating,
	Authenticated
}
