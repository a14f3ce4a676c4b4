/*
 * Shows a personal settings dialog whose interface is an HTML page in an embedded Chromium
 * browser, and links that page to the application's stored settings. The constructor registers
 * named functions that the page's JavaScript can call. When the page finishes loading, the form
 * pushes the current values into it as one JSON object. Each callback reads its first argument as
 * a JSON string and writes the result to `Config` or `Settings.Default`. Most callbacks save on a
 * thread-pool delegate, then send the page a success notice back on the UI thread through the
 * form's `BeginInvoke`.
 */
using Chromium.Event;
using Chromium.Remote.Event;
using SybeTec.Code;
using SybeTec.Code.Common;
using SybeTec.Properties;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

namespace SybeTec.Forms
{
    /// <summary>
    /// Derives from the Formium HTML host, which supplies `Chromium`, `LoadHandler`, `DragHandler`,
    /// `ExecuteJavascript` and `ShowDevTools`.
    /// </summary>
    public class frmPersonalSetting : Net.HtmlUI.Formium
    {
        /// <summary>
        /// Designer container; it stays null unless designer components are added, and `Dispose`
        /// checks for that.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        public frmPersonalSetting()
        {
            InitializeComponent();
            // Fixed dialog border, so the user cannot resize the 676x490 client area set in
            // `InitializeComponent`.
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.Icon = Properties.Resources.System_Setting; //设置窗口图标

            //初始化JS函数【JS调取C#方法，实现功能】
            {
                // Each `AddFunction` name becomes a global JavaScript function. The page must call
                // these exact names, and renaming one on either side silently breaks that setting.
                this.Chromium.GlobalObject.AddFunction("OpenDevTools").Execute += OpenDevTools;
                this.Chromium.GlobalObject.AddFunction("SetSetting").Execute += SetSetting;
                this.Chromium.GlobalObject.AddFunction("SetSettings").Execute += SetSettings;
                this.Chromium.GlobalObject.AddFunction("SetSetting_Int").Execute += SetSetting_Int;
                this.Chromium.GlobalObject.AddFunction("SetSetting_String").Execute += SetSetting_String;
                this.Chromium.GlobalObject.AddFunction("CopySoundFile").Execute += CopySoundFile;
                this.Chromium.GlobalObject.AddFunction("SetProxy").Execute += SetProxy;
                this.Chromium.GlobalObject.AddFunction("SetChatListKeep").Execute += SetChatListKeep;
                this.Chromium.GlobalObject.AddFunction("SetChatListAutoClear").Execute += SetChatListAutoClear;
                this.Chromium.GlobalObject.AddFunction("SetChatListStyle").Execute += SetChatListStyle;
            }

            //初始化网页加载完成时的事件
            {
                // Initial values can only be injected after the page has loaded, because
                // `InitializeItems` is defined by the page itself.
                this.LoadHandler.OnLoadEnd += phBrowser_LoadHandler_OnLoadEnd;
            }

            //允许拖放
            this.DragHandler.OnDragEnter += (s, args) => { args.SetReturnValue(true); };
        }

