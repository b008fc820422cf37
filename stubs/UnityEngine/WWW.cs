// Stand-in for UnityEngine's WWW and WWWForm (engine, not rebuilt): real HTTP through HttpClient on a background task; the
// result lands at the start of the next frame (Engine.Step waits for it), so a request takes one frame. Offline, it fails.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine {
	public class WWW : CustomYieldInstruction, IDisposable {
		class Result { public byte[] body; public string error; }
		static readonly HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
		static readonly List<WWW> pending = new List<WWW>();
		static readonly Func<bool> busy = () => pending.Count > 0;
		Task<Result> task;

		public WWW(string url) : this(url, (byte[])null, null) {}
		public WWW(string url, WWWForm form) : this(url, form.data, form.headers) {}
		public WWW(string url, byte[] postData, Dictionary<string, string> headers) {
			this.url = url;
			if (Engine.IsOffline) { error = "Cannot resolve destination host"; isDone = true; return; }
			var req = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
			if (postData != null) req.Content = new ByteArrayContent(postData);
			if (headers != null)
				foreach (var h in headers)
					if (!req.Headers.TryAddWithoutValidation(h.Key, h.Value) && req.Content != null) {
						req.Content.Headers.Remove(h.Key);
						req.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
					}
			task = Task.Run(() => Send(req));
			if (pending.Count == 0) Engine.BusyChecks.Add(busy);
			pending.Add(this);
		}

		static async Task<Result> Send(HttpRequestMessage req) {
			try {
				using (var res = await http.SendAsync(req).ConfigureAwait(false)) {
					var r = new Result { body = await res.Content.ReadAsByteArrayAsync().ConfigureAwait(false) };
					if (!res.IsSuccessStatusCode) r.error = (int)res.StatusCode + " " + res.ReasonPhrase;
					return r;
				}
			}
			catch (Exception e) { return new Result { body = new byte[0], error = e.Message }; }
		}

		/// <summary>Called by Engine at the start of a frame: waits for every open request and publishes its result.</summary>
		internal static void CompletePending() {
			if (pending.Count == 0) return;
			foreach (var w in pending.ToList()) {
				var r = w.task.Result;
				w.bytes = r.body; w.error = r.error; w.isDone = true;
			}
			pending.Clear();
			Engine.BusyChecks.Remove(busy);
		}

		public string url { get; private set; }
		public bool isDone { get; private set; }
		/// <summary>
		/// Only 0 or 1 here, unlike Unity, where progress rises by fractions as the download
		/// proceeds.
		/// </summary>
		public float progress { get { return isDone ? 1f : 0f; } }
		public string error { get; private set; }
		public byte[] bytes { get; private set; } = new byte[0];
		/// <summary>
		/// Bytes are always decoded as UTF-8 here, while Unity takes the encoding from the charset
		/// in the response's Content-Type.
		/// </summary>
		public string text { get { return bytes == null ? "" : Encoding.UTF8.GetString(bytes); } }
		public override bool keepWaiting { get { return !isDone; } }
		/// <summary>
		/// Empty here: the background task runs to the end, unlike Unity, where Dispose aborts the
		/// request.
		/// </summary>
		public void Dispose() {}
	}

	public class WWWForm {
		readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
		public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }
		public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
		public byte[] data { get { return Encoding.UTF8.GetBytes(string.Join("&", fields.Select(f => Uri.EscapeDataString(f.Key) + "=" + Uri.EscapeDataString(f.Value)))); } }
		public Dictionary<string, string> headers {
			get { return new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } }; }
		}
	}
}
