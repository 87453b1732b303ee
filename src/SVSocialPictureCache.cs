using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Players' pictures by URL, each fetched once (Handle.LoadTexture) and kept while any view uses
/// one: views count their uses in Handle.TextureRefCount, and when no picture is used any more the
/// loaded textures are dropped.
/// </summary>
public static class SVSocialPictureCache
{
	public class Handle
	{
		private static readonly Dictionary<string, Handle> _handles = new Dictionary<string, Handle>();

		private static int _textureRefCount;

		private readonly string _url;
		private readonly List<Action> _waiting = new List<Action>();
		private bool _loading;

		public Texture2D Texture { get; private set; }

		private Handle(string url)
		{
			_url = url;
		}

		/// <summary>How many views use a loaded picture; at 0 every loaded picture is dropped.</summary>
		public static int TextureRefCount
		{
			get { return _textureRefCount; }
			set
			{
				_textureRefCount = Math.Max(0, value);
				if (_textureRefCount == 0)
				{
					foreach (Handle handle in _handles.Values)
					{
						handle.Texture = null;
					}
				}
			}
		}

		/// <summary>The handle of the picture at url (one a URL); null for no URL.</summary>
		public static Handle GetHandle(string url)
		{
			if (string.IsNullOrEmpty(url))
			{
				return null;
			}
			Handle handle;
			if (!_handles.TryGetValue(url, out handle))
			{
				handle = new Handle(url);
				_handles.Add(url, handle);
			}
			return handle;
		}

		/// <summary>Fetches the picture unless it is loaded; done runs when it is in (Texture stays null on failure).</summary>
		public void LoadTexture(Action done)
		{
			if (Texture != null || SVUIManager.Instance == null)
			{
				if (done != null)
				{
					done();
				}
				return;
			}
			if (done != null)
			{
				_waiting.Add(done);
			}
			if (!_loading)
			{
				_loading = true;
				SVUIManager.Instance.StartCoroutine(Fetch());
			}
		}

		private IEnumerator Fetch()
		{
			WWW www = new WWW(_url);
			while (!www.isDone)
			{
				yield return null;
			}
			int width, height;
			if (string.IsNullOrEmpty(www.error) && ImageSize(www.bytes, out width, out height))
			{
				Texture = new Texture2D(width, height);
			}
			_loading = false;
			Action[] waiting = _waiting.ToArray();
			_waiting.Clear();
			foreach (Action done in waiting)
			{
				done();
			}
		}

		/// <summary>The size written in a PNG or JPEG file's header.</summary>
		private static bool ImageSize(byte[] data, out int width, out int height)
		{
			width = height = 0;
			if (data == null)
			{
				return false;
			}
			if (data.Length >= 24 && data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
			{
				width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
				height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
				return width > 0 && height > 0;
			}
			if (data.Length >= 4 && data[0] == 0xFF && data[1] == 0xD8)
			{
				int i = 2;
				while (i + 9 < data.Length && data[i] == 0xFF)
				{
					byte marker = data[i + 1];
					int length = (data[i + 2] << 8) | data[i + 3];
					if (marker >= 0xC0 && marker <= 0xC3)
					{
						height = (data[i + 5] << 8) | data[i + 6];
						width = (data[i + 7] << 8) | data[i + 8];
						return width > 0 && height > 0;
					}
					i += 2 + length;
				}
			}
			return false;
		}
	}
}