        /// <summary>
        /// Gathers values from two stores, `Config.UserSetting` and `Settings.Default`, into one
        /// JSON object keyed by the names the page expects.
        /// </summary>
        void phBrowser_LoadHandler_OnLoadEnd(object sender, Chromium.Event.CfxOnLoadEndEventArgs e)
        {
            try
            {
                JObject items = new JObject();
                items.Add("AutoLogin", Config.UserSetting.AutoLogin);
                items.Add("MainTopMost", Config.UserSetting.MainTopMost);
                items.Add("ChatListAutoClear", Settings.Default.ChatListAutoClear);
                items.Add("ChatListTimeout", Settings.Default.ChatListTimeout);
                items.Add("NewWaitRemindType", Config.UserSetting.NewWaitRemind);
                items.Add("NewWaitTip", Config.UserSetting.NewWaitTip);
                items.Add("NewWaitSound", Config.UserSetting.NewWaitSound);
                items.Add("WaitPop", Config.UserSetting.NewWaitPop);
                // Sends the resolved sound file path for the kind, not the remind type. The page
                // receives both `NewWaitRemindType` and `NewWaitRemind`.
                items.Add("NewWaitRemind", Config.GetSoundFile(RemindKind.NewWait));
                items.Add("NewChatRemindType", Config.UserSetting.NewChatRemind);
                items.Add("NewChatTip", Config.UserSetting.NewChatTip);
                items.Add("NewChatSound", Config.UserSetting.NewChatSound);
                items.Add("NewChatPop", Config.UserSetting.NewChatPop);
                items.Add("NewChatRemind", Config.GetSoundFile(RemindKind.NewChat));
                items.Add("AutoSynchHistory", Settings.Default.AutoSynchHistory);

                // Compact JSON is a valid JavaScript object literal, so it is pasted directly as
                // the call argument without quoting.
                this.ExecuteJavascript(string.Format("InitializeItems({0})", JsonConvert.SerializeObject(items, Formatting.None)));
            }
            catch (Exception ex)
            {
                // On failure the exception is only logged, and the page keeps whatever defaults
                // its own markup has.
                LogHelper.Log("显示信息到窗口，出现异常：" + ex.ToString());
            }
        }

        /// <summary>
        /// Wired to `Load` in `InitializeComponent` but does nothing. All initialisation happens in
        /// the constructor and in `OnLoadEnd`.
        /// </summary>
        private void frmPersonalSetting_Load(object sender, EventArgs e)
        {
            
        }

        //打开开发者工具
        void OpenDevTools(object sender, CfrV8HandlerExecuteEventArgs args)
        {
            // Exposed to the page so its own developer tools can be opened from the UI.
            ShowDevTools();
        }

        //通知网页保存成功
        void ShowSaveSuccess()
        {
            // Resource text is placed inside single quotes in the script. Every save path that
            // succeeds ends here.
            this.ExecuteJavascript(string.Format("SetValueOK('{0}')", Properties.Resources.SaveSuccess));
        }

        #region 设置项读写

        /// <summary>
        /// Generic single-value save. It expects one JSON string argument of the form {paramname,
        /// paramvalue}, and both values are passed on to `Config.UpdateSetting` as strings.
        /// </summary>
        void SetSetting(object sender, CfrV8HandlerExecuteEventArgs args)
        {
            try
            {
                // If the argument text deserializes to null, the method returns without saving and
                // without notifying the page.
                JObject obj = JsonConvert.DeserializeObject<JObject>(args.Arguments[0].ToString());
                if (obj == null)
                {
                    return;
                }

                // The save runs on a thread-pool thread so the browser callback returns at once.
                // `BeginInvoke(null, null)` sets no completion callback, so errors must be caught
                // inside the lambda.
                new Action(() =>
                {
                    try
                    {
                        // A missing key gives a null token, and `ToString` then throws. That
                        // exception is logged by the inner catch, and nothing is saved.
                        string paramname = obj["paramname"].ToString();
                        string paramvalue = obj["paramvalue"].ToString();

                        // Shortcut values are normalised before storage. If `Check_ShortCut`
                        // accepts the text and yields, for example, modifiers 2 and key 65, the
                        // stored value becomes "2,65". If it rejects the text, the raw string is
                        // stored unchanged.
                        if (string.Compare(paramname, "ShortCutKey") == 0)
                        {
                            int modifiers = 0;
                            int key = 0;

                            if (!string.IsNullOrEmpty(paramvalue) && CheckData.Check_ShortCut(paramvalue, ref modifiers, ref key))
                            {
                                paramvalue = modifiers + "," + key;
                            }
                        }

                        Config.UpdateSetting(paramname, paramvalue);

                        // The form may be closed before the background save ends. Calling
                        // `BeginInvoke` on a form without a live handle throws, so the notice is
                        // skipped instead.
                        if (IsHandleCreated && !IsDisposed)
                            this.BeginInvoke(new Action(ShowSaveSuccess));
                    }
                    catch (Exception ex)
                    {
                        LogHelper.Log("设置，出现异常：" + ex.ToString());
                    }
                }).BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                LogHelper.Log("设置，出现异常：" + ex.ToString());
            }
        }

