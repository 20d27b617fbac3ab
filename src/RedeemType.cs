/// <summary>
/// What a redeem code grants. The host names it in the result's extra string, so the member names
/// are those strings: COIN adds coins, THEME marks an item id as owned.
/// </summary>
public enum RedeemType {
    COIN,
    THEME,
}
