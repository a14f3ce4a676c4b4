/*
 * Gives the rest of frmMain static one-step accessors that take their arguments as object, cast
 * them to a concrete WinForms, Json.NET or model type, then read a member, set it, subscribe a
 * handler or forward to another class. They keep no state of their own. Whatever they touch lives
 * in the passed object or in the static classes they call. Each reference argument is cast, so the
 * wrong type raises InvalidCastException and a null target raises NullReferenceException.
 */
using SybeTec.Code;
using SybeTec.Code.Common;
using SybeTec.Code.Models;
using SybeTec.Properties;
using Chromium.WebBrowser;
using Net.HtmlUI;
using NetDimension.WinForm;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Web;
using System.Windows.Forms;

namespace SybeTec.Forms
{
	public partial class frmMain : Formium
	{
		internal static void SetToolStripItemEnabled(object item, bool value)
		{
			((ToolStripItem)item).Enabled = value;
		}

		/// <summary>
		/// The argument must be a MouseEventArgs or a subclass; a plain EventArgs from the same
		/// handler fails the cast.
		/// </summary>
		internal static MouseButtons GetMouseButton(object eventArgs)
		{
			return ((MouseEventArgs)eventArgs).Button;
		}

		internal static FormWindowState GetWindowState(object form)
		{
			return ((Form)form).WindowState;
		}

		internal static void BringControlToFront(object control)
		{
			((Control)control).BringToFront();
		}

		internal static void ActivateForm(object form)
		{
			((Form)form).Activate();
		}

		internal static object StringToToken(object text)
		{
			// Json.NET's implicit string conversion wraps the text in a JValue, so abc becomes a
			// token that serializes as "abc", with quotes.
			return (JToken)(string)text;
		}

		/// <summary>
		/// JObject.Add throws ArgumentException when a property of that name already exists, so
		/// adding the same name twice fails instead of overwriting it.
		/// </summary>
		internal static void AddJsonProperty(object jObject, object name, object value)
		{
			((JObject)jObject).Add((string)name, (JToken)value);
		}

		internal static object LongToToken(long value)
		{
			// The implicit conversion yields an integer JValue, so 42L serializes as 42, without
			// quotes.
			return (JToken)value;
		}

		internal static object GetUploadUrl()
		{
			return global::SybeTec.Code.Config.UploadURL;
		}

		internal static object GetAvatarUrl()
		{
			return global::SybeTec.Code.Config.AvatarURL;
		}

		internal static object IntToToken(int value)
		{
			// Gives the same integer JValue as LongToToken, starting from an int.
			return (JToken)value;
		}

		internal static object ObjectToToken(object value)
		{
			return JToken.FromObject(value);
		}

		internal static object ConcatTwo(object first, object second)
		{
			// string.Concat(object, object) treats null as empty and calls ToString on the rest,
			// so ("id", 7) gives "id7" and (null, "x") gives "x".
			return string.Concat(first, second);
		}

		internal static long GetRolePermission(object role)
		{
			return ((RoleItem)role).permission;
		}

		internal static object GetOperatorPermissionText(long value)
		{
			return PermissionHelper.GetOperatorPermissionString(value);
		}

		internal static object GetAccountPermissionText(long value)
		{
			return PermissionHelper.GetAccountPermissionString(value);
		}

		internal static object GetAppVersion()
		{
			return global::SybeTec.Code.Config.AppVersion;
		}

		internal static object SerializeJson(object value, Formatting formatting)
		{
			// Formatting.None gives compact output such as {"a":1}; Formatting.Indented spreads
			// the same object over several lines.
			return JsonConvert.SerializeObject(value, formatting);
		}

		internal static object ConcatThree(object first, object second, object third)
		{
			// Unlike ConcatTwo, each argument is cast to string first, so an int argument throws
			// InvalidCastException; null arguments still count as empty.
			return string.Concat((string)first, (string)second, (string)third);
		}

		internal static void StopSynchData(object synchData)
		{
			((SynchData)synchData).Stop();
		}

		internal static void CloseOpenedForms(object form)
		{
			FormHelper.CloseOpenedForms((Form)form);
		}

		internal static void StopCommonSync()
		{
			SynchCommonData.StopSyn();
		}

		internal static void ClearOperatorCache()
		{
			OperatorCacheManager.Clear();
		}

		internal static void ClearSessionCache()
		{
			SessionCacheManager.Clear();
		}

