/*
 * Wraps the game's HTTP server calls for stock rows, scores, counters, config and sales records.
 * Each public method builds a payload and hands it to a StartWWW overload. The overload is picked
 * by the callback's type. CreateWWW turns the payload into a signed form POST, and a SendWWW
 * coroutine watches it to the end. The reply is read as a GameServerResult envelope and checked
 * for code "401" and for a matching digest, then its data is converted to the callback's types.
 * SetEndPoint must be called first, since the URL base and the salt used to sign requests and
 * check replies are shared static state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using LitJson;
using Events = UnityEngine.Events;
using UI = UnityEngine.UI;

/*** Server Library ***/
public class GameServerHelper
{
	// EP = EndPoint
	public static string StockTable = string.Empty;
	public static string Sessionkey;			

	/// <summary>
	/// Root URL that every request path is appended to; SetEndPoint stores it with any trailing '/'
	/// removed.
	/// </summary>
	public static string EndPointBase = string.Empty;
	/// <summary>
	/// Shared secret appended after ':' both when signing outgoing JSON in CreateWWW and when
	/// checking reply digests in GameServerResult.CorrectDigest.
	/// </summary>
	public static string EndPointSalt = string.Empty;
	/// <summary>
	/// Every running request invokes this each frame with its own progress, so listeners get mixed
	/// values when several requests overlap and cannot tell them apart.
	/// </summary>
	public static DoubleEvent OnProgress = new DoubleEvent();

	// サーバーからセッション切れ(code 401)を通知された場合に発火する
	// OnSessionDisconnectedにはハンドラの登録だけして、実際に発火するのはGameServerHelperの中
	public static Events.UnityEvent OnSessionDisconnected = new Events.UnityEvent();

	/*
	 * For StockDB
	 */

	public static void SetEndPoint(string body,string salt) {
		// Trimming here and TrimStart('/') on the path in CreateWWW give exactly one slash at the
		// join: base "api/" with path "/stock/post/" becomes "api/stock/post/".
		EndPointBase = body.TrimEnd('/');
		EndPointSalt = salt;
	}

	/// <summary>
	/// Builds a one-row "put" batch for the table and sends it through the shared stock/post/ path;
	/// the amount and body overloads below differ only in which row fields they fill.
	/// </summary>
	public static void PostStock(string table,string open_key,string poster,string type,string body,DateTime updated,Events.UnityAction<bool> OnEnd=null) {
		var postdata = new EPDataForPostStock();
		postdata.AddPostPut(table, EPRowDataForStock.NewInstance(open_key, poster, type, body, updated));
		PostStock(postdata, OnEnd);
	}
	/// <summary>
	/// A delete row carries only the open key, filed under the "del" method rather than "put".
	/// </summary>
	public static void DelStock(string table,string open_key,Events.UnityAction<bool> OnEnd=null) {
		var postdata = new EPDataForPostStock();
		postdata.AddDelPut(table, EPRowDataForStock.NewInstance(open_key));
		PostStock(postdata, OnEnd);
	}
	public static void PostStock(string table,string open_key,string poster,string type,double amount,DateTime updated,Events.UnityAction<bool> OnEnd=null) {
		var postdata = new EPDataForPostStock();
		postdata.AddPostPut(table, EPRowDataForStock.NewInstance(open_key, poster, type, amount, updated));
		PostStock(postdata, OnEnd);
	}
	public static void PostLog(string type,string body) {
		// Logging is skipped outright when offline, and no callback is passed, so the caller never
		// learns whether a log row was stored.
		if (!DeployManager.HasInternet) {
			return;
		}
		// The open key joins "Log:", the user ID and the S.R(8) result with colons, so repeated
		// logs from one user get separate keys.
		PostStock(
			DeployManager.Values.StockServerLog,
			"Log:"+UserData.UserID+":"+S.R(8),
			UserData.UserID,
			type,
			body,
			DeployManager.ServerTime,
			null
		);
	}
	/// <summary>
	/// Fills both body and amount in the row, unlike the two narrower overloads above.
	/// </summary>
	public static void PostStock(string table,string open_key,string poster,string type,string body,double amount,DateTime updated,Events.UnityAction<bool> OnEnd=null) {
		var postdata = new EPDataForPostStock();
		postdata.AddPostPut(table, EPRowDataForStock.NewInstance(open_key, poster, type, body, amount, updated));
		PostStock(postdata, OnEnd);
	}
	// OnEndの@a1はtrueならok,falseはng
	public static void PostStock(EPDataForPostStock PostData,Events.UnityAction<bool> OnEnd) {
		// OnEnd gets true only when the reply parsed, was not code "401" and passed the digest
		// check.
		StartWWW("stock/post/", PostData, OnEnd);
	}
		