        /// <summary>
        /// Batch save. The argument is a JSON array of {paramname, paramvalue} objects, and all
        /// entries are passed in one call to `Config.UpdateSettings`.
        /// </summary>
        void SetSettings(object sender, CfrV8HandlerExecuteEventArgs args)
        {
            try
            {
                JArray paramlist = JsonConvert.DeserializeObject<JArray>(args.Arguments[0].ToString());
                if (paramlist == null)
                {
                    return;
                }

                new Action(() =>
                {
                    try
                    {
                        Dictionary<string, object> settings = new Dictionary<string, object>();
                        foreach (JToken token in paramlist)
                        {
                            // An array element that is not an object makes this cast throw, which
                            // abandons the whole batch.
                            JObject item = (JObject)token;
                            // Values are kept as `JToken` objects, not strings. A repeated
                            // paramname makes `Dictionary.Add` throw, so nothing from the batch is
                            // saved.
                            settings.Add(item["paramname"].ToString(), item["paramvalue"]);
                        }

                        Config.UpdateSettings(settings);

                        if (IsHandleCreated && !IsDisposed)
                            this.BeginInvoke(new Action(ShowSaveSuccess));
                    }
                    catch (Exception ex)
                    {
                        LogHelper.Log("核对参数，出现异常：" + ex.ToString());
                    }
                }).BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                LogHelper.Log("核对参数，出现异常：" + ex.ToString());
            }
        }

        /// <summary>
        /// Unlike the other savers, this one runs synchronously on the calling thread and notifies
        /// the page directly.
        /// </summary>
        void SetSetting_Int(object sender, CfrV8HandlerExecuteEventArgs args)
        {
            try
            {
                JObject obj = JsonConvert.DeserializeObject<JObject>(args.Arguments[0].ToString());
                if (obj == null)
                {
                    return;
                }

                string paramname = obj["paramname"].ToString();
                int paramvalue = CheckData.Check_Int(obj["paramvalue"]);

                // Only `AutoSynchHistory` is recognised. Any other name still reaches `Save` and
                // reports success, although no value has changed.
                if (string.Compare(paramname, "AutoSynchHistory") == 0)
                {
                    Settings.Default.AutoSynchHistory = paramvalue;
                }

                Settings.Default.Save();

                ShowSaveSuccess();
            }
            catch (Exception ex)
            {
                LogHelper.Log("设置int，出现异常：" + ex.ToString());
            }
        }

        /// <summary>
        /// Parsing happens before the background work, so malformed input is logged by the outer
        /// catch. The background part only assigns the value and saves.
        /// </summary>
        void SetChatListKeep(object sender, CfrV8HandlerExecuteEventArgs args)
        {
            try
            {
                JObject obj = JsonConvert.DeserializeObject<JObject>(args.Arguments[0].ToString());
                if (obj == null)
                {
                    return;
                }

                string paramname = obj["paramname"].ToString();
                int paramvalue = CheckData.Check_Int(obj["paramvalue"]);

                new Action(() =>
                {
                    try
                    {
                        if (string.Compare(paramname, "ChatListKeep") == 0)
                        {
                            Settings.Default.ChatListKeep = paramvalue;
                        }

                        Settings.Default.Save();

                        if (IsHandleCreated && !IsDisposed)
                            this.BeginInvoke(new Action(ShowSaveSuccess));
                    }
                    catch (Exception ex)
                    {
                        LogHelper.Log("设置int，出现异常：" + ex.ToString());
                    }
                }).BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                LogHelper.Log("设置int，出现异常：" + ex.ToString());
            }
        }

