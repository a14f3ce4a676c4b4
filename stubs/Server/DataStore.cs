// Part of the stand-in for the call-centre server (stubs/Server): the in-memory data, loaded from the seed file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SybeTecServer
{
    /// <summary>
    /// All server data, in memory. Loaded from seed.json at start; writes stay in memory.
    /// Handlers lock <see cref="Sync"/> while they read or change it.
    /// </summary>
    public partial class DataStore
    {
        public readonly object Sync = new object();

        public List<Account> accounts = new List<Account>();

        /// <summary>Live login sessions by sid (the client passes it back as __sid / SID).</summary>
        [JsonIgnore]
        public Dictionary<long, Session> Sessions = new Dictionary<long, Session>();

        private long lastSid;

        /// <summary>Load the seed: the given file, else seed.json next to this assembly, else the copy embedded in it.</summary>
        public static DataStore Load(string seedFile = null)
        {
            string json;
            string nextToExe = Path.Combine(Path.GetDirectoryName(typeof(DataStore).Assembly.Location) ?? ".", "seed.json");
            if (!string.IsNullOrEmpty(seedFile))
            {
                json = File.ReadAllText(seedFile);
            }
            else if (File.Exists(nextToExe))
            {
                json = File.ReadAllText(nextToExe);
            }
            else
            {
                using (Stream s = Assembly.GetExecutingAssembly().GetManifestResourceStream("SybeTecServer.seed.json"))
                using (StreamReader r = new StreamReader(s))
                {
                    json = r.ReadToEnd();
                }
            }
            DataStore store = JsonConvert.DeserializeObject<DataStore>(json, Wire.Settings);
            store.lastSid = DateTime.Now.Ticks / 10000000L % 100000000L * 100L; // sids differ across restarts
            return store;
        }

        public Account FindAccount(long accountid)
        {
            return accounts.FirstOrDefault(a => a.accountid == accountid);
        }

        /// <summary>A new session (new sid) for an operator who has just signed in.</summary>
        public Session NewSession(Account account, Operator op, string clientid, string ip, int status)
        {
            Session s = new Session
            {
                sid = ++lastSid,
                accountid = account.accountid,
                operatorid = op.operatorid,
                clientid = clientid ?? "",
                ip = ip ?? "",
                status = status,
                logintime = DateTime.Now,
                loginticks = DateTime.Now.Ticks,
            };
            Sessions[s.sid] = s;
            return s;
        }

        /// <summary>The session for a sid, or null (also null when it belongs to another account/operator, if those are given).</summary>
        public Session FindSession(long sid, long accountid = 0, long operatorid = 0)
        {
            Session s;
            if (!Sessions.TryGetValue(sid, out s)) return null;
            if (accountid != 0 && s.accountid != accountid) return null;
            if (operatorid != 0 && s.operatorid != operatorid) return null;
            return s;
        }
    }

    public class Session
    {
        public long sid;
        public long accountid;
        public long operatorid;
        public string clientid;
        public string ip;
        public int status;
        public DateTime logintime;
        public long loginticks;
    }

    /// <summary>One call-centre account: its settings (the login reply's account-wide fields) and its data.</summary>
    public partial class Account
    {
        public long accountid;
        public string name = "";
        /// <summary>For the dispatch lookup; "{host}" = the host the request came to.</summary>
        public string host = "{host}";
        public string updateurl = "";

        // account-wide fields of the login reply ("{host}" is replaced by the request's host)
        public string historypwd = "";
        public long accountpermission;
        public int maxgeneral;
        public string recordurl = "";
        public string customervisiblefields = "";
        public string customerfieldsname = "";
        public string robotid = "";
        public string robotname = "";
        public string robotsignature = "";
        public string smshost = "";
        public string mphost = "";
        public string appid = "";
        public string appsecret = "";
        public string customurl = "";
        public string tokenurl = "";
        public string cardpushurl = "";
        public string ordergeturl = "";
        public string workorderpushurl = "";
        public string chattype = "";
        public string chathost = "";
        public string chatport = "";

        public List<Operator> operators = new List<Operator>();
        public List<OperatorGroup> groups = new List<OperatorGroup>();
        public List<Role> roles = new List<Role>();
        public List<General> generals = new List<General>();
        /// <summary>OAuth sign-in grants: did + code -> operator.</summary>
        public List<OAuthGrant> oauth = new List<OAuthGrant>();

        public Operator FindOperator(long operatorid)
        {
            return operators.FirstOrDefault(o => o.operatorid == operatorid);
        }

        public Operator FindOperatorByName(string name)
        {
            return operators.FirstOrDefault(o => string.Equals(o.operatorname, name, StringComparison.OrdinalIgnoreCase));
        }
    }

    /// <summary>
    /// An operator (agent). The wire fields are exactly those of the client's OperatorItem
    /// (a superset of DummyOperatorItem: + maxreception); password and disabled are server-only.
    /// </summary>
    public partial class Operator
    {
        public long operatorid;
        public string operatorname = "";
        public string friendlyname = "";
        public string signature = "";
        public long groupid;
        public long roleid;
        public string avatar = "";
        public int sex;
        public string mobile = "";
        public string tel = "";
        public string address = "";
        public string email = "";
        public string weixin = "";
        public string qq = "";
        public string postcode = "";
        public int age;
        public string country = "";
        public string province = "";
        public string city = "";
        /// <summary>Online status as the client's EnumOperatorStatus (0 offline, 1 online, 2 busy, 3 hide, 4 leave, 5 talking, 6 temp); set from the login's status field.</summary>
        public int status = 0;
        public DateTime lastlogintime;
        public string lastloginip = "";
        public string lastloginlocation = "";
        public long ticks;
        public int maxreception;
        public int skills;
        public string wxqrcode = "";
        public long generalid;
        public string generalids = "";
        public string generalnum = "";
        public string sessionid = "";
        public string seatnum = "";
        public int isautocall;
        public DateTime freestarttime;

        // server-only (never sent)
        /// <summary>Plain text in the seed; checked as Encrypt32Bit(password).</summary>
        public string password = "";
        /// <summary>A disabled operator may not sign in (login refused with E04).</summary>
        public bool disabled;

        /// <summary>The operator as the client reads it (OperatorItem / DummyOperatorItem fields, no password).</summary>
        public JObject ToWire()
        {
            JObject o = JObject.FromObject(this, JsonSerializer.Create(Wire.Settings));
            o.Remove("password");
            o.Remove("disabled");
            return o;
        }
    }

    /// <summary>= the client's OperatorGroupItem.</summary>
    public class OperatorGroup
    {
        public long groupid;
        public string groupname = "";
        public string remark = "";
        public int isdel;
        public long pid;
        public int seq;
    }

    /// <summary>= the client's RoleItem (permission is the role's permission bit mask).</summary>
    public class Role
    {
        public long roleid;
        public string rolename = "";
        public long permission;
        public string remark = "";
        public int isdel;
        public int seq;
        public string plist = "";
    }

    /// <summary>= the client's GeneralItem (a general number / seat line).</summary>
    public class General
    {
        public long generalid;
        public string generalname = "";
        public string generalnum = "";
        public string remark = "";
        public DateTime createtime;
        public int isdel;
    }

    public class OAuthGrant
    {
        public string did = "";
        public string code = "";
        public long operatorid;
    }
}