	/// <summary>
	/// Requests a single row by open key; the reply dictionary is keyed by table name, so the
	/// caller reads its rows under the same table string.
	/// </summary>
	public static void GetStock(string table,string open_key,Events.UnityAction<bool,Dictionary<string,List<RowDataForStock>>> OnEnd) {
		var postdata = new EPDataForGetStock();
		postdata.AddGet(table, EPRowDataForStock.NewInstance(open_key));
		GetStock(postdata, OnEnd);
	}
	public static void GetStock(EPDataForGetStock PostData,Events.UnityAction<bool,Dictionary<string,List<RowDataForStock>>> OnEnd) {
		StartWWW("stock/get/", PostData, OnEnd);
	}


	/*
	 * For ScoreDB
	 */

	public static void UpdateScore(string table,string openkey,string poster,double score,string search,string body,Events.UnityAction<bool> OnEnd) {
		// Same payload shape as PostScore; only the server path differs.
		var postdata = new EPDataForPostScore();
		postdata.AddPostPut(table, EPRowDataForPostScore.NewInstance(openkey, poster, score, search, body));
		StartWWW("score/update/", postdata, OnEnd);
	}

	public static void PostScore(string table,string openkey,string poster,double score,string search,string body,Events.UnityAction<bool> OnEnd) {
		var postdata = new EPDataForPostScore();
		postdata.AddPostPut(table, EPRowDataForPostScore.NewInstance(openkey, poster, score, search, body));
		StartWWW("score/post/", postdata, OnEnd);
	}
	public static void PostScore(EPDataForPostScore PostData,Events.UnityAction<bool> OnEnd) {
		StartWWW("score/post/", PostData, OnEnd);
	}

	public static void GetMogera(string gid, string otp, Events.UnityAction<bool ,string> OnEnd) {
		// gid and otp go into the URL path with no escaping, and the JSON body is an empty
		// dictionary.
		StartWWW("home/mogera/" + gid + "/" + otp + "/", new Dictionary<string, string>(), OnEnd);
	}



	/// <summary>
	/// The returned max and num come from the server's reply object, not from the values sent here.
	/// </summary>
	public static void GetScoreRange(string Category, double valmin, double valmax, int max, int num, Events.UnityAction<bool, int,int, List<StoredScoreData>> OnEnd) {
		var url = "score/range/";
		var req = new Dictionary<string, object> ();
		req.Add ("category", Category);
		req.Add ("valmin", valmin);
		req.Add ("valmax", valmax);
		req.Add ("max", max);
		req.Add ("num", num);
		StartWWW(url, req, OnEnd);
	}
	public static void GetScoreHigh(string Category,int max,int num,Events.UnityAction<bool, int,int, List<StoredScoreData>> OnEnd) {
		var url = "score/high/";
		var req = new Dictionary<string, object> ();
		req.Add ("category", Category);
		req.Add ("max", max);
		req.Add ("num", num);
		StartWWW(url, req, OnEnd);
	}
	public static void GetScoreRecent(string Category,int max,int num,Events.UnityAction<bool, int,int, List<StoredScoreData>> OnEnd) {
		var url = "score/recent/";
		var req = new Dictionary<string, object> ();
		req.Add ("category", Category);
		req.Add ("max", max);
		req.Add ("num", num);
		StartWWW(url, req, OnEnd);
	}
	public static void GetScoreRand(string Category,int max,int num,Events.UnityAction<bool, int,int, List<StoredScoreData>> OnEnd) {
		var url = "score/rand/";
		var req = new Dictionary<string, object> ();
		req.Add ("category", Category);
		req.Add ("max", max);
		req.Add ("num", num);
		StartWWW(url, req, OnEnd);
	}
	public static void GetScoreSelf(string Category,int max,int num,Events.UnityAction<bool, int,int, List<StoredScoreData>> OnEnd) {
		var url = "score/self/";
		var req = new Dictionary<string, object> ();
		req.Add ("category", Category);
		// Unlike high, recent and rand, this query adds the current user's ID as "poster", so only
		// that user's scores are asked for.
		req.Add ("poster", UserData.UserID);
		req.Add ("max", max);
		req.Add ("num", num);
		StartWWW(url, req, OnEnd);
	}







