// Stands in for the PlayFab client SDK's error answer, its error codes and the error delegate.
namespace PlayFab
{
    public delegate void ErrorCallback(PlayFabError error);

    public class PlayFabError
    {
        public int HttpCode;
        public string HttpStatus;
        public PlayFabErrorCode Error;
        public string ErrorMessage;
    }

    /// <summary>The codes the game compares and the ones the stand-in server answers with.</summary>
    public enum PlayFabErrorCode
    {
        InvalidParams = 1000,
        AccountNotFound = 1001,
        InvalidTitleId = 1004,
        AccountAlreadyLinked = 1011,
        LinkedAccountAlreadyClaimed = 1012,
        AccountNotLinked = 1014,
        CouponCodeNotFound = 1016,
        InvalidContainerItem = 1017,
        ContainerNotOwned = 1018,
        InvalidReceipt = 1021,
        FileNotFound = 1045,
        ItemNotFound = 1047,
        ItemNotOwned = 1048,
        WrongVirtualCurrency = 1052,
        WrongPrice = 1053,
        InsufficientFunds = 1059,
        StoreNotFound = 1071,
        NotAuthenticated = 1074,
        InternalServerError = 1110,
        NoRemainingUses = 1119,
        CouponAlreadyRedeemed = 1226
    }
}
