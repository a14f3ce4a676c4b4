/*
 * Holds process-wide static state and a set of static events that other code raises through
 * matching static methods, so the code that finishes syncs, hits network errors or counts
 * notifications can reach subscribers without referring to them. Subscribers attach with += on the
 * events, and each raise method passes its arguments straight to its event. The shared fields hold
 * the history sync time window, the selected session, selection ticks, and input and focus flags,
 * all set by the static constructor before first use.
 */
using System;

namespace SybeTec.Code
{
	public class AppGlobal
	{
		public static event SynchCompletedHandler ReplySynchCompleted;

		public static event SynchCompletedHandler OnDictionarySynchCompleted;

		public static event HistorySyncCompletedHandler HistorySyncCompleted;

		public static event HistorySyncFailHandler HistorySyncFail;

		public static event HistorySyncProgressHandler HistorySyncProgress;

		public static event NetworkErrorHandler OnNetworkError;

		public static event UntreatedNotifyHandler OnUntreatedLMNotify;

		public static event UntreatedNotifyHandler OnUntreatedWONotify;

		/// <summary>
		/// Every event gets an empty anonymous handler here, so the raise methods below can invoke
		/// their events directly with no null check even when nothing has subscribed; outside code
		/// holds no reference to these handlers and so cannot remove them.
		/// </summary>
		static AppGlobal()
		{
			// Both ends of the history window start at DateTime.MinValue, which is the same value
			// as default(DateTime).
			SyncHistoryMinTime = DateTime.MinValue;
			SyncHistoryMaxTime = DateTime.MinValue;
			SelectedSessionid = string.Empty;
			CurrentSelectedMsgTicks = 0L;
			CurrentSelectedTrackTicks = 0L;
			IsInputState = 0;
			IsFocus = 0;
			ReplySynchCompleted = delegate
			{
			};
			HistorySyncCompleted = delegate
			{
			};
			HistorySyncFail = delegate
			{
			};
			HistorySyncProgress = delegate
			{
			};
			OnNetworkError = delegate
			{
			};
			OnUntreatedLMNotify = delegate
			{
			};
			OnUntreatedWONotify = delegate
			{
			};
			OnDictionarySynchCompleted = delegate
			{
			};
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static void ReplyComplete()
		{
			ReplySynchCompleted();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static void DictionaryComplete()
		{
			OnDictionarySynchCompleted();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static void HistoryDownCompleted()
		{
			HistorySyncCompleted();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static void HistoryDownFail(object data)
		{
			HistorySyncFail(data);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static void HistoryDownProgress(int percent, string data)
		{
			HistorySyncProgress(percent, data);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static void NetworkError(int count, string msg)
		{
			OnNetworkError(count, msg);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static void UntreatedLMNotify(int count)
		{
			// This notification carries only one count, so the handler's second argument is always
			// 0.
			OnUntreatedLMNotify(count, 0);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static void UntreatedWONotify(int count1, int count2)
		{
			OnUntreatedWONotify(count1, count2);
		}

		public static DateTime SyncHistoryMinTime;

		public static DateTime SyncHistoryMaxTime;

		public static string SelectedSessionid;

		public static long CurrentSelectedMsgTicks;

		public static long CurrentSelectedTrackTicks;

		public static int IsInputState;

		public static int IsFocus;
	}
}