	/*
	 * For Counter
	 */
	public static void IncrementCounter(Dictionary<string,string> PostData,Events.UnityAction<bool> OnEnd) {
		// The caller supplies the raw field dictionary; it is signed and sent as is.
		StartWWW("counter/increment/", PostData, OnEnd);
	}
	public static void GetCounter(Dictionary<string,string> PostData,Events.UnityAction<bool,string> OnEnd) {
		StartWWW("counter/get/", PostData, OnEnd);
	}

	/*
	 * For Config
	 */
	public static void GetConfig(string category,Events.UnityAction<bool,string> OnEnd) {
		// Version, platform and category form the path, so a config fetch names its context in the
		// URL and sends an empty body.
		StartWWW("home/config/"+DeployManager.CurrentGameVersion+"/"+DeployManager.PlatformName()+"/"+category+"/", new Dictionary<string, string>(), OnEnd);
	}

	/*
	 * For Sales
	 */

	public static void PostSalesInfo(string receipt,string postbody,double price,Events.UnityAction<bool> OnEnd) {
		// The open key is the sale category plus ":" and the receipt, so posting the same receipt
		// again reuses one key.
		GameServerHelper.PostScore(
			DeployManager.Values.ScoreTableCategoryForSale,
			DeployManager.Values.ScoreTableCategoryForSale+":"+receipt,
			UserData.UserID,
			price,
			S.F(DeployManager.Values.ScoreTableCategoryForSale+",{0},{1},{2}",UserData.UserID,receipt,price.ToString()),
			postbody,
			(t) => {
				// Wrapping OnEnd hands the bool result on through AsyncManager.RunBoolReturn
				// instead of calling OnEnd directly.
				AsyncManager.RunBoolReturn(OnEnd, t);
			}
		);
	}

	public static void PostPurchase(string receipt,string postbody,double amount,Events.UnityAction<bool> OnEnd) {
		// Here the receipt alone is the open key, unlike PostSalesInfo, which prefixes it with the
		// category.
		GameServerHelper.PostScore(
			DeployManager.Values.ScoreTableCategoryForPayment,
			receipt,
			UserData.UserID,
			amount,
			S.F("payment,{0},{1},{2}",
				UserData.UserID,
				receipt,
				amount.ToString()
			),
			postbody,
			(t) => {
				AsyncManager.RunBoolReturn(OnEnd, t);
			}
		);
	}

	public static void GetPurchase(string poster,Events.UnityAction<bool,double> OnEnd) {
		// The server sums this poster's scores in the payment category; the explicit
		// UnityAction<bool,string> cast picks the string StartWWW overload, whose data is the raw
		// sum text.
		var url = "score/sum/";
		GameServerHelper.StartWWW(
			url,
			new Dictionary<string, string> {
				{ "poster",poster },
				{ "category",DeployManager.Values.ScoreTableCategoryForPayment },
			},
			new Events.UnityAction<bool,string>((t,res) => {
				if (!t) {
					OnEnd.Invoke(false, 0);
				} else {
					double amount = 0;
					// A data string of "12.5" gives (true, 12.5); any text that is not a number
					// gives (false, 0), the same as a failed request.
					if (double.TryParse(res, out amount)) {
						OnEnd.Invoke(true, amount);
						return;
					}
					OnEnd.Invoke(false, 0);					
				}
			})
		);
	}




	/*
	 * For Library
	 */

