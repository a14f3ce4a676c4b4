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
		internal static void SetToolStripItemEnabled(object obj, bool value)
		{
			((ToolStripItem)obj).Enabled = value;
		}

		internal static MouseButtons GetMouseButton(object obj)
		{
			return ((MouseEventArgs)obj).Button;
		}

		internal static FormWindowState GetWindowState(object obj)
		{
			return ((Form)obj).WindowState;
		}

		internal static void BringControlToFront(object obj)
		{
			((Control)obj).BringToFront();
		}

		internal static void ActivateForm(object obj)
		{
			((Form)obj).Activate();
		}

		internal static object StringToToken(object a)
		{
			return (JToken)(string)a;
		}

		internal static void AddJsonProperty(object obj, object a, object b)
		{
			((JObject)obj).Add((string)a, (JToken)b);
		}

		internal static object LongToToken(long a)
		{
			return (JToken)a;
		}

		internal static object GetUploadUrl()
		{
			return global::SybeTec.Code.Config.UploadURL;
		}

		internal static object GetAvatarUrl()
		{
			return global::SybeTec.Code.Config.AvatarURL;
		}

		internal static object IntToToken(int a)
		{
			return (JToken)a;
		}

		internal static object ObjectToToken(object a)
		{
			return JToken.FromObject(a);
		}

		internal static object ConcatTwo(object a, object b)
		{
			return string.Concat(a, b);
		}

		internal static long GetRolePermission(object obj)
		{
			return ((RoleItem)obj).permission;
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

		internal static object SerializeJson(object a, Formatting formatting)
		{
			return JsonConvert.SerializeObject(a, formatting);
		}

		internal static object ConcatThree(object a, object b, object c)
		{
			return string.Concat((string)a, (string)b, (string)c);
		}

		internal static void StopSynchData(object obj)
		{
			((SynchData)obj).Stop();
		}

		internal static void CloseOpenedForms(object a)
		{
			FormHelper.CloseOpenedForms((Form)a);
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

		internal static void StopTimer(object obj)
		{
			((Timer)obj).Stop();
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

		internal static object FormatText(object a, object b)
		{
			return string.Format((string)a, b);
		}

		internal static object GetClientTextD()
		{
			return ClientTexts.GetFourthText();
		}

		internal static object GetMessageContent(object obj)
		{
			return ((MessageItem)obj).content;
		}

		internal static object UrlDecode(object a)
		{
			return HttpUtility.UrlDecode((string)a);
		}

		internal static object GetJsonValue(object a, object b)
		{
			return ((JObject)a)[(string)b];
		}

		internal static object CheckString(object a)
		{
			return global::SybeTec.Code.Common.CheckData.Check_String(a);
		}

		internal static object GetMessageSender(object obj)
		{
			return ((MessageItem)obj).sender;
		}

		internal static bool ExecuteJavascript(object a, object b)
		{
			return ((BrowserCore)a).ExecuteJavascript((string)b);
		}

		internal static object SplitText(object a, object b, StringSplitOptions stringSplitOptions)
		{
			return ((string)a).Split((char[])b, stringSplitOptions);
		}

		internal static int GetCallStatus(object obj)
		{
			return ((SessionItem)obj).callstatus;
		}

		internal static void SetCallStatus(object obj, int value)
		{
			((SessionItem)obj).callstatus = value;
		}

		internal static object GetSessionId(object obj)
		{
			return ((SessionItem)obj).sessionid;
		}

		internal static object BeginInvokeOn(object a, object b)
		{
			return ((Control)a).BeginInvoke((Delegate)b);
		}

		internal static object GetOpenForms()
		{
			return Application.OpenForms;
		}

		internal static object GetOpenForm(object a, int index)
		{
			return ((FormCollection)a)[index];
		}

		internal static object GetControlName(object obj)
		{
			return ((Control)obj).Name;
		}

		internal static int GetCollectionCount(object obj)
		{
			return ((ReadOnlyCollectionBase)obj).Count;
		}

		internal static IntPtr GetControlHandle(object obj)
		{
			return ((Control)obj).Handle;
		}

		internal static bool HandlesEqual(IntPtr a, IntPtr intPtr)
		{
			return a == intPtr;
		}

		internal static bool ControlContainsFocus(object obj)
		{
			return ((Control)obj).ContainsFocus;
		}

		internal static object GetOwnedForms(object obj)
		{
			return ((Form)obj).OwnedForms;
		}

		internal static bool ControlCanFocus(object obj)
		{
			return ((Control)obj).CanFocus;
		}

		internal static bool IsControlFocused(object obj)
		{
			return ((Control)obj).Focused;
		}

		internal static bool FocusControl(object obj)
		{
			return ((Control)obj).Focus();
		}

		internal static int CheckInt(object a)
		{
			return CheckData.Check_Int(a);
		}

		internal static DateTime CheckDateTime(object a)
		{
			return CheckData.Check_DateTime(a);
		}

		internal static object GetMessageSessionId(object obj)
		{
			return ((MessageItem)obj).sessionid;
		}

		internal static bool MoveNext(object obj)
		{
			return ((System.Collections.IEnumerator)obj).MoveNext();
		}

		internal static void DisposeObject(object obj)
		{
			((IDisposable)obj).Dispose();
		}

		internal static bool IsControlHandleCreated(object obj)
		{
			return ((Control)obj).IsHandleCreated;
		}

		internal static bool IsControlDisposed(object obj)
		{
			return ((Control)obj).IsDisposed;
		}

		internal static long CheckLong(object a)
		{
			return CheckData.Check_Long(a);
		}

		internal static int GetDictionaryCount(object obj)
		{
			return ((Dictionary<string, object>)obj).Count;
		}

		internal static void DisposeForm(object obj, bool disposing)
		{
			((frmMain)obj).Dispose(disposing);
		}

		internal static void SuspendControlLayout(object obj)
		{
			((Control)obj).SuspendLayout();
		}

		internal static void SuspendFormLayout(object obj)
		{
			((ModernUIForm)obj).SuspendLayout();
		}

		internal static void SetNotifyIconMenu(object obj, object contextMenuStrip)
		{
			((NotifyIcon)obj).ContextMenuStrip = (ContextMenuStrip)contextMenuStrip;
		}

		internal static void AddNotifyIconMouseClick(object obj, object mouseEventHandler)
		{
			((NotifyIcon)obj).MouseClick += (MouseEventHandler)mouseEventHandler;
		}

		internal static void SetImageScalingSize(object toolStrip, Size value)
		{
			((ToolStrip)toolStrip).ImageScalingSize = value;
		}

		internal static object GetToolStripItems(object toolStrip)
		{
			return ((ToolStrip)toolStrip).Items;
		}

		internal static void AddToolStripItems(object a, object b)
		{
			((ToolStripItemCollection)a).AddRange((ToolStripItem[])b);
		}

		internal static void SetControlName(object a, object b)
		{
			((Control)a).Name = (string)b;
		}

		internal static void SetControlSize(object a, Size value)
		{
			((Control)a).Size = value;
		}

		internal static void AddOpeningHandler(object a, object b)
		{
			((ToolStripDropDown)a).Opening += (CancelEventHandler)b;
		}

		internal static object GetMenuImageA()
		{
			return Properties.Resources.GetMenuImageA();
		}

		internal static void SetItemImage(object a, object b)
		{
			((ToolStripItem)a).Image = (Image)b;
		}

		internal static void SetItemImageScaling(object a, ToolStripItemImageScaling value)
		{
			((ToolStripItem)a).ImageScaling = value;
		}

		internal static void SetItemName(object a, object b)
		{
			((ToolStripItem)a).Name = (string)b;
		}

		internal static void SetItemSize(object a, Size value)
		{
			((ToolStripItem)a).Size = value;
		}

		internal static void AddItemClickHandler(object a, object b)
		{
			((ToolStripItem)a).Click += (EventHandler)b;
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

		internal static void AddTimerTick(object a, object b)
		{
			((Timer)a).Tick += (EventHandler)b;
		}

		internal static void SetAutoScaleDimensions(object a, SizeF value)
		{
			((ContainerControl)a).AutoScaleDimensions = value;
		}

		internal static void SetAutoScaleMode(object a, AutoScaleMode value)
		{
			((ContainerControl)a).AutoScaleMode = value;
		}

		internal static void SetClientSize(object form, Size value)
		{
			((Form)form).ClientSize = value;
		}

		internal static void SetFormMargin(object a, Padding value)
		{
			((Form)a).Margin = value;
		}

		internal static void SetFormName(object a, object b)
		{
			((Control)a).Name = (string)b;
		}

		internal static void SetStartPosition(object a, FormStartPosition value)
		{
			((Form)a).StartPosition = value;
		}

		internal static void AddFormClosingHandler(object a, object b)
		{
			((Form)a).FormClosing += (FormClosingEventHandler)b;
		}

		internal static void AddFormLoadHandler(object a, object b)
		{
			((Form)a).Load += (EventHandler)b;
		}

		internal static void ResumeControlLayout(object a, bool resume)
		{
			((Control)a).ResumeLayout(resume);
		}

		internal static void ResumeFormLayout(object a, bool resume)
		{
			((ModernUIForm)a).ResumeLayout(resume);
		}

		internal static DateTime GetNow()
		{
			return DateTime.Now;
		}

		internal static long GetOperatorId(object obj)
		{
			return ((SimpleOperatorItem)obj).operatorid;
		}

		internal static object GetClientStateC()
		{
			return ClientState.GetThirdValue();
		}

		internal static int GetOperatorStatus(object obj)
		{
			return ((SimpleOperatorItem)obj).status;
		}

		internal static object GetOperatorSessionId(object obj)
		{
			return ((SimpleOperatorItem)obj).sessionid;
		}

		internal static int GetOperatorAutoCall(object obj)
		{
			return ((SimpleOperatorItem)obj).isautocall;
		}

		internal static void AddToJsonArray(object a, object b)
		{
			((JArray)a).Add((JToken)b);
		}

		internal static object GetOperatorName(object obj)
		{
			return ((SimpleOperatorItem)obj).operatorname;
		}

		internal static int GetDummySessionCount(object obj)
		{
			return ((List<DummySessionItem>)obj).Count;
		}

		internal static long GetDummySessionTicks(object obj)
		{
			return ((DummySessionItem)obj).sessionticks;
		}

		internal static int GetMessageCount(object obj)
		{
			return ((List<MessageItem>)obj).Count;
		}

		internal static long GetMessageTicks(object obj)
		{
			return ((MessageItem)obj).ticks;
		}

		internal static int GetChatListTimeout(object obj)
		{
			return ((Settings)obj).ChatListTimeout;
		}

		internal static int GetChatListAutoClear(object obj)
		{
			return ((Settings)obj).ChatListAutoClear;
		}

		internal static int GetStringListCount(object obj)
		{
			return ((List<string>)obj).Count;
		}
	}
}
