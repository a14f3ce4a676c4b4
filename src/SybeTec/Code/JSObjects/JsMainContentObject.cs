/*
 * Bridges script running in the embedded Chromium browser to HTTP requests made through the main
 * form. The constructor registers nine functions on this script object. Each handler parses the
 * call's first argument as a JSON object and starts a delegate with BeginInvoke, so the request
 * runs on a thread-pool thread and the script call returns at once. The worker copies selected
 * fields into a string dictionary and calls one of the form's request methods. It then queues the
 * reply onto the form's thread through InvokeOnForm, where ParseResponse or a result method turns
 * it into script that runs in the browser.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Web;
using Chromium.Remote.Event;
using Chromium.WebBrowser;
using SybeTec.Code.Common;
using SybeTec.Code.Models;
using SybeTec.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SybeTec.Code.JSObjects
{
    public class JsMainContentObject : JSObject
    {
        /// <summary>
        /// Set once in the constructor and used by every step: it supplies the request methods, the
        /// Chromium control and the thread that replies are marshalled onto.
        /// </summary>
        private frmMain _form;

        /// <summary>
        /// Matches dotted identifiers made of letters, digits, underscore and dollar, with no
        /// leading digit in any segment. For example "app.onDone" and "$cb" match, while "1a",
        /// "a..b" and "a()" don't. ReturnClientResult requires a match before it appends the name
        /// to executable script.
        /// </summary>
        private static readonly Regex CallbackNamePattern = new Regex(@"^[A-Za-z_$][\w$]*(\.[A-Za-z_$][\w$]*)*$");

        internal JsMainContentObject(frmMain frm)
            : base()
        {
            _form = frm;
            // Each function name is looked up by numeric id. When script calls the function,
            // Execute is raised and the handler runs. The ids of five of these names are reused
            // below as the second argument of SybeTecHttpRequest, so changing one here also
            // changes what that request sends.
            AddFunction(GetString(26570)).Execute += GetDictionary;
            AddFunction(GetString(26588)).Execute += Query;
            AddFunction(GetString(26610)).Execute += ProHttpRequest;
            AddFunction(GetString(26636)).Execute += LoggedRequest;
            AddFunction(GetString(26656)).Execute += NotifyRequest;
            AddFunction(GetString(26680)).Execute += SessionRequest;
            AddFunction(GetString(26698)).Execute += FormRequest;
            AddFunction(GetString(26724)).Execute += ClientRequest;
            AddFunction(GetString(26742)).Execute += SmsHttpRequest;
        }

        /// <summary>
        /// Every JSON key, request argument, log prefix and script fragment in this class comes
        /// through this lookup, so changing an id changes what is sent or run.
        /// </summary>
        private static string GetString(int id)
        {
            return (string)GVPNbjM0iF93SXaTkb.xZwkZqCH6Q56oN29Db.RKbMAHmicU(id);
        }

        /// <summary>
        /// Returns null when the call has no arguments or the first one is the JSON text null, and
        /// each handler then does nothing. Malformed JSON, or JSON that isn't an object, throws,
        /// and the calling handler's catch logs it.
        /// </summary>
        private static JObject ReadData(CfrV8HandlerExecuteEventArgs e)
        {
            if (e.Arguments == null || e.Arguments.Length == 0)
                return null;
            return JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
        }

        /// <summary>
        /// A missing field gives a null token, which is handed to CheckData.Check_String as is.
        /// </summary>
        private static string ReadString(JObject data, int key)
        {
            return CheckData.Check_String(data[GetString(key)]);
        }

        /// <summary>
        /// Queues the action on the form's thread without waiting. If the form has no handle yet or
        /// is already disposed, the action is dropped and the page gets no reply.
        /// </summary>
        private void InvokeOnForm(Action action)
        {
            if (_form.IsHandleCreated && !_form.IsDisposed)
                _form.BeginInvoke(action);
        }

        /// <summary>
        /// Puts the body between two fixed fragments, using its ToString, and runs the result
        /// through the Chromium control. Every caller reaches this through InvokeOnForm, so it runs
        /// on the form's thread.
        /// </summary>
        private void RunScript(object body)
        {
            _form.Chromium.ExecuteJavascript(GetString(27342) + body + GetString(5332));
        }

        /// <summary>
        /// The catch here only covers reading the argument. Errors inside the worker are caught in
        /// SendSmsRequest.
        /// </summary>
        private void SmsHttpRequest(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                JObject data = ReadData(e);
                if (data != null)
                    new Action(() => SendSmsRequest(data)).BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                LogHelper.Log(GetString(26764) + ex.ToString());
            }
        }

        private void SendSmsRequest(JObject data)
        {
            try
            {
                Dictionary<string, string> parameters = new Dictionary<string, string>();
                // Unlike the other senders, this one does not pick fields: the whole incoming
                // object is reserialized compactly and URL-encoded into a single parameter.
                parameters.Add(GetString(13874), HttpUtility.UrlEncode(JsonConvert.SerializeObject(data, Formatting.None)));
                string response = _form.SybeTecSmsHttpRequest(GetString(122976), GetString(122998), parameters, "");
                bool success = false;
                // A response equal to the fixed string at 16326 counts as failure without being
                // parsed. Any other response is read as a JSON object.
                if (string.Compare(GetString(16326), response) != 0)
                {
                    JObject json = JsonConvert.DeserializeObject(response) as JObject;
                    // The sense is inverted: a true value under this key marks an error, so
                    // success means that flag is false or absent.
                    if (!CheckData.Check_Bool(json[GetString(18720)]))
                        success = true;
                }
                InvokeOnForm(() => ShowSmsResult(success));
            }
            catch (Exception ex)
            {
                LogHelper.Log(GetString(26764) + ex.ToString());
            }
        }

        /// <summary>
        /// Runs on the form's thread. On failure only the Sd4FSEZXK8 script runs. On success the
        /// wrapped hHMF3P97pG script runs first, then a fixed script runs in the frame named by
        /// 4986.
        /// </summary>
        private void ShowSmsResult(bool success)
        {
            if (!success)
            {
                RunScript(oBcAxRGyfsumUEctlJ.vNjZVcZkExGn0Q31Q3.Sd4FSEZXK8());
                return;
            }
            _form.Chromium.ExecuteJavascript(GetString(123026) + oBcAxRGyfsumUEctlJ.vNjZVcZkExGn0Q31Q3.hHMF3P97pG() + GetString(5332));
            _form.Chromium.Browser.GetFrame(GetString(4986)).ExecuteJavaScript(GetString(123076));
        }

        private void ClientRequest(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                JObject data = ReadData(e);
                if (data != null)
                    new Action(() => SendClientRequest(data)).BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                LogHelper.Log(GetString(26834) + ex.ToString());
            }
        }

        private void SendClientRequest(JObject data)
        {
            try
            {
                // Each value is sent under the same key it arrived with. The method field is not
                // sent; it is kept as the name of the callback to run.
                string value1 = ReadString(data, 123138);
                string value2 = ReadString(data, 123152);
                string value3 = ReadString(data, 9406);
                string method = ReadString(data, 120622);
                Dictionary<string, string> parameters = new Dictionary<string, string>();
                parameters[GetString(123152)] = value2;
                parameters[GetString(123138)] = value1;
                parameters[GetString(9406)] = value3;
                string response = _form.SybeTecSmsHttpRequest(GetString(24020), GetString(123164), parameters, "");
                bool success = false;
                // json stays null when the response equals the failure marker. success is false in
                // that case, so ReturnClientResult returns before it reads json.
                JObject json = null;
                if (string.Compare(GetString(16326), response) != 0)
                {
                    json = JsonConvert.DeserializeObject(response) as JObject;
                    if (!CheckData.Check_Bool(json[GetString(18720)]))
                        success = true;
                }
                InvokeOnForm(() => ReturnClientResult(data, method, success, json));
            }
            catch (Exception ex)
            {
                LogHelper.Log(GetString(26834) + ex.ToString());
            }
        }

        /// <summary>
        /// On failure it runs the yEuFKrCbR5 script and stops. On success, an empty or non-matching
        /// callback name means nothing runs at all. Otherwise it calls the callback in frame 4986
        /// with one compact JSON argument, formatting dates with Consts.DateTimeConverter.
        /// </summary>
        private void ReturnClientResult(JObject data, string method, bool success, JObject json)
        {
            if (!success)
            {
                RunScript(oBcAxRGyfsumUEctlJ.vNjZVcZkExGn0Q31Q3.yEuFKrCbR5());
                return;
            }
            if (string.IsNullOrEmpty(method) || !CallbackNamePattern.IsMatch(method))
                return;
            JObject result = new JObject();
            // Two response fields are copied under new keys. The null checks keep a missing field
            // as a null property instead of passing null to JToken.FromObject.
            result.Add(GetString(119554), json[GetString(18738)] == null ? null : JToken.FromObject(json[GetString(18738)]));
            result.Add(GetString(123198), json[GetString(119566)] == null ? null : JToken.FromObject(json[GetString(119566)]));
            // This field is echoed unchanged from the request, and is null if the request did not
            // have it.
            result.Add(GetString(123212), data[GetString(123212)]);
            _form.Chromium.Browser.GetFrame(GetString(4986)).ExecuteJavaScript(method + GetString(123222) + JsonConvert.SerializeObject(result, Formatting.None, new JsonConverter[] { Consts.DateTimeConverter }) + GetString(500));
        }

        private void GetDictionary(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                // Arguments are ignored: this handler always loads the whole cached list.
                new Action(LoadDictionary).BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                LogHelper.Log(GetString(26894) + ex.ToString());
            }
        }

        private void LoadDictionary()
        {
            // Nothing here catches exceptions. BeginInvoke is never paired with EndInvoke, so an
            // exception is not rethrown anywhere and the page gets no reply. The same holds for
            // the other Send methods that have no try block.
            List<DictionaryItem> list = SettingCacheManager.GetCacheList<DictionaryItem>("", GetString(6162));
            // The list is serialized to a JSON array, placed between two fragments and run in
            // frame 4986.
            InvokeOnForm(() => _form.Chromium.Browser.GetFrame(GetString(4986)).ExecuteJavaScript(GetString(123260) + JsonConvert.SerializeObject(list, Formatting.None) + GetString(500)));
        }

        private void FormRequest(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                JObject data = ReadData(e);
                if (data != null)
                    new Action(() => SendFormRequest(data)).BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                LogHelper.Log(GetString(26954) + ex.ToString());
            }
        }

        private void SendFormRequest(JObject data)
        {
            string value1 = ReadString(data, 9510);
            string value2 = ReadString(data, 123314);
            string value3 = ReadString(data, 123330);
            string value4 = ReadString(data, 123344);
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters[GetString(9510)] = value1;
            parameters[GetString(123314)] = value2;
            parameters[GetString(123330)] = value3;
            parameters[GetString(123344)] = value4;
            // The second argument reuses id 26698, the same string under which FormRequest was
            // registered.
            string response = _form.SybeTecHttpRequest(GetString(123368), GetString(26698), parameters);
            // The returned object is discarded. ParseResponse is called here only so that it runs
            // its error scripts.
            InvokeOnForm(() => ParseResponse(response));
        }

        private void SessionRequest(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                JObject data = ReadData(e);
                if (data != null)
                    new Action(() => SendSessionRequest(data)).BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                LogHelper.Log(GetString(27022) + ex.ToString());
            }
        }

        private void SendSessionRequest(JObject data)
        {
            string value1 = ReadString(data, 119788);
            string value2 = ReadString(data, 123386);
            string value3 = ReadString(data, 123404);
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters[GetString(119788)] = value1;
            parameters[GetString(123386)] = value2;
            parameters[GetString(123404)] = value3;
            // Unlike the other senders, the second argument here is not the registered function
            // name.
            string response = _form.SybeTecHttpRequest(GetString(123368), GetString(63056), parameters);
            InvokeOnForm(() => StoreSession(response));
        }

        /// <summary>
        /// The key at 27656 is the success flag that ParseResponse always adds. When it is false,
        /// ParseResponse has already run any error script.
        /// </summary>
        private void StoreSession(string response)
        {
            JObject json = ParseResponse(response);
            if (!CheckData.Check_Bool(json[GetString(27656)]))
                return;
            try
            {
                // If the payload field is missing, ToString throws and the catch logs it, so
                // nothing is cached or run. The item is cached before the script runs, and the raw
                // payload text is inserted into that script as is.
                DummySessionItem item = JsonConvert.DeserializeObject<DummySessionItem>(json[GetString(18738)].ToString());
                SessionCacheManager.AddCacheModel<DummySessionItem>(item);
                // This path uses the form's Browser property instead of the Chromium control's
                // Browser.
                _form.Browser.GetFrame(GetString(4986)).ExecuteJavaScript(GetString(123424) + json[GetString(18738)] + GetString(500));
            }
            catch (Exception ex)
            {
                LogHelper.Log(GetString(27022) + ex.ToString());
            }
        }

        private void NotifyRequest(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                JObject data = ReadData(e);
                if (data != null)
                    new Action(() => SendNotifyRequest(data)).BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                LogHelper.Log(GetString(27082) + ex.ToString());
            }
        }

        private void SendNotifyRequest(JObject data)
        {
            string value = ReadString(data, 9510);
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters[GetString(9510)] = value;
            // Only the single field is sent.
            _form.SybeTecHttpRequest(GetString(123368), GetString(26656), parameters);
            InvokeOnForm(() => { });
        }

        private void LoggedRequest(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                JObject data = ReadData(e);
                if (data != null)
                    new Action(() => SendLoggedRequest(data)).BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                LogHelper.Log(GetString(27148) + ex.ToString());
            }
        }

        private void SendLoggedRequest(JObject data)
        {
            string value1 = ReadString(data, 9510);
            string value2 = ReadString(data, 123478);
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters[GetString(9510)] = value1;
            parameters[GetString(123478)] = value2;
            string response = _form.SybeTecHttpRequest(GetString(123368), GetString(26636), parameters);
            // The full raw response is logged under this handler's error prefix before it is
            // parsed.
            LogHelper.Log(GetString(27148) + response);
            InvokeOnForm(() => ParseResponse(response));
        }

        private void ProHttpRequest(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                JObject data = ReadData(e);
                if (data != null)
                    new Action(() => SendProRequest(data)).BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                LogHelper.Log(GetString(27210) + ex.ToString());
            }
        }

        private void SendProRequest(JObject data)
        {
            string value = ReadString(data, 9510);
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters[GetString(9510)] = value;
            string response = _form.SybeTecHttpRequest(GetString(123368), GetString(26610), parameters);
            InvokeOnForm(() =>
            {
                JObject json = ParseResponse(response);
                // The fixed script at 123518 runs in frame 4986 only when ParseResponse reports
                // success.
                if (CheckData.Check_Bool(json[GetString(27656)]))
                    _form.Browser.GetFrame(GetString(4986)).ExecuteJavaScript(GetString(123518));
            });
        }

        private void Query(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                JObject data = ReadData(e);
                if (data != null)
                    new Action(() => SendQuery(data)).BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                LogHelper.Log(GetString(27278) + ex.ToString());
            }
        }

        private void SendQuery(JObject data)
        {
            string value = ReadString(data, 9510);
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters[GetString(9510)] = value;
            string response = _form.SybeTecHttpRequest(GetString(123368), GetString(26588), parameters);
            LogHelper.Log(GetString(27278) + response);
            InvokeOnForm(() =>
            {
                JObject json = ParseResponse(response);
                if (CheckData.Check_Bool(json[GetString(27656)]))
                    _form.Chromium.Browser.GetFrame(GetString(7288)).ExecuteJavaScript(GetString(123584));
            });
        }

        /// <summary>
        /// Returns the parsed response object with the success flag added under the key at 27656. A
        /// response equal to one of nine fixed strings runs the error script mapped to it and
        /// returns an empty object with the flag set to false. For example, a response equal to the
        /// string at 8612 runs DtH2qdjK4v and returns only that false flag. Four of the strings
        /// share the wU3ycQgpkO script, which also runs when parsed JSON reports an error.
        /// </summary>
        private JObject ParseResponse(string response)
        {
            bool success = false;
            JObject json = new JObject();
            // string.Compare is culture-sensitive and case-sensitive. The checks run in order and
            // the first equal string wins.
            if (string.Compare(GetString(8612), response) == 0)
            {
                RunScript(cA37xs3lxCOXvbkeLr.MCQtppPk9vdWQcFqd5.DtH2qdjK4v());
            }
            else if (string.Compare(GetString(8664), response) == 0)
            {
                RunScript(cA37xs3lxCOXvbkeLr.MCQtppPk9vdWQcFqd5.YAH2zcv1MV());
            }
            else if (string.Compare(GetString(27388), response) == 0)
            {
                RunScript(cA37xs3lxCOXvbkeLr.MCQtppPk9vdWQcFqd5.LXkyJJPG7F());
            }
            else if (string.Compare(GetString(27412), response) == 0
                || string.Compare(GetString(27440), response) == 0
                || string.Compare(GetString(27468), response) == 0
                || string.Compare(GetString(21090), response) == 0)
            {
                RunScript(cA37xs3lxCOXvbkeLr.MCQtppPk9vdWQcFqd5.wU3ycQgpkO());
            }
            else if (string.Compare(GetString(27496), response) == 0)
            {
                RunScript(cA37xs3lxCOXvbkeLr.MCQtppPk9vdWQcFqd5.GZdySki3s0());
            }
            else if (string.Compare(GetString(27526), response) == 0)
            {
                RunScript(cA37xs3lxCOXvbkeLr.MCQtppPk9vdWQcFqd5.XDqyK52agw());
            }
            else
            {
                try
                {
                    // A response that isn't a JSON object gives null here, and the indexer then
                    // throws. Malformed JSON throws inside DeserializeObject. Both cases land in
                    // the catch, which resets json to empty and logs the message with the raw
                    // response.
                    json = JsonConvert.DeserializeObject(response) as JObject;
                    if (!CheckData.Check_Bool(json[GetString(18720)]))
                    {
                        success = true;
                    }
                    else
                    {
                        RunScript(cA37xs3lxCOXvbkeLr.MCQtppPk9vdWQcFqd5.wU3ycQgpkO());
                    }
                }
                catch (Exception ex)
                {
                    success = false;
                    json = new JObject();
                    LogHelper.Log(GetString(27564) + ex.Message + GetString(27638) + response);
                }
            }
            // JObject.Add throws if the parsed response already has this key, and that exception
            // leaves ParseResponse.
            json.Add(GetString(27656), success);
            return json;
        }
    }
}
