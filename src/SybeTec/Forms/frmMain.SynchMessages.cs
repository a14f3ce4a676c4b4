/*
 * Processes one batch of synchronization data. Incoming session records are cached first. Each
 * message is then dispatched by its type to update sessions, operators or history, and the IDs of
 * touched sessions and operators are collected. Those IDs are reloaded from the caches, and
 * sessions with call status 1 are sorted into reminder lists that go to HandleSessionLog. The
 * result is serialized to JSON and passed to the page's parent.sysmsg function on the UI thread,
 * and any exception is reported through AppManager instead of being rethrown.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Newtonsoft.Json;
using SybeTec.Code;
using SybeTec.Code.Models;
using ICSharpCode.SharpZipLib.Zip;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;

namespace SybeTec.Forms
{
  public partial class frmMain : Net.HtmlUI.Formium
  {
    private void HandleSynchMsg(object synchdata) {
      try {
        List<string> chatremind = new List<string>();
        List<string> modifysessions = new List<string>();
        var waitremind = new List<string>();

        // A payload of another type throws InvalidCastException here, which the catch block
        // reports.
        var data = (DummySynchData)synchdata;
        if (data.sessions != null && data.sessions.Count > 0) {
          var cacheflag = false;
          foreach (var row in data.sessions) {
            // modifysessions works as an ordered set, so each session is reloaded and sent only
            // once however many rows mention it.
            if (!modifysessions.Contains(row.sessionid)) {
              modifysessions.Add(row.sessionid);
            }
            // The flag is reset before every call because AddSessionCacheModel receives it by
            // reference.
            cacheflag = false;
            SessionCacheManager.AddSessionCacheModel(row, ref cacheflag);
          }
        }

        List<long> operators = new List<long>();
        long operatorid = 0;
        string sessionid = string.Empty;
        OperatorItem operateritem = null;
        SessionItem session = null;
        SybeTec.Code.Data.HistoryData history = null;
        if (data.msgs != null && data.msgs.Count > 0) {
          var msgtype = EnumMsgType.unknown;
          foreach (var row in data.msgs) {
            msgtype = (EnumMsgType)row.msgtype;
            session = null;
            if (!string.IsNullOrEmpty(row.sessionid)) {
              // The lookup key is the Session field string plus the ID. The result is null when
              // the session is not cached, and most cases then skip the message.
              session = SessionCacheManager.GetCacheModel<SessionItem>(EnumModelType.Session.ToFieldString() + row.sessionid, "");
            }
            // Cases that use continue skip the caching step after the switch. Cases that use break
            // fall through to it, so only those messages are stored.
            switch (msgtype) {
              case EnumMsgType.clearsession: {
                  DoClearSession(row.content);
                  continue;
                }
              case EnumMsgType.updbaseinfo: {
                  DoUpdateSessionCacheHistory(row);
                  break;
                }
              case EnumMsgType.updsessioninfo: {
                  DoUpdateSessionCacheInfo(row);
                  continue;
                }
              case EnumMsgType.startcall: {
                  if (session == null) continue;
                  UpdateSessionInfo(row);
                  continue;
                }
              case EnumMsgType.callstatuschange: {
                  if (session == null) continue;
                  sessionid = UpdateSessionWaitTime(row);

                  if (!string.IsNullOrEmpty(sessionid) && !modifysessions.Contains(sessionid)) {
                    modifysessions.Add(sessionid);
                  }
                  break;
                }
              case EnumMsgType.operatorgeneralid: {
                  UpdateOperatorItem(row);
                  continue;
                }
              case EnumMsgType.operatorstatuschange: {
                  operatorid = UpdateOperatorStatus(row);
                  if (operatorid > 0 && !operators.Contains(operatorid)) {
                    operators.Add(operatorid);
                  }
                  break;
                }
              case EnumMsgType.operatorsessionchange: {
                  if (session == null) continue;

                  var list = ParseBalanceMessage(row);
                  if (list != null) {
                    if (!modifysessions.Contains(list.Item1)) {
                      modifysessions.Add(list.Item1);
                    }
                    foreach (var item in list.Item2) {
                      if (!operators.Contains(item)) {
                        operators.Add(item);
                      }
                    }
                  }
                  break;
                }
              case EnumMsgType.systemmsg:
              default: {
                  if (session == null) continue;
                  (history ?? (history = new SybeTec.Code.Data.HistoryData())).AddMessageItem(row);
                  break;
                }
            }
            // Only rows whose temp is 0 are added to the cache.
            if (row.temp == 0) {
              SessionCacheManager.AddCacheModel(row);
            }
          }
        }

        List<SessionItem> updatesessions = null;
        if (modifysessions.Count > 0) {
          updatesessions = new List<SessionItem>();
          foreach (var id in modifysessions) {
            // Sessions are read back only after every message is applied, so the list reflects the
            // updates above. IDs no longer in the cache are dropped.
            session = SessionCacheManager.GetCacheModel<SessionItem>(EnumModelType.Session.ToFieldString() + id, "");
            if (session == null) continue;
            updatesessions.Add(session);
            // A session with callstatus 1 and no operator counts as waiting. One assigned to the
            // current operator goes to chatremind instead.
            if (session.callstatus == 1 && session.operatorid == 0L) {
              waitremind.Add(session.sessionid);
            }
            if (session.callstatus == 1 && session.operatorid == Config.OperatorID) {
              chatremind.Add(session.sessionid);
            }
          }
        }

        List<OperatorItem> updateoperators = null;
        if (operators.Count > 0) {
          updateoperators = new List<OperatorItem>();
          foreach (var id in operators) {
            operateritem = OperatorCacheManager.GetCacheModel<OperatorItem>(EnumModelType.Operator.ToFieldString() + id, "");
            if (operateritem != null) {
              updateoperators.Add(operateritem);
            }
          }
        }

        HandleSessionLog(chatremind, waitremind);
        // BeginInvoke needs a live window handle, so nothing is sent once the form is gone or not
        // yet created.
        if (!IsHandleCreated || IsDisposed) return;
        // updatesessions and updateoperators stay null when nothing changed, and the JSON then
        // carries null for them.
        BeginInvoke(new Action(() => {
          Chromium.Browser.MainFrame.ExecuteJavaScript("parent.sysmsg(" + JsonConvert.SerializeObject(new {
            chatremind = chatremind,
            sessions = updatesessions,
            operators = updateoperators,
            waitremind = waitremind
          }, Newtonsoft.Json.Formatting.None) + ",'" + Constant.ModuleUrl + "');");
        }));
      } catch (Exception ex) {
        AppManager.ShowClientExceptionMessage("frmMain::HandleSynchMsg出现异常\r\n" + ex.ToString());
      }
    }
  }
}
