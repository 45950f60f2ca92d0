/*
 * Collects every Unity log message received while enabled into one growing rich-text string, and
 * raises InvokeLogMessageAdded with the whole string after each addition. Stack traces are kept
 * only for warnings, errors, asserts and exceptions; errors and exceptions are colored red and
 * warnings yellow.
 */
using System;
using UnityEngine;


namespace Develop
{
	public class DevelopLogMessage : MonoBehaviour
	{
		/// <summary>
		/// Starts with an empty handler, so invoking it never needs a null check.
		/// </summary>
		public event mg.Event.EventHandler<string> InvokeLogMessageAdded = (a) => {};

		protected string _text = string.Empty;

		public string text { get { return this._text; } }

		public void OnEnable()
		{
			Application.logMessageReceived += this._OnLogMessageReceived;
		}

		public void OnDisable()
		{
			Application.logMessageReceived -= this._OnLogMessageReceived;		
		}

		protected void _OnLogMessageReceived( string condition, string stackTrace, LogType type )
		{
			string entry = string.Empty;
			if ( !string.IsNullOrEmpty( condition ) )
			{
				entry += condition;
			}

			if ( !string.IsNullOrEmpty( stackTrace ) ) 
			{
				switch ( type )
				{
				case LogType.Assert:
				case LogType.Error:
				case LogType.Exception:
				case LogType.Warning:
					if ( !string.IsNullOrEmpty( entry ) ) 
					{
						entry += Environment.NewLine;
					}
					entry += stackTrace;
					break;
				}
			}

			// A plain Log message keeps no trace, and an entry with neither message nor kept trace
			// is dropped here.
			if ( string.IsNullOrEmpty( entry ) )
			{
				return;
			}

			switch ( type )
			{
			case LogType.Error:
			case LogType.Exception:
				entry = string.Format( "<color='red'>{0}</color>", entry );
				break;
			case LogType.Warning:
				entry = string.Format( "<color='yellow'>{0}</color>", entry );
				break;
			}

			this._text += entry + Environment.NewLine;

			// Subscribers receive the full accumulated text, not only the new entry.
			this.InvokeLogMessageAdded( this._text );
		}
	}
}
