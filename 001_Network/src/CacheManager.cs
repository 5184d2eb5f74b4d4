using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using UnityEngine;

// Disk cache of downloaded images, in a folder under Application.temporaryCachePath.
// Only data that comes with a data hash is kept: the cache key then names exactly that content,
// while an image without a hash may change on the server and is always downloaded.
// New entries wait in a queue and are written one per UpdateCacheQueue call (once a frame).
public static class CacheManager
{
	private const string CACHE_FOLDER = "ImageCache";
	private const string FILE_URL_PREFIX = "file://";

	// Reads one cached file off the main thread; poll Ready, then read Result and Data.
	public class LoadFileRequest
	{
		public readonly string Url;
		private volatile bool m_Ready;

		public LoadFileRequest(string _Url)
		{
			Url = _Url;
		}

		public bool Ready { get { return m_Ready; } internal set { m_Ready = value; } }
		public bool Result { get; internal set; }
		public byte[] Data { get; internal set; }
	}

	private class CacheEntry
	{
		public string Key;
		public byte[] Data;
	}

	private static readonly Queue<CacheEntry> m_Queue = new Queue<CacheEntry>();

	private static string Folder
	{
		get { return Path.Combine(Application.temporaryCachePath, CACHE_FOLDER); }
	}

	// Keys may hold any characters, so the file is named by the key's MD5.
	private static string FilePath(string _Key)
	{
		using (MD5 md5 = MD5.Create())
		{
			byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(_Key ?? string.Empty));
			StringBuilder sb = new StringBuilder(hash.Length * 2);
			foreach (byte b in hash)
				sb.Append(b.ToString("x2"));
			return Path.Combine(Folder, sb.ToString());
		}
	}

	// "file://..." URL of the cached data for _Key, or null when it is not on disk.
	public static string GetCachedFileUrl(string _Key)
	{
		string path = FilePath(_Key);
		return File.Exists(path) ? FILE_URL_PREFIX + path : null;
	}

	public static void LoadCachedImageData(LoadFileRequest _Request)
	{
		string path = _Request.Url != null && _Request.Url.StartsWith(FILE_URL_PREFIX, StringComparison.Ordinal)
			? _Request.Url.Substring(FILE_URL_PREFIX.Length) : _Request.Url;
		Task.Run(() =>
		{
			try
			{
				byte[] data = File.ReadAllBytes(path);
				_Request.Data = data;
				_Request.Result = data.Length > 0;
			}
			catch (Exception e)
			{
				Print.LogWarning("CacheManager: cannot read " + path + ": " + e.Message);
				_Request.Data = null;
				_Request.Result = false;
			}
			_Request.Ready = true;
		});
	}

	public static void PushCacheInQueue(string _Key, byte[] _Data, string _Hash)
	{
		if (string.IsNullOrEmpty(_Hash) || _Data == null || _Data.Length == 0)
			return;
		m_Queue.Enqueue(new CacheEntry { Key = _Key, Data = _Data });
	}

	// Writes the oldest queued entry; a half-written file never shows under its final name.
	public static void UpdateCacheQueue()
	{
		if (m_Queue.Count == 0)
			return;
		CacheEntry entry = m_Queue.Dequeue();
		string path = FilePath(entry.Key);
		string temp = path + ".tmp";
		try
		{
			Directory.CreateDirectory(Folder);
			File.WriteAllBytes(temp, entry.Data);
			File.Move(temp, path, true);
		}
		catch (Exception e)
		{
			Print.LogWarning("CacheManager: cannot write " + path + ": " + e.Message);
			try { File.Delete(temp); } catch (Exception) { }
		}
	}

	// Drops a bad entry, from disk and from the queue.
	public static void RemoveFromLocalCache(string _Key)
	{
		if (m_Queue.Count > 0)
		{
			CacheEntry[] pending = m_Queue.ToArray();
			m_Queue.Clear();
			foreach (CacheEntry entry in pending)
				if (entry.Key != _Key)
					m_Queue.Enqueue(entry);
		}
		try
		{
			File.Delete(FilePath(_Key));
		}
		catch (Exception e)
		{
			Print.LogWarning("CacheManager: cannot remove " + _Key + ": " + e.Message);
		}
	}
}
