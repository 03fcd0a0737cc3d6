// Stand-in for the Unity engine's WWW (real HTTP through HttpClient, which honours HTTP_PROXY) and
// for its Android bridge (AndroidJavaClass, AndroidJavaObject), which records an intent and prints
// one line when an activity is started with it.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using StbImageSharp;

namespace UnityEngine
{
	public class WWWForm
	{
		internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>> ();
		public void AddField (string fieldName, string value) { fields.Add (new KeyValuePair<string, string> (fieldName, value)); }
	}

	// GET, or POST of a form's fields. A coroutine that yields it resumes once it is done.
	public class WWW
	{
		static readonly HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds (10) };
		readonly Task request;
		byte[] bytes = new byte[0];

		readonly string url;
		public string error { get; private set; }

		public WWW (string url) : this (url, null) { }

		public WWW (string url, WWWForm form)
		{
			this.url = url;
			request = Fetch (form);
		}

		async Task Fetch (WWWForm form)
		{
			try {
				using (HttpResponseMessage response = form == null
					? await http.GetAsync (url)
					: await http.PostAsync (url, new FormUrlEncodedContent (form.fields))) {
					bytes = await response.Content.ReadAsByteArrayAsync ();
					if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
				}
			} catch (Exception e) {
				error = e.Message;
			}
		}

		internal void WaitUntilDone () { request.Wait (); }
		public string text { get { return Encoding.UTF8.GetString (bytes); } }

		public Texture2D texture
		{
			get {
				ImageResult image = ImageResult.FromMemory (bytes, ColorComponents.RedGreenBlue);
				return new Texture2D (image.Width, image.Height, image.Data);
			}
		}
	}

	public class AndroidJavaObject
	{
		protected readonly string className;
		readonly Dictionary<string, object> values = new Dictionary<string, object> ();

		/// <summary>
		/// The constructor arguments are ignored; no Java object is created.
		/// </summary>
		public AndroidJavaObject (string className, params object[] args) { this.className = className; }

		public T Call<T> (string methodName, params object[] args)
		{
			Call (methodName, args);
			return (T)(object)this;
		}

		public void Call (string methodName, params object[] args)
		{
			// No Java method is called: apart from putExtra and startActivity, the first argument
			// is stored under the method's name.
			if (methodName == "putExtra") values[(string)args[0]] = args[1];
			else if (methodName == "startActivity") {
				var chooser = (AndroidJavaObject)args[0];
				var intent = (AndroidJavaObject)chooser.values["intent"];
				Console.WriteLine ("[android] startActivity \"" + chooser.values["title"] + "\": " + intent.values["setAction"]
					+ " type=" + intent.values["setType"] + " text=" + intent.values["EXTRA_TEXT"]
					+ " stream=" + ((AndroidJavaObject)intent.values["EXTRA_STREAM"]).values["value"]);
			} else values[methodName] = args[0];
		}

		protected T Make<T> (string name, params object[] pairs)
		{
			var o = new AndroidJavaObject (name);
			for (int i = 0; i < pairs.Length; i += 2) o.values[(string)pairs[i]] = pairs[i + 1];
			return (T)(object)o;
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass (string className) : base (className) { }

		// Constants answer with their own name; "currentActivity" is the game's activity.
		public T GetStatic<T> (string fieldName)
		{
			return fieldName == "currentActivity" ? Make<T> ("android.app.Activity") : (T)(object)fieldName;
		}

		public T CallStatic<T> (string methodName, params object[] args)
		{
			// createChooser records the intent and title, and any other static call records only
			// its first argument, instead of calling into Java.
			return methodName == "createChooser"
				? Make<T> ("android.content.Intent", "intent", args[0], "title", args[1])
				: Make<T> (className, "value", args[0]);
		}
	}
}
