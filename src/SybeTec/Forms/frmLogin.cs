/*
 * A borderless login window that hosts a web page in an embedded Chromium browser and gives that
 * page's script a "fo" object with Login, CancelLogin and DeleteAccount. Once the page has loaded,
 * cached accounts and proxy settings are read on a pool thread and pushed back into the page.
 * Login first finds the server host from a default, a cached entry or a lookup service. It then
 * posts the credentials, copies the reply into the static Config, saves the settings and closes
 * the dialog with OK. Every result reaches the page through receivedMessage, and the threads share
 * the isCancel and settingItem fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using NetDimension.WinForm;
using Chromium.WebBrowser;
using Chromium.Event;
using Chromium.Remote.Event;
using System.Drawing;
using System.Threading;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System.Web;
using Net.HtmlUI;
using SybeTec.Code;
using SybeTec.Code.Data;
using SybeTec.Code.Models;
using SybeTec.Code.Common;

namespace SybeTec.Forms
{
    public partial class frmLogin : Formium
    {
        #region "--界面加载"
        /// <summary>
        /// Sets up the borderless 364x452 window and registers the "fo" global object, so the page
        /// script can call fo.Login(obj), fo.CancelLogin() and fo.DeleteAccount(accountId,
        /// operatorId). The drag-enter handler returns true, which under CEF's drag handler cancels
        /// the drag, so items dropped onto the page are refused.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(364, 452);
            this.SplashImage = Properties.Resources.LoginSplash();
            this.SplashImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Name = "frmLogin";
            this.FormBorderStyle = FormBorderStyle.None;
            this.Load += new EventHandler(frmLogin_Load);
            this.Text = "frmLogin";
            this.Icon = AppResource.Logo();
            this.ResumeLayout(false);
            this.GlobalObject.Add("fo", new JSObject { { "Login", new Action<JObject>(Login) }, { "CancelLogin", new Action(CancelLogin) }, { "DeleteAccount", new Action<long, long>(DeleteAccount) } });
            this.LoadHandler.OnLoadEnd += Browser_OnLoadEnd;
            this.Chromium.ContextMenuHandler.OnBeforeContextMenu += this.ContextMenu_OnBeforeContextMenu;
            this.Chromium.ContextMenuHandler.OnContextMenuCommand += this.ContextMenu_OnContextMenuCommand;
            this.DragHandler.OnDragEnter += (s, args) =>
            {
                args.SetReturnValue(true);
            };
        }
        /// <summary>
        /// Left empty: the cache can only be delivered once the page exists, so startup work waits
        /// for Browser_OnLoadEnd.
        /// </summary>
        private void frmLogin_Load(object sender, EventArgs e)
        {
        }

        //加载完成界面
        private void Browser_OnLoadEnd(object sender, CfxOnLoadEndEventArgs e)
        {
            // Calling BeginInvoke on a delegate runs LoadCacheAccounts on a thread-pool thread, so
            // reading the cache files does not block the browser's load callback.
            new Action(LoadCacheAccounts).BeginInvoke(null, null);
        }

        /// <summary>
        /// Builds one JSON object with an "accounts" array plus five proxy settings, then hands it
        /// to the page on the UI thread. The loop also overwrites the settingItem field with each
        /// account's settings, and Login later reuses that field when OperatorID is not positive.
        /// </summary>
        private void LoadCacheAccounts()
        {
            try
            {
                JObject cache = new JObject();
                JArray accounts = new JArray();
                List<long> accountIds = Config.GetCacheAccounts();
                // Counts every account id visited, including skipped ones. With 12 cached ids the
                // count reaches 11 on the eleventh, so only the first ten are looked at, and fewer
                // than ten entries go out if some are skipped.
                int count = 0;
                foreach (long accountId in accountIds)
                {
                    count++;
                    if (count > 10)
                    {
                        break;
                    }
                    // Only the first cached operator of each account is shown. An account with no
                    // cached operators is left out.
                    List<long> operators = Config.GetCacheOperators(accountId);
                    if (operators.Count <= 0)
                    {
                        continue;
                    }
                    // Accounts whose settings cannot be loaded are skipped rather than sent with
                    // blank fields.
                    this.settingItem = new SettingData(accountId, operators[0]).GetSettingItem();
                    if (this.settingItem == null)
                    {
                        continue;
                    }
                    JObject item = new JObject();
                    item.Add("AccountID", accountId);
                    item.Add("OperatorID", operators[0]);
                    item.Add("OperatorName", this.settingItem.OperatorName);
                    // The stored password goes to the page unchanged. If the page sends it back
                    // untouched, Login sees that it equals the stored value and does not encrypt
                    // it again.
                    item.Add("Password", this.settingItem.Password);
                    item.Add("LoginStatus", this.settingItem.LoginStatus);
                    item.Add("RemeberPassword", this.settingItem.RemeberPassword);
                    item.Add("AutoLogin", this.settingItem.AutoLogin);
                    accounts.Add(item);
                }
                cache.Add("accounts", accounts);
                // Proxy values come from the application settings, not from the per-account cache,
                // so they are the same for every listed account.
                cache.Add("UseProxy", Properties.Settings.Default.UseProxy);
                cache.Add("ProxyAddress", Properties.Settings.Default.ProxyAddress);
                cache.Add("ProxyPort", Properties.Settings.Default.ProxyPort);
                cache.Add("ProxyUsername", Properties.Settings.Default.ProxyUsername);
                cache.Add("ProxyPassword", Properties.Settings.Default.ProxyPassword);
                // ExecuteJavascript must run on the form's thread, so the call is marshalled
                // there. The cache JSON is embedded as an object literal and then stringified, so
                // receivedMessage receives a string with MessageType "cache".
                this.BeginInvoke(new Action(() =>
                {
                    this.ExecuteJavascript("receivedMessage(JSON.stringify({\"MessageType\":\"cache\",\"data\":" + JsonConvert.SerializeObject(cache, Formatting.None) + "}));");
                }));
            }
            catch (Exception exception)
            {
                // On any failure the exception is only logged, and the page gets no "cache"
                // message at all.
                LogHelper.Log("--加载缓存异常:" + exception.ToString());
            }
        }
        #endregion

        #region"登录"
        /// <summary>
        /// Called from page script with a JObject holding AccountID, OperatorID, OperatorName,
        /// Password, LoginStatus, RemeberPassword and AutoLogin. The Config identity fields are set
        /// first because the window-title check and every later request read them.
        /// </summary>
        public void Login(JObject data)
        {
            // Clears any earlier cancel, so a CancelLogin from a previous attempt cannot abort
            // this one.
            this.isCancel = false;
            Config.AccountID = data["AccountID"].Check_Long();//记录登录账号
            Config.OperatorID = data["OperatorID"].Check_Long();//记录登录账号
            Config.OperatorName = data["OperatorName"].ToString();//记录登录账号
            ErrorCodeItem error = new ErrorCodeItem();
            // Looks for a top-level window whose title is the main-window title built from the app
            // title, account id and operator name. A nonzero handle means that operator is already
            // signed in here, so the page is told and no request is sent.
            int before = WinAPI.FindWindow(null, string.Format(TitleResource.MainTitleFormat(), AppResource.AppTitle, Config.AccountID, Config.OperatorName));
            if (before != 0)
            {
                error.tip = string.Format(TitleResource.AlreadyLoggedIn(), Config.OperatorName);
                this.ExecuteJavascript("receivedMessage(JSON.stringify({\"MessageType\":\"msg\",\"data\":" + JsonConvert.SerializeObject(error, Formatting.None) + "}));");
                return;
            }
            // Network work runs on a pool thread. Each message to the page from inside it is
            // marshalled back with this.BeginInvoke.
            new Action(() =>
            {
                string ret = string.Empty;
                bool success = false;
                try
                {
                    // With no positive operator id, settingItem keeps whatever LoadCacheAccounts
                    // or an earlier login last stored in it.
                    if (Config.OperatorID > 0)
                    {
                        this.settingItem = new SettingData(Config.AccountID, Config.OperatorID).GetSettingItem();
                    }
                    // A password equal to the stored one is taken as already in its stored form
                    // and reused. Anything else is treated as typed text and passed through
                    // Encrypt32Bit.
                    if (this.settingItem != null && string.Compare(this.settingItem.Password, data["Password"].ToString()) == 0)
                    {
                        Config.LoginPwd = this.settingItem.Password;
                    }
                    else
                    {
                        Config.LoginPwd = Encryption.Encrypt32Bit(data["Password"].ToString());
                    }
                    // The proxy is applied before the lookup and login requests so both of them go
                    // through it.
                    Config.SetProxy();

                    ret = string.Empty;
                    JObject jObject = null;
                    string errorCode = string.Empty;
                    string host = string.Empty;
                    string updateUrl = string.Empty;
                    DSItem dsItem = null;
                    DSData dsData = new DSData();
                    // Host order: a nonempty DefaultHost wins and leaves dsItem null. Otherwise
                    // the cached entry for the account is used, and if there is none the lookup
                    // service is asked. A null dsItem keeps updateUrl empty and skips both
                    // cache-expiry checks below.
                    if (!string.IsNullOrEmpty(AppResource.DefaultHost()))
                    {
                        host = AppResource.DefaultHost();
                    }
                    else
                    {
                        dsItem = dsData.GetDSItem(Config.AccountID);
                        if (dsItem == null)
                        {
                            // Query values are URL-encoded, and the tick count makes each request
                            // URL distinct.
                            string url = string.Concat(new object[] { AppResource.LoginServiceUrl(), "?user=", HttpUtility.UrlEncode(Config.OperatorName), "&ID=", HttpUtility.UrlEncode(Config.ClientID), "&accountid=", Config.AccountID, "&t=", DateTime.Now.Ticks });
                            ret = RequestCommon.HttpGetData(url, "GET", null);
                            // An empty body or the literal text "null" is reported as a connection
                            // failure, with the raw body sent as the error code.
                            if (string.IsNullOrEmpty(ret) || string.Compare("null", ret) == 0)
                            {
                                LogHelper.Log("--获取服务地址失败:" + ret);
                                this.BeginInvoke(new Action(() =>
                                {
                                    error.code = ret;
                                    error.tip = LoginTip.ConnectFailed();
                                    this.ExecuteJavascript("receivedMessage(JSON.stringify({\"MessageType\":\"msg\",\"data\":" + JsonConvert.SerializeObject(error, Formatting.None) + "}));");
                                }));
                                return;
                            }
                            jObject = JsonConvert.DeserializeObject(ret) as JObject;
                            // A reply that is not a JSON object, or that has Error set, is
                            // reported with ErrorTip2 and is not cached.
                            if (jObject == null || jObject["Error"].Check_Bool())
                            {
                                LogHelper.Log("--获取服务地址失败:" + ret);
                                this.BeginInvoke(new Action(() =>
                                {
                                    error.code = ret;
                                    error.tip = LoginTip.ErrorTip2();
                                    this.ExecuteJavascript("receivedMessage(JSON.stringify({\"MessageType\":\"msg\",\"data\":" + JsonConvert.SerializeObject(error, Formatting.None) + "}));");
                                }));
                                return;
                            }
                            dsItem = new DSItem();
                            dsItem.accountid = jObject["Data"]["accountid"].Check_Int();
                            dsItem.host = jObject["Data"]["host"].Check_String();
                            dsItem.updateurl = jObject["Data"]["updateurl"].Check_String();
                            // The looked-up host is saved so later logins for this account skip
                            // the lookup request.
                            new DSData().AddDSItem(dsItem);
                        }
                    }
                    if (dsItem != null)
                    {
                        host = dsItem.host;
                        updateUrl = dsItem.updateurl;
                    }
                    // Adds the scheme and a trailing slash, so the login path appended below
                    // becomes the server URL plus "api/login?accountid=" and the account id.
                    Config.ServerURL = "http://" + host + "/";

                    HttpHelper http = new HttpHelper();
                    http.PostMode = 2;
                    http.HandleCookies = false;
                    http.KeepAlive = true;
                    http.Timeout = 60;
                    // The login form sends ClientID as both clientid and mac, sends ip and version
                    // empty, and passes LoginStatus through from the page.
                    http.AddPostKey("type", "login");
                    http.AddPostKey("username", Config.OperatorName);
                    http.AddPostKey("password", Config.LoginPwd);
                    http.AddPostKey("clientid", Config.ClientID);
                    http.AddPostKey("mac", Config.ClientID);
                    http.AddPostKey("ip", "");
                    http.AddPostKey("version", "");
                    http.AddPostKey("status", data["LoginStatus"].ToString());
                    http.AddPostKey("platform", "pc");
                    string loginUrl = Config.ServerURL + "api/login?accountid=" + Config.AccountID;
                    ret = http.GetUrl(loginUrl);
                    // The response body is gzip-decompressed before parsing, and this happens
                    // before http.Error is checked.
                    jObject = JsonConvert.DeserializeObject(GZipUtil.DecompressString(ret)) as JObject;
                    // If the user cancelled during the request, the result is dropped and no
                    // message is sent. The Config identity fields set at the start remain.
                    if (this.isCancel)
                    {
                        return;
                    }

                    success = false;
                    errorCode = string.Empty;
                    string tip = string.Empty;
                    if (http.Error)
                    {
                        LogHelper.Log("--登录请求失败:" + http.ErrorMsg);
                        // A failed request drops a cached host entry that is more than three
                        // minutes old, so the next attempt asks the lookup service again. An entry
                        // created five minutes ago is removed; one created two minutes ago is
                        // kept.
                        if (dsItem != null && dsItem.createtime.AddMinutes(3d) < DateTime.Now)
                        {
                            dsData.RemoveDSFile();
                        }
                        error.tip = LoginTip.ConnectFailed();
                    }
                    else
                    {
                        // On a successful request, an entry older than seven days is still
                        // removed. This attempt keeps using it, and the next login looks the host
                        // up again.
                        if (dsItem != null && dsItem.createtime.AddDays(7d) < DateTime.Now)
                        {
                            dsData.RemoveDSFile();
                        }
                        if (jObject == null)
                        {
                            error.tip = LoginTip.DataError();
                        }
                        else if (jObject["Error"].Check_Bool())
                        {
                            // Server codes are mapped to tips: E01 and E02 share one tip, as do
                            // E08 and E09, and any unlisted code gets UnknownError. The raw code
                            // travels in error.code. A missing ErrorCode throws here and ends in
                            // the catch's generic branch.
                            errorCode = jObject["ErrorCode"].ToString();
                            error.code = errorCode;
                            if (string.Compare(errorCode, "E01") == 0 || string.Compare(errorCode, "E02") == 0)
                            {
                                tip = LoginTip.ErrorTip1();
                            }
                            else if (string.Compare(errorCode, "E03") == 0)
                            {
                                tip = LoginTip.ErrorTip2();
                            }
                            else if (string.Compare(errorCode, "E04") == 0)
                            {
                                tip = LoginTip.ErrorTip3();
                            }
                            else if (string.Compare(errorCode, "E05") == 0)
                            {
                                tip = LoginTip.ErrorTip4();
                            }
                            else if (string.Compare(errorCode, "E06") == 0)
                            {
                                tip = LoginTip.ErrorTip5();
                            }
                            else if (string.Compare(errorCode, "E07") == 0)
                            {
                                tip = LoginTip.ErrorTip6();
                            }
                            else if (string.Compare(errorCode, "E08") == 0 || string.Compare(errorCode, "E09") == 0)
                            {
                                tip = LoginTip.ErrorTip7();
                            }
                            else if (string.Compare(errorCode, "E10") == 0)
                            {
                                tip = LoginTip.ErrorTip8();
                            }
                            else if (string.Compare(errorCode, "E11") == 0)
                            {
                                tip = LoginTip.ErrorTip9();
                            }
                            else
                            {
                                tip = LoginTip.UnknownError();
                            }
                            error.tip = tip;
                            LogHelper.Log("--登录失败:" + errorCode);
                            // A cancel during error mapping suppresses the message, so the page
                            // hears nothing.
                            if (this.isCancel)
                            {
                                return;
                            }
                        }
                        else
                        {
                            if (this.isCancel)
                            {
                                return;
                            }
                            // OPERATOR, GROUP and ROLE must be present. A missing one throws and
                            // ends in the catch. GENERAL is optional and only cached when present.
                            SybeTec.Code.OperatorCacheManager.AddListToCache<DummyOperatorItem>(JsonConvert.DeserializeObject<List<DummyOperatorItem>>(jObject["Data"]["OPERATOR"].ToString()));
                            SybeTec.Code.OperatorCacheManager.AddListToCache<OperatorGroupItem>(JsonConvert.DeserializeObject<List<OperatorGroupItem>>(jObject["Data"]["GROUP"].ToString()));
                            SybeTec.Code.OperatorCacheManager.AddListToCache<RoleItem>(JsonConvert.DeserializeObject<List<RoleItem>>(jObject["Data"]["ROLE"].ToString()));
                            if (jObject["Data"]["GENERAL"] != null)
                            {
                                SybeTec.Code.OperatorCacheManager.AddListToCache<GeneralItem>(JsonConvert.DeserializeObject<List<GeneralItem>>(jObject["Data"]["GENERAL"].ToString()));
                            }
                            Config.UpdateURL = updateUrl;
                            // The server's operator id replaces the one sent by the page. The
                            // settings store and cache lookups below use the server's value.
                            Config.OperatorID = jObject["Data"]["operatorid"].Check_Long();
                            Config.GroupID = jObject["Data"]["groupid"].Check_Long();
                            Config.RoleID = jObject["Data"]["roleid"].Check_Long();
                            // Permission comes from the cached role whose roleid matches, or 0
                            // when no such role is cached.
                            RoleItem role = SybeTec.Code.OperatorCacheManager.GetCacheModel<RoleItem>("roleid=" + Config.RoleID, "");
                            Config.Permission = role != null ? role.permission : 0L;
                            Config.SID = jObject["Data"]["sid"].Check_Long();
                            Config.HistoryPWD = jObject["Data"]["historypwd"].Check_String();
                            Config.ClientPWD = jObject["Data"]["clientpwd"].Check_String();
                            Config.AccountPermission = jObject["Data"]["accountpermission"].Check_Long();
                            Config.MaxGeneral = jObject["Data"]["maxgeneral"].Check_Int();
                            Config.RecordURL = jObject["Data"]["recordurl"].Check_String();
                            Config.LoginStatus = data["LoginStatus"].Check_Int();
                            Config.LoginTicks = jObject["Data"]["loginticks"].Check_Long();
                            // Falls back to an empty OperatorItem so the four fields below get
                            // default values instead of throwing.
                            OperatorItem operatorItem = SybeTec.Code.OperatorCacheManager.GetCacheModel<OperatorItem>("operatorid=" + Config.OperatorID, "") ?? new OperatorItem();
                            Config.Avatar = operatorItem.avatar;
                            Config.Generalnum = operatorItem.generalnum;
                            Config.GeneralIds = operatorItem.generalids;
                            Config.Seatnum = operatorItem.seatnum;
                            Config.CustomerVisibleFields = jObject["Data"]["customervisiblefields"].Check_String();
                            Config.CustomerFieldsName = jObject["Data"]["customerfieldsname"].Check_String();
                            Config.RobotID = jObject["Data"]["robotid"].Check_String();
                            Config.RobotName = jObject["Data"]["robotname"].Check_String();
                            Config.RobotSignature = jObject["Data"]["robotsignature"].Check_String();
                            Config.RobotSignature = jObject["Data"]["robot_signature"].Check_String();
                            // SMSHost is only replaced when the reply carries a host; otherwise it
                            // keeps its previous value.
                            if (!string.IsNullOrEmpty(jObject["Data"]["smshost"].Check_String()))
                            {
                                Config.SMSHost = "http://" + jObject["Data"]["smshost"].Check_String() + "/";
                            }
                            Config.MPHost = jObject["Data"]["mphost"].Check_String();
                            Config.DataAccessAppID = jObject["Data"]["appid"].Check_String();
                            Config.DataAccessAppSecret = jObject["Data"]["appsecret"].Check_String();
                            Config.DataAccessCustomURL = jObject["Data"]["customurl"].Check_String();
                            Config.DataAccessTokenURL = jObject["Data"]["tokenurl"].Check_String();
                            Config.DataAccessCardPushURL = jObject["Data"]["cardpushurl"].Check_String();
                            Config.DataAccessOrderGetURL = jObject["Data"]["ordergeturl"].Check_String();
                            Config.DataAccessWorkOrderPushUrl = jObject["Data"]["workorderpushurl"].Check_String();
                            Config.SetChatType(jObject["Data"]["chattype"].Check_String(), jObject["Data"]["chathost"].Check_String(), jObject["Data"]["chatport"].Check_String());

                            // The settings saved here are what LoadCacheAccounts shows next time.
                            // The stored Password is the server's clientpwd, which is the value
                            // the password check at the top of the work compares against.
                            SettingData settingData = new SettingData(Config.AccountID, Config.OperatorID);
                            Dictionary<string, object> strs = new Dictionary<string, object>
                            {
                                { "OperatorID", Config.OperatorID },
                                { "OperatorName", Config.OperatorName },
                                { "LoginStatus", Config.LoginStatus },
                                { "RemeberPassword", data["RemeberPassword"].Check_Bool() },
                                { "Password", Config.ClientPWD },
                                { "AutoLogin", data["AutoLogin"].Check_Bool() }
                            };
                            settingData.UpdateSettings(strs);
                            // Settings are read back after the update, so UserSetting reflects
                            // what was actually stored.
                            Config.UserSetting = settingData.GetSettingItem();
                            Config.SettingManage = settingData;
                            success = true;
                        }
                    }
                    // The window may have been closed during the request. Marshalling onto a
                    // control without a handle, or one already disposed, would throw, so the work
                    // stops here.
                    if (!this.IsHandleCreated || this.IsDisposed)
                    {
                        return;
                    }
                    this.BeginInvoke(new Action(() =>
                    {
                        // Checked again on the UI thread because CancelLogin can run between the
                        // background check and this callback.
                        if (this.isCancel)
                        {
                            return;
                        }
                        if (success)
                        {
                            // Setting DialogResult on a modally shown form closes it, which
                            // returns OK to the caller.
                            this.DialogResult = DialogResult.OK;
                        }
                        else
                        {
                            this.ExecuteJavascript("receivedMessage(JSON.stringify({\"MessageType\":\"msg\",\"data\":" + JsonConvert.SerializeObject(error, Formatting.None) + "}));");
                        }
                    }));
                }
                catch (Exception exception)
                {
                    // The checks are not exclusive: a message containing both the server-failure
                    // text and "ACCOUNT" posts two messages. A message containing neither posts
                    // UnknownError. Every exception is logged at the end.
                    if (exception.Message.IndexOf("服务器连接失败!") > -1)
                    {
                        if (!this.IsHandleCreated || this.IsDisposed)
                        {
                            return;
                        }
                        this.BeginInvoke(new Action(() =>
                        {
                            error.tip = LoginTip.ServerError();
                            this.ExecuteJavascript("receivedMessage(JSON.stringify({\"MessageType\":\"msg\",\"data\":" + JsonConvert.SerializeObject(error, Formatting.None) + "}));");
                        }));
                    }
                    if (exception.Message.IndexOf("ACCOUNT") > -1)
                    {
                        if (!this.IsHandleCreated || this.IsDisposed)
                        {
                            return;
                        }
                        this.BeginInvoke(new Action(() =>
                        {
                            error.tip = LoginTip.ConnectFailed();
                            this.ExecuteJavascript("receivedMessage(JSON.stringify({\"MessageType\":\"msg\",\"data\":" + JsonConvert.SerializeObject(error, Formatting.None) + "}));");
                        }));
                    }
                    else if (exception.Message.IndexOf("服务器连接失败!") < 0 && this.IsHandleCreated && !this.IsDisposed)
                    {
                        this.BeginInvoke(new Action(() =>
                        {
                            error.tip = LoginTip.UnknownError();
                            this.ExecuteJavascript("receivedMessage(JSON.stringify({\"MessageType\":\"msg\",\"data\":" + JsonConvert.SerializeObject(error, Formatting.None) + "}));");
                        }));
                    }
                    LogHelper.Log(string.Concat("--登录异常:", exception.ToString()));
                }
            }).BeginInvoke(null, null);
        }
        /// <summary>
        /// Only sets the flag; a request already under way still runs to completion. Login checks
        /// the flag after the response, during error mapping, before caching data and again on the
        /// UI thread.
        /// </summary>
        public void CancelLogin()
        {
            this.isCancel = true;
        }
        #endregion
        #region "--删除账号"
        /// <summary>
        /// Removes the cached operator on a pool thread. Failures are only logged, and the page
        /// receives no reply either way.
        /// </summary>
        public void DeleteAccount(long accountid, long operatorid)
        {
            new Action(() =>
            {
                try
                {
                    Config.DeleteCacheOperators(accountid, operatorid);
                }
                catch (Exception exception)
                {
                    LogHelper.Log("--删除异常:" + exception.ToString());
                }
            }).BeginInvoke(null, null);
        }
        #endregion
        #region"--资源封存"
        /// <summary>
        /// Releases the components container only on an explicit dispose, then lets the base form
        /// release the browser and window resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion
    }
}
