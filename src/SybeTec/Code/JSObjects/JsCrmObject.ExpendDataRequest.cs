/*
 * Fetches expend data for a CRM call from the server and hands the result back to the UI thread.
 * CrmDataClosure carries the request JSON, a save dialog and the owning JsCrmObject. Its Run
 * method posts the request fields, parses the reply into an ExpendDataResult, and queues that
 * result's ShowExpendData on the owner's form. ExpendDataResult keeps a link back to the closure
 * that produced it.
 */
using Chromium.WebBrowser;
using SybeTec.Code.Common;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Windows.Forms;


namespace SybeTec.Code.JSObjects
{
    public partial class JsCrmObject : JSObject
    {
        private sealed class CrmDataClosure
        {
            public JObject data;
            public SaveFileDialog sfd;
            public JsCrmObject owner;

            /// <summary>
            /// Any exception, such as invalid JSON in the reply, is logged, and then no result is
            /// queued.
            /// </summary>
            internal void Run()
            {
                try
                {
                    ExpendDataResult state = new ExpendDataResult();
                    state.request = this;

                    // calledid and dcname pass through Check_Int and back to strings, so the
                    // request sends them as integer text.
                    int calledId = CheckData.Check_Int(data["calledid"]);
                    int dcName = CheckData.Check_Int(data["dcname"]);
                    string urlKey = CheckData.Check_String(data["urlkey"]);
                    string softType = CheckData.Check_String(data["softtype"]);
                    string version = CheckData.Check_String(data["version"]);

                    string value = this.owner.frm.SybeTecHttpRequest("post", "GetExpendData", new Dictionary<string, string>
                    {
                        {
                            "calledid",
                            CheckData.Check_String(calledId)
                        },
                        {
                            "dcname",
                            CheckData.Check_String(dcName)
                        },
                        {
                            "urlkey",
                            urlKey
                        },
                        {
                            "softtype",
                            softType
                        },
                        {
                            "version",
                            version
                        }
                    }, "");

                    // success stays false and jData stays null when the reply equals the fixed
                    // connection-error string.
                    state.success = false;
                    state.jData = null;
                    if (string.Compare("连接服务器发生异常", value) != 0)
                    {
                        state.jData = (JsonConvert.DeserializeObject(value) as JObject);
                        // success becomes true only when the reply parsed and its Show flag is
                        // false. If Show is true, success stays false but jData is still set.
                        bool flag = !CheckData.Check_Bool(state.jData["Show"]);
                        if (flag)
                        {
                            state.success = true;
                        }
                    }

                    // Skips the callback when the form has no handle yet or is disposed, because
                    // BeginInvoke needs a live window handle.
                    if (!this.owner.frm.IsHandleCreated || this.owner.frm.IsDisposed)
                    {
                        return;
                    }
                    this.owner.frm.BeginInvoke(new Action(state.ShowExpendData));
                }
                catch (Exception ex)
                {
                    LogHelper.Log("执行外呼任务失败:" + ex.ToString());
                }
            }
        }

        private sealed partial class ExpendDataResult
        {
            public bool success;
            public JObject jData;
            /// <summary>
            /// Back-reference that gives the result access to the originating request's data,
            /// dialog and owner.
            /// </summary>
            public CrmDataClosure request;
        }
    }
}