		internal static void StopTimer(object timer)
		{
			((Timer)timer).Stop();
		}

		internal static object GetClientStateA()
		{
			return ClientState.GetFirstValue();
		}

		internal static object GetClientStateB()
		{
			return ClientState.GetSecondValue();
		}

		internal static object GetClientTextA()
		{
			return ClientTexts.GetFirstText();
		}

		internal static object GetClientTextB()
		{
			return ClientTexts.GetSecondText();
		}

		internal static object GetClientTextC()
		{
			return ClientTexts.GetThirdText();
		}

		internal static object FormatText(object format, object arg)
		{
			// Only the {0} placeholder gets a value: "Hi {0}" with 3 gives "Hi 3", while a format
			// that refers to {1} throws FormatException.
			return string.Format((string)format, arg);
		}

		internal static object GetClientTextD()
		{
			return ClientTexts.GetFourthText();
		}

		internal static object GetMessageContent(object message)
		{
			return ((MessageItem)message).content;
		}

		internal static object UrlDecode(object text)
		{
			// %XX escapes and '+' are turned back into characters, so "a%20b+c" becomes "a b c"; a
			// null string returns null.
			return HttpUtility.UrlDecode((string)text);
		}

		internal static object GetJsonValue(object jObject, object name)
		{
			// The JObject indexer returns null for a missing property rather than throwing, so
			// callers must test the result before they use it.
			return ((JObject)jObject)[(string)name];
		}

		internal static object CheckString(object value)
		{
			return global::SybeTec.Code.Common.CheckData.Check_String(value);
		}

		internal static object GetMessageSender(object message)
		{
			return ((MessageItem)message).sender;
		}

		internal static bool ExecuteJavascript(object browser, object code)
		{
			return ((BrowserCore)browser).ExecuteJavascript((string)code);
		}

		internal static object SplitText(object text, object separators, StringSplitOptions stringSplitOptions)
		{
			// separators must be a char array. With RemoveEmptyEntries, "a,,b" split on ',' yields
			// two parts; with None it yields three, one of them empty.
			return ((string)text).Split((char[])separators, stringSplitOptions);
		}

		internal static int GetCallStatus(object session)
		{
			return ((SessionItem)session).callstatus;
		}

		/// <summary>
		/// SessionItem is unboxed by reference here, so the new status is written into the shared
		/// instance and every holder of it sees the change.
		/// </summary>
		internal static void SetCallStatus(object session, int value)
		{
			((SessionItem)session).callstatus = value;
		}

		internal static object GetSessionId(object session)
		{
			return ((SessionItem)session).sessionid;
		}

		internal static object BeginInvokeOn(object control, object method)
		{
			// BeginInvoke queues the delegate on the thread that owns the control's handle and
			// returns an IAsyncResult without waiting. It throws InvalidOperationException when no
			// handle exists yet, which IsControlHandleCreated and IsControlDisposed can check
			// first.
			return ((Control)control).BeginInvoke((Delegate)method);
		}

		internal static object GetOpenForms()
		{
			return Application.OpenForms;
		}

		internal static object GetOpenForm(object forms, int index)
		{
			// Valid indexes run from 0 to the count from GetCollectionCount minus one. The
			// collection shrinks as forms close, so a stale index can go out of range.
			return ((FormCollection)forms)[index];
		}

		internal static object GetControlName(object control)
		{
			return ((Control)control).Name;
		}

		/// <summary>
		/// Works for the FormCollection returned by GetOpenForms, which derives from
		/// ReadOnlyCollectionBase. The Form array from GetOwnedForms does not derive from it and
		/// fails this cast.
		/// </summary>
		internal static int GetCollectionCount(object collection)
		{
			return ((ReadOnlyCollectionBase)collection).Count;
		}

		internal static IntPtr GetControlHandle(object control)
		{
			// Reading Handle creates the window handle if it does not exist yet, so this call has
			// a side effect on a control that has not been shown.
			return ((Control)control).Handle;
		}

		internal static bool HandlesEqual(IntPtr first, IntPtr second)
		{
			// Compares raw handle values, so two references match only when they wrap the same
			// native window.
			return first == second;
		}

		internal static bool ControlContainsFocus(object control)
		{
			return ((Control)control).ContainsFocus;
		}

		internal static object GetOwnedForms(object form)
		{
			return ((Form)form).OwnedForms;
		}

		internal static bool ControlCanFocus(object control)
		{
			return ((Control)control).CanFocus;
		}

