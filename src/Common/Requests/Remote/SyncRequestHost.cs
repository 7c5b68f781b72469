/*
 * Batches several sync requests into one HTTP call to a fixed sync endpoint. MergeOrCreate reuses
 * the first tracked host that is still idle and folds the new requests and their arguments into
 * it. If there is none, it builds a new host and tracks it, and that host removes itself from the
 * static list once it succeeds. Before sending, OnPreExecute appends the merged GET arguments to
 * the URL and joins every POST fragment into one JSON object inside a form field. On success the
 * same raw response text is deserialized once per held request, each into that request's own
 * response type.
 */
namespace Dramevio.Common.Requests.Remote
{
	using System.Collections.Generic;
	using System.Linq;
	using System.Text;
	using Core;
	using Dramevio.Core;
	using UnityEngine;
	using Dramevio.Common.Utils;

	/// <summary>
	/// Composition for synchronous data requests
	/// </summary>
	public sealed class SyncRequestHost : AppDataRequest<DataResponse>
	{
		private const string _SYNC_URL_FORMAT = "/service/sync.jsp?SPID={0}&UserId={1}&av={2}&v={3}";
		private const string _REPORT_ID = "report";

		/// <summary>
		/// Hosts made by MergeOrCreate that have not yet succeeded, shared by every caller through
		/// this static list.
		/// </summary>
		private static List<SyncRequestHost> _currentHosts = new List<SyncRequestHost>();

		//requests held with this composite request
		private readonly List<ISyncRequest> _requests;

		//remote target url
		private readonly string _urlBase;


		//collected query arguments
		private readonly Dictionary<string, string> _args;

		//collected POST arguments
		private readonly Dictionary<string, string> _post;

		private SyncRequestHost(
			string apiHost,
			string userId,
			string spid,
			int apiVersion,
			int cloudAppVersion,
			params ISyncRequest[] requests)
			: base(string.Empty)
		{
			// A null or empty user id is sent as "0", so the UserId query value is never blank.
			if(string.IsNullOrEmpty(userId))
				userId = "0";
			// For example spid "7", userId "42", apiVersion 3 and cloudAppVersion 5 give apiHost +
			// "/service/sync.jsp?SPID=7&UserId=42&av=3&v=5".
			_urlBase = string.Format(apiHost + _SYNC_URL_FORMAT, spid, userId, apiVersion, cloudAppVersion);

			_requests = requests.ToList();

			/*
			 * collect arguments on startup
			 */
			//GET
			_args = new Dictionary<string, string>();
			foreach (var request in requests)
				MergeGetArgs(request);

			//POST
			_post = new Dictionary<string, string>();
			foreach (var request in requests)
				MergePostArgs(request);

			// Subscribed in the constructor, so ProcessSuccess is attached before the removal
			// handler that MergeOrCreate adds afterwards.
			OnResponseSuccess += ProcessSuccess;
		}

		public static SyncRequestHost MergeOrCreate(
			string apiHost,
			string userId,
			string spid,
			int apiVersion,
			int cloudAppVersion,
			params ISyncRequest[] requests)
		{
			/*
			 * select first request host in 'idle' state
			 */
			var nonExecutingHost = _currentHosts.FirstOrDefault(x => x.State == RequestState.Idle);
			// A fresh host is made when none is tracked or none is in Idle state, so requests are
			// never added to a host that has already started.
			if(_currentHosts.Count == 0 || nonExecutingHost == null)
			{
				Debug.Log(string.Format("Create new sync request. Size = {0}", requests.Length));
				var created = new SyncRequestHost(apiHost, userId, spid, apiVersion, cloudAppVersion, requests);
				// Dropping the host from the shared list on success makes later calls start a new
				// batch instead of reusing a finished one.
				created.OnResponseSuccess += (sender, args) =>
				{
					_currentHosts.Remove(created);
					created = null;
				};

				_currentHosts.Add(created);
				return created;
			}
			else
			{
				foreach(var request in requests)
					nonExecutingHost.Merge(request);
				Debug.Log(string.Format("Merge with existing sync request total size - {0}", nonExecutingHost._requests.Count));
				return nonExecutingHost;
			}
		}