        /// <summary>
        /// Handles two keys through one function. `paramname` decides which of the two settings
        /// receives the value.
        /// </summary>
        void SetChatListAutoClear(object sender, CfrV8HandlerExecuteEventArgs args)
        {
            try
            {
                JObject obj = JsonConvert.DeserializeObject<JObject>(args.Arguments[0].ToString());
                if (obj == null)
                {
                    return;
                }

                string paramname = obj["paramname"].ToString();
                int paramvalue = CheckData.Check_Int(obj["paramvalue"]);

                new Action(() =>
                {
                    try
                    {
                        if (string.Compare(paramname, "ChatListAutoClear") == 0)
                        {
                            Settings.Default.ChatListAutoClear = paramvalue;
                        }

                        if (string.Compare(paramname, "ChatListTimeout") == 0)
                        {
                            // Timeouts above 2880 are replaced by 720 instead of being capped. For
                            // example, 3000 is stored as 720, while 2880 is stored as given.
                            // Values that are zero or negative pass through unchanged.
                            Settings.Default.ChatListTimeout = paramvalue > 2880 ? 720 : paramvalue;
                        }

                        Settings.Default.Save();

                        if (IsHandleCreated && !IsDisposed)
                            this.BeginInvoke(new Action(ShowSaveSuccess));
                    }
                    catch (Exception ex)
                    {
                        LogHelper.Log("设置聊天列表清理，出现异常：" + ex.ToString());
                    }
                }).BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                LogHelper.Log("设置聊天列表清理，出现异常：" + ex.ToString());
            }
        }

        /// <summary>
        /// Reads the key `ChatListStyle` directly instead of using the paramname/paramvalue pair
        /// the other handlers expect.
        /// </summary>
        void SetChatListStyle(object sender, CfrV8HandlerExecuteEventArgs args)
        {
            try
            {
                JObject obj = JsonConvert.DeserializeObject<JObject>(args.Arguments[0].ToString());
                if (obj == null)
                {
                    return;
                }

                int chatliststyle = CheckData.Check_Int(obj["ChatListStyle"]);

                new Action(() =>
                {
                    try
                    {
                        Settings.Default.ChatListStyle = chatliststyle;
                        Settings.Default.Save();

                        if (IsHandleCreated && !IsDisposed)
                            this.BeginInvoke(new Action(ShowSaveSuccess));
                    }
                    catch (Exception ex)
                    {
                        LogHelper.Log("设置聊天列表样式，出现异常：" + ex.ToString());
                    }
                }).BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                LogHelper.Log("设置聊天列表样式，出现异常：" + ex.ToString());
            }
        }

        //选择提醒声音文件
        void SetSetting_String(object sender, CfrV8HandlerExecuteEventArgs args)
        {
            // Lets the user pick a reminder sound, copies it into the custom sound folder, records
            // its path and returns the path to the page.
            try
            {
                JObject obj = JsonConvert.DeserializeObject<JObject>(args.Arguments[0].ToString());
                if (obj == null)
                {
                    return;
                }

                // The command selects the slot. 1, 2 and 3 map to fixed names, and any other
                // value, including 0 and numbers that cannot be parsed, falls through to the
                // new-chat sound.
                int cmd = CheckData.Check_Int(obj["cmd"]);

                // The dialog is shown modally from inside the browser callback, so that callback
                // blocks until the user closes it.
                OpenFileDialog dialog = new OpenFileDialog();
                dialog.Filter = Properties.Resources.SoundFileFilter;
                if (dialog.ShowDialog() != DialogResult.OK)
                {
                    dialog.Dispose();
                    return;
                }

                string source = dialog.FileName;
                dialog.Dispose();
                FileInfo fi = new FileInfo(source);
                // Files larger than `Config.Sound_Size_Max` bytes are rejected through
                // `SetValueFail`, and no setting is changed.
                if (fi.Length > Config.Sound_Size_Max)
                {
                    this.ExecuteJavascript(string.Format("SetValueFail('{0}')", Properties.Resources.SoundFileTooLarge));
                    return;
                }

                string fileName;
                switch (cmd)
                {
                    case 1:
                        fileName = "Remind1";
                        break;
                    case 2:
                        fileName = "Remind2";
                        break;
                    case 3:
                        fileName = "NewWait";
                        break;
                    default:
                        fileName = "NewChat";
                        break;
                }

                // The copy always gets a .wav name whatever the source extension. Overwrite is
                // true, so choosing again for the same slot replaces the earlier file.
                string path = Path.Combine(Config.CustomSoundDir, fileName + ".wav");
                File.Copy(source, path, true);

                JObject ret = new JObject();
                ret.Add("cmd", cmd);
                ret.Add("path", path);

                string settingName;
                // This switch must stay in step with the file-name switch above. For example, cmd
                // 3 writes NewWait.wav and stores it under `NewWaitSoundFile`.
                switch (cmd)
                {
                    case 1:
                        settingName = "Remind1";
                        break;
                    case 2:
                        settingName = "Remind2";
                        break;
                    case 3:
                        settingName = "NewWaitSoundFile";
                        break;
                    default:
                        settingName = "NewChatSoundFile";
                        break;
                }

                Dictionary<string, object> settings = new Dictionary<string, object>();
                settings.Add(settingName, path);
                // Saved through the same batch path as `SetSettings`, with a single entry.
                Config.UpdateSettings(settings);

                // Echoes `cmd` back so the page knows which slot's path to update.
                this.ExecuteJavascript(string.Format("SetValue_StringOK({0})", JsonConvert.SerializeObject(ret, Formatting.None)));
            }
            catch (Exception ex)
            {
                LogHelper.Log("设置string，出现异常：" + ex.ToString());
            }
        }