		internal static bool IsControlFocused(object control)
		{
			return ((Control)control).Focused;
		}

		internal static bool FocusControl(object control)
		{
			// Focus returns false and leaves focus unchanged when the control cannot take it, for
			// example while it is hidden or disabled; ControlCanFocus reports this in advance.
			return ((Control)control).Focus();
		}

		internal static int CheckInt(object value)
		{
			return CheckData.Check_Int(value);
		}

		internal static DateTime CheckDateTime(object value)
		{
			return CheckData.Check_DateTime(value);
		}

		internal static object GetMessageSessionId(object message)
		{
			return ((MessageItem)message).sessionid;
		}

		internal static bool MoveNext(object enumerator)
		{
			// Returns false once the enumerator has moved past the last item. An enumerator that
			// also implements IDisposable can then be released through DisposeObject.
			return ((System.Collections.IEnumerator)enumerator).MoveNext();
		}

		internal static void DisposeObject(object disposable)
		{
			((IDisposable)disposable).Dispose();
		}

		internal static bool IsControlHandleCreated(object control)
		{
			return ((Control)control).IsHandleCreated;
		}

		internal static bool IsControlDisposed(object control)
		{
			return ((Control)control).IsDisposed;
		}

		internal static long CheckLong(object value)
		{
			return CheckData.Check_Long(value);
		}

		/// <summary>
		/// The cast needs exactly Dictionary&lt;string, object&gt;; a dictionary with other type
		/// arguments fails.
		/// </summary>
		internal static int GetDictionaryCount(object dictionary)
		{
			return ((Dictionary<string, object>)dictionary).Count;
		}

		internal static void DisposeForm(object form, bool disposing)
		{
			((frmMain)form).Dispose(disposing);
		}

		internal static void SuspendControlLayout(object control)
		{
			((Control)control).SuspendLayout();
		}

		/// <summary>
		/// Layout suspended here stays pending until a matching ResumeFormLayout. Suspend calls
		/// nest, so each one needs its own resume.
		/// </summary>
		internal static void SuspendFormLayout(object form)
		{
			((ModernUIForm)form).SuspendLayout();
		}

		internal static void SetNotifyIconMenu(object notifyIcon, object contextMenuStrip)
		{
			((NotifyIcon)notifyIcon).ContextMenuStrip = (ContextMenuStrip)contextMenuStrip;
		}

		/// <summary>
		/// Each call adds another subscription, so subscribing the same handler twice makes it run
		/// twice per click. The same holds for every Add helper below.
		/// </summary>
		internal static void AddNotifyIconMouseClick(object notifyIcon, object mouseEventHandler)
		{
			((NotifyIcon)notifyIcon).MouseClick += (MouseEventHandler)mouseEventHandler;
		}

		internal static void SetImageScalingSize(object toolStrip, Size value)
		{
			((ToolStrip)toolStrip).ImageScalingSize = value;
		}

		internal static object GetToolStripItems(object toolStrip)
		{
			return ((ToolStrip)toolStrip).Items;
		}

		/// <summary>
		/// newItems must be a ToolStripItem array. AddRange appends the items in array order, which
		/// is the order they appear in the strip.
		/// </summary>
		internal static void AddToolStripItems(object items, object newItems)
		{
			((ToolStripItemCollection)items).AddRange((ToolStripItem[])newItems);
		}

		internal static void SetControlName(object control, object name)
		{
			((Control)control).Name = (string)name;
		}

		internal static void SetControlSize(object control, Size value)
		{
			((Control)control).Size = value;
		}

		internal static void AddOpeningHandler(object dropDown, object handler)
		{
			((ToolStripDropDown)dropDown).Opening += (CancelEventHandler)handler;
		}

		internal static object GetMenuImageA()
		{
			return Properties.Resources.GetMenuImageA();
		}

		internal static void SetItemImage(object item, object image)
		{
			((ToolStripItem)item).Image = (Image)image;
		}

		internal static void SetItemImageScaling(object item, ToolStripItemImageScaling value)
		{
			((ToolStripItem)item).ImageScaling = value;
		}

		internal static void SetItemName(object item, object name)
		{
			((ToolStripItem)item).Name = (string)name;
		}

		internal static void SetItemSize(object item, Size value)
		{
			((ToolStripItem)item).Size = value;
		}

