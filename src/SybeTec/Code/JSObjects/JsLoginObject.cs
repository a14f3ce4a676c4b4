/*
 * Exposes five named functions to page JavaScript, each handled by a method that forwards the call
 * to the login form given at construction. Most handlers read their input from the script
 * arguments, wrap the work in a try/catch, and log any exception instead of passing it back to the
 * script.
 */
using Chromium.Event;
using Chromium.Remote;
using Chromium.Remote.Event;
using Chromium.WebBrowser;
using SybeTec.Code.Common;
using SybeTec.Forms;
using SybeTec.Properties;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;

namespace SybeTec.Code.JSObjects
{
    public class JsLoginObject : JSObject
    {
        /// <summary>
        /// Set once in the constructor; every handler except GoTologin_Execute calls into this
        /// form.
        /// </summary>
        private frmLogin frm;

        internal JsLoginObject(frmLogin frm)
        {
            this.frm = frm;
            // The string passed to AddFunction is the name script uses to call it; the handler
            // attached to Execute runs on each call.
            JSFunction ShowDevTools = AddFunction("ShowDevTools");
            ShowDevTools.Execute += new CfrV8HandlerExecuteEventHandler(ShowDevTools_Execute);
            JSFunction GoTologin = AddFunction("GoTologin");
            GoTologin.Execute += new CfrV8HandlerExecuteEventHandler(GoTologin_Execute);
            JSFunction BackCancel = AddFunction("BackCancel");
            BackCancel.Execute += new CfrV8HandlerExecuteEventHandler(BackCancel_Execute);
            JSFunction IsLogin = AddFunction("IsLogin");
            IsLogin.Execute += new CfrV8HandlerExecuteEventHandler(IsLogin_Execute);
            JSFunction DeleteAccount = AddFunction("DeleteAccount");
            DeleteAccount.Execute += new CfrV8HandlerExecuteEventHandler(DeleteAccount_Execute);
        }
        private void GoTologin_Execute(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    string wayTOLogin = e.Arguments[0].StringValue;
                    // Only the exact, case-sensitive value "ffa" opens Settings.Url; any other
                    // value does nothing and no return value is set.
                    if (string.Compare(wayTOLogin, "ffa") == 0)
                    {
                        CheckData.OpenBrowser(Settings.Url);
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("判断是不是跳过登录抛UI事件出错:" + ex.ToString());
            }
        }
        private void BackCancel_Execute(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                frm.CancelLogin();
                // True reaches the script only if CancelLogin returns without throwing; otherwise
                // the exception is logged and no value is set.
                e.SetReturnValue(CfrV8Value.CreateBool(true));
            }
            catch (Exception ex)
            {
                LogHelper.Log("取消登录抛UI事件出错:" + ex.ToString());
            }
        }
        private void DeleteAccount_Execute(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    long accountid = CheckData.Check_Long(e.Arguments[0]);
                    // The length check guarantees only one argument, so a call with a single
                    // argument throws here and ends in the catch without calling DeleteAccount.
                    long operatorid = CheckData.Check_Long(e.Arguments[1]);
                    frm.DeleteAccount(accountid, operatorid);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("判断是不是跳过登录抛UI事件出错:" + ex.ToString());
            }
        }

        private void IsLogin_Execute(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    // The first argument is turned into a string and parsed as a JSON object; text
                    // that does not parse throws and is logged, so Login is not called.
                    JObject jo = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    frm.Login(jo);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("登录抛UI事件出错:" + ex.ToString());
            }
        }

        private void ShowDevTools_Execute(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            // Unlike the other handlers, this call has no try/catch around it.
            frm.ShowDevTools(null);
        }
    }
}