        //试听提醒声音
        void CopySoundFile(object sender, CfrV8HandlerExecuteEventArgs args)
        {
            // Despite its name, this method plays the sound currently set for the given kind. The
            // integer is cast to `RemindKind` without a range check, and a path that does not
            // exist is skipped without any message.
            try
            {
                JObject obj = JsonConvert.DeserializeObject<JObject>(args.Arguments[0].ToString());
                if (obj == null)
                {
                    return;
                }

                RemindKind kind = (RemindKind)CheckData.Check_Int(obj["cmd"]);
                string file = Config.GetSoundFile(kind);

                if (File.Exists(file))
                {
                    SoundPlayer.PlaySoundFile(file);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("重置文件，出现异常：" + ex.ToString());
            }
        }

        #endregion

        //设置代理
        void SetProxy(object sender, CfrV8HandlerExecuteEventArgs args)
        {
            // Proxy type, address, port and credentials all come from one JSON object and are
            // written together, then saved with a single `Save` call.
            try
            {
                JObject obj = JsonConvert.DeserializeObject<JObject>(args.Arguments[0].ToString());
                if (obj == null)
                {
                    return;
                }

                new Action(() =>
                {
                    try
                    {
                        // Each field goes through `CheckData`, so a missing key is converted there
                        // instead of throwing here.
                        Settings.Default.UseProxy = CheckData.Check_Int(obj["usetype"]);
                        Settings.Default.ProxyAddress = CheckData.Check_String(obj["address"]);
                        Settings.Default.ProxyPort = CheckData.Check_Int(obj["port"]);
                        Settings.Default.ProxyUsername = CheckData.Check_String(obj["username"]);
                        Settings.Default.ProxyPassword = CheckData.Check_String(obj["password"]);

                        Settings.Default.Save();

                        if (IsHandleCreated && !IsDisposed)
                            this.BeginInvoke(new Action(ShowSaveSuccess));
                    }
                    catch (Exception ex)
                    {
                        LogHelper.Log("核对参数，出现异常：" + ex.ToString());
                    }
                }).BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                LogHelper.Log("核对参数，出现异常：" + ex.ToString());
            }
        }

        /// <summary>
        /// Releases designer components first, then lets the Formium base release the browser.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Sets the dialog size, a centred start position, the title text and the empty `Load`
        /// handler. It must run first in the constructor, before the border and icon are set.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // frmPersonalSetting
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(676, 490);
            this.Location = new System.Drawing.Point(0, 0);
            this.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.Name = "frmPersonalSetting";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "个人设置";
            this.Load += new System.EventHandler(this.frmPersonalSetting_Load);
            this.ResumeLayout(false);
        }
    }
}
