// Stand-in of the UniRate rating-prompt plug-in: a plain stand-in with the member that the client
// scripts call. Offline, it never rates: RateIfNetworkAvailable shows nothing.
public class UniRate
{
    public static UniRate Instance { get; } = new UniRate();

    public void RateIfNetworkAvailable()
    {
    }
}
