namespace Message
{
	/// <summary>
	/// Entries of the Game message file, in its line order.
	/// </summary>
	public enum Game_msg
	{
		GAME_TITLE,
		ANDROID_URL,
		SNS_HASH_TAG,
		SNS_MSG_TITLE,
		SNS_MSG_RESULT_00,
		SNS_MSG_RESULT_01,
		SNS_MSG_RESULT_02,
		SNS_MSG_MULTI_RESULT_00,
		SNS_MSG_MULTI_RESULT_01,
		SNS_MSG_MULTI_RESULT_02,
		UNLOCK_COMPLETE,
		UNLOCK_LEFT,
		AREA_UNLOCK,
		AREA_01,
		AREA_02,
		AREA_03,
		AREA_04,
		AREA_05,
		AREA_06,
		AREA_07,
		AREA_08,
		AREA_09,
		AREA_10,
		TIPS_00,
		TIPS_01,
		TIPS_02,
		TIPS_03,
		TIPS_04,
		TIPS_05,
		TIPS_06,
		TIPS_07,
		TIPS_08,
		TIPS_09,
		HONOR_00,
		HONOR_01,
		HONOR_02,
		HONOR_03,
		HONOR_04,
	}

	/// <summary>
	/// Entries of the Common message file, in its line order.
	/// </summary>
	public enum Common_msg
	{
		BR,
		ME,
		RANKING_NETWORK_ERROR_TITLE,
		RANKING_NETWORK_ERROR_MESSAGE,
		RANKING_USER_NAME_ERROR_TITLE,
		RANKING_USER_NAME_ERROR_MESSAGE,
		RANKING_USER_NAME_ERROR_BUTTONCAPTION,
	}
}
