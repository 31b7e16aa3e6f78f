/*
 * Lazy singleton that gives a "real" time corrected against remote servers. ValidateTime requests
 * each server in turn, reads its Date header and compares it with the device's UTC clock. If one
 * server is within cheatingOffset seconds, the offset is set to zero and validation stops;
 * otherwise the average of the differences becomes the offset. TimeBasedAction runs a callback at
 * once when validated, or queues it until validation ends.
 */
using System.Collections;
using System;
using System.Collections.Generic;
using UnityEngine;

public class TimeValidator
{
	private static TimeValidator _instance;
	private static string[] Servers = new string[] {
		"https://time.is/UTC", "https://www.google.com","https://www.microsoft.com/", "https://yahoo.com" };

	private const string DateHeader = "Date";

	/// <summary>
	/// Checks if it differs from the standard time by this value, it will be true
	/// </summary>
	private const double cheatingOffset = 5;

	private double offsetSeconds;

	/// <summary>
	/// Starts true, so callbacks run immediately until ValidateTime is running.
	/// </summary>
	private bool validated = true;

	private bool popupActivated;

	public static TimeValidator Instance
	{
		get
		{
			if ( _instance == null )
				_instance = new TimeValidator();

			return _instance;
		}
	}

	public bool IsValidated
	{
		get
		{
			return validated;
		}
	}

	public double TimeOffset
	{
		get { return offsetSeconds; }
	}
	
	public void CheckTime(MonoBehaviour monoScript, Action _successAction = null, Action _failAction = null)
	{
	}

	System.Action QueuedEvent;
	public void TimeBasedAction(Action _function, bool shouldShowBlocker = true)
	{
		if( IsValidated )
		{
			_function();
		}
		else
		{
			// Queued callbacks are combined into one delegate and each runs once when validation
			// finishes.
			QueuedEvent += _function;
		}
	}

	public DateTime GetRealTime()
	{
		// Example: with an offset of 110 seconds, the real time is 110 seconds earlier than
		// DateTime.Now.
		return System.DateTime.Now.AddSeconds( -TimeOffset );
	}

	private IEnumerator ValidateTime( Action _successAction = null, Action _failAction = null)
	{

		bool connectionSuccess = false;
		
		float timer = 0;

		int successfulConnections = 0;

		double additiveOffsetSeconds = 0;

		validated = false;

		for ( int i = 0; i < Servers.Length; i++ )
		{

			timer = 0;

			WWW www = new WWW( Servers[i] );
			
			bool failed = false;

			// Each request is given cheatingOffset seconds, counted with frame time, before it is
			// dropped.
			while ( !www.isDone )
			{
				validated = false;

				timer += Time.deltaTime;

				if ( timer > cheatingOffset )
				{
					www.Dispose();

					failed = true;

					break;

				}

				yield return null;

			}

			if ( failed || www == null || !string.IsNullOrEmpty( www.error ) )
			{
				Debug.Log( "Failed to connect to " + Servers[i] );

			}
			else if ( www.responseHeaders.ContainsKey( DateHeader ) )
			{
				string dateString = www.responseHeaders[DateHeader];

				// The part after the first comma in the header is parsed, which leaves out the
				// leading day name.
				string[] split = dateString.TrimEnd().Split( new[] { ',' } );

				DateTime serverTime = Convert.ToDateTime( split[1] );

				serverTime = serverTime.ToUniversalTime();

				DateTime localTime = System.DateTime.UtcNow;

				// The absolute value is used, so the stored offset is never negative whichever
				// clock is ahead.
				double offsetSeconds = Mathf.Abs( (float)( localTime - serverTime ).TotalSeconds );

				if ( offsetSeconds <= cheatingOffset )
				{

						Debug.Log( localTime );
						Debug.Log( serverTime );

						if ( _successAction != null )
						{
							_successAction();
						}

						this.offsetSeconds = 0;

						validated = true;

						if( QueuedEvent != null )
						{
							QueuedEvent();

							QueuedEvent = null;
						}


						if( popupActivated )
						{
							PopupWindowUI.instance.PopupConfirmed();

							popupActivated = false;
						}

						yield break;

				}

				// Example: differences of 100 and 120 seconds from two servers average to an
				// offset of 110.
				additiveOffsetSeconds += offsetSeconds;

				successfulConnections++;

				connectionSuccess = true;

			}
		}

		// In this branch at least one server answered but none matched, so the fail action runs.
		// When no server answered at all, the success action runs and the offset stays zero.
		if ( connectionSuccess )
		{

			if ( _failAction != null )
			{
				_failAction();
			}

			this.offsetSeconds = additiveOffsetSeconds / successfulConnections;

			if( QueuedEvent != null )
			{
				QueuedEvent();

				QueuedEvent = null;
			}
			

			if( popupActivated )
			{
				PopupWindowUI.instance.PopupConfirmed();

				popupActivated = false;
			}

			Debug.Log( "Time Offset = " + this.offsetSeconds );

		}
		else
		{
			if ( _successAction != null )
			{
				_successAction();
			}

			this.offsetSeconds = 0;

			if( QueuedEvent != null )
			{
				QueuedEvent();

				QueuedEvent = null;
			}

			if( popupActivated )
			{
				PopupWindowUI.instance.PopupConfirmed();

				popupActivated = false;
			}
		}


		// After either branch the queue has already been cleared, so the calls below do nothing
		// more.
		validated = true;

		if( QueuedEvent != null )
		{
			QueuedEvent();

			QueuedEvent = null;
		}

		if( popupActivated )
		{
			PopupWindowUI.instance.PopupConfirmed();

			popupActivated = false;
		}
	}
}
