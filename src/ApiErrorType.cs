/*
 * Holds the integer result codes the server returns as compile-time constants, plus one string tag
 * for popups that report errors raised by the client itself. The codes fall into ranges: 0 for
 * success, the 600s for request and data problems, the 1000s for account, friend, currency,
 * stamina and item problems, the 2000s for unit enhancement, and the 9000s for maintenance and
 * system failures. Because every member is const, its value is copied into each caller when that
 * caller is compiled, so changing a number means rebuilding every assembly that reads it.
 */
using UnityEngine;

/// <summary>
/// APIサーバから受け取るエラー値を格納する変数。
/// 通信の戻り値として格納され、APIごとの説明はサーバ側リポジトリのREADME.textを参照すること。
/// また、基本的にサーバ上の仕様でこの変数を使用する。
/// クライアント側で独自のAPIエラーを発生させる必要があるときは、別タグで管理する。
/// </summary>
public class ApiErrorType {

	/// <summary>クライアント独自API接続エラーのポップアップを表示するときのポップアップタグ</summary>
	public const	string ApiErrorPopupTag = "ApiErrorPopupTag";


	/// <summary>  OK エラーではなく正常な値がセットされたときはこの値をセットされる。  </summary>
	public const int OK = 0;

	/// <summary>
	/// CHECK_SYSTEM sits in this group but its value of 9000 falls in the same range as the system
	/// codes near the end of the class.
	/// </summary>
	public const int	CHECK_SYSTEM	= 9000;//	メンテナンスチェック
	public const int	ExistsData		= 601;//	登録済データが存在する
	public const int	NotExistsData	= 602;//	登録データが存在しない
	public const int	OverflowData	= 603;//	データ不正
	public const int	NotEnoughData	= 604;//	データが足りない
	public const int	NotExistsEssentialData	= 605;//	必須データが送信されていません
	public const int	WrongData				= 606;//	送られてきたデータに問題がある
	/// <summary>
	/// WrongData (606) and ImpossibleRequest (607) carry the same description but are different
	/// values, so a comparison against one never matches the other.
	/// </summary>
	public const int	ImpossibleRequest		= 607;//	送られてきたデータに問題がある
	public const int	AlreadyRequest			= 608;//	もう送信された後のリクエストです
	public const int	WrongRequest		= 609;//	想定されたデータではないので、変更されたようです


	/// <summary>
	/// Numbering in this group skips 1005, 1006 and 1012, so a server code with one of those values
	/// matches none of the names here.
	/// </summary>
	public const int	SameEmail		= 1001;//	同じメールアドレスのアカウントがすでに存在している
	public const int	SameNickName	= 1002;//	同じハンドルネームのアカウントがすでに存在している
	public const int	SamePlatformID	= 1003;//	同じプラットフォームIDのアカウントがすでに存在している
	public const int	NotExistsEmail	= 1004;//	指定のメールアドレスのアカウントが存在していない
	public const int	NotExistsPlatformID	= 1007;//	指定のプラットフォームIDのアカウントが存在していない
	public const int	ModifyUserInfo	= 1008;//	ユーザー情報の変更に失敗した
	public const int	FailLogon		= 1009;//	何らかの理由でログイン処理に失敗
	public const int	FailLogout		= 1010;//	何らかの理由でログアウト処理に失敗
	public const int	NotExistsDeviceID	= 1011;//	指定のデバイスIDのアカウントが存在していない
	public const int	AlreadyExistsDeviceID	= 1013;//	すでに指定のデバイスIDのアカウントが存在している
	public const int	AlreadyYourFriend	= 1014;//	すでに指定のアカウントをフレンドに登録されている
	public const int	NotExistsGame	= 1051;//	指定のゲームデータが存在していない
	public const int	NotExistsPushPlatform	= 1052;//	指定のプッシュ通知プラットフォームが存在していない
	public const int	NotExistsLanguage		= 1053;//	指定の言語が存在していない
	public const int	NotEnoughCash	= 1054;//	課金通貨が足りない
	public const int	NotEnoughGameMoney	= 1055;//	ゲーム内通貨が足りない
	public const int	NotEnoughBattleCost	= 1056;//	出撃コストが足りない
	
	public const int	NotExistsCharacter	= 1057;	// 登録するユニットのキャラクターデータが存在していない
	public const int	NotExistsFriend		= 1058;	// ユーザ間で、フレンドになっていない
	public const int	CannotInviteFriend	= 1059;	// 指定のアカウントに招待することができない
	public const int	OverflowInviteFriendPerDaily	= 1060;	// 1日の最大招待人数を超えている
	public const int	NotEnoughFeather	= 1061;	// ゲームプレイに必要な羽が不足している
	public const int	DayAdmissionExceed	= 1062;	// 本日の探検回数は制限達している
	public const int	NotRewardTime		= 1063;	// ねってぃーの本日の探検報酬を取得していない
	public const int	WrongItemData		= 1064;	// 指定されたアイテムのデータが間違っています
	public const int	AlreadyFullOfItem	= 1065;	// アイテムの所持数が上限に達しています

	/// <summary>
	/// The 2000s cover unit enhancement, evolution, awakening and selling.
	/// </summary>
	public const int	NotExistsEnchantBaseUnit	= 2001;	// ユニット強化、元になるユニットが存在していない  
	public const int	CannotEnchantUnit			= 2002;	// 素材にされたユニットはユニット強化、進化できない
	public const int	NotExistsFoodUnit			= 2003;	// 食事ユニットが存在していない
	public const int	CannotAwakeUnit				= 2004;	// 指定のユニットは覚醒できない
	public const int	CannotSellUnit				= 2005;	// 指定のユニットは売却できない


	/// <summary>
	/// Together with CHECK_SYSTEM (9000), these fill the 9000s system range, with 9999 as the
	/// catch-all.
	/// </summary>
	public const int	ParamNotValidError	= 9001;	// パラメータが認証できない
	public const int	DBError				= 9002;	// 致命的なDBエラー
	public const int	NotFoundKey			= 9003;	// キーがみつからない
	public const int	HashKeyError		= 9004;	// HASHキーの認証に失敗した
	public const int	UnknownError		= 9999;	// 不明なエラー
}