		internal static void AddItemClickHandler(object item, object handler)
		{
			((ToolStripItem)item).Click += (EventHandler)handler;
		}

		internal static object GetMenuImageB()
		{
			return Properties.Resources.GetMenuImageB();
		}

		internal static object GetMenuImageC()
		{
			return Properties.Resources.GetMenuImageC();
		}

		internal static object GetMenuImageD()
		{
			return Properties.Resources.GetMenuImageD();
		}

		/// <summary>
		/// This is the WinForms Timer, so Tick runs on the UI thread and handlers may touch
		/// controls directly; StopTimer halts further ticks.
		/// </summary>
		internal static void AddTimerTick(object timer, object handler)
		{
			((Timer)timer).Tick += (EventHandler)handler;
		}

		/// <summary>
		/// AutoScaleDimensions and AutoScaleMode together decide how the form rescales when the
		/// current DPI or font differs from the design values.
		/// </summary>
		internal static void SetAutoScaleDimensions(object container, SizeF value)
		{
			((ContainerControl)container).AutoScaleDimensions = value;
		}

		internal static void SetAutoScaleMode(object container, AutoScaleMode value)
		{
			((ContainerControl)container).AutoScaleMode = value;
		}

		internal static void SetClientSize(object form, Size value)
		{
			((Form)form).ClientSize = value;
		}

		internal static void SetFormMargin(object form, Padding value)
		{
			((Form)form).Margin = value;
		}

		internal static void SetFormName(object form, object name)
		{
			((Control)form).Name = (string)name;
		}

		internal static void SetStartPosition(object form, FormStartPosition value)
		{
			((Form)form).StartPosition = value;
		}

		internal static void AddFormClosingHandler(object form, object handler)
		{
			((Form)form).FormClosing += (FormClosingEventHandler)handler;
		}

		internal static void AddFormLoadHandler(object form, object handler)
		{
			((Form)form).Load += (EventHandler)handler;
		}

		internal static void ResumeControlLayout(object control, bool resume)
		{
			((Control)control).ResumeLayout(resume);
		}

		/// <summary>
		/// With true, any layout requested while suspended runs at once; with false, it waits for
		/// the next layout pass.
		/// </summary>
		internal static void ResumeFormLayout(object form, bool resume)
		{
			((ModernUIForm)form).ResumeLayout(resume);
		}

		internal static DateTime GetNow()
		{
			// Returns local time, not UTC, so values shift with the machine's time zone and with
			// daylight saving.
			return DateTime.Now;
		}

		internal static long GetOperatorId(object operatorItem)
		{
			return ((SimpleOperatorItem)operatorItem).operatorid;
		}

		internal static object GetClientStateC()
		{
			return ClientState.GetThirdValue();
		}

		internal static int GetOperatorStatus(object operatorItem)
		{
			return ((SimpleOperatorItem)operatorItem).status;
		}

		internal static object GetOperatorSessionId(object operatorItem)
		{
			return ((SimpleOperatorItem)operatorItem).sessionid;
		}

		internal static int GetOperatorAutoCall(object operatorItem)
		{
			return ((SimpleOperatorItem)operatorItem).isautocall;
		}

		/// <summary>
		/// JArray.Add appends at the end and accepts duplicates. The item must already be a JToken,
		/// such as one returned by the token helpers above.
		/// </summary>
		internal static void AddToJsonArray(object array, object item)
		{
			((JArray)array).Add((JToken)item);
		}

		internal static object GetOperatorName(object operatorItem)
		{
			return ((SimpleOperatorItem)operatorItem).operatorname;
		}

		internal static int GetDummySessionCount(object sessions)
		{
			return ((List<DummySessionItem>)sessions).Count;
		}

		internal static long GetDummySessionTicks(object session)
		{
			return ((DummySessionItem)session).sessionticks;
		}

		internal static int GetMessageCount(object messages)
		{
			return ((List<MessageItem>)messages).Count;
		}

		internal static long GetMessageTicks(object message)
		{
			return ((MessageItem)message).ticks;
		}

		internal static int GetChatListTimeout(object settings)
		{
			return ((Settings)settings).ChatListTimeout;
		}

		internal static int GetChatListAutoClear(object settings)
		{
			return ((Settings)settings).ChatListAutoClear;
		}

		internal static int GetStringListCount(object list)
		{
			// The cast needs exactly List<string>; any other list type throws
			// InvalidCastException.
			return ((List<string>)list).Count;
		}
	}
}
