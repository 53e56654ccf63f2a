/*
 * Request and result payload types for calls made through AlmeliaAPI.MakeApiCall. Each request
 * derives from AlmeliaRequest, whose sessionTicket MakeApiCall fills for login-session calls. Each
 * result derives from AlmeliaResult and has a parameterless constructor, which satisfies the new()
 * constraint MakeApiCall places on TResult. None of these types has behaviour of its own beyond
 * LoginResult's constructor default.
 */
using System.Collections.Generic;

namespace Zaltavik
{
    public class AlmeliaResult
    {
        public AlmeliaRequest request;
        public object customData;
    }

    public class AlmeliaRequest
    {
        /// <summary>
        /// MakeApiCall overwrites this with the HTTP layer's auth key when the call uses
        /// AuthType.LoginSession. Otherwise it keeps whatever the caller set.
        /// </summary>
        public string sessionTicket { get; set; }
    }

    public class LoginResult : AlmeliaResult
    {
        /// <summary>
        /// Starts errorType at S_OK, so it stays S_OK unless deserialization assigns another value.
        /// </summary>
        public LoginResult()
        {
            //success
            errorType = LoginErrorType.S_OK;
        }

        public bool success { get; set; }
        public LoginErrorType errorType { get; set; }
        //Key required to communicate with almelia backend. (Not needed for login)
        public string sessionTicket { get; set; }
        /// <summary>
        /// This sessionTicket is separate from AlmeliaRequest.sessionTicket. MakeApiCall takes the
        /// ticket for later requests from the HTTP layer's GetAuthKey, not from this field.
        /// </summary>
        public string uid { get; set; }
        public bool newlyCreated { get; set; }
    }


    public class LoginWithCustomIDRequest : AlmeliaRequest
    {
        public string customID { get; set; }
    }

    public class LoginWithGoogleRequest : AlmeliaRequest
    {
        public string authCode { get; set; }
        //if an error code is sent when the player id is the same
        public bool errorOnSwitch { get; set; }
    }

    public class ConnectFacebookRequest : AlmeliaRequest
    {
        public string accessToken { get; set; }
    }

    /// <summary>
    /// Adds no fields, so the only data it defines is the inherited sessionTicket.
    /// </summary>
    public class GetUserDataRequest : AlmeliaRequest
    {
    }

    public class GetUserDataResult : AlmeliaResult
    {
        public ProfileData userData { get; set; }
    }

    public class UpdateUserDataRequest : AlmeliaRequest
    {
        public Dictionary<string, object> userData { get; set; } //Can be any data like coins, levels, gamestate
    }

    /// <summary>
    /// Adds no fields to AlmeliaResult. What a caller learns from it is that the success callback
    /// ran.
    /// </summary>
    public class UpdateUserDataResult : AlmeliaResult
    {
    }

    public class CollectLuckyBoxRequest : AlmeliaRequest
    {
        public MatchType eMatchType { get; set; }
        public int lbGauge { get; set; }
        public int arenaLevel { get; set; }
    }

    public class CollectLuckyBoxResult : AlmeliaResult
    {
        public string rawResult { get; set; }
        public CollectLuckyBoxResultData resultData { get; set; }
    }
    public class OpenLuckyBoxRequest : AlmeliaRequest
    {
        public LuckyBox.SlotType slotType { get; set; }
        public string idBox { get; set; }
        public int costSC { get; set; }
        public int costHC { get; set; }
        public long localDateTime { get; set; }
        public int openedLBSlot { get; set; }
    }

    public class OpenLuckyBoxResult : AlmeliaResult
    {
        public string rawResult { get; set; }
        public OpenLuckyBoxResultData resultData { get; set; }
    }

    public class GetLuckyBoxStatusRequest : AlmeliaRequest
    {
        public long localDateTime { get; set; }
    }

    /// <summary>
    /// Unlike the other lucky box results, this one has no rawResult string next to its parsed
    /// data.
    /// </summary>
    public class GetLuckyBoxStatusResult : AlmeliaResult
    {
        public LuckyBox.LuckyBoxStatus resultData { get; set; }
    }

    public class PostMatchResultRequest : AlmeliaRequest
    {
        public int win { get; set; }
        public int myTrophies { get; set; }
        public int enemyTrophies { get; set; }
        public int destroyedTowers { get; set; }
        /// <summary>
        /// Sent as a plain int here, while CollectLuckyBoxRequest carries the MatchType enum
        /// itself.
        /// </summary>
        public int matchType { get; set; }
        public string npcId { get; set; }
        public long localDateTime { get; set; }
    }

    public class PostMatchResultResult : AlmeliaResult
    {
        public int totalTrophies { get; set; }
        public int earnedTrophies { get; set; }
    }

    public class PostChallengeMatchResultRequest : AlmeliaRequest
    {
        public int win { get; set; }
        public string challengeInstanceID { get; set; }
    }

    public class PostChallengeMatchResultResult : AlmeliaResult
    {
        public int win { get; set; }
        public bool ended { get; set; }
    }

    public class PostLeaderboardScoreRequest : AlmeliaRequest
    {
        public int trophies { get; set; }
    }

    public class PostLeaderboardScoreResult : AlmeliaResult
    {
    }

    public class GetLeaderboardRequest : AlmeliaRequest
    {
        bool isSocial { get; set; }
    }

    public class GetLeaderboardResult : AlmeliaResult
    {
        public LadderInfo ladder { get; set; }
    }

    public class PurchaseCurrencyBundle_GoogleRequest : AlmeliaRequest
    {
        public string bundleID { get; set; }
        public string iapData { get; set; }
        public string iapSignature { get; set; }
    }

    public class PurchaseCurrencyBundle_iOSRequest : AlmeliaRequest
    {
        public string bundleID { get; set; }
        public string receipt { get; set; }
        public bool isSandbox { get; set; }
    }

    public class PurchaseCurrencyBundleResult : AlmeliaResult
    {
        public string transactionID { get; set; }
        public long currencyConsumed { get; set; }
    }

    public class GetStoreStatusRequest : AlmeliaRequest
    {
        /// <summary>
        /// Store requests send the local date as a string, unlike the long localDateTime used by
        /// the lucky box and match requests.
        /// </summary>
        public string localDate { get; set; }
    }
    /// <summary>
    /// The get and update store results share the same shape, and both return a full StoreStatus.
    /// </summary>
    public class GetStoreStatusResult : AlmeliaResult
    {
        public StoreStatus storeStatus { get; set; }
    }

    public class UpdateStoreStatusRequest : AlmeliaRequest
    {
        public string localDate { get; set; }
        public string cardID { get; set; }
        public int amount { get; set; }
    }
    public class UpdateStoreStatusResult : AlmeliaResult
    {
        public StoreStatus storeStatus { get; set; }
    }
}
