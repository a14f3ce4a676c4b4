/*
 * Exposes five functions to the page JavaScript of the settings form's embedded Chromium browser.
 * They let the page upload an avatar image, change the operator name, save profile fields, change
 * the password and reload the profile. Each handler parses or checks its argument, then starts the
 * HTTP work on a worker with Action.BeginInvoke, so the V8 callback returns at once. Each worker
 * reads the JSON reply, then uses frm.BeginInvoke to get back to the form thread and run result
 * scripts in the main page or in the "popuiframe" frame. Shared state is the frmSetting reference
 * plus static Config values, some of which workers change on success.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using SybeTec.Code.Common;
using SybeTec.Code.Models;
using Chromium;
using Chromium.Remote.Event;
using SybeTec.Forms;
using Chromium.WebBrowser;
using Net.HtmlUI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.IO;

namespace SybeTec.Code.JSObjects
{
    /// <summary>
    /// 注册修改用户信息的JS对象
    /// </summary>
    public class JsUserInfoObject : JSObject
    {
        /// <summary>
        /// Owning settings form, used for its browser control, for its HTTP helper, and as the
        /// target of BeginInvoke when UI updates must run on its thread.
        /// </summary>
        private frmSetting frm;

        /// <summary>
        /// 构造函数
        /// </summary>
        internal JsUserInfoObject(frmSetting frm)
        {
            // The form is stored before any function is registered, because every handler below
            // reaches the browser through it.
            this.frm = frm;
            //选择并上传图片
            this.AddFunction("OpenPicture").Execute += new CfrV8HandlerExecuteEventHandler(OpenPicture_Execute);
            //更改基本信息
            this.AddFunction("UpdatePhoneMail").Execute += new CfrV8HandlerExecuteEventHandler(UpdatePhoneMail_Execute);
            //更改用户资料
            this.AddFunction("UpdateUserInfo").Execute += new CfrV8HandlerExecuteEventHandler(UpdateUserInfo_Execute);
            //修改密码
            this.AddFunction("UpdatePassword").Execute += new CfrV8HandlerExecuteEventHandler(UpdatePassword_Execute);
            //重新获取用户信息
            this.AddFunction("ReGetUserInfo").Execute += new CfrV8HandlerExecuteEventHandler(ReGetUserInfo_Execute);
        }

        #region 实现接口
        /// <summary>
        /// 选择图片
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OpenPicture_Execute(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                // The file dialog is filtered by AppHelper.Filter. Cancelling it leaves filename
                // null, and the else branch returns before the file is touched.
                OpenFileDialog ofd = new OpenFileDialog();
                ofd.Filter = AppHelper.Filter;
                string filename = null;
                if (DialogResult.OK == ofd.ShowDialog())
                {
                    filename = ofd.FileName;
                }
                else
                {
                    return;
                }

                // FileInfo.Length is in bytes, so Config.Pic_Size_Max is compared as a byte count.
                // A file over the limit gets an error message in the page and is never uploaded.
                FileInfo fileInfo = new FileInfo(filename);
                if (fileInfo.Length > Config.Pic_Size_Max)
                {
                    frm.Chromium.ExecuteJavascript("showErrorMessage('" + AppHelper.PicSizeOverLimit + "');");
                    return;
                }
                //上传图片
                new Action(() =>
                {
                    // The upload runs on a worker thread. UploadUserIcon catches its own
                    // exceptions, because this catch block no longer surrounds it.
                    this.UploadUserIcon(filename);
                }).BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                LogHelper.Log("OpenPicture_Execute" + ex.ToString());
            }
        }

        /// <summary>
        /// 更改电话或邮箱
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UpdatePhoneMail_Execute(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                // A call from JavaScript with no arguments does nothing. The first argument must
                // be JSON text for an object.
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    string operatorName = null;
                    // A null or empty object ends the call with no request and no message to the
                    // page.
                    var data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    if (data == null || data.Count == 0)
                    {
                        return;
                    }
                    // The new name is read here, on the callback thread. It is captured for the
                    // worker, which stores it in Config only when the server accepts the change.
                    operatorName = CheckData.Check_String(data["OperatorName"]);
                    new Action(() =>
                    {
                        this.UpdatePhoneMail(data, operatorName);
                    }).BeginInvoke(null, null);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("UpdatePhoneMail_Execute" + ex.ToString());
            }
        }

        /// <summary>
        /// 更改用户资料
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UpdateUserInfo_Execute(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    // Same guard as the other handlers. The object is passed whole, so every
                    // property the page sends is posted to the server.
                    var data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    if (data == null || data.Count == 0)
                    {
                        return;
                    }
                    new Action(() =>
                    {
                        this.UpdateUserInfo(data);
                    }).BeginInvoke(null, null);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("UpdateUserInfo_Execute" + ex.ToString());
            }
        }

        /// <summary>
        /// 修改密码
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UpdatePassword_Execute(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    string operatorPassword = null;
                    string operatorOldPassword = null;
                    var data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    if (data == null || data.Count == 0)
                    {
                        return;
                    }
                    // If "oldpwd" or "newpwd" is absent, the indexer gives null and ToString
                    // throws. The catch below then logs it, and no request is sent.
                    operatorOldPassword = data["oldpwd"].ToString();
                    operatorPassword = data["newpwd"].ToString();
                    // The new password is checked locally by CheckData.VerifyPassword before any
                    // request is made. Only a password that passes reaches the server; otherwise
                    // the page shows the format error.
                    bool isLegalPassword = CheckData.VerifyPassword(operatorPassword);
                    if (isLegalPassword)
                    {
                        new Action(() =>
                        {
                            this.UpdatePassword(operatorOldPassword, operatorPassword);
                        }).BeginInvoke(null, null);
                    }
                    else
                    {
                        frm.Chromium.ExecuteJavascript("showErrorMessage('" + LangResource.PasswordFormatError + "');");
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("UpdatePassword_Execute" + ex.ToString());
            }
        }

        /// <summary>
        /// 重新获取用户信息
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ReGetUserInfo_Execute(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            // This handler has no try/catch and takes no arguments. ReGetUserInfo handles its own
            // exceptions on the worker thread.
            new Action(() =>
            {
                this.ReGetUserInfo();
            }).BeginInvoke(null, null);
        }
        #endregion

        #region 定义更多修改用户信息相关方法
        /// <summary>
        /// 上传头像
        /// </summary>
        /// <param name="filename"></param>
        private void UploadUserIcon(string filename)
        {
            try
            {
                // The account ID and the current DateTime.Now.Ticks are added to the query string,
                // so each upload URL is different, e.g. ...&Ticks=638000000000000000.
                string url = string.Concat(Config.ServerURL, "/upload/avatar?AccountID=", Config.AccountID, "&Ticks=", DateTime.Now.Ticks);
                // The file is sent under the form field name "file" with no extra fields. An empty
                // or null result leaves success false, so the page shows the failure message.
                var result = RequestCommon.HttpGetData(url, "file", filename, (Dictionary<string, string>)null);
                bool success = false;
                JObject jData = null;
                string error = string.Empty;
                if (!string.IsNullOrEmpty(result))
                {
                    jData = JsonConvert.DeserializeObject(result) as JObject;
                    if (!CheckData.Check_Bool(jData["success"]))
                    {
                        success = true;
                    }
                    else
                    {
                        error = CheckData.Check_String(jData["error"]);
                    }
                }

                // Control.BeginInvoke throws when the form has no window handle. A form that is
                // closed or not yet shown is skipped, and the result is dropped.
                if (!frm.IsHandleCreated || frm.IsDisposed)
                {
                    return;
                }
                frm.BeginInvoke(new Action(() =>
                {
                    if (success)
                    {
                        // On success the reply's "data" value is taken as the new avatar path. It
                        // is saved in Config.Avatar and passed to setPicture inside the popup
                        // frame.
                        filename = jData["data"].ToString();
                        Config.Avatar = filename;
                        frm.Chromium.Browser.GetFrame("popuiframe").ExecuteJavaScript("setPicture('" + filename + "');");
                        frm.Chromium.ExecuteJavascript("showSuccessMessage('" + LangResource.OperateSuccess + "');");
                    }
                    else
                    {
                        frm.Chromium.ExecuteJavascript("showErrorMessage('" + LangResource.OperateFailed + "');");
                    }
                }));
            }
            catch (Exception ex)
            {
                LogHelper.Log("OpenPicture_Execute" + ex.ToString());
            }
        }

        /// <summary>
        /// 修改基本信息
        /// </summary>
        /// <param name="data"></param>
        /// <param name="operatorName"></param>
        private void UpdatePhoneMail(JObject data, string operatorName)
        {
            try
            {
                // Each top-level property of the page object becomes one form field. Its value is
                // ToString of the JToken, so nested objects are sent as JSON text.
                Dictionary<string, string> dic = new Dictionary<string, string>();
                foreach (JProperty property in data.Properties())
                {
                    dic.Add(property.Name, property.Value.ToString());
                }
                // Although the handler is registered as UpdatePhoneMail, the request goes to
                // /user/updateName, and only the name is stored locally afterwards.
                var str = frm.SybeTecHttpRequest("POST", "/user/updateName", dic, "");
                bool success = false;
                string error = string.Empty;
                JObject jData = null;
                if (!string.IsNullOrEmpty(str))
                {
                    jData = JsonConvert.DeserializeObject(str) as JObject;
                    if (!CheckData.Check_Bool(jData["success"]))
                    {
                        success = true;
                        // On success the name is updated in memory and then saved through
                        // SettingManage under the key "OperatorName", so the new value persists
                        // beyond this session.
                        Config.OperatorName = operatorName;

                        Dictionary<string, object> dicParms = new Dictionary<string, object>();
                        dicParms.Add("OperatorName", Config.OperatorName);
                        Config.SettingManage.UpdateSettings(dicParms);
                    }
                    else
                    {
                        error = CheckData.Check_String(jData["error"]);
                    }
                }

                // Same handle and disposal check as the upload. The check comes after the request,
                // so a form closed while waiting gets no script calls.
                if (!frm.IsHandleCreated || frm.IsDisposed)
                {
                    return;
                }
                frm.BeginInvoke(new Action(() =>
                {
                    if (success)
                    {
                        frm.Chromium.ExecuteJavascript("showSuccessMessage('" + LangResource.OperateSuccess + "');");
                    }
                    else
                    {
                        string message = LangResource.OperateFailed;
                        // The server error code "name_exists" maps to the NameRepeated message.
                        // Any other code, or a missing reply, shows the generic failure text.
                        if (string.Compare(error, "name_exists") == 0)
                        {
                            message = LangResource.NameRepeated;
                        }
                        frm.Chromium.ExecuteJavascript("showErrorMessage('" + message + "');");
                    }
                }));
            }
            catch (Exception ex)
            {
                LogHelper.Log("UpdatePhoneMail_Execute" + ex.ToString());
            }
        }

        /// <summary>
        /// 修改用户资料
        /// </summary>
        /// <param name="data"></param>
        private void UpdateUserInfo(JObject data)
        {
            try
            {
                Dictionary<string, string> dic = new Dictionary<string, string>();
                foreach (JProperty property in data.Properties())
                {
                    dic.Add(property.Name, property.Value.ToString());
                }
                // Same posting pattern as the name update, but the endpoint is /user/updateInfo.
                // Config is not changed here, and any error code is ignored.
                var str = frm.SybeTecHttpRequest("POST", "/user/updateInfo", dic, "");
                bool success = false;
                JObject jData = null;
                string error = string.Empty;
                if (!string.IsNullOrEmpty(str))
                {
                    jData = JsonConvert.DeserializeObject(str) as JObject;
                    if (!CheckData.Check_Bool(jData["success"]))
                    {
                        success = true;
                    }
                    else
                    {
                        error = CheckData.Check_String(jData["error"]);
                    }
                }

                if (!frm.IsHandleCreated || frm.IsDisposed)
                {
                    return;
                }
                frm.BeginInvoke(new Action(() =>
                {
                    if (success)
                    {
                        frm.Chromium.ExecuteJavascript("showSuccessMessage('" + LangResource.OperateSuccess + "');");
                    }
                    else
                    {
                        frm.Chromium.ExecuteJavascript("showErrorMessage('" + LangResource.OperateFailed + "');");
                    }
                }));
            }
            catch (Exception ex)
            {
                LogHelper.Log("UpdateUserInfo_Execute" + ex.ToString());
            }
        }

        /// <summary>
        /// 修改密码
        /// </summary>
        private void UpdatePassword(string operatorOldPassword, string operatorPassword)
        {
            try
            {
                Dictionary<string, string> dic = new Dictionary<string, string>();
                // The password request carries only these two fields. The old password is sent as
                // typed and is not checked locally.
                dic.Add("oldpwd", operatorOldPassword);
                dic.Add("newpwd", operatorPassword);
                var str = frm.SybeTecHttpRequest("POST", "/user/updatePassword", dic, "");
                bool success = false;
                JObject jobject = null;
                string error = string.Empty;
                if (!string.IsNullOrEmpty(str))
                {
                    jobject = JsonConvert.DeserializeObject(str) as JObject;

                    if (!CheckData.Check_Bool(jobject["success"]))
                    {
                        success = true;
                    }
                    else
                    {
                        error = CheckData.Check_String(jobject["error"]);
                    }
                }

                if (!frm.IsHandleCreated || frm.IsDisposed)
                {
                    return;
                }
                frm.BeginInvoke(new Action(() =>
                {
                    if (success)
                    {
                        // After a successful change, resetPasswordForm clears the popup frame's
                        // form before the main page shows the success message.
                        frm.Chromium.Browser.GetFrame("popuiframe").ExecuteJavaScript("resetPasswordForm();");
                        frm.Chromium.ExecuteJavascript("showSuccessMessage('" + LangResource.OperateSuccess + "');");
                    }
                    else
                    {
                        string message = LangResource.OperateFailed;
                        // "oldpwd_error" is the one server code with its own message,
                        // OldPasswordError. Every other failure shows OperateFailed.
                        if (string.Compare(error, "oldpwd_error") == 0)
                        {
                            message = LangResource.OldPasswordError;
                        }
                        frm.Chromium.ExecuteJavascript("showErrorMessage('" + message + "');");
                    }
                }));
            }
            catch (Exception ex)
            {
                LogHelper.Log("UpdatePassword_Execute" + ex.ToString());
            }
        }

        /// <summary>
        /// 重新获取用户信息
        /// </summary>
        private void ReGetUserInfo()
        {
            try
            {
                // The profile is fetched with a POST and no form fields. The reply's "data" object
                // is later read for roleid and groupid.
                var str = frm.SybeTecHttpRequest("POST", "/user/getUserInfo", null, "");
                bool success = false;
                JObject jData = null;
                if (!string.IsNullOrEmpty(str))
                {
                    jData = JsonConvert.DeserializeObject(str) as JObject;
                    if (!CheckData.Check_Bool(jData["success"]))
                    {
                        success = true;
                    }
                }

                if (!frm.IsHandleCreated || frm.IsDisposed)
                {
                    return;
                }
                // Building the payload happens on the form thread. Both cache lookups and the JSON
                // work run there as well.
                frm.BeginInvoke(new Action(() =>
                {
                    if (success)
                    {
                        // The avatar comes from Config.AvatarURL rather than from the server
                        // reply, so it reflects the last value stored in Config.
                        JObject userInfo = new JObject();
                        //头像
                        userInfo.Add("avatar", Config.AvatarURL);
                        //角色
                        RoleItem role = OperatorCacheManager.GetCacheModel<RoleItem>(string.Concat("roleid=", CheckData.Check_Long(jData["data"]["roleid"])), "");
                        // The role name is looked up in the operator cache with the key "roleid="
                        // plus the numeric id, e.g. id 3 gives "roleid=3". A role missing from the
                        // cache is shown as "-".
                        if (role != null)
                        {
                            userInfo.Add("rolename", role.rolename);
                        }
                        else
                        {
                            userInfo.Add("rolename", "-");
                        }
                        //操作员组
                        OperatorGroupItem group = OperatorCacheManager.GetCacheModel<OperatorGroupItem>(string.Concat("groupid=", CheckData.Check_Long(jData["data"]["groupid"])), "");
                        // Group lookup follows the same rule, with the key "groupid=" plus the id.
                        // Groups absent from the cache appear as "-".
                        if (group != null)
                        {
                            userInfo.Add("groupname", group.groupname);
                        }
                        else
                        {
                            userInfo.Add("groupname", "-");
                        }
                        // The full "data" object from the server is nested under "userinfo", next
                        // to the avatar, role name and group name computed above.
                        userInfo.Add("userinfo", jData["data"]);
                        // The payload is serialized without indentation and placed directly into
                        // the setUserInfo(...) call as a JavaScript object literal.
                        frm.Chromium.Browser.GetFrame("popuiframe").ExecuteJavaScript("setUserInfo(" + JsonConvert.SerializeObject(userInfo, Formatting.None) + ");");
                    }
                    else
                    {
                        // On failure only the popup frame is told, through
                        // changeProfileTipsMessage. Unlike the other workers, nothing is shown in
                        // the main page.
                        frm.Chromium.Browser.GetFrame("popuiframe").ExecuteJavaScript("changeProfileTipsMessage('" + LangResource.GetUserInfoFailed + "');");
                    }
                }));
            }
            catch (Exception ex)
            {
                LogHelper.Log("ReGetUserInfo" + ex.ToString());
            }
        }
        #endregion
    }
}
