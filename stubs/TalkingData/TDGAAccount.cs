// Stand-in for the TalkingData game analytics SDK's TDGAAccount class: the player's account; each
// call prints one line with its name and arguments.
public class TDGAAccount
{
    public string AccountId { get; private set; }

    protected TDGAAccount(string accountId)
    {
        AccountId = accountId;
    }

    public static TDGAAccount SetAccount(string accountId)
    {
        AnalyticsLine.Print("SetAccount", accountId);
        return new TDGAAccount(accountId);
    }

    public void SetLevel(int level)
    {
        AnalyticsLine.Print("SetLevel", level.ToString());
    }
}
