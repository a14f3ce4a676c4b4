/*
 * Connects JavaScript in the embedded Chromium page to the CRM form. The constructor registers
 * named async handlers, and each handler is called from the page with one JSON argument. Each
 * handler parses that argument as a JSON object and passes it to the matching method on the form
 * held in frm, either on a background delegate or through a modal dialog. Any exception in a
 * handler is logged and not returned to the page. Two handlers open Windows Forms dialogs first:
 * one asks for an export file name, and one shows the export task window and then makes the page
 * reload its list.
 */
using System.Windows.Forms;
using Chromium.Remote.Event;

namespace SybeTec.Code.JSObjects
{
    using System;
    using System.Collections.Concurrent;
    using System.Runtime.CompilerServices;
    using Chromium.WebBrowser;
    using SybeTec.Forms;
    using SybeTec.Code;
    using SybeTec.Code.Common;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using SybeTec.Resources;
    using SybeTec.Properties;

    public partial class JsCrmObject : JSObject
    {
        /// <summary>
        /// The form that does the real work; each handler except RefreshBackList only parses input
        /// and forwards it to a method on this form.
        /// </summary>
        private frmCrm frm;

        #region 构造函数

        /// <summary>
        /// Registration has to happen here, before the page calls any of these names. A name the
        /// page calls that is not registered here or in RegisterCrmRequests has no handler on this
        /// object.
        /// </summary>
        internal JsCrmObject(frmCrm frm)
        {
            this.frm = frm;
            // The string is the name the page uses; it matches the handler method name in every
            // registration below.
            this.RegisterAsyncJsFunction("GetCustomerByWhere", this.GetCustomerByWhere);//根据参数查询
            this.RegisterAsyncJsFunction("AddCustomer", this.AddCustomer); //添加客户信息
            this.RegisterAsyncJsFunction("GetCustomerInfoByID", this.GetCustomerInfoByID); //根据ID查询客户信息
            this.RegisterAsyncJsFunction("GetCustomerServicesInfoByID", this.GetCustomerServicesInfoByID); //根据ID查询客户跟进信息
            this.RegisterAsyncJsFunction("AddCustomerServices", this.AddCustomerServices);    //添加服务记录
            this.RegisterAsyncJsFunction("ChangeOrderStatus", this.ChangeOrderStatus);//根据参数查询
            this.RegisterAsyncJsFunction("GetUserByWhere", this.GetUserByWhere);//根据参数查询
            this.RegisterAsyncJsFunction("SetCustomerOwner", this.SetCustomerOwner);//修改负责人
            this.RegisterAsyncJsFunction("OpenBackDialog", this.OpenBackDialog);//打开导出任务窗口
            this.RegisterAsyncJsFunction("OutResult", OutResult);//调用
            this.RegisterCrmRequests();
        }

        #endregion 构造函数

        #region JS方法体

        /// <summary>
        /// 导出结果
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void OutResult(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            // Exceptions from parsing, the dialog or dispatch are caught and logged with the
            // handler name, so the page receives no error result.
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    // Only the first argument is used, and it must be JSON text for an object; a
                    // JSON array or malformed text throws and is logged. The literal null parses
                    // to a null JObject, which the next line treats as nothing to do.
                    var data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    if (data == null) return;
                    // The save dialog is shown modally on the thread that runs this handler, so
                    // the handler blocks until the user closes it.
                    var sfd = new SaveFileDialog();
                    sfd.Filter = ExportHelper.FileFilter;
                    // The suggested name is the helper's file name with ".xls" appended; for
                    // example, a helper name "report" becomes "report.xls".
                    sfd.FileName = string.Concat(ExportHelper.GetFileName(), ".xls");
                    // Cancelling the dialog ends the handler without exporting anything.
                    if (sfd.ShowDialog() != DialogResult.OK) return;
                    // The export runs through the delegate's BeginInvoke on a thread-pool thread,
                    // so the handler returns at once; exceptions thrown there are not caught by
                    // this try block.
                    new Action(delegate { this.frm.OutResult(data, sfd.FileName); }).BeginInvoke(null, null);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("OutResult error: " + ex.ToString());
            }
        }

