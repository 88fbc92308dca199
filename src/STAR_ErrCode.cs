public enum STAR_ErrCode
{
	/// <summary>
	/// Zero is success. Every other value is a server error code.
	/// </summary>
	ERR_SUCCESS = 0,
	/// <summary>
	/// ERR_FAILED and ANS_COMMON_FATAL_ERROR share one value, so ToString and switch cases cannot
	/// tell them apart.
	/// </summary>
	ERR_FAILED = 201392128,
	ANS_COMMON_FATAL_ERROR = 201392128,
	/// <summary>
	/// The client's own code for a request that failed on its way, set on a synthetic header.
	/// </summary>
	ERR_SERVER_INTERNAL_ERROR = ANS_COMMON_FATAL_ERROR,
	ERR_INVALID_MESSAGE = 201392129,
	ERR_FAIL_LOCK_USER = 201392130,
	ERR_FAIL_FIND_USER = 201392131,
	ERR_EXPIRED_SESSION = 201392132,
	ERR_INVALID_SESSION = 201392133,
	/// <summary>
	/// The session the request names is not logged in: the invalid-session code (0x0C010005).
	/// NetworkService answers it by replaying the login.
	/// </summary>
	ERR_NOT_LOGINED_ACCOUNT = ERR_INVALID_SESSION,
	ERR_INVALID_TX_ID = 201392134,
	ERR_INVALID_TOKEN = 201392135,
	ERR_UNDER_MAINTENANCE = 201392136,
	/// <summary>
	/// The ERR_ entries after each ANS_ entry sit a few values above it. For example,
	/// ERR_FAIL_CHECK_SESSION is ANS_COMMON_ERROR + 1.
	/// </summary>
	ANS_COMMON_ERROR = 201457664,
	ERR_FAIL_CHECK_SESSION = 201457665,
	ANS_RES_ERROR = 201588736,
	ERR_FAIL_CREATE_SESSION = 201592833,
	ERR_FAIL_FIND_SHARD_NO = 201592834,
	ERR_FAIL_CREATE_ACCOUNT = 201592835,
	ERR_INVALID_ITEM = 201596929,
	ERR_INVALID_SHOP = 201596930,
	ERR_INVALID_PRODUCT_ID = 201596931,
	ERR_INVALID_MAIL_TYPE = 201596951,
	ERR_INVALID_MAIL_ID = 201596952,
	ERR_INVALID_NOTICE_SEQ = 201596953,
	ERR_INVALID_SHOP_OPEN_EVENT = 201596961,
	ERR_INVALID_SHOP_CLOSE_EVENT = 201596962,
	ERR_FAIL_SYNC_DATA = 201601025,
	ERR_ALREADY_ACCEPT_MAIL = 201605121,
	ERR_EXCEED_MAX_PURCHASE = 201613313,
	ERR_INVALID_PAYMENT_SEQ = 201613314
}
