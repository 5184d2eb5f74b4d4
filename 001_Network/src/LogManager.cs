using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Logging manager.
/// </summary>
public class LogManager : MonoBehaviour {

	/// <summary>
	/// Logger output interface.
	/// </summary>
	private interface ILogger
	{
		void Init();
		void Destroy();
		void LogHandler(string _LogString, string _StackTrace, LogType _Type);
	}

	/// <summary>
	/// No-op logger that does nothing.
	/// </summary>
	private class NullLogger : ILogger
	{
		public void Init()
		{
		}

		public void Destroy()
		{
		}

		public void LogHandler(string _LogString, string _StackTrace, LogType _Type)
		{
		}
	}

	/// <summary>
	/// HTML logger that writes log messages into an HTML file in the temporary cache folder.
	/// Useful for debug builds that run on emulator.
	/// </summary>
	private class HtmlLogger : ILogger
	{
		/// <summary>
		/// HTML outpust stream.
		/// </summary>
		private TextWriter m_TextWriter;

		public void Init()
		{
			try
			{
				// Each Init creates a new timestamped file, so toggling logging through remote
				// config starts a fresh log.
				string newFilePath = Path.Combine(Application.temporaryCachePath, LogManager.LogFileName + ".html");
				this.m_TextWriter = File.CreateText(newFilePath);
				this.m_TextWriter.WriteLine("<html><body bgcolor=\"black\">");
				Print.Log("Created log file: " + newFilePath);
			}
			catch
			{
			}
		}

		public void Destroy()
		{
			try
			{
				if (m_TextWriter != null)
				{
					m_TextWriter.WriteLine("</body></html>");
					m_TextWriter.Close();
					m_TextWriter = null;
				}
			}
			catch
			{
			}
		}

		public void LogHandler(string _LogString, string _StackTrace, LogType _Type)
		{
			try
			{
				if (this.m_TextWriter != null)
				{
					string time = System.DateTime.Now.ToString();
					// Only angle brackets are escaped; the stack trace is written as is.
					_LogString = _LogString.Replace("<", "&lt;");
					_LogString = _LogString.Replace(">", "&gt;");
					// Other log types are not written, but Flush still runs.
					switch (_Type)
					{
						case LogType.Error:
						case LogType.Assert:
						case LogType.Exception:
							this.m_TextWriter.WriteLine("<p><font color=\"white\">[{0}] </font><font color=\"red\">{1}</font><br>", time, _LogString);
							this.m_TextWriter.WriteLine("<font size=\"-1\" color=\"gray\">{0}</font></p>", _StackTrace);
							break;
						case LogType.Log:
							this.m_TextWriter.WriteLine("<p><font color=\"white\">[{0}] </font><font color=\"gray\">{1}</font><br>", time, _LogString);
							this.m_TextWriter.WriteLine("<font size=\"-1\" color=\"gray\">{0}</font></p>", _StackTrace);
							break;
						case LogType.Warning:
							this.m_TextWriter.WriteLine("<p><font color=\"white\">[{0}] </font><font color=\"yellow\">{1}</font><br>", time, _LogString);
							this.m_TextWriter.WriteLine("<font size=\"-1\" color=\"gray\">{0}</font></p>", _StackTrace);
							break;
					}
					this.m_TextWriter.Flush();
				}
			}
			catch
			{
			}
		}
	}

	/// <summary>
	/// Gets the log file name.
	/// </summary>
	public static string LogFileName
	{
		// hh is the 12-hour clock, so tt (AM/PM) is what keeps morning and evening file names
		// distinct.
		get { return string.Format("Log-{0:yyyy-MM-dd_hh-mm-ss-tt}", System.DateTime.Now); }
	}

	/// <summary>
	/// The configured logger.
	/// </summary>
	private ILogger m_Logger;

	private void Awake()
	{
		RemoteConfig.OnUpdateConfig += this.RemoteConfigUpdated;


        // Start by initializing Print in case any code needs it
        Print.Initialize();
		// Print must be initialized before Enabled is set from the remote config.
		Print.Enabled = RemoteConfig.Logging;
		if (Print.Enabled)
		{
			this.EnableLogging();
		}
	}

	private void OnDestroy()
	{
		RemoteConfig.OnUpdateConfig -= this.RemoteConfigUpdated;
	}

	private void OnEnable()
	{
		if (RemoteConfig.Logging)
		{
			this.EnableLogging();
		}
	}

	private void OnDisable()
	{
		this.DisableLogging();
	}

	/// <summary>
	/// Event triggerred then remote config is updated.
	/// We need to sync variables (like logging turning on/off) from remote config here.
	/// </summary>
	private void RemoteConfigUpdated()
	{
		Print.Enabled = RemoteConfig.Logging;
		if (Print.Enabled)
		{
			this.EnableLogging();
		}
		else
		{
			this.DisableLogging();
		}
	}

	/// <summary>
	/// Turns on logging.
	/// </summary>
	private void EnableLogging()
	{
		// Repeated enables keep the existing logger and file.
		if (this.m_Logger != null)
		{
			return;
		}

		Print.Enabled = true;

		// create a new logger 
		switch (Application.platform)
		{
			// Web player builds can't write files, so there logging only sets Print.Enabled with
			// no file output.
			case RuntimePlatform.OSXWebPlayer:
			case RuntimePlatform.WindowsWebPlayer:
				break;
			default:
				this.m_Logger = new LogManager.HtmlLogger();
				break;
		}

		// the logger may be inaccessible
		if (this.m_Logger != null)
		{
			// attach logger to the Unity's log handler
			this.m_Logger.Init();
			// Both callbacks are set, so messages from worker threads also reach the file;
			// LogHandler may run off the main thread.
			Application.RegisterLogCallback(this.m_Logger.LogHandler);
			Application.RegisterLogCallbackThreaded(this.m_Logger.LogHandler);
		}
	}

	/// <summary>
	/// Turns off logging.
	/// </summary>
	private void DisableLogging()
	{
		if (this.m_Logger == null)
		{
			return;
		}

		// The early return above keeps Print.Enabled untouched when no logger was ever created.
		Print.Enabled = false;

		// finalize logger and detach it from Unity's log handler
		if (this.m_Logger != null)
		{
			this.m_Logger.Destroy();
		}
		this.m_Logger = null;
		// Clears the global Unity handlers, which drops any other handler registered elsewhere.
		Application.RegisterLogCallback(null);
		Application.RegisterLogCallbackThreaded(null);
	}
}
