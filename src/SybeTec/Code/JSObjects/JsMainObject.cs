/*
 * Exposes a set of named JavaScript functions to a Chromium page and forwards each call to the
 * main form. Simple commands call frmMain directly on the calling thread. Data requests start a
 * delegate with BeginInvoke so the cache reads or HTTP work run on a thread-pool thread. They then
 * return to the form thread with frmMain.BeginInvoke and hand the result back by running a
 * JavaScript callback. Results travel as compact JSON wrapped in a single-quoted JS string
 * literal, so the page receives a string to parse.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SybeTec.Code.Common;
using SybeTec.Code.Models;
using Chromium.WebBrowser;
using Chromium.Remote.Event;
using Chromium.Remote;
using SybeTec.Forms;
using System.Windows.Forms;
namespace SybeTec.Code.JSObjects
{
    /// <summary>
    /// Bridge object whose registered functions become callable from page script; it holds no state
    /// besides the form reference.
    /// </summary>
    public class JsMainObject : JSObject
    {
        /// <summary>
        /// Set in the constructor and dereferenced by every handler without a null check.
        /// </summary>
        private frmMain frmMain;

        /// <summary>
        /// Each AddFunction name is the exact identifier the page script calls, so renaming one
        /// breaks the page side.
        /// </summary>
        internal JsMainObject(frmMain frm)
        {
            this.AddFunction("getCacheData").Execute += new CfrV8HandlerExecuteEventHandler(OnGetServiceCacheData);
            this.AddFunction("getRobotData").Execute += new CfrV8HandlerExecuteEventHandler(OnGetRobotData);
            this.AddFunction("getUserInfo").Execute += new CfrV8HandlerExecuteEventHandler(OnGetUserInfo);
            this.AddFunction("setAutoCall").Execute += new CfrV8HandlerExecuteEventHandler(OnSetAutoCall);
            this.AddFunction("exit").Execute += new CfrV8HandlerExecuteEventHandler(OnExit);
            this.AddFunction("logout").Execute += new CfrV8HandlerExecuteEventHandler(OnLogout);
            this.AddFunction("showPersonalSetting").Execute += new CfrV8HandlerExecuteEventHandler(OnShowPersonalSetting);
            this.AddFunction("changeStatus").Execute += new CfrV8HandlerExecuteEventHandler(OnChangeStatus);
            this.AddFunction("baseSetting").Execute += new CfrV8HandlerExecuteEventHandler(OnBaseSetting);
            this.AddFunction("showDevTool").Execute += new CfrV8HandlerExecuteEventHandler(OnShowDevTool);
            this.frmMain = frm;
        }
        private void OnShowPersonalSetting(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            frmMain.ShowPersonalSetting();
        }
        /// <summary>
        /// Only the first argument is read, as an integer; a call with no arguments is ignored
        /// without any error.
        /// </summary>
        private void OnSetAutoCall(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            if (e.Arguments !=null && e.Arguments.Length > 0)
            {
                int status = e.Arguments[0].IntValue;
                frmMain.ChangeAutoCall(status);
            }
        }
        private void OnLogout(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            frmMain.Logout();
        }
        private void OnExit(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            frmMain.Exit();
        }
        /// <summary>
        /// Returns to the page at once with no value; the data arrives later through
        /// LibraryService.callBack.onClientCacheData.
        /// </summary>
        private void OnGetServiceCacheData(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            new Action(this.GetServiceCacheData).BeginInvoke(null, null);
        }
        private void OnGetRobotData(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            new Action(this.GetRobotData).BeginInvoke(null, null);
        }
        /// <summary>
        /// The integer is cast straight to EnumOperatorStatus with no range check, so any number
        /// the page sends is passed on.
        /// </summary>
        private void OnChangeStatus(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            if (e.Arguments !=null && e.Arguments.Length > 0)
            {
                int status = e.Arguments[0].IntValue;
                frmMain.ChangeStatus((EnumOperatorStatus)status);
            }
        }
        /// <summary>
        /// The argument's string form is parsed as a JSON object. Parse exceptions are caught and
        /// logged, and a null parse result stops here. Faults inside SaveBaseSetting are not caught
        /// by this try, because that method runs asynchronously.
        /// </summary>
        private void OnBaseSetting(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                     JObject data = Newtonsoft.Json.JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                     if (data == null)
                         return;
                     new Action(delegate { this.SaveBaseSetting(data); }).BeginInvoke(null, null);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("baseSettingError:" + ex.ToString());
            }
        }
        /// <summary>
        /// Runs off the form thread. It sends generalid, generalnum and the current operator id to
        /// the "operator"/"setgeneralnum" request. It counts as success only when the response is a
        /// JSON object whose iserror value is false, and then reports the outcome on the form
        /// thread.
        /// </summary>
        private void SaveBaseSetting(JObject data)
        {
            bool success = false;
            string generalid = CheckData.Check_String(data["generalid"]);
            string generalnum = CheckData.Check_String(data["generalnum"]);
            Dictionary<string, string> param = new Dictionary<string, string>();
            param["generalid"] = generalid;
            param["generalnum"] = generalnum;
            param["operatorid"] = CheckData.Check_String(Config.OperatorID);
            string response = this.frmMain.SybeTecHttpRequest("operator", "setgeneralnum", param);
            // A response that does not begin with "{" is treated as failure without trying to
            // parse it.
            if (response.StartsWith("{"))
            {
                JObject result = JsonConvert.DeserializeObject(response) as JObject;
                if (!CheckData.Check_Bool(result["iserror"]))
                    success = true;
            }
            // Control.BeginInvoke needs a live window handle, so the callback is dropped when the
            // form has no handle yet or has been disposed.
            if (!this.frmMain.IsHandleCreated || this.frmMain.IsDisposed)
                return;
            this.frmMain.BeginInvoke(new Action(delegate {
                if (success)
                {
                    // Config and the cached operator model change only after the server accepted
                    // the value, keeping local state in step with the server.
                    Config.Generalnum = generalnum;
                    Dictionary<string, object> model = new Dictionary<string, object>();
                    model["generalnum"] = generalnum;
                    model["generalid"] = generalid;
                    // The cache key joins the key prefix with the operator id, so only this
                    // operator's cached entry gets the new generalid and generalnum.
                    OperatorCacheManager.UpdateCacheModel<OperatorItem>(model, KeyConst.OperatorModelKey + Config.OperatorID);
                    // The original request data is echoed back. It is serialized compactly, then
                    // JsonConvert.ToString with a single quote escapes it as a JS string literal,
                    // e.g. {"generalnum":"5"} becomes '{"generalnum":"5"}'.
                    this.frmMain.Chromium.ExecuteJavascript(string.Format("LibraryCommon.callBack.onBaseSetting({0});", JsonConvert.ToString(JsonConvert.SerializeObject(data, Formatting.None), '\'')));
                }
                else
                {
                    // On failure the page gets a generic message from MessageHelper rather than
                    // any detail from the server response.
                    string message = MessageHelper.GetFailMessage();
                    this.frmMain.Chromium.ExecuteJavascript(string.Format("LibraryCommon.callBack.onBaseSettingFail({0});", JsonConvert.ToString(message, '\'')));
                }
            }));
        }
        private void OnShowDevTool(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            frmMain.ShowDevTools();
        }
        /// <summary>
        /// The first argument is stored in the FriendlyObjects setting only when it differs from
        /// the saved value, which avoids a needless write. Client cache data is then loaded
        /// asynchronously. Errors are logged under the "Func2Error" tag.
        /// </summary>
        private void OnGetUserInfo(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments!=null && e.Arguments.Length > 0)
                {
                    string userName = e.Arguments[0].ToString();
                    if(string.Compare(Config.UserSetting.FriendlyObjects, userName)!=0)
                    {
                        Config.UpdateSetting("FriendlyObjects", userName);
                    }
                    new Action(this.GetClientCacheData).BeginInvoke(null, null);
                }
            }
            catch(Exception ex)
            {
              LogHelper.Log("Func2Error:"+ex.ToString());
            }
        }
        /// <summary>
        /// Builds an object with "operators" (chat groups, or null when none are returned) and
        /// "sessiondatas". It is sent to the frame named "main" instead of through the browser's
        /// default ExecuteJavascript.
        /// </summary>
        private void GetClientCacheData()
        {
            try
            {
                JObject data = new JObject();
                //群
                Dictionary<long, SimpleOperatorItem> chatGroups = this.frmMain.GetChatGroups();
                if (chatGroups != null)
                {
                    JArray itemChatGroups = new JArray();//群组
                    foreach (var item in chatGroups)
                    {
                        JObject itemData = new JObject();
                        // The dictionary key, not a field of the item, supplies the operatorid.
                        itemData.Add("operatorid", item.Key);
                        itemData.Add("operatorname", item.Value.operatorname);
                        itemData.Add("status", item.Value.status);
                        itemData.Add("sessionid", item.Value.sessionid);
                        itemChatGroups.Add(itemData);
                    }
                    data.Add("operators", itemChatGroups);
                }
                else
                {
                    data.Add("operators", null);
                }
                //会话记录
                string unreadChannels = "";
                // Sessions are requested with the order clause "ticks DESC". A null list becomes a
                // JSON null instead of an empty array.
                List<SessionItem> sessions = SessionCacheManager.GetCacheList<SessionItem>(unreadChannels, "ticks DESC");
                data.Add("sessiondatas", sessions == null ? null : JToken.FromObject(sessions));
                this.frmMain.BeginInvoke(new Action(delegate {
                    // Runs on the form thread because it was queued through frmMain.BeginInvoke.
                    this.frmMain.Chromium.Browser.GetFrame("main").ExecuteJavaScript(string.Format("LibraryCommon.assembleData.onCallBack({0});", JsonConvert.ToString(JsonConvert.SerializeObject(data, Formatting.None), '\'')));
                }));
            }
            catch (Exception ex)
            {
                LogHelper.Log("GetClientCacheData:" + ex.ToString());
            }
        }
        /// <summary>
        /// Collects the operator's wait list, stored under "ServiceWaitList" plus the operator id
        /// (operator 12 gives "ServiceWaitList12"), and the operator group list read with a null
        /// key. It adds the friendly-objects setting and the robot id, name and signature from
        /// Config.
        /// </summary>
        private void GetServiceCacheData()
        {
            try
            {
                JObject data = new JObject();
                List<DummyOperatorItem> cacheWaitList = OperatorCacheManager.GetCacheList<DummyOperatorItem>(
                    "ServiceWaitList" + Config.OperatorID, "");
                List<OperatorGroupItem> cacheOperatorList = OperatorCacheManager.GetCacheList<OperatorGroupItem>(null, "");
                data.Add("waituser", JToken.FromObject(cacheWaitList));
                data.Add("OperatorList", JToken.FromObject(cacheOperatorList));
                data.Add("friendlyobjects",Config.UserSetting.FriendlyObjects);
                data.Add("robotid", Config.RobotID);
                data.Add("robotname", Config.RobotName);
                data.Add("robotsign", Config.RobotSignature);
                this.frmMain.BeginInvoke(new Action(delegate {
                    this.frmMain.Chromium.ExecuteJavascript(string.Format("LibraryService.callBack.onClientCacheData({0});", JsonConvert.ToString(JsonConvert.SerializeObject(data, Formatting.None), '\'')));
                }));
            }
            catch (Exception ex)
            {
                LogHelper.Log("GetServiceCacheData:" + ex.ToString());
            }
        }
        /// <summary>
        /// Same shape as GetServiceCacheData, but the wait-list key ends in "Robot" (operator 12
        /// gives "ServiceWaitList12Robot"). It omits the user and robot fields and replies through
        /// onRobotData.
        /// </summary>
        private void GetRobotData()
        {
            try
            {
                JObject data = new JObject();
                List<DummyOperatorItem> cacheWaitList = OperatorCacheManager.GetCacheList<DummyOperatorItem>(
                    "ServiceWaitList" + Config.OperatorID + "Robot", "");
                List<OperatorGroupItem> cacheOperatorList = OperatorCacheManager.GetCacheList<OperatorGroupItem>(null, "");
                data.Add("waituser", JToken.FromObject(cacheWaitList));
                data.Add("OperatorList", JToken.FromObject(cacheOperatorList));
                this.frmMain.BeginInvoke(new Action(delegate {
                    this.frmMain.Chromium.ExecuteJavascript(string.Format("LibraryService.callBack.onRobotData({0});", JsonConvert.ToString(JsonConvert.SerializeObject(data, Formatting.None), '\'')));
                }));
            }
            catch (Exception ex)
            {
                // Exceptions are only logged, so the page receives no callback when this fails.
                LogHelper.Log("GetRobotData:" + ex.ToString());
            }
        }
       
    }
}
