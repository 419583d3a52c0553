// Stand-in for the Tapsell video ad plug-in: every ad is available and "shown" at once, awarding minAward.
using System;

public class TapsellDeveloper
{
    private static readonly TapsellDeveloper instance = new TapsellDeveloper();
    private string key;

    public static TapsellDeveloper getInstance() => instance;

    public void setKey(string key) => this.key = key;
}

public class DeveloperCtaInterface
{
    private static readonly DeveloperCtaInterface instance = new DeveloperCtaInterface();

    public static DeveloperCtaInterface getInstance() => instance;

    public void checkCtaAvailability(int type, int minAward, bool showAlert, Action<bool, bool> onResult)
    {
        onResult?.Invoke(true, true);
    }

    public void showNewCta(int type, int minAward, Action<bool, bool, int> onDone)
    {
        onDone?.Invoke(true, true, minAward);
    }
}