	static void StartWWW(string body,object PostData,Events.UnityAction<bool> OnEnd) {
		// Each StartWWW overload differs only in callback type, which picks the matching SendWWW
		// coroutine that decodes the reply for that shape.
		AsyncManager.AddCoroutine(SendWWW(CreateWWW(body,PostData),OnEnd));
	}
	static void StartWWW(string body,object PostData,Events.UnityAction<bool,Dictionary<string,List<RowDataForStock>>> OnEnd) {
		AsyncManager.AddCoroutine(SendWWW(CreateWWW(body,PostData),OnEnd));
	}
	static void StartWWW(string body,object PostData,Events.UnityAction<bool,List<RowDataForScore>> OnEnd) {
		AsyncManager.AddCoroutine(SendWWW(CreateWWW(body,PostData),OnEnd));
	}
	static void StartWWW(string body,object PostData,Events.UnityAction<bool,int,int,List<StoredScoreData>> OnEnd) {
		AsyncManager.AddCoroutine(SendWWW(CreateWWW(body,PostData),OnEnd));
	}

	static void StartWWW(string body,object PostData,Events.UnityAction<bool,string> OnEnd) {
		AsyncManager.AddCoroutine(SendWWW(CreateWWW(body,PostData),OnEnd));
	}

	static WWW CreateWWW(string UrlBody,object PostData) {
		var _www_form = new WWWForm ();

		// The string signed is the LitJson output with every backslash removed and then
		// lower-cased, so the server must rebuild the same normalized text before it can match the
		// key.
		string request_json_as_is = JsonMapper.ToJson (
			PostData).Replace(@"\", string.Empty).ToLower ();

		// For JSON {"k":"V"} the signed text is {"k":"v"} followed by ":" and the salt.
		string request_json_declear = request_json_as_is + (":" + EndPointSalt);
		DebugHelper.L(request_json_as_is, "create www body");
		DebugHelper.L(StringHelper.SHA256(request_json_declear, EndPointSalt), "create www sha256");
		// The form field's name is the signature and its value is the StringHelper.ToJson payload,
		// so the request is a single field named by its own signature.
		_www_form.AddField (StringHelper.SHA256( request_json_declear , EndPointSalt ), StringHelper.ToJson (PostData));

		// A WWW built with a form sends a POST, and the request starts here; SendWWW only waits on
		// it.
		var www = new WWW(EndPointBase + "/" + UrlBody.TrimStart ('/'), _www_form);
		DebugHelper.L(www.url + " " + JsonMapper.ToJson(PostData), "GameServerHelper WWW Created");
		return www;
	}
	// A body that is not JSON (an error page) reads as no result.
	static GameServerResult ToResult(string text) {
		// Used in error branches too, where the body may be an HTML page rather than an envelope.
		try {
			return JsonMapper.ToObject<GameServerResult>(text);
		} catch (JsonException) {
			return null;
		}
	}
	static IEnumerator SendWWW(WWW w,Events.UnityAction<bool> OnEnd) {
		// Polls once per frame, leaving the loop on completion or as soon as an error string
		// appears.
		while (!w.isDone && String.IsNullOrEmpty (w.error)) {
			OnProgress.Invoke ((double)w.progress);
			yield return null;
		}
		// A transport error can still carry a JSON envelope in the body, so the body is parsed to
		// tell an expired session apart from other failures.
		if (!String.IsNullOrEmpty(w.error)) {
            DebugHelper.W(w.url + "\n" + w.error, "GameServerHelper WWW Error!");
			DebugHelper.L(w.text, "GameServerHelper WWW Result");

			//ゲームサーバーから送られてきたセッションが切れたエラーを処理
			var result = ToResult(w.text);
			// On "401" only the global session event fires; OnEnd is not called, so callers
			// waiting for completion must also listen to OnSessionDisconnected.
			if(result != null && result.code == "401"){
				OnSessionDisconnected.Invoke();
			}else{
				AsyncManager.RunBoolReturn (OnEnd,false);
			}

		} else {
			DebugHelper.L(w.url, "GameServerHelper WWW Success!");

			var res = ToResult(w.text);

			DebugHelper.L ("SendWWW res.code " + (res != null ? res.code : null));

			// A null result means the body was not JSON, which is reported as a plain failure.
			if (res == null) {
				DebugHelper.L(w.text, "GameServerHelper WWW Parse Error!");
				AsyncManager.RunBoolReturn (OnEnd, false);
			} else if (res.code == "401"){
				OnSessionDisconnected.Invoke();
			}else if (!res.CorrectDigest()) {
				DebugHelper.L(res.digest + " != " + S.MD5(res.data+":"+EndPointSalt), "GameServerHelper WWW Digest Error!");
				AsyncManager.RunBoolReturn (OnEnd, false);
			} else {
				DebugHelper.L(w.text, "GameServerHelper WWW Result");
				AsyncManager.RunBoolReturn (OnEnd, true);
			}
		}
	}

	/// <summary>
	/// Decodes stock reads; the success path parses outside ToResult, so a JSON error there falls
	/// into the catch below instead of yielding null.
	/// </summary>
	static IEnumerator SendWWW(WWW w,Events.UnityAction<bool,Dictionary<string,List<RowDataForStock>>> OnEnd) {
		while (!w.isDone && string.IsNullOrEmpty (w.error)) {
			OnProgress.Invoke ((double)w.progress);
			yield return null;
		}
		if (!string.IsNullOrEmpty(w.error)) {
			DebugHelper.W(w.url + "\n" + w.error, "GameServerHelper WWW Error!");
			DebugHelper.L(w.text, "GameServerHelper WWW Result");

			// Here OnEnd is invoked without a null check when the error body is not JSON, while
			// the branch below checks it first.
			var result = ToResult(w.text);
			if(result == null){
				OnEnd.Invoke(false, null);
				yield break;
			}
			if(result.code == "401"){
				OnSessionDisconnected.Invoke();
			}else{
				if(OnEnd != null){
					OnEnd.Invoke(false, null);
				}
			}
		} else {
			try {
				DebugHelper.L(w.url, "GameServerHelper WWW Success!");
				DebugHelper.L(w.text, "GameServerHelper WWW Result");

				var res = JsonMapper.ToObject<GameServerResult>(w.text);

				Debug.Log("res converted.");

				if (res == null) {
					DebugHelper.L(w.text, "GameServerHelper WWW Parse Error!");
					OnEnd.Invoke(false, null);
					yield break;
				} else if (res.code == "401"){
					OnSessionDisconnected.Invoke();
				} else if (!res.CorrectDigest()) {
					DebugHelper.L(res.digest + " != " + S.MD5(res.data+":"+EndPointSalt), "GameServerHelper WWW Digest Error!");
					OnEnd.Invoke(false, null);
					yield break;
				} else {
					Debug.Log("res opened.");
					// The data field is itself a JSON string, table name to list of stored rows,
					// and is parsed a second time.
					var _data = StringHelper.FromJsonToDict<Dictionary<string,List<EPRowDataForStock>>>(res.data);

					var result = new Dictionary<string,List<RowDataForStock>>();
					Debug.Log("res.data opened.");
					// Each table key is kept, and every stored row is turned into a game row with
					// ConvertEPToGame in the same order, so an empty list on the server stays an
					// empty list here.
					foreach (var key in _data.Keys) {
						result[key] = new List<RowDataForStock> ();
						foreach (var erow in _data[key]) {
							result[key].Add(RowDataForStock.ConvertEPToGame(erow));
						}
					}

					Debug.Log ("result made.");

					Debug.Log ("result " + result);

					OnEnd.Invoke(true,result);
				}
			} catch (Exception e) {
				// Any failure in parsing or row conversion lands here; the body is parsed again
				// only to see whether it was a "401" envelope.
				DebugHelper.W(e.ToString(), "GameServerHelper For Stock SendWWW Converting Error!");
				var exp = e as JsonException;
				if(exp != null){
					DebugHelper.W(exp.StackTrace, "GameServerHelper For Stock SendWWW Converting Error!");
					DebugHelper.W(exp.Message, "GameServerHelper For Stock SendWWW Converting Error!");
					DebugHelper.W(exp.HelpLink, "GameServerHelper For Stock SendWWW Converting Error!");
				}

				var result = ToResult(w.text);
				if(result != null && result.code == "401"){
					OnSessionDisconnected.Invoke();
				}else if(OnEnd != null){
					OnEnd.Invoke(false, null);
				}
			}
		}
	}

	/// <summary>
	/// Decodes a list of score rows, each parsed from a string-to-string dictionary by
	/// RowDataForScore.ConvertEPToGame.
	/// </summary>
	static IEnumerator SendWWW(WWW w,Events.UnityAction<bool,List<RowDataForScore>> OnEnd) {
		while (!w.isDone && string.IsNullOrEmpty (w.error)) {
			OnProgress.Invoke ((double)w.progress);
			yield return null;
		}
		if (!string.IsNullOrEmpty(w.error)) {
			DebugHelper.W(w.url + "\n" + w.error, "GameServerHelper WWW Error!");
			DebugHelper.L(w.text, "GameServerHelper WWW Result");

			var result = ToResult(w.text);
			if(result == null){
				OnEnd.Invoke(false, null);
				yield break;
			}
			if(result.code == "401"){
				OnSessionDisconnected.Invoke();
			}else{
				if(OnEnd != null){
					OnEnd.Invoke(false, null);
				}
			}
		} else {
			try {
				DebugHelper.L(w.url, "GameServerHelper WWW Success!");
				DebugHelper.L(w.text, "GameServerHelper WWW Result");
				var res = JsonMapper.ToObject<GameServerResult>(w.text);
				if (res == null) {
					DebugHelper.L(w.text, "GameServerHelper WWW Parse Error!");
					OnEnd.Invoke(false, null);
					yield break;
				}
				if (res.code == "401"){
					OnSessionDisconnected.Invoke();
				}else if (!res.CorrectDigest()) {
					DebugHelper.L(res.digest + " != " + S.MD5(res.data+":"+EndPointSalt), "GameServerHelper WWW Digest Error!");
					OnEnd.Invoke(false, null);
					yield break;
				} else {
					// The data string must be a JSON array of flat objects with string values.
					var datadicts = StringHelper.FromJsonToList<List<Dictionary<string,string>>>(res.data);
					var result = new List<RowDataForScore>();
					foreach(var d in datadicts) {
						result.Add(RowDataForScore.ConvertEPToGame(d));
					}
					OnEnd.Invoke(true,result);
				}
			} catch (Exception e) {
				DebugHelper.W(e.ToString(), "GameServerHelper For Score SendWWW Converting Error!");
				var result = ToResult(w.text);
				if(result != null && result.code == "401"){
					OnSessionDisconnected.Invoke();
				}else{
					if(OnEnd != null){
						OnEnd.Invoke(false, null);
					}
				}
			}
		}
	}
	/// <summary>
	/// Decodes paged score queries, where the data string holds an object with max, num and a data
	/// list.
	/// </summary>
	static IEnumerator SendWWW(WWW w,Events.UnityAction<bool,int,int,List<StoredScoreData>> OnEnd) {
		while (!w.isDone && string.IsNullOrEmpty (w.error)) {
			OnProgress.Invoke ((double)w.progress);
			yield return null;
		}
		if (!string.IsNullOrEmpty(w.error)) {
			DebugHelper.W(w.url + "\n" + w.error, "GameServerHelper WWW Error!");
			DebugHelper.L(w.text, "GameServerHelper WWW Result");

			var result = ToResult(w.text);
			if(result == null){
				OnEnd.Invoke(false, 0, 0, null);
				yield break;
			}
			if(result.code == "401"){
				OnSessionDisconnected.Invoke();
			}else{
				if(OnEnd != null){
					OnEnd.Invoke(false, 0, 0, null);
				}
			}
		} else {
			try {
				DebugHelper.L(w.url, "GameServerHelper WWW Success!");
				DebugHelper.L(w.text, "GameServerHelper WWW Result");
				var res = JsonMapper.ToObject<GameServerResult>(w.text);
				if (res == null) {
					DebugHelper.L(w.text, "GameServerHelper WWW Parse Error!");
					OnEnd.Invoke(false, 0, 0, null);
					yield break;
				}
				if (res.code == "401"){
					OnSessionDisconnected.Invoke();
				} else if (!res.CorrectDigest()) {
					DebugHelper.L(res.digest + " != " + S.MD5(res.data+":"+EndPointSalt), "GameServerHelper WWW Digest Error!");
					OnEnd.Invoke(false, 0, 0, null);
					yield break;
				} else {
					// The inner JSON is parsed with LitJson straight into GameServerScoreResult,
					// and its three fields pass through to OnEnd untouched.
					var source = LitJson.JsonMapper.ToObject<GameServerScoreResult>(res.data);

					OnEnd.Invoke(true,source.max,source.num,source.data);
				}
			} catch (Exception e) {
				DebugHelper.W(e.ToString(), "GameServerHelper For Score SendWWW Converting Error!");
				var result = ToResult(w.text);
				if(result != null && result.code == "401"){
					OnSessionDisconnected.Invoke();
				}else{
					if(OnEnd != null){
						OnEnd.Invoke(false, 0, 0, null);
					}
				}
			}
		}
	}

	/// <summary>
	/// Returns the verified data string with no further parsing, leaving its format to the caller.
	/// </summary>
	static IEnumerator SendWWW(WWW w,Events.UnityAction<bool,string> OnEnd) {
		while (!w.isDone && string.IsNullOrEmpty (w.error)) {
			OnProgress.Invoke ((double)w.progress);
			yield return null;
		}
		if (!string.IsNullOrEmpty(w.error)) {
			DebugHelper.W(w.url + "\n" + w.error, "GameServerHelper WWW Error!");
			DebugHelper.L(w.text, "GameServerHelper WWW Result");

			var result = ToResult(w.text);
			if(result == null){
				OnEnd.Invoke(false, null);
				yield break;
			}
			if(result.code == "401"){
				OnSessionDisconnected.Invoke();
			}else{
				if(OnEnd != null){
					OnEnd.Invoke(false, null);
				}
			}
		} else {
			try {
				var res = JsonMapper.ToObject<GameServerResult>(w.text);

				DebugHelper.L(w.url, "GameServerHelper WWW Success!");
				DebugHelper.L(w.text, "GameServerHelper WWW Result");

				if (res == null) {
					DebugHelper.L(w.text, "GameServerHelper WWW Parse Error!");
					OnEnd.Invoke(false, null);
					yield break;
				}
				if (res.code == "401"){
					OnSessionDisconnected.Invoke();
				}else if (!res.CorrectDigest()) {
					DebugHelper.L(res.digest + " != " + S.MD5(res.data+":"+EndPointSalt), "GameServerHelper WWW Digest Error!");
					OnEnd.Invoke(false, null);
					yield break;
				} else {
					OnEnd.Invoke(true,res.data);
				}
			} catch (Exception e) {
				DebugHelper.W(e.ToString(), "GameServerHelper For Score SendWWW Converting Error!");
				var result = ToResult(w.text);
				if(result != null && result.code == "401"){
					OnSessionDisconnected.Invoke();
				}else{
					if(OnEnd != null){
						OnEnd.Invoke(false, null);
					}
				}
			}
		}
	}

	/// <summary>
	/// Same flow as the string version, but the verified data must parse as a double.
	/// </summary>
	static IEnumerator SendWWW(WWW w,Events.UnityAction<bool,double> OnEnd) {
		while (!w.isDone && string.IsNullOrEmpty (w.error)) {
			OnProgress.Invoke ((double)w.progress);
			yield return null;
		}
		if (!string.IsNullOrEmpty(w.error)) {
			DebugHelper.W(w.url + "\n" + w.error, "GameServerHelper WWW Error!");
			DebugHelper.L(w.text, "GameServerHelper WWW Result");

			var result = ToResult(w.text);
			if(result == null){
				OnEnd.Invoke(false,0);
				yield break;
			}
			if(result.code == "401"){
				OnSessionDisconnected.Invoke();
			}else{
				if(OnEnd != null){
					OnEnd.Invoke(false,0);
				}
			}
		} else {
			try {
				var res = JsonMapper.ToObject<GameServerResult>(w.text);
				DebugHelper.L(w.url, "GameServerHelper WWW Success!");
				DebugHelper.L(w.text, "GameServerHelper WWW Result");

				if (res == null) {
					DebugHelper.L(w.text, "GameServerHelper WWW Parse Error!");
					OnEnd.Invoke(false, 0);
					yield break;
				}
				if (res.code == "401"){
					OnSessionDisconnected.Invoke();
				}else if (!res.CorrectDigest()) {
					DebugHelper.L(res.digest + " != " + S.MD5(res.data+":"+EndPointSalt), "GameServerHelper WWW Digest Error!");
					OnEnd.Invoke(false, 0);
					yield break;
				} else {
					double amount = 0;
					if (double.TryParse(res.data, out amount)) {
						OnEnd.Invoke(true,amount);
					} else {
						// Throwing sends control to the catch, which parses the body again; since
						// code "401" was already ruled out above, that ends in OnEnd(false, 0).
						throw new Exception("double.TryParse Error!");
					}
				}
			} catch (Exception e) {
				DebugHelper.W(e.ToString(), "GameServerHelper For Score SendWWW Converting Error!");
				var result = ToResult(w.text);
				if(result != null && result.code == "401"){
					OnSessionDisconnected.Invoke();
				}else{
					if(OnEnd != null){
						OnEnd.Invoke(false,0);
					}
				}
			}
		}
	}
}

/// <summary>
/// Inherits every static member and adds nothing, so GS.PostStock and GameServerHelper.PostStock
/// are the same call.
/// </summary>
public class GS : GameServerHelper
{
}

/// <summary>
/// Envelope every reply is read into: code carries status such as "401", data is a further JSON or
/// plain string, and digest is checked against data.
/// </summary>
public class GameServerResult
{
	public string data;
	public string code;
	public string msg;
	public string digest;

