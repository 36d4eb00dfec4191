using Miscs;
using UnityEngine;
using MiniJSON;
using enums;

public static class Property {

	/// <summary>
	/// The areas of the map, MAP_01 first.
	/// </summary>
	public enum TAG_MAP_AREA {
		MAP_01, MAP_02, MAP_03, MAP_04, MAP_05, MAP_06, MAP_07, MAP_08, MAP_09, MAP_10, MAP_11,
	}

	public static string BundleIdentifier 			= "jp.brarovik.ennawabari";	// 国際用のバンドルID

	public static string BundleIdentifierJP 		= "jp.brarovik.nawabari";		// 日本用のバンドルID
	
	public static bool enBinary 					= false;					// 国際用バイナリ生成フラグ

	public static string enIdentifier 				= "jp.brarovik.ennawabari";		// 国際用バンドルID
	
	public static string DEVELOPMENT_API_URL 		= "http://stg.api.example/";

	public static string PRODUCTION_API_URL 		= "http://api.example/";

	/// <summary>
	/// In release builds, init replaces this with "9999".
	/// </summary>
	public static string SAVE_VERSION 				= "10010";

	/// <summary>
	/// リリースするか否かのフラグ
	/// </summary>
	public static bool release 						= true;

	/// <summary>
	/// 本体言語
	/// </summary>
	public static SystemLanguage language 			= SystemLanguage.English;

	/// <summary>
	/// 本体言語
	/// </summary>
	public static SystemLanguage targetLanguage 	= SystemLanguage.English;
	
	/// <summary>
	/// 翻訳した言語でインデックスを指定
	/// </summary>
	public static int LanguageIndex 				= 0;             // defaultLanguageIndex

	/// <summary>
	/// アナリティクスを使用か否か
	/// DebugではfalseでReleaseはtrue
	/// </summary>
	public static bool analytics 					= false;

	/// <summary>
	/// 全開放フラグ
	/// </summary>
	public static bool debugMax						= false;

	/// <summary>
	/// ログフラグ
	/// </summary>
	public static bool debugLog						= true;

	/// <summary>
	/// 画面サイズ
	/// </summary>
	public static Vector3 screen 					= new Vector3(480, 800, 0);

	/// <summary>
	/// デバックURL
	/// </summary>
	public static string DEVELOPMENT_MATCHING_URL 	= "http://stg.matching.example/ajax/server/top/aid/jp.brarovik.nawabari";

	/// <summary>
	/// 本番URL
	/// </summary>
	public static string PRODUCTION_MATCHING_URL 	= "http://matching.example/ajax/server/top/aid/jp.brarovik.nawabari";

	/// <summary>
	/// ApiUrl
	/// </summary>
	public static string ApiUrl 					= DEVELOPMENT_API_URL;

	/// <summary>
	/// AppVersion
	/// </summary>
	public static string AppVersion 				= "1";

	/// <summary>
	/// MatchingUrl
	/// </summary>
	public static string MatchingUrl 				= DEVELOPMENT_MATCHING_URL;

	/// <summary>
	/// init runs once, before the first use of any member, so later edits to release have no effect
	/// unless init is called again.
	/// </summary>
	static Property() {
		init();
	}

	/// <summary>
	/// バージョンはSAVE_VERSIONでセーブデータの_を追加して出力する
	/// </summary>
	public static string SaveVersion() {
		// A separator is appended, so the release version reads "9999_".
		return SAVE_VERSION + "_";
	}

	/// <summary>
	/// When release is true, the values set here override the field defaults, including the save
	/// version, the server addresses and the debug switches; with release false, the development
	/// defaults stay in place.
	/// </summary>
	public static void init() {
		if(release) {
			SAVE_VERSION 	= "9999";
			LanguageIndex	= 0;
			analytics 		= true;
			debugMax 		= false;
			debugLog		= false;
			ApiUrl			= PRODUCTION_API_URL;
			MatchingUrl		= PRODUCTION_MATCHING_URL;

			// The international bundle id is swapped in only for release builds with enBinary set.
			if(enBinary) {
				BundleIdentifier = enIdentifier;
			}
		}
	}
}
