// Stand-in for Unity's WWW and WWWForm: a real HTTP request, finished before the constructor returns.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;

namespace UnityEngine {
	public class WWWForm {
		internal List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

		public void AddField(string fieldName, string value) {
			fields.Add(new KeyValuePair<string, string>(fieldName, value));
		}
	}

	public class WWW {
		static readonly HttpClient client = new HttpClient();

		public bool isDone;
		public string error;
		public byte[] bytes = new byte[0];

		public WWW(string url) : this(url, null) {
		}

		// GET, or POST of the form's fields (application/x-www-form-urlencoded) when a form is given.
		public WWW(string url, WWWForm form) {
			try {
				if (!string.IsNullOrEmpty(EngineHost.wwwBase)) {
					url = EngineHost.wwwBase.TrimEnd('/') + new Uri(url).PathAndQuery;
				}
				HttpRequestMessage request = new HttpRequestMessage(form == null ? HttpMethod.Get : HttpMethod.Post, url);
				if (form != null) {
					request.Content = new FormUrlEncodedContent(form.fields);
				}
				using (HttpResponseMessage response = client.Send(request)) {
					bytes = response.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
					if (!response.IsSuccessStatusCode) {
						error = (int)response.StatusCode + " " + response.ReasonPhrase;
					}
				}
			} catch (Exception e) {
				error = e.Message;
			}
			isDone = true;
		}

		public string text { get { return Encoding.UTF8.GetString(bytes); } }

		// As Unity: data that is not an image gives a small placeholder texture.
		public Texture2D texture {
			get { return Texture2D.Decode(bytes) ?? new Texture2D(8, 8); }
		}

		public static string UnEscapeURL(string s) {
			return WebUtility.UrlDecode(s);
		}
	}
}