	public bool CorrectDigest() {
		// The expected digest is S.MD5 of the data, a colon and the current salt, so changing
		// EndPointSalt mid-request makes replies to older requests fail the check.
		var dig = S.MD5 (data + ":" + GameServerHelper.EndPointSalt);
		if (digest == dig) {
			return true;
		}
		return false;
	}
}

/// <summary>
/// Serializes as table to method to rows, so one post can batch puts and deletes across several
/// tables.
/// </summary>
public class EPDataForPostStock : Dictionary<string,Dictionary<string,List<EPRowDataForStock>>>
{
	/// <summary>
	/// Creates the table and method entries on first use and appends afterward, so adding the same
	/// row twice sends it twice.
	/// </summary>
	public void AddPost(string table,string method,EPRowDataForStock row) {
		if(!this.ContainsKey(table)){
			this[table] = new Dictionary<string, List<EPRowDataForStock>>();
		}
		if(!this[table].ContainsKey(method)) {
			this[table][method] = new List<EPRowDataForStock>();
		}
		this[table][method].Add(row);		
	}
	public void AddPostPut(string table,EPRowDataForStock row) {
		AddPost (table, "put", row);
	}
	public void AddPostPut(string table,string open_key,string poster,string type,string body,double value,DateTime updated) {
		AddPost (table, "put", EPRowDataForStock.NewInstance (open_key, poster, type, body, value, updated));
	}
	public void AddDelPut(string table,EPRowDataForStock row) {
		AddPost (table, "del", row);		
	}
	public void AddDelPut(string table,string open_key) {
		AddPost (table, "del", EPRowDataForStock.NewInstance (open_key));		
	}
}
public class EPDataForGetStock : Dictionary<string,List<EPRowDataForStock>>
{
	/// <summary>
	/// Rows for one table are appended in call order under that table's key, and the same key names
	/// the rows in the reply dictionary.
	/// </summary>
	public void AddGet(string table,EPRowDataForStock row) {
		if(!this.ContainsKey(table)){
			this[table] = new List<EPRowDataForStock>();
		}
		this[table].Add (row);		
	}
	public void AddGet(string table,string open_key) {
		if(!this.ContainsKey(table)){
			this[table] = new List<EPRowDataForStock>();
		}
		this[table].Add (EPRowDataForStock.NewInstance(open_key));		
	}
}
