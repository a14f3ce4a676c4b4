// Part of the stand-in for the call-centre server (stubs/Server): sign-in (frmLogin, frmOAuth) and the dispatch lookup.
using System;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace SybeTecServer
{
    public partial class StubServer
    {
        // Refusal codes (the client's frmLogin/frmOAuth map each to a tip; no tip text survives, so the plainest meanings):
        //   E01  unknown user name (OAuth: unknown did/code pair)  - frmLogin shows the same tip for E01 and E02
        //   E02  wrong password
        //   E03  unknown account - frmLogin shows this code's tip (ErrorTip2) also when the dispatch lookup refuses the account
        //   E04  the operator is disabled
        // E05..E11 are not produced yet.
        public const string ErrUnknownUser = "E01";
        public const string ErrWrongPassword = "E02";
        public const string ErrUnknownAccount = "E03";
        public const string ErrOperatorDisabled = "E04";

        private void RegisterLoginRoutes()
        {
            // frmLogin: POST api/login?accountid=N, multipart type=login, username, password (Encrypt32Bit), clientid, mac, ip, version, status, platform
            // frmOAuth: the same request with did + code instead of username/password (its path key is lost; api/oauth is served too)
            Route("/api/login", HandleLogin);
            Route("/api/oauth", HandleLogin);
            // dispatch lookup (AppResource.LoginServiceUrl / AppConfig.DispatchURL): ?user=&ID=&accountid=&t=
            Route("/api/dispatch", HandleDispatch);
        }

        /// <summary>Sign in by user name + password, or by OAuth did + code. Reply: base64(gzip(JSON)) {Error, ErrorCode, Data}.</summary>
        public Reply HandleLogin(Request req)
        {
            long accountid = req.ParamLong("accountid");
            string did = req.Field("did");
            string code = req.Field("code");
            bool oauth = !string.IsNullOrEmpty(did) || !string.IsNullOrEmpty(code);

            lock (Store.Sync)
            {
                Account acc = Store.FindAccount(accountid);
                if (acc == null) return LoginRefused(ErrUnknownAccount);

                Operator op;
                if (oauth)
                {
                    OAuthGrant grant = acc.oauth.FirstOrDefault(g => g.did == did && g.code == code);
                    op = grant == null ? null : acc.FindOperator(grant.operatorid);
                    if (op == null) return LoginRefused(ErrUnknownUser);
                }
                else
                {
                    op = acc.FindOperatorByName(req.Field("username"));
                    if (op == null) return LoginRefused(ErrUnknownUser);
                    string sent = req.Field("password") ?? "";
                    if (!string.Equals(Wire.Encrypt32Bit(op.password), sent, StringComparison.OrdinalIgnoreCase))
                    {
                        return LoginRefused(ErrWrongPassword);
                    }
                }
                if (op.disabled) return LoginRefused(ErrOperatorDisabled);

                int status;
                if (!int.TryParse(req.Field("status"), out status) || status <= 0) status = 1; // 1 = online
                string ip = string.IsNullOrEmpty(req.Field("ip")) ? req.RemoteIp : req.Field("ip");
                Session session = Store.NewSession(acc, op, req.Field("clientid"), ip, status);
                op.status = status;
                op.lastlogintime = session.logintime;
                op.lastloginip = ip;
                op.ticks = session.loginticks;

                JObject data = new JObject
                {
                    { "OPERATOR", new JArray(acc.operators.Select(o => o.ToWire())) },
                    { "GROUP", JArray.FromObject(acc.groups) },
                    { "ROLE", JArray.FromObject(acc.roles) },
                    { "GENERAL", JArray.FromObject(acc.generals) },
                    { "operatorid", op.operatorid },
                    { "operatorname", op.operatorname },
                    { "groupid", op.groupid },
                    { "roleid", op.roleid },
                    { "status", status },
                    { "loginstatus", status },
                    { "sid", session.sid },
                    { "historypwd", acc.historypwd },
                    // what the client stores as the remembered password and sends back as "password" next time
                    { "clientpwd", Wire.Encrypt32Bit(op.password) },
                    { "accountpermission", acc.accountpermission },
                    { "maxgeneral", acc.maxgeneral },
                    { "recordurl", Expand(acc.recordurl, req) },
                    { "loginticks", session.loginticks },
                    { "customervisiblefields", acc.customervisiblefields },
                    { "customerfieldsname", acc.customerfieldsname },
                    { "robotid", acc.robotid },
                    { "robotname", acc.robotname },
                    { "robotsignature", acc.robotsignature },
                    { "robot_signature", acc.robotsignature },
                    { "smshost", Expand(acc.smshost, req) },
                    { "mphost", Expand(acc.mphost, req) },
                    { "appid", acc.appid },
                    { "appsecret", acc.appsecret },
                    { "customurl", Expand(acc.customurl, req) },
                    { "tokenurl", Expand(acc.tokenurl, req) },
                    { "cardpushurl", Expand(acc.cardpushurl, req) },
                    { "ordergeturl", Expand(acc.ordergeturl, req) },
                    { "workorderpushurl", Expand(acc.workorderpushurl, req) },
                    { "chattype", acc.chattype },
                    { "chathost", Expand(acc.chathost, req) },
                    { "chatport", acc.chatport },
                };
                return Reply.Packed(new JObject { { "Error", false }, { "ErrorCode", "" }, { "Data", data } });
            }
        }

        private static Reply LoginRefused(string code)
        {
            return Reply.Packed(new JObject { { "Error", true }, { "ErrorCode", code }, { "Data", JValue.CreateNull() } });
        }

        /// <summary>Where an account is served. Plain JSON {Error, Data:{accountid, host, updateurl}}.</summary>
        public Reply HandleDispatch(Request req)
        {
            lock (Store.Sync)
            {
                Account acc = Store.FindAccount(req.ParamLong("accountid"));
                if (acc == null)
                {
                    return Reply.Json(new JObject { { "Error", true }, { "ErrorCode", ErrUnknownAccount }, { "Data", JValue.CreateNull() } });
                }
                JObject data = new JObject
                {
                    { "accountid", acc.accountid },
                    { "host", Expand(acc.host, req) },
                    { "updateurl", Expand(acc.updateurl, req) },
                };
                return Reply.Json(new JObject { { "Error", false }, { "Data", data } });
            }
        }

        /// <summary>Seed strings may say "{host}" for the host:port the client reached this server on.</summary>
        private static string Expand(string value, Request req)
        {
            return (value ?? "").Replace("{host}", req.Host);
        }
    }
}
