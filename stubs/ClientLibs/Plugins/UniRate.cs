// Replacement of the UniRate rating-prompt plug-in: small working replacement with the members that
// the client scripts call. There is no store and no network here, so, as UniRate does offline,
// RateIfNetworkAvailable shows nothing.
public class UniRate
{
    public static UniRate Instance { get; } = new UniRate();

    public void RateIfNetworkAvailable()
    {
    }
}
