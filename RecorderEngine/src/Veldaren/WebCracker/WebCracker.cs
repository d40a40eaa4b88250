using System;
using System.Collections;
using System.Collections.Specialized;
using System.Web;

namespace Veldaren.WebCracker
{
	/// <summary>
	/// The variables of a URL's query string.
	/// </summary>
	public interface IGetProcessor
	{
		NameValueCollection GetHash();
		string[] GetVariableNames();
		bool IsVariableExist(string name);
		string[] GetVariableValue(string name);
		void SetVariableValue(string name, string value);
		void AddVariableValue(string name, string value);
		void RemoveVariable(string name);
	}

	/// <summary>
	/// The variables of url-encoded post data ("a=1&amp;b=2").
	/// </summary>
	public interface IPostProcessor
	{
		NameValueCollection GetHash();
		bool IsVariableExist(string name);
		string[] GetVariableValue(string name);
		void SetVariableValue(string name, string value);
		void SetVariableValue(string name, string[] values);
		void SetData(string data);
		string GetData();
	}

	/// <summary>
	/// The cookies of a cookie string ("a=1; b=2").
	/// </summary>
	public interface ICookieProcessor
	{
		NameValueCollection GetHash();
		string[] GetVariableNames();
		bool IsVariableExist(string name);
		string[] GetVariableValue(string name);
		void SetVariableValue(string name, string value);
		void SetData(string data);
		string GetData();
	}

	/// <summary>
	/// Takes a URL apart: its login, its query variables, and (set through the interfaces) post
	/// data and cookies. Each interface works on its own variables, so one object can hold a
	/// step's query, post data and cookies at once.
	/// </summary>
	public class WebCracker : IGetProcessor, IPostProcessor, ICookieProcessor
	{
		private string front = string.Empty;
		private string userName = string.Empty;
		private string password = string.Empty;
		private string fragment = string.Empty;
		private Variables query = new Variables('&', true);
		private Variables post = new Variables('&', true);
		private Variables cookies = new Variables(';', false);

		public WebCracker()
		{
		}

		public WebCracker(string url)
		{
			if(url == null)
			{
				return;
			}
			int cut = url.IndexOf('#');
			if(cut >= 0)
			{
				fragment = url.Substring(cut);
				url = url.Substring(0, cut);
			}
			cut = url.IndexOf('?');
			if(cut >= 0)
			{
				query.SetData(url.Substring(cut + 1));
				url = url.Substring(0, cut);
			}
			// scheme://user:password@host/path: the login is kept apart and put back by AbsoluteUri.
			int start = url.IndexOf("://");
			if(start >= 0)
			{
				start += 3;
				int end = url.IndexOf('/', start);
				if(end < 0)
				{
					end = url.Length;
				}
				int at = url.LastIndexOf('@', end - 1, end - start);
				if(at >= 0)
				{
					string[] login = url.Substring(start, at - start).Split(new char[]{':'}, 2);
					userName = HttpUtility.UrlDecode(login[0]);
					password = login.Length > 1 ? HttpUtility.UrlDecode(login[1]) : string.Empty;
					url = url.Substring(0, start) + url.Substring(at + 1);
				}
			}
			front = url;
		}

		public string UserName
		{
			get{ return userName; }
			set{ userName = value == null ? string.Empty : value; }
		}

		public string Password
		{
			get{ return password; }
			set{ password = value == null ? string.Empty : value; }
		}

		/// <summary>
		/// The host name; empty for an address without one.
		/// </summary>
		public string Host
		{
			get
			{
				Uri u;
				return Uri.TryCreate(front, UriKind.Absolute, out u) ? u.Host : string.Empty;
			}
		}

		/// <summary>
		/// The URL without its query: scheme, login, host and path.
		/// </summary>
		public string GetServerModule()
		{
			int start = front.IndexOf("://");
			if(start < 0 || (userName.Length == 0 && password.Length == 0))
			{
				return front;
			}
			start += 3;
			string login = HttpUtility.UrlEncode(userName) + (password.Length > 0 ? ":" + HttpUtility.UrlEncode(password) : string.Empty);
			return front.Substring(0, start) + login + "@" + front.Substring(start);
		}

		/// <summary>
		/// The whole URL as it now stands: login and query as set.
		/// </summary>
		public string AbsoluteUri
		{
			get
			{
				string q = query.GetData();
				return GetServerModule() + (q.Length > 0 ? "?" + q : string.Empty) + fragment;
			}
		}

		NameValueCollection IGetProcessor.GetHash() { return query.GetHash(); }
		string[] IGetProcessor.GetVariableNames() { return query.GetVariableNames(); }
		bool IGetProcessor.IsVariableExist(string name) { return query.IsVariableExist(name); }
		string[] IGetProcessor.GetVariableValue(string name) { return query.GetVariableValue(name); }
		void IGetProcessor.SetVariableValue(string name, string value) { query.SetVariableValue(name, new string[]{value}); }
		void IGetProcessor.AddVariableValue(string name, string value) { query.AddVariableValue(name, value); }
		void IGetProcessor.RemoveVariable(string name) { query.RemoveVariable(name); }

