/// <summary>
/// Failure codes and purchase stages reported through IMarketBinding callbacks, each numbered from
/// zero.
/// </summary>
public enum MarketErrorCode
{
	Canceled,
	ApiErrorByNetwork,
	ApiErrorByDuplicatePayment,
	ApiErrorByInvalidRequest,
	ApiErrorUnknown,
	CM_Failed,
	Unknown
}

public enum MarketPurchasePhase
{
	Preprocess,
	Restore,
	Store,
	Api,
	Postprocess
}
