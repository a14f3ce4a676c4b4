/*
 * Exposes a set of named functions to page script in an embedded Chromium browser and forwards
 * each call to HandlerMgr.Instance. The constructor registers the handlers under their script
 * names. Each handler except CRUDPINUp reads the first script argument as a JSON object, then
 * queues the HandlerMgr call on a thread-pool thread, so the browser callback returns before that
 * work is done. Every forwarded call gets this object, the operator cache serialized to JSON, and
 * the parsed input. executeGetOperatorList is the only handler here that asks for the cache to be
 * loaded; the rest pass it as it stands.
 */
using Chromium.Remote;
using Chromium.Remote.Event;
using SybeTec.Code.Models;
using SybeTec.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace SybeTec.Code.JSObjects
{
    public partial class JsOperatorObject : Chromium.WebBrowser.JSObject
    {
		/// <summary>
		/// Operator list shared by all handlers, starting null. While it is null,
		/// JsonConvert.SerializeObject turns it into the JSON text null, and that text is what
		/// HandlerMgr receives.
		/// </summary>
		List<OperatorItem> operator_cachedata = null;
		List<OperatorGroupItem> group_cachedata = null;
		List<RoleItem> role_cachedata = null;
		List<GeneralItem> general_cachedata = null;

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal JsOperatorObject(frmSetting frm)
        {
            settingForm = frm;
            // Each string is the name page script calls, and the handler after += is what runs.
            // The names do not always match, e.g. executeCRUDPINUp runs CRUDPINUp, so a renamed
            // string must also be changed in the page script that calls it.
            base.AddFunction("executeCRUDPINUp").Execute += new Chromium.Remote.Event.CfrV8HandlerExecuteEventHandler(this.CRUDPINUp);
            base.AddFunction("executeCommDelete").Execute += new Chromium.Remote.Event.CfrV8HandlerExecuteEventHandler(this.executeCommDelete);
            base.AddFunction("executeCommGetDataEdit").Execute += new Chromium.Remote.Event.CfrV8HandlerExecuteEventHandler(this.executeCommGetDataEdit);
            base.AddFunction("executeCommGetData").Execute += new Chromium.Remote.Event.CfrV8HandlerExecuteEventHandler(this.executeCommGetData);
            base.AddFunction("executeCommChange").Execute += new Chromium.Remote.Event.CfrV8HandlerExecuteEventHandler(this.executeCommChange);
            base.AddFunction("executeCommSave").Execute += new Chromium.Remote.Event.CfrV8HandlerExecuteEventHandler(this.executeCommSave);
            base.AddFunction("executeDeleteOperator").Execute += new Chromium.Remote.Event.CfrV8HandlerExecuteEventHandler(this.executeDeleteOperator);
            base.AddFunction("executeAddOperator").Execute += new Chromium.Remote.Event.CfrV8HandlerExecuteEventHandler(this.executeAddOperator);
            base.AddFunction("clearCachedData_OperatorList").Execute += new Chromium.Remote.Event.CfrV8HandlerExecuteEventHandler(this.clearCachedData_OperatorList);
            base.AddFunction("setCachedData_OperatorList").Execute += new Chromium.Remote.Event.CfrV8HandlerExecuteEventHandler(this.setCachedData_OperatorList);
            base.AddFunction("executeGetOperatorList").Execute += new Chromium.Remote.Event.CfrV8HandlerExecuteEventHandler(this.executeGetOperatorList);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void executeGetOperatorList(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            // The try covers only reading the argument and queuing the work. An exception thrown
            // later inside the queued action happens on a pool thread and never reaches this
            // catch.
            try
            {
                // A call with no arguments is dropped without any message.
                if (e.Arguments == null || e.Arguments.Length == 0)
                    return;

                var jsonStr = (e.Arguments[0]).ToString();
                // Text that is valid JSON but not an object, e.g. [1], makes this throw and ends
                // in the message box below. The literal text null comes back as null and is
                // dropped by the next check.
                var inputJson = JsonConvert.DeserializeObject<JObject>(jsonStr);
                if (inputJson == null)
                    return;

                // BeginInvoke with a null callback and no EndInvoke runs the action on the thread
                // pool and drops its outcome. No return value is set on e, which is why HandlerMgr
                // is handed this object instead.
                new Action(() =>
                {
                    // The load runs only while the cache is null, so the first request pays for it
                    // and later ones reuse the list. scan_routea is passed as is together with the
                    // input JSON.
                    if (operator_cachedata == null)
                        GetCachedData_OperatorList(inputJson, "scan_routea");

                    // Serialization happens after the load step, so the first request already
                    // sends whatever the load left in operator_cachedata.
                    HandlerMgr.Instance.OperatorList(this, JsonConvert.SerializeObject(operator_cachedata), inputJson);
                }).BeginInvoke(null, null);
            }
            catch (Exception exc) { MessageBox.Show("executeOperatorList :" + exc.ToString()); }

        }

        /// <summary>
        /// Same steps as executeGetOperatorList but with no load step.
        /// HandlerMgr.SetCachedData_OperatorList gets the cache as it is at the moment the action
        /// runs.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void setCachedData_OperatorList(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments == null || e.Arguments.Length == 0)
                    return;

                var jsonStr = (e.Arguments[0]).ToString();
                var inputJson = JsonConvert.DeserializeObject<JObject>(jsonStr);
                if (inputJson == null)
                    return;

                new Action(() =>
                {
                    // The cache is read when the pool thread runs, not when the script call
                    // arrived, so a load finishing in between changes what is sent.
                    HandlerMgr.Instance.SetCachedData_OperatorList(this, JsonConvert.SerializeObject(operator_cachedata), inputJson);
                }).BeginInvoke(null, null);
            }
            catch (Exception exc) { MessageBox.Show("setCachedData_OperatorList :" + exc.ToString()); }
        }

        /// <summary>
        /// Same parse-then-queue steps, forwarding to HandlerMgr.ClearCachedData_OperatorList. This
        /// handler does not itself set operator_cachedata back to null.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void clearCachedData_OperatorList(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments == null || e.Arguments.Length == 0)
                    return;

                var jsonStr = (e.Arguments[0]).ToString();
                var inputJson = JsonConvert.DeserializeObject<JObject>(jsonStr);
                if (inputJson == null)
                    return;

                new Action(() =>
                {
                    HandlerMgr.Instance.ClearCachedData_OperatorList(this, JsonConvert.SerializeObject(operator_cachedata), inputJson);
                }).BeginInvoke(null, null);
            }
            catch (Exception exc) { MessageBox.Show("clearCachedData_OperatorList :" + exc.ToString()); }
        }

        /// <summary>
        /// Forwards to HandlerMgr.AddOperator with the current cache and the parsed input. Input
        /// that is missing or null stops here without any message.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void executeAddOperator(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments == null || e.Arguments.Length == 0)
                    return;

                var jsonStr = (e.Arguments[0]).ToString();
                var inputJson = JsonConvert.DeserializeObject<JObject>(jsonStr);
                if (inputJson == null)
                    return;

                new Action(() =>
                {
                    HandlerMgr.Instance.AddOperator(this, JsonConvert.SerializeObject(operator_cachedata), inputJson);
                }).BeginInvoke(null, null);
            }
            catch (Exception exc) { MessageBox.Show("executeAddOperator :" + exc.ToString()); }

        }

        /// <summary>
        /// Forwards to HandlerMgr.DeleteOperator in the same way. The cache sent is the one held
        /// before any change the call may make.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void executeDeleteOperator(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments == null || e.Arguments.Length == 0)
                    return;

                var jsonStr = (e.Arguments[0]).ToString();
                var inputJson = JsonConvert.DeserializeObject<JObject>(jsonStr);
                if (inputJson == null)
                    return;

                new Action(() =>
                {
                    HandlerMgr.Instance.DeleteOperator(this, JsonConvert.SerializeObject(operator_cachedata), inputJson);
                }).BeginInvoke(null, null);
            }
            catch (Exception exc) { MessageBox.Show("executeDeleteOperator :" + exc.ToString()); }
        }

        /// <summary>
        /// Forwards to HandlerMgr.CommSave with the same argument checks and the same three values
        /// as the handlers above.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void executeCommSave(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments == null || e.Arguments.Length == 0)
                    return;

                var jsonStr = (e.Arguments[0]).ToString();
                var inputJson = JsonConvert.DeserializeObject<JObject>(jsonStr);
                if (inputJson == null)
                    return;

                new Action(() =>
                {
                    HandlerMgr.Instance.CommSave(this, JsonConvert.SerializeObject(operator_cachedata), inputJson);
                }).BeginInvoke(null, null);
            }
            catch (Exception exc) { MessageBox.Show("executeCommSave :" + exc.ToString()); }
        }

        /// <summary>
        /// Forwards to HandlerMgr.CommChange. Only a parse failure of the first argument shows a
        /// message box; any error inside HandlerMgr does not.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void executeCommChange(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments == null || e.Arguments.Length == 0)
                    return;

                var jsonStr = (e.Arguments[0]).ToString();
                var inputJson = JsonConvert.DeserializeObject<JObject>(jsonStr);
                if (inputJson == null)
                    return;

                new Action(() =>
                {
                    HandlerMgr.Instance.CommChange(this, JsonConvert.SerializeObject(operator_cachedata), inputJson);
                }).BeginInvoke(null, null);
            }
            catch (Exception exc) { MessageBox.Show("executeCommChange :" + exc.ToString()); }
        }
        
        /// <summary>
        /// Forwards to HandlerMgr.CommGetData with the serialized cache, which is the JSON text
        /// null unless the cache was loaded first.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void executeCommGetData(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments == null || e.Arguments.Length == 0)
                    return;

                var jsonStr = (e.Arguments[0]).ToString();
                var inputJson = JsonConvert.DeserializeObject<JObject>(jsonStr);
                if (inputJson == null)
                    return;

                new Action(() =>
                {
                    HandlerMgr.Instance.CommGetData(this, JsonConvert.SerializeObject(operator_cachedata), inputJson);
                }).BeginInvoke(null, null);
            }
            catch (Exception exc) { MessageBox.Show("executeCommGetData :" + exc.ToString()); }
        }

        /// <summary>
        /// Forwards to HandlerMgr.CommGetDataEdit following the same steps as executeCommGetData.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void executeCommGetDataEdit(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments == null || e.Arguments.Length == 0)
                    return;

                var jsonStr = (e.Arguments[0]).ToString();
                var inputJson = JsonConvert.DeserializeObject<JObject>(jsonStr);
                if (inputJson == null)
                    return;

                new Action(() =>
                {
                    HandlerMgr.Instance.CommGetDataEdit(this, JsonConvert.SerializeObject(operator_cachedata), inputJson);
                }).BeginInvoke(null, null);
            }
            catch (Exception exc) { MessageBox.Show("executeCommGetDataEdit :" + exc.ToString()); }
        }

        /// <summary>
        /// Forwards to HandlerMgr.CommDelete. Only the first script argument is read; any further
        /// arguments are ignored.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void executeCommDelete(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments == null || e.Arguments.Length == 0)
                    return;

                var jsonStr = (e.Arguments[0]).ToString();
                var inputJson = JsonConvert.DeserializeObject<JObject>(jsonStr);
                if (inputJson == null)
                    return;

                new Action(() =>
                {
                    HandlerMgr.Instance.CommDelete(this, JsonConvert.SerializeObject(operator_cachedata), inputJson);
                }).BeginInvoke(null, null);
            }
            catch (Exception exc) { MessageBox.Show("executeCommDelete :" + exc.ToString()); }
        }

        /// <summary>
        /// Unlike the other handlers, this one ignores e.Arguments and has no try. It queues the
        /// call whatever the script passes, even with no arguments, and HandlerMgr.InitActiveX
        /// receives only this object, with no cache or input JSON.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void CRUDPINUp(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            new Action(() =>
            {
                HandlerMgr.Instance.InitActiveX(this);
            }).BeginInvoke(null, null);
        }
    }
}
