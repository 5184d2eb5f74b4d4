/*
 * Names metric events across the store, tiers, login, desk list, purchase, transaction validation,
 * play-now, network and video flows. Every member carries an explicit integer, so each value stays
 * fixed however the members are ordered.
 */
using UnityEngine;

public enum MetricsEventType
{
	STORE_SUPPORTED = 0,
	STORE_NOT_SUPPORTED = 1,
	TIERS_NOT_SUPPORTED = 2,
	TIERS_START_REQUEST = 3,
	TIERS_REQUESTED = 4,
	TIERS_RECEIVED = 5,
	TIERS_RECV_ERROR = 6,
	TIERS_VERIFY = 7,
	TIERS_VERIFIED = 8,
	TIERS_VERIFY_ERROR = 9,
	PRELOGIN = 10,
	LOGIN = 11,
	LOGIN_ERROR = 12,
	DESKS_REQUEST = 13,
	DESKS_LIST = 14,
	DESKS_LIST_ERROR = 15,
	BUY_ACTION = 16,
	BUY_SUCCESS = 17,
	BUY_ERROR = 18,
	TRANS_VALIDATE_REQUEST = 19,
	TRANS_VALIDATED = 20,
	TRANS_VALIDATE_ERROR = 21,
	EVENT_STORE_TRANSACTION = 22,
	PLAYNOW_REQUEST = 23,
	PLAYNOW_SUCCESS = 24,
	PLAYNOW_TIMEOUT = 25,
	PING = 26,
	NETWORK_ERROR = 27,
	CM_REQUEST = 28,
	CM_RECEIVED = 29,
	CM_ERROR = 30,
	VIDEO_REQUESTED = 31,
	VIDEO_REQUEST_SUCCESS = 32,
	VIDEO_REQUEST_FAIL = 33,
	VIDEO_PLAY_START = 34,
	VIDEO_PLAY_FINISH = 35,
	VIDEO_PLAY_FAILS = 36,
	BUY_COMPLETE_TRANSACTION = 37,
	BUY_VERIFY_RECEIPT = 38,
	BUY_VERIFY_RECEIPT_SUCCESS = 39,
	BUY_VERIFY_RECEIPT_ERROR = 40,
	/// <summary>
	/// TIERS_RECV_OK takes 41, the next free number, instead of sitting beside the other TIERS
	/// values.
	/// </summary>
	TIERS_RECV_OK = 41,
}
