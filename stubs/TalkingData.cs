// Stand-in for the TalkingData game-analytics SDK: TalkingDataGA (session), TDGAAccount, TDGAMission, TDGAItem
// and TDGAVirtualCurrency (events). Nothing is sent or recorded; every call does nothing visible.
public enum AccountType { ANONYMOUS = 0 }

public enum Gender { UNKNOW = 0 }

public static class TalkingDataGA
{
    public static void OnStart(string appId, string channelId) { }
    public static void OnEnd() { }
}

public class TDGAAccount
{
    public static TDGAAccount SetAccount(string accountId)
    {
        return new TDGAAccount();
    }

    public void SetAccountType(AccountType type) { }
    public void SetAccountName(string accountName) { }
    public void SetLevel(int level) { }
    public void SetGender(Gender gender) { }
    public void SetAge(int age) { }
    public void SetGameServer(string gameServer) { }
}

public static class TDGAMission
{
    public static void OnBegin(string missionId) { }
    public static void OnCompleted(string missionId) { }
}

public static class TDGAItem
{
    public static void OnPurchase(string item, int itemNumber, double priceInVirtualCurrency) { }
    public static void OnUse(string item, int itemNumber) { }
}

public static class TDGAVirtualCurrency
{
    public static void OnChargeRequest(string orderId, string iapId, double currencyAmount, string currencyType, double virtualCurrencyAmount, string paymentType) { }
    public static void OnChargeSuccess(string orderId) { }
    public static void OnReward(double virtualCurrencyAmount, string reason) { }
}
