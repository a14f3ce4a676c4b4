/*
 * Runs a login handshake on a background thread while a small topmost window shows a status line.
 * It resolves the server host from app config, a stored dispatch record, or a dispatch request. It
 * then posts the authorization code and client values to that host and decompresses the reply as
 * JSON. On success the reply fills the static Config and the operator cache and saves a few
 * settings, and the form ends with DialogResult.OK; on failure a localized tip goes into the
 * label. The isClose flag, set when closing starts, is checked between stages so the work stops
 * before touching a form that is going away.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Web;
using System.Windows.Forms;
using SybeTec.Code;
using SybeTec.Code.Common;
using SybeTec.Code.Data;
using SybeTec.Code.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SybeTec.Forms
{
	/// <summary>
	/// Modal status window whose result tells the caller whether authorization succeeded; all
	/// network work happens off the UI thread.
	/// </summary>
	public class frmOAuth : Form
	{
		public frmOAuth()
		{
			this.InitializeComponent();
			this.isClose = false;
		}

		private void frmOAuth_Load(object sender, EventArgs e)
		{
			// Started from Load, so the window handle already exists when the worker later queues
			// label updates with BeginInvoke.
			this.StartAuthorize();
		}

		private void StartAuthorize()
		{
			this.isClose = false;
			// Set first because both the dispatch lookup and the final auth URL read
			// Config.AccountID.
			Config.AccountID = Config.Auth_Aid;
			// Shared by the worker and the UI-thread delegates it queues; code and tip are written
			// in either place and tip is what the label finally shows.
			ErrorCodeItem errorlog = new ErrorCodeItem();
			// Runs on a pool thread, so every change to the form goes through this.BeginInvoke
			// rather than touching controls directly.
			Action authorize = delegate()
			{
				try
				{
					string ret = string.Empty;
					bool success = false;
					JObject jtoken = null;
					string host = string.Empty;
					string updateUrl = string.Empty;
					DSItem dsItem = null;
					DSData dsData = new DSData();
					// A configured ServerHost skips dispatch entirely; dsItem then stays null, so
					// updateUrl stays empty and the record-expiry checks further down do nothing.
					if (!string.IsNullOrEmpty(AppConfig.ServerHost))
					{
						host = AppConfig.ServerHost;
					}
					else
					{
						// A stored dispatch record for this account is reused as is; only when
						// none exists is the dispatch service asked.
						dsItem = dsData.GetDSItem(Config.AccountID);
						if (dsItem == null)
						{
							// Operator name and ClientID are URL-encoded because they are
							// user-supplied text, and the tick count at the end gives each request
							// a different URL.
							string dispatchUrl = string.Concat(new object[]
							{
								AppConfig.DispatchURL,
								ConstResource.str("oauthApi_operatorAuth"),
								HttpUtility.UrlEncode(Config.OperatorName),
								ConstResource.str("oauthApi_password"),
								HttpUtility.UrlEncode(Config.ClientID),
								ConstResource.str("oauthApi_isAccountHost"),
								Config.AccountID,
								ConstResource.str("oauthApi_suffix"),
								DateTime.Now.Ticks
							});
							ret = RequestCommon.HttpGetData(dispatchUrl, ConstResource.str("common_post"), null);
							// On these replies the attempt ends here with a tip on the UI thread,
							// and no authorization request is sent.
							if (string.IsNullOrEmpty(ret) || string.Compare(ConstResource.str("common_success"), ret) == 0)
							{
								LogHelper.Log(ConstResource.str("frmOAuth_RequestFail") + ret);
								this.BeginInvoke(new Action(delegate()
								{
									errorlog.code = ret;
									errorlog.tip = LangResource.GetLangResourceStr("Login_Tips_22");
									this.lblmessage.Text = errorlog.tip;
								}));
								return;
							}
							// The cast with as yields null for a reply that is a JSON array or
							// scalar, so such replies fall into the same rejection as one whose
							// error flag is set.
							jtoken = (JsonConvert.DeserializeObject(ret) as JObject);
							if (jtoken == null || CheckData.Check_Bool(jtoken[ConstResource.str("frmOAuth_errorKey")]))
							{
								LogHelper.Log(ConstResource.str("frmOAuth_ExpType2") + ret);
								this.BeginInvoke(new Action(delegate()
								{
									errorlog.code = ret;
									errorlog.tip = LangResource.GetLangResourceStr("OAuth_Tips_02");
									this.lblmessage.Text = errorlog.tip;
								}));
								return;
							}
							// The record built from the reply's data object is stored through
							// AddDSItem, so the next start finds it at GetDSItem and skips
							// dispatch.
							dsItem = new DSItem();
							dsItem.accountid = CheckData.Check_Int(jtoken[ConstResource.str("frmOAuth_dataKey")][ConstResource.str("frmOAuth_accountid")]);
							dsItem.host = CheckData.Check_String(jtoken[ConstResource.str("frmOAuth_dataKey")][ConstResource.str("frmOAuth_host")]);
							dsItem.updateurl = CheckData.Check_String(jtoken[ConstResource.str("frmOAuth_dataKey")][ConstResource.str("frmOAuth_updateurl")]);
							new DSData().AddDSItem(dsItem);
						}
					}
					// Non-null here means either the stored record or the one just fetched; its
					// host and update URL drive the rest of the login.
					if (dsItem != null)
					{
						host = dsItem.host;
						updateUrl = dsItem.updateurl;
					}
					Config.ServerURL = ConstResource.str("frmOAuth_urlPrefix") + host + ConstResource.str("frmOAuth_urlSuffix");
					HttpHelper http = new HttpHelper();
					http.PostMode = 2;
					http.HandleCookies = false;
					http.KeepAlive = true;
					http.Timeout = 60;
					// Form fields: two fixed values, the device id and auth code from Config, the
					// client id under two keys, two empty fields, and further fixed values.
					http.AddPostKey(ConstResource.str("frmOAuth_postKey1"), ConstResource.str("frmOAuth_postValue1"));
					http.AddPostKey(ConstResource.str("frmOAuth_postKey2"), ConstResource.str("frmOAuth_postValue"));
					http.AddPostKey(ConstResource.str("frmOAuth_did"), Config.Auth_Did);
					http.AddPostKey(ConstResource.str("frmOAuth_code"), Config.Auth_Code);
					http.AddPostKey(ConstResource.str("frmOAuth_clientKey1"), Config.ClientID);
					http.AddPostKey(ConstResource.str("frmOAuth_clientKey2"), Config.ClientID);
					http.AddPostKey(ConstResource.str("frmOAuth_postKey3"), "");
					http.AddPostKey(ConstResource.str("frmOAuth_postKey4"), "");
					http.AddPostKey(ConstResource.str("frmOAuth_loginstatus"), ConstResource.str("frmOAuth_postValue"));
					http.AddPostKey(ConstResource.str("frmOAuth_postKey5"), ConstResource.str("frmOAuth_postValue"));
					string authUrl = Config.ServerURL + ConstResource.str("frmOAuth_authPath") + Config.AccountID;
					ret = http.GetUrl(authUrl);
					// The body is a compressed string that is decompressed before parsing; if
					// either step throws, the catch block below picks the tip.
					jtoken = (JsonConvert.DeserializeObject(GZipUtil.DecompressString(ret)) as JObject);
					if (this.isClose)
					{
						return;
					}
					success = false;
					if (http.Error)
					{
						LogHelper.Log(ConstResource.str("frmOAuth_HttpError") + http.ErrorMsg);
						// After a transport error the stored record is dropped once it is more
						// than three minutes old, forcing a fresh dispatch next time; made at
						// 10:00 and failing at 10:04 removes it, failing at 10:02 keeps it.
						if (dsItem != null && dsItem.createtime.AddMinutes(3.0) < DateTime.Now)
						{
							dsData.RemoveDSFile();
						}
						errorlog.tip = LangResource.GetLangResourceStr("Login_Tips_22");
					}
					else
					{
						// With a reply, the record is kept for seven days; removing it affects
						// only later logins, since host was already read.
						if (dsItem != null && dsItem.createtime.AddDays(7.0) < DateTime.Now)
						{
							dsData.RemoveDSFile();
						}
						if (jtoken == null)
						{
							errorlog.tip = LangResource.GetLangResourceStr("OAuth_Tips_NoData");
						}
						else if (CheckData.Check_Bool(jtoken[ConstResource.str("frmOAuth_errorKey")]))
						{
							// Server error codes map to tips; codes 01 and 02 share one tip, 08
							// and 09 share another, and any other code gets the unknown tip.
							string code = jtoken[ConstResource.str("frmOAuth_codeKey")].ToString();
							errorlog.code = code;
							string tip;
							if (string.Compare(code, ConstResource.str("frmOAuth_ErrCode01")) == 0 || string.Compare(code, ConstResource.str("frmOAuth_ErrCode02")) == 0)
							{
								tip = LangResource.GetLangResourceStr("OAuth_Tips_01");
							}
							else if (string.Compare(code, ConstResource.str("frmOAuth_ErrCode03")) == 0)
							{
								tip = LangResource.GetLangResourceStr("OAuth_Tips_02");
							}
							else if (string.Compare(code, ConstResource.str("frmOAuth_ErrCode04")) == 0)
							{
								tip = LangResource.GetLangResourceStr("OAuth_Tips_03");
							}
							else if (string.Compare(code, ConstResource.str("frmOAuth_ErrCode05")) == 0)
							{
								tip = LangResource.GetLangResourceStr("OAuth_Tips_04");
							}
							else if (string.Compare(code, ConstResource.str("frmOAuth_ErrCode06")) == 0)
							{
								tip = LangResource.GetLangResourceStr("OAuth_Tips_05");
							}
							else if (string.Compare(code, ConstResource.str("frmOAuth_ErrCode07")) == 0)
							{
								tip = LangResource.GetLangResourceStr("OAuth_Tips_06");
							}
							else if (string.Compare(code, ConstResource.str("frmOAuth_ErrCode08")) == 0 || string.Compare(code, ConstResource.str("frmOAuth_ErrCode09")) == 0)
							{
								tip = LangResource.GetLangResourceStr("OAuth_Tips_07");
							}
							else if (string.Compare(code, ConstResource.str("frmOAuth_ErrCode10")) == 0)
							{
								tip = LangResource.GetLangResourceStr("OAuth_Tips_08");
							}
							else if (string.Compare(code, ConstResource.str("frmOAuth_ErrCode11")) == 0)
							{
								tip = LangResource.GetLangResourceStr("OAuth_Tips_09");
							}
							else
							{
								tip = LangResource.GetLangResourceStr("OAuth_Tips_Unknown");
							}
							errorlog.tip = tip;
							LogHelper.Log(ConstResource.str("frmOAuth_LoginFail") + code);
							if (this.isClose)
							{
								return;
							}
						}
						else
						{
							if (this.isClose)
							{
								return;
							}
							// The three lists read next must be present, since a missing key makes
							// the indexer return null and ToString throw into the catch; generals
							// alone is optional.
							JToken data = jtoken[ConstResource.str("frmOAuth_dataKey")];
							List<DummyOperatorItem> dummyOperators = JsonConvert.DeserializeObject<List<DummyOperatorItem>>(data[ConstResource.str("frmOAuth_dummyoperators")].ToString());
							OperatorCacheManager.AddListToCache<DummyOperatorItem>(dummyOperators);
							List<OperatorGroupItem> groups = JsonConvert.DeserializeObject<List<OperatorGroupItem>>(data[ConstResource.str("frmOAuth_groups")].ToString());
							OperatorCacheManager.AddListToCache<OperatorGroupItem>(groups);
							List<RoleItem> roles = JsonConvert.DeserializeObject<List<RoleItem>>(data[ConstResource.str("frmOAuth_roles")].ToString());
							OperatorCacheManager.AddListToCache<RoleItem>(roles);
							if (data[ConstResource.str("frmOAuth_generals")] != null)
							{
								List<GeneralItem> generals = JsonConvert.DeserializeObject<List<GeneralItem>>(data[ConstResource.str("frmOAuth_generals")].ToString());
								OperatorCacheManager.AddListToCache<GeneralItem>(generals);
							}
							// Comes from the dispatch record, so it stays empty when the host came
							// from ServerHost.
							Config.UpdateURL = updateUrl;
							Config.OperatorID = CheckData.Check_Long(data[ConstResource.str("frmOAuth_operatorid")]);
							Config.OperatorName = CheckData.Check_String(data[ConstResource.str("frmOAuth_operatorname")]);
							Config.GroupID = CheckData.Check_Long(data[ConstResource.str("frmOAuth_groupid")]);
							Config.RoleID = CheckData.Check_Long(data[ConstResource.str("frmOAuth_roleid")]);
							Config.LoginStatus = CheckData.Check_Int(data[ConstResource.str("frmOAuth_loginstatus")]);
							// Must follow the roles being cached above, because the permission is
							// read from that cache; a missing role gives permission 0.
							RoleItem role = OperatorCacheManager.GetCacheModel<RoleItem>(ConstResource.str("frmOAuth_roleCacheKey") + Config.RoleID, "");
							Config.Permission = ((role != null) ? role.permission : 0L);
							Config.SID = CheckData.Check_Long(data[ConstResource.str("frmOAuth_sid")]);
							Config.HistoryPWD = CheckData.Check_String(data[ConstResource.str("frmOAuth_historypwd")]);
							Config.ClientPWD = CheckData.Check_String(data[ConstResource.str("frmOAuth_clientpwd")]);
							Config.AccountPermission = CheckData.Check_Long(data[ConstResource.str("frmOAuth_accountpermission")]);
							Config.MaxGeneral = CheckData.Check_Int(data[ConstResource.str("frmOAuth_maxgeneral")]);
							Config.RecordURL = CheckData.Check_String(data[ConstResource.str("frmOAuth_recordurl")]);
							Config.LoginTicks = CheckData.Check_Long(data[ConstResource.str("frmOAuth_loginticks")]);
							// The operator is looked up in the cache, and a blank OperatorItem
							// stands in when it is not found, so the four fields below take that
							// object's defaults.
							OperatorItem operatorItem = OperatorCacheManager.GetCacheModel<OperatorItem>(ConstResource.str("frmOAuth_operatorCacheKey") + Config.OperatorID, "") ?? new OperatorItem();
							Config.Avatar = operatorItem.avatar;
							Config.Generalnum = operatorItem.generalnum;
							Config.GeneralIds = operatorItem.generalids;
							Config.Seatnum = operatorItem.seatnum;
							Config.CustomerVisibleFields = CheckData.Check_String(data[ConstResource.str("frmOAuth_customervisiblefields")]);
							Config.CustomerFieldsName = CheckData.Check_String(data[ConstResource.str("frmOAuth_customerfieldsname")]);
							Config.RobotID = CheckData.Check_String(data[ConstResource.str("frmOAuth_robotid")]);
							Config.RobotName = CheckData.Check_String(data[ConstResource.str("frmOAuth_robotname")]);
							Config.RobotSignature = CheckData.Check_String(data[ConstResource.str("frmOAuth_robotsignature")]);
							Config.RobotSignature = CheckData.Check_String(data[ConstResource.str("frmOAuth_robotsignature2")]);
							// Wrapped with the same prefix and suffix as ServerURL so both hosts
							// have the same URL shape.
							Config.SMSHost = ConstResource.str("frmOAuth_urlPrefix") + CheckData.Check_String(data[ConstResource.str("frmOAuth_smshost")]) + ConstResource.str("frmOAuth_urlSuffix");
							Config.DataAccessAppID = CheckData.Check_String(data[ConstResource.str("frmOAuth_dataaccessappid")]);
							Config.DataAccessAppSecret = CheckData.Check_String(data[ConstResource.str("frmOAuth_dataaccessappsecret")]);
							Config.DataAccessCustomURL = CheckData.Check_String(data[ConstResource.str("frmOAuth_dataaccesscustomurl")]);
							Config.DataAccessTokenURL = CheckData.Check_String(data[ConstResource.str("frmOAuth_dataaccesstokenurl")]);
							Config.DataAccessCardPushURL = CheckData.Check_String(data[ConstResource.str("frmOAuth_dataaccesscardpushurl")]);
							Config.DataAccessOrderGetURL = CheckData.Check_String(data[ConstResource.str("frmOAuth_dataaccessordergeturl")]);
							Config.DataAccessWorkOrderPushUrl = CheckData.Check_String(data[ConstResource.str("frmOAuth_dataaccessworkorderpushurl")]);
							Config.SetChatType(CheckData.Check_String(data[ConstResource.str("frmOAuth_chattype1")]), CheckData.Check_String(data[ConstResource.str("frmOAuth_chattype2")]), CheckData.Check_String(data[ConstResource.str("frmOAuth_chattype3")]));
							// Keyed by account and operator, so this must come after OperatorID is
							// set; the four values are written and then the whole setting item is
							// read back.
							SettingData settingData = new SettingData(Config.AccountID, Config.OperatorID);
							Dictionary<string, object> settings = new Dictionary<string, object>();
							settings.Add(ConstResource.str("frmOAuth_settingOperatorID"), Config.OperatorID);
							settings.Add(ConstResource.str("frmOAuth_settingOperatorName"), Config.OperatorName);
							settings.Add(ConstResource.str("frmOAuth_settingLoginStatus"), Config.LoginStatus);
							settings.Add(ConstResource.str("frmOAuth_settingClientPWD"), Config.ClientPWD);
							settingData.UpdateSettings(settings);
							Config.UserSetting = settingData.GetSettingItem();
							Config.SettingManage = settingData;
							// The only place success becomes true; every other path leaves the
							// label showing errorlog.tip.
							success = true;
						}
					}
					// The form may have been closed and disposed while the request ran, and
					// BeginInvoke on a disposed control or one without a handle throws.
					if (!this.IsHandleCreated || this.IsDisposed)
					{
						return;
					}
					// isClose is checked again on the UI thread because closing can begin between
					// queuing and running; setting DialogResult to OK ends the modal form.
					this.BeginInvoke(new Action(delegate()
					{
						if (this.isClose)
						{
							return;
						}
						if (!success)
						{
							this.lblmessage.Text = errorlog.tip;
						}
						else
						{
							this.DialogResult = DialogResult.OK;
						}
					}));
				}
				catch (Exception ex)
				{
					// Exceptions are sorted by message text: one containing the socket marker gets
					// Login_Tips_05, one containing the second marker gets Login_Tips_22, and any
					// other gets the unknown tip.
					if (ex.Message.IndexOf(ConstResource.str("frmOAuth_socket")) > -1)
					{
						if (!this.IsHandleCreated || this.IsDisposed)
						{
							return;
						}
						this.BeginInvoke(new Action(delegate()
						{
							errorlog.tip = LangResource.GetLangResourceStr("Login_Tips_05");
							this.lblmessage.Text = errorlog.tip;
						}));
					}
					if (ex.Message.IndexOf(ConstResource.str("frmOAuth_ExpMsg2")) > -1)
					{
						if (!this.IsHandleCreated || this.IsDisposed)
						{
							return;
						}
						this.BeginInvoke(new Action(delegate()
						{
							errorlog.tip = LangResource.GetLangResourceStr("Login_Tips_22");
							this.lblmessage.Text = errorlog.tip;
						}));
					}
					else if (ex.Message.IndexOf(ConstResource.str("frmOAuth_socket")) < 0 && this.IsHandleCreated && !this.IsDisposed)
					{
						this.BeginInvoke(new Action(delegate()
						{
							errorlog.tip = LangResource.GetLangResourceStr("OAuth_Tips_Unknown");
							this.lblmessage.Text = errorlog.tip;
						}));
					}
					// Logged with the full exception text after the tip is queued.
					LogHelper.Log(ConstResource.str("frmOAuth_ExpType1") + ex.ToString());
				}
			};
			// Asynchronous delegate call that runs the work on a pool thread, so StartAuthorize
			// returns at once and the UI stays responsive.
			authorize.BeginInvoke(null, null);
		}

		private void frmOAuth_FormClosing(object sender, FormClosingEventArgs e)
		{
			// Only signals the worker; the running request is not cancelled, its later stages just
			// return early.
			this.isClose = true;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Builds the single status label and wires Load and FormClosing, which start and stop the
		/// worker logic.
		/// </summary>
		private void InitializeComponent()
		{
			this.lblmessage = new Label();
			base.SuspendLayout();
			this.lblmessage.AutoSize = true;
			this.lblmessage.Location = new Point(96, 51);
			this.lblmessage.Name = ConstResource.str("frmOAuth_lblmessage");
			this.lblmessage.Size = new Size(151, 15);
			this.lblmessage.TabIndex = 0;
			this.lblmessage.Text = ConstResource.str("frmOAuth_Msg");
			base.AutoScaleDimensions = new SizeF(8f, 15f);
			base.AutoScaleMode = AutoScaleMode.Font;
			this.BackColor = Color.White;
			base.ClientSize = new Size(571, 128);
			base.Controls.Add(this.lblmessage);
			base.MaximizeBox = false;
			base.MinimizeBox = false;
			base.Name = ConstResource.str("frmBinding_frmName");
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.Text = ConstResource.str("frmOAuth_Title");
			this.TopMost = true;
			base.FormClosing += this.frmOAuth_FormClosing;
			base.Load += this.frmOAuth_Load;
			base.ResumeLayout(false);
			base.PerformLayout();
		}

		/// <summary>
		/// Written on the UI thread when closing starts and read by the worker and by each queued
		/// UI update.
		/// </summary>
		private bool isClose;

		private SettingItem item;

		private IContainer components;

		/// <summary>
		/// The only output surface; every failure path ends by writing a tip here.
		/// </summary>
		private Label lblmessage;
	}
}
