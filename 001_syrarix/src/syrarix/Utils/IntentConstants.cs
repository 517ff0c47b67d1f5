namespace SyraRix.Utils
{
	public class IntentConstants
	{
		public const string EXTRA_COLLECTION_TYPE = "collection_type";

		public const string AGENT_NUMBER = "agentnumber";
		public const string SECRETARY_PIN = "secretaryPin";

		public const string SYNC_OPTION_CHOSEN = "strategyChosen";
		public const string LOCAL_DB_EXISTS = "localDbExists";
		public const string SHOW_CANCEL_OPTION = "showCancelOption";
		public const string CANCEL_OPTION_CHOSEN = "cancelOptionChosen";

		public const string LOGIN_ACTIVITY_REDIRECT_TO_SEC_LOGIN = "secretaryLoginOptionChosen";
		/// <summary>
		/// The value is spelled this way on purpose to match what is already stored; changing it
		/// breaks existing readers.
		/// </summary>
		public const string IS_AGENT_LOGIN = "isAganetLogin";

		/// <summary>
		/// ACTIVITY used to navigate to different pages within the app using startForResult
		/// </summary>
		public const int LOGIN_ACTIVITY = 1;
		public const int SECRETARY_PIN_ACTIVITY = 2;
		public const int CHANGE_AGENT_ACTIVITY = 3;
		public const int SYNC_OPTIONS_ACTIVITY = 4;
		public const int NonCashOptionsDetails_ACTIVITY = 5;
		public const int POLICY_COLLECTION_ACTIVITY = 6;
		public const int VOID_TRANSACTIONS_ACTIVITY = 7;
		public const int REGULAR_COLLECTION_ACTIVITY = 8;
		public const int CLIENT_INFO_ACTIVITY = 9;
		public const int UPDATE_PAGE_PAYDAY_ACTIVITY = 10;
		public const int COLLECTIONS_HEALTH_ACTIVITY = 11;
		public const int REQUEST_PHOTO_PREVIEW = 12;
		public const int REQUEST_PHOTO_IMPORT = 13;
		public const int E_PAYMENT_ACTIVITY = 14;

		/// <summary>
		/// extra keys used in various ACTIVITY
		/// NewOtherDetailNavigator
		/// NewOtherDetail
		/// </summary>
		public const string NewOtherDetailNavigator_TXN_ID_INTENT = "TXN_ID";
		public const int NewOtherDetailNavigator_RQST_CODE = 99;
		public const string NewOtherDetail_AMOUNT_COLLECTED = "AmountCollected";
		public const string NewOtherDetail_MODE = "Mode";

		public const string EXTRA_NAME = "name";
		public const string EXTRA_PHONE = "phone";
		public const string EXTRA_PREMIUM = "premium";
		public const string EXTRA_PLAN = "plan";
		public const string EXTRA_APP = "app";
		public const string EXTRA_APP_ID = "app_id";
		public const string EXTRA_IS_NEW_BUSINESS = "is_new_business";
		public const string EXTRA_IS_NEW_BUSINESS_FROM_RECON = "is_new_business_from_recon";

		/// <summary>
		/// The prefix is used only by CreateTempImageFile; the suffix also names every saved image.
		/// </summary>
		public const string TEMP_FILE_PREFIX = "screen_capture_temp";
		public const string TEMP_FILE_SUFFIX = ".jpg";
		/// <summary>
		/// Used as a fixed name, so each preview replaces the one before.
		/// </summary>
		public const string PHOTO_PREVIEW_FILE_NAME = "photo_preview";
	}
}