        /// <summary>
        /// 设置客户归属
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void SetCustomerOwner(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                // data stays null when the page passes no argument, and then nothing is
                // dispatched.
                JObject data = null;
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    var str = e.Arguments[0].ToString();
                    data = JsonConvert.DeserializeObject<JObject>(str);
                }
                if (data != null)
                {
                    // The form method runs on a thread-pool thread, not on the thread that invoked
                    // this handler, and nothing here waits for it.
                    new Action(delegate { this.frm.SetCustomerOwner(data); }).BeginInvoke(null, null);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("SetCustomerOwner error: " + ex.ToString());
            }
        }
        /// <summary>
        /// 更改工单状态
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void ChangeOrderStatus(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                JObject data = null;
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    var str = e.Arguments[0].ToString();
                    data = JsonConvert.DeserializeObject<JObject>(str);
                }
                if (data != null)
                {
                    // Passes the order status change object to the form unchanged; this handler
                    // does no validation of its own.
                    new Action(delegate { this.frm.ChangeOrderStatus(data); }).BeginInvoke(null, null);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("ChangeOrderStatus error: " + ex.ToString());
            }
        }
        /// <summary>
        /// 打开导出任务窗口
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void OpenBackDialog(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    var data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    if (data == null) return;
                    var frmOut = new frmOutTask();
                    // Convert.ToString turns a missing "taskInfo" key (a null token) into an empty
                    // string rather than throwing.
                    frmOut.TaskInfo = Convert.ToString(data["taskInfo"]);
                    // The task window is modal, and the list is refreshed only when it closes with
                    // OK.
                    if (frmOut.ShowDialog() != DialogResult.OK) return;
                    // Invoke needs a live window handle, so the refresh is skipped once the form
                    // is disposed or before its handle exists.
                    if (!this.frm.IsHandleCreated || this.frm.IsDisposed) return;
                    // Invoke is synchronous: the handler waits until RefreshBackList has run on
                    // the form's UI thread.
                    this.frm.Invoke(new Action(this.RefreshBackList));
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("OpenBackDialog error: " + ex.ToString());
            }
        }
        /// <summary>
        /// 刷新页面列表
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void RefreshBackList()
        {
            // Builds a script call with the back path as a single-quoted literal; for a path P the
            // page runs RefreshBackList('P').
            this.frm.Browser.ExecuteJavascript(string.Concat("RefreshBackList('", ExportHelper.GetBackPath(), "')"));
        }
        /// <summary>
        /// 修改客户负责人
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void GetUserByWhere(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                JObject data = null;
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    var str = e.Arguments[0].ToString();
                    data = JsonConvert.DeserializeObject<JObject>(str);
                }
                if (data != null)
                {
                    // Passes the query object to the form's GetUserByWhere; this handler neither
                    // looks up nor changes anything itself.
                    new Action(delegate { this.frm.GetUserByWhere(data); }).BeginInvoke(null, null);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("GetUserByWhere error: " + ex.ToString());
            }
        }
        /// <summary>
        /// 查询所有客户
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void GetCustomerByWhere(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                JObject data = null;
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    var str = e.Arguments[0].ToString();
                    data = JsonConvert.DeserializeObject<JObject>(str);
                }
                if (data != null)
                {
                    // Passes the whole filter object to the form without reading any of its keys,
                    // so the form decides which filters apply.
                    new Action(delegate { this.frm.GetCustomerByWhere(data); }).BeginInvoke(null, null);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("GetCustomerByWhere error: " + ex.ToString());
            }
        }

        /// <summary>
        /// 添加客户信息
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void AddCustomer(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                JObject data = null;
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    var str = e.Arguments[0].ToString();
                    data = JsonConvert.DeserializeObject<JObject>(str);
                }
                if (data != null)
                {
                    // The new customer data goes to the form as parsed; a second call with the
                    // same data is dispatched again, because this handler does no duplicate check.
                    new Action(delegate { this.frm.AddCustomer(data); }).BeginInvoke(null, null);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("AddCustomer error: " + ex.ToString());
            }
        }

        /// <summary>
        /// 根据ID查询客户信息
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void GetCustomerInfoByID(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                JObject data = null;
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    var str = e.Arguments[0].ToString();
                    data = JsonConvert.DeserializeObject<JObject>(str);
                }
                if (data != null)
                {
                    // The object that carries the ID is passed whole; this handler does not check
                    // that an ID is present.
                    new Action(delegate { this.frm.GetCustomerInfoByID(data); }).BeginInvoke(null, null);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("GetCustomerInfoByID error: " + ex.ToString());
            }
        }

        /// <summary>
        /// 根据ID查询客户跟进信息
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void GetCustomerServicesInfoByID(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                JObject data = null;
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    var str = e.Arguments[0].ToString();
                    data = JsonConvert.DeserializeObject<JObject>(str);
                }
                if (data != null)
                {
                    // Like GetCustomerInfoByID, this passes the ID-bearing object to the form for
                    // the follow-up records.
                    new Action(delegate { this.frm.GetCustomerServicesInfoByID(data); }).BeginInvoke(null, null);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("GetCustomerServicesInfoByID error: " + ex.ToString());
            }
        }
        /// <summary>
        /// 添加工单跟进记录
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void AddCustomerServices(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                JObject data = null;
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    var str = e.Arguments[0].ToString();
                    data = JsonConvert.DeserializeObject<JObject>(str);
                }
                if (data != null)
                {
                    // Dispatches the service record to the form in the background. Errors raised
                    // by the form there are outside this try block and are not logged here.
                    new Action(delegate { this.frm.AddCustomerServices(data); }).BeginInvoke(null, null);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("AddCustomerServices error: " + ex.ToString());
            }
        }
        #endregion JS方法体
    }
}
