/*
 * Holds the string constants of the SDK bridge: a version string, the names of three callback
 * receiver objects, and the key names used in pay, role-submit, config, user and result
 * dictionaries. The class is internal, so only code in this assembly can read them.
 */
namespace ALRILIN
{
    internal class TConstants
    {
        public const string USDK_VERSION = "1.1.0";

        public const string USDK_ANDROID_SDK_OBJECT = "UsdkSDKCallBack";
        public const string USDK_ANDROID_OBB_OBJECT = "UsdkObbCallback";
        public const string USDK_ANDROID_ANTI_INDULGE_OBJECT = "UsdkAntiIndulgeCallBack";

        public const string PAY_GOODS_ID = "payGoodsId";
        public const string PAY_MONEY = "payMoney";
        public const string PAY_ORDER_ID = "payOrderId";
        public const string PAY_ORDER_NAME = "payOrderName";
        public const string PAY_RATE = "payRate";
        public const string PAY_EXT = "payExt";
        public const string PAY_ROLE_ID = "payRoleId";
        public const string PAY_ROLE_NAME = "payRoleName";
        public const string PAY_ROLE_LEVEL = "payRoleLevel";
        public const string PAY_SERVER_ID = "payServerId";
        public const string PAY_SERVER_NAME = "payServerName";
        public const string PAY_ROLE_VIP = "payRoleVip";
        public const string PAY_ROLE_BALANCE = "payRoleBalance";
        public const string PAY_TEST_EV = "payTestEv";

        /// <summary>
        /// These spell the same keys that TSubmitInfo.InfoToJson writes as string literals, so
        /// renaming one here does not change the JSON that method produces.
        /// </summary>
        public const string SUBMIT_ROLE_ID = "roleId";
        public const string SUBMIT_ROLE_NAME = "roleName";
        public const string SUBMIT_ROLE_LEVEL = "roleLevel";
        public const string SUBMIT_SERVER_ID = "serverId";
        public const string SUBMIT_SERVER_NAME = "serverName";
        public const string SUBMIT_BALANCE = "balance";
        public const string SUBMIT_VIP = "vip";
        public const string SUBMIT_PARTY_NAME = "partyName";
        public const string SUBMIT_EXT = "ext";
        public const string SUBMIT_CREATE_TIME = "createTime";
        public const string SUBMIT_UP_TIME = "upTime";
        public const string SUBMIT_LAST_ROLE_NAME = "lastRoleName";
        /// <summary>
        /// InfoToJson never writes submitType; the submit action travels as a separate int argument
        /// to the Java uSubmitInfo call instead.
        /// </summary>
        public const string SUBMIT_ACTION = "submitType";

        public const string SDK_GID = "sdkGameId";
        public const string SDK_PTID = "sdkPtId";
        public const string SDK_REFER = "sdkRefer";
        public const string SDK_VERSION = "sdkVersion";

        /// <summary>
        /// Same spellings as the keys TUser.parseLoginRet looks up, though that method reads
        /// literals rather than these constants.
        /// </summary>
        public const string USER_ID = "uId";
        public const string USER_NAME = "uName";
        public const string USER_TOKEN = "uToken";
        public const string USER_BIND_TYPE = "uBindType";
        public const string USER_IS_VERIFY = "uIsVerify";
        public const string USER_BIRTH = "uBirth";

        public const string USDK_CODE = "code";
        public const string USDK_MSG = "msg";
        /// <summary>
        /// USDK_ERR is message text rather than a key.
        /// </summary>
        public const string USDK_ERR = "USDK inside error.";


        public const string USDK_IS_FORCE = "isForce";

        public const string USDK_TIPS_MSG = "tipsMsg";
    }
}