		private void Merge(ISyncRequest request)
		{
			_requests.Add(request);
			MergeGetArgs(request);
			MergePostArgs(request);
		}

		private void MergePostArgs(ISyncRequest request)
		{
			var args = request.CollectPostArgs();
			if(args == null) return;

			foreach(var kvp in args)
			{
				// A repeated POST key is logged and the first value kept, even when both values
				// are equal.
				if(_post.ContainsKey(kvp.Key))
				{
					UnityEngine.Debug.LogError(string.Format("Failed to merge POST param {0}!", kvp.Key));
				}
				else
					_post.Add(kvp.Key, kvp.Value);
			}
		}

		private void MergeGetArgs(ISyncRequest request)
		{
			var args = request.CollectGetArgs();
			if(args == null) return;

			foreach(var kvp in args)
			{
				if(_args.ContainsKey(kvp.Key))
				{
					// A repeated GET key with the same value is accepted silently; a differing
					// value is logged and the first value stays.
					if(_args[kvp.Key] != kvp.Value)
						UnityEngine.Debug.LogError("Failed to merge GET sync request params!");
				}
				else
					_args.Add(kvp.Key, kvp.Value);
			}
		}

		protected override DataRequestContext OnPreExecute(DataRequestContext context)
		{
			// The URL is rebuilt from _urlBase on every run, so the merged arguments are never
			// appended twice.
			RequestUrl = _urlBase + AddCustomGetArguments();
			SetPostArguments();
			return base.OnPreExecute(context);
		}

		private string AddCustomGetArguments()
		{
			if(_args == null) return string.Empty;

			var builder = new StringBuilder();
			foreach(var kvp in _args)
			{
				// Keys and values are appended as given; for example walletBalanceTypes "3,7"
				// becomes "&walletBalanceTypes=3,7".
				builder.Append('&').Append(kvp.Key);
				builder.Append('=').Append(kvp.Value);
			}
			return builder.ToString();
		}

		private void SetPostArguments()
		{
			if((_post == null) || (_post.Count == 0)) return;

			var wwwForm = new WWWForm();

			// Each POST value is taken to be a JSON object whose outer braces are stripped, so
			// {"getTopics":{...}} and {"getWords":{...}} become
			// {"getTopics":{...},"getWords":{...}}; the dictionary keys themselves are not
			// written.
			var builder = new StringBuilder("{");
			var i = 0;
			foreach(var postData in _post.Values)
			{
				if(postData != null && postData.Length >= 2)
				{
					builder.Append(postData.Substring(1, postData.Length - 2));
				}
				else
				{
					Debug.LogWarning("Inapropriate post data!");
				}
				// The counter covers every value, so no comma follows the last one.
				if(++i < _post.Count) builder.Append(',');
			}
			builder.Append('}');

			var postString = builder.ToString();

			if(AppConfig.Instance.NetworkDebug)
				Debug.Log("postString:\n" + postString);

			wwwForm.AddField(_REPORT_ID, postString);

			// The form is placed on the context before base.OnPreExecute runs.
			Context.wwwForm = wwwForm;
		}

		private void ProcessSuccess(IAppDataRequest sender, object response)
		{
			_requests.ForEach(req =>
			{
				// RawResponse is parsed anew for each request, into that request's own
				// ResponseType, so one body must satisfy the required fields of every response
				// model.
				req.ProcessResponse(DeserializeResponse(RawResponse, req));
			});
		}

		private object DeserializeResponse(string rawResponse, ISyncRequest request)
		{
			// An empty body, or any parse failure such as a missing required property, gives null
			// for that request alone; the other requests still get their results.
			if(string.IsNullOrEmpty(rawResponse)) return null;
			try{
				var index = request.ToString().LastIndexOf(".");
				var classname = request.ToString().Substring(index + 1);
				var onareturn = Dramevio.Common.Utils.Json.DeserializeFromString(rawResponse, request.ResponseType);
				return onareturn;
			}
			catch(System.Exception e)
			{
				UnityEngine.Debug.Log("No updates - " + e);
				return null;
			}
		}
	}
}