		NameValueCollection IPostProcessor.GetHash() { return post.GetHash(); }
		bool IPostProcessor.IsVariableExist(string name) { return post.IsVariableExist(name); }
		string[] IPostProcessor.GetVariableValue(string name) { return post.GetVariableValue(name); }
		void IPostProcessor.SetVariableValue(string name, string value) { post.SetVariableValue(name, new string[]{value}); }
		void IPostProcessor.SetVariableValue(string name, string[] values) { post.SetVariableValue(name, values); }
		void IPostProcessor.SetData(string data) { post.SetData(data); }
		string IPostProcessor.GetData() { return post.GetData(); }

		NameValueCollection ICookieProcessor.GetHash() { return cookies.GetHash(); }
		string[] ICookieProcessor.GetVariableNames() { return cookies.GetVariableNames(); }
		bool ICookieProcessor.IsVariableExist(string name) { return cookies.IsVariableExist(name); }
		string[] ICookieProcessor.GetVariableValue(string name) { return cookies.GetVariableValue(name); }
		void ICookieProcessor.SetVariableValue(string name, string value) { cookies.SetVariableValue(name, new string[]{value}); }
		void ICookieProcessor.SetData(string data) { cookies.SetData(data); }
		string ICookieProcessor.GetData() { return cookies.GetData(); }

		/// <summary>
		/// "name=value" pairs in their order, a name possibly repeated. Pairs are kept as written
		/// (url-encoded for the query and post data), so what is not changed comes back unchanged.
		/// </summary>
		private class Variables
		{
			private char separator;
			private bool encoded;
			private ArrayList names = new ArrayList();
			private ArrayList values = new ArrayList();

			internal Variables(char separator, bool encoded)
			{
				this.separator = separator;
				this.encoded = encoded;
			}

			private string decode(string raw)
			{
				return encoded ? HttpUtility.UrlDecode(raw) : raw;
			}

			private string encode(string text)
			{
				return encoded ? HttpUtility.UrlEncode(text) : text;
			}

			internal void SetData(string data)
			{
				names.Clear();
				values.Clear();
				if(data == null)
				{
					return;
				}
				foreach(string part in data.Split(separator))
				{
					string pair = encoded ? part : part.Trim();
					if(pair.Length == 0)
					{
						continue;
					}
					int eq = pair.IndexOf('=');
					names.Add(eq < 0 ? pair : pair.Substring(0, eq));
					values.Add(eq < 0 ? string.Empty : pair.Substring(eq + 1));
				}
			}

			internal string GetData()
			{
				string[] pairs = new string[names.Count];
				for(int i = 0; i < names.Count; i++)
				{
					pairs[i] = names[i] + "=" + values[i];
				}
				return string.Join(encoded ? separator.ToString() : separator + " ", pairs);
			}

			internal NameValueCollection GetHash()
			{
				NameValueCollection res = new NameValueCollection();
				for(int i = 0; i < names.Count; i++)
				{
					res.Add(decode((string)names[i]), decode((string)values[i]));
				}
				return res;
			}

			internal string[] GetVariableNames()
			{
				ArrayList res = new ArrayList();
				foreach(string raw in names)
				{
					if(!res.Contains(decode(raw)))
					{
						res.Add(decode(raw));
					}
				}
				return (string[])res.ToArray(typeof(string));
			}

			internal bool IsVariableExist(string name)
			{
				return GetVariableValue(name).Length > 0;
			}

			internal string[] GetVariableValue(string name)
			{
				ArrayList res = new ArrayList();
				for(int i = 0; i < names.Count; i++)
				{
					if(decode((string)names[i]) == name)
					{
						res.Add(decode((string)values[i]));
					}
				}
				return (string[])res.ToArray(typeof(string));
			}

			/// <summary>
			/// The values take the place of the name's first pair; a new name goes at the end.
			/// </summary>
			internal void SetVariableValue(string name, string[] newValues)
			{
				int at = -1;
				for(int i = names.Count - 1; i >= 0; i--)
				{
					if(decode((string)names[i]) == name)
					{
						names.RemoveAt(i);
						values.RemoveAt(i);
						at = i;
					}
				}
				if(at < 0)
				{
					at = names.Count;
				}
				foreach(string value in newValues)
				{
					names.Insert(at, encode(name));
					values.Insert(at, encode(value == null ? string.Empty : value));
					at++;
				}
			}

			internal void AddVariableValue(string name, string value)
			{
				names.Add(encode(name));
				values.Add(encode(value == null ? string.Empty : value));
			}

			internal void RemoveVariable(string name)
			{
				SetVariableValue(name, new string[0]);
			}
		}
	}
}
