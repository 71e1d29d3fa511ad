// Stand-in for Unity's WWW, WWWForm and on-screen keyboard: WWW does real HTTP through HttpClient;
// the keyboard's text is typed by the host. Part of the plain UnityEngine stand-in.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine {
	public class WWWForm {
		internal List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
		public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value)); }
	}

	public class WWW {
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
		readonly Task<HttpResponseMessage> request;
		string body, failure;

		public WWW(string url) {
			request = client.GetAsync(url);
		}

		public WWW(string url, WWWForm form) {
			request = client.PostAsync(url, new FormUrlEncodedContent(form.fields));
		}

		public string error { get { Wait(); return failure; } }
		public string text { get { Wait(); return body ?? ""; } }

		// The engine waits here for the answer when a coroutine yields this request, so a run does not
		// depend on how fast the server is.
		internal bool Wait() {
			if (body != null || failure != null) {
				return true;
			}
			try {
				HttpResponseMessage response = request.GetAwaiter().GetResult();
				if (response.IsSuccessStatusCode) {
					body = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
				} else {
					failure = (int)response.StatusCode + " " + response.ReasonPhrase;
				}
			} catch (Exception e) {
				failure = e.GetBaseException().Message;
			}
			return true;
		}

		public static string EscapeURL(string s) { return WebUtility.UrlEncode(s); }
	}

	public enum TouchScreenKeyboardType { Default }

	public class TouchScreenKeyboard {
		public string text;
		public bool done;

		public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType, bool autocorrection, bool multiline, bool secure, bool alert, string textPlaceholder) {
			Engine.keyboard = new TouchScreenKeyboard { text = text };
			Engine.Output("keyboard: " + textPlaceholder);
			return Engine.keyboard;
		}
	}
}
