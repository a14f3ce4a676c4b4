using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json.Linq;

namespace SybeTec.Code.Common
{
    /// <summary>
    /// 数据检查与转换：宽松转换（失败取默认值），实体与数据行互转
    /// </summary>
    public static class CheckData
    {
        static object Plain(object obj)
        {
            if (obj is JValue)
            {
                return ((JValue)obj).Value;
            }
            if (obj == DBNull.Value)
            {
                return null;
            }
            return obj;
        }

        public static string Check_String(this object obj)
        {
            obj = Plain(obj);
            return obj == null ? string.Empty : obj.ToString();
        }

        public static long Check_Long(this object obj)
        {
            long result;
            obj = Plain(obj);
            if (obj is bool) return (bool)obj ? 1 : 0;
            if (obj is IConvertible && !(obj is string))
            {
                try { return Convert.ToInt64(obj); } catch { return 0; }
            }
            return long.TryParse(Check_String(obj), out result) ? result : 0;
        }

        public static int Check_Int(this object obj)
        {
            long value = Check_Long(obj);
            return value > int.MaxValue || value < int.MinValue ? 0 : (int)value;
        }

        public static double Check_Double(this object obj)
        {
            double result;
            obj = Plain(obj);
            if (obj is IConvertible && !(obj is string) && !(obj is bool))
            {
                try { return Convert.ToDouble(obj); } catch { return 0; }
            }
            return double.TryParse(Check_String(obj), out result) ? result : 0;
        }

        public static bool Check_Bool(this object obj)
        {
            bool result;
            obj = Plain(obj);
            if (obj is bool) return (bool)obj;
            string text = Check_String(obj);
            if (bool.TryParse(text, out result)) return result;
            return Check_Long(text) != 0;
        }

        public static DateTime Check_DateTime(this object obj)
        {
            DateTime result;
            obj = Plain(obj);
            if (obj is DateTime) return (DateTime)obj;
            return DateTime.TryParse(Check_String(obj), out result) ? result : DateTime.MinValue;
        }

        /// <summary>
        /// 用默认浏览器打开网址
        /// </summary>
        public static void OpenBrowser(string url)
        {
            if (!string.IsNullOrEmpty(url))
            {
                System.Diagnostics.Process.Start(url);
            }
        }

        /// <summary>
        /// 按目标类型转换值
        /// </summary>
        public static object ChangeValue(object value, Type type)
        {
            value = Plain(value);
            Type target = Nullable.GetUnderlyingType(type) ?? type;
            if (value == null) return type.IsValueType && target == type ? Activator.CreateInstance(type) : null;
            if (target.IsInstanceOfType(value)) return value;
            if (target == typeof(string)) return Check_String(value);
            if (target == typeof(long)) return Check_Long(value);
            if (target == typeof(int)) return Check_Int(value);
            if (target == typeof(bool)) return Check_Bool(value);
            if (target == typeof(double)) return Check_Double(value);
            if (target == typeof(DateTime)) return Check_DateTime(value);
            if (target.IsEnum) return Enum.ToObject(target, Check_Int(value));
            return Convert.ChangeType(value, target);
        }

        static IEnumerable<MemberInfo> Members(Type type)
        {
            return type.GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(p => p.CanWrite && p.GetIndexParameters().Length == 0).Cast<MemberInfo>()
                .Concat(type.GetFields(BindingFlags.Public | BindingFlags.Instance));
        }

        static Type MemberType(MemberInfo member)
        {
            return member is PropertyInfo ? ((PropertyInfo)member).PropertyType : ((FieldInfo)member).FieldType;
        }

        static object GetMember(MemberInfo member, object item)
        {
            return member is PropertyInfo ? ((PropertyInfo)member).GetValue(item, null) : ((FieldInfo)member).GetValue(item);
        }

        static void SetMember(MemberInfo member, object item, object value)
        {
            value = ChangeValue(value, MemberType(member));
            if (member is PropertyInfo) ((PropertyInfo)member).SetValue(item, value, null);
            else ((FieldInfo)member).SetValue(item, value);
        }

        /// <summary>
        /// 按名称给实体的字段或属性赋值
        /// </summary>
        public static void SetField<T>(T item, string name, object value)
        {
            MemberInfo member = Members(typeof(T)).FirstOrDefault(m => string.Compare(m.Name, name, true) == 0);
            if (member != null)
            {
                SetMember(member, item, value);
            }
        }

        public static T RowToModel<T>(this DataRow row) where T : new()
        {
            T item = new T();
            foreach (MemberInfo member in Members(typeof(T)))
            {
                if (row.Table.Columns.Contains(member.Name))
                {
                    SetMember(member, item, row[member.Name]);
                }
            }
            return item;
        }

        public static List<T> RowsToList<T>(this DataRow[] rows) where T : new()
        {
            return rows == null ? new List<T>() : rows.Select(r => RowToModel<T>(r)).ToList();
        }

        public static T RowsToModel<T>(DataRow[] rows) where T : new()
        {
            return rows == null || rows.Length == 0 ? default(T) : RowToModel<T>(rows[0]);
        }

        public static T ChangeType<T>(object item)
        {
            return item is T ? (T)item : default(T);
        }

        /// <summary>
        /// 用实体的值更新数据行的同名列（except列除外）
        /// </summary>
        public static void ModifyModel<T>(DataRow row, T item, string except = "")
        {
            foreach (MemberInfo member in Members(typeof(T)))
            {
                if (row.Table.Columns.Contains(member.Name) && member.Name != except)
                {
                    row[member.Name] = GetMember(member, item) ?? DBNull.Value;
                }
            }
        }

        /// <summary>
        /// 实体转为数据行（列名即字段名），供ImportRow使用
        /// </summary>
        public static DataRow ModelToRow<T>(T item)
        {
            DataTable table = new DataTable(typeof(T).Name);
            foreach (MemberInfo member in Members(typeof(T)))
            {
                Type type = MemberType(member);
                table.Columns.Add(member.Name, Nullable.GetUnderlyingType(type) ?? type);
            }
            DataRow row = table.NewRow();
            ModifyModel<T>(row, item);
            table.Rows.Add(row);
            return row;
        }

        /// <summary>
        /// 新密码规则：6-20位，同时包含字母和数字，不含空白
        /// </summary>
        public static bool VerifyPassword(string password)
        {
            return !string.IsNullOrEmpty(password) && password.Length >= 6 && password.Length <= 20
                && password.Any(char.IsLetter) && password.Any(char.IsDigit) && !password.Any(char.IsWhiteSpace);
        }

        /// <summary>
        /// 解析快捷键（如Ctrl+Alt+A）为热键的修饰键(Alt=1,Ctrl=2,Shift=4,Win=8)和键码
        /// </summary>
        public static bool Check_ShortCut(string shortcut, ref int modifiers, ref int key)
        {
            modifiers = 0;
            key = 0;
            foreach (string part in shortcut.Split('+').Select(p => p.Trim()).Where(p => p.Length > 0))
            {
                switch (part.ToLower())
                {
                    case "alt": modifiers |= 1; break;
                    case "ctrl": case "control": modifiers |= 2; break;
                    case "shift": modifiers |= 4; break;
                    case "win": modifiers |= 8; break;
                    default:
                        System.Windows.Forms.Keys k;
                        if (!Enum.TryParse(part, true, out k)) return false;
                        key = (int)k;
                        break;
                }
            }
            return key != 0;
        }

        /// <summary>
        /// 数据表转为实体列表
        /// </summary>
        public static List<T> TableToList<T>(this DataTable table) where T : new()
        {
            return table == null ? new List<T>() : RowsToList<T>(table.Rows.Cast<DataRow>().ToArray());
        }

        /// <summary>
        /// 实体列表转为数据表（列名即字段名）
        /// </summary>
        public static DataTable ToDataTable<T>(this List<T> list)
        {
            DataTable table = new DataTable(typeof(T).Name);
            foreach (MemberInfo member in Members(typeof(T)))
            {
                Type type = MemberType(member);
                table.Columns.Add(member.Name, Nullable.GetUnderlyingType(type) ?? type);
            }
            if (list != null)
            {
                foreach (T item in list)
                {
                    DataRow row = table.NewRow();
                    ModifyModel<T>(row, item);
                    table.Rows.Add(row);
                }
            }
            return table;
        }

        /// <summary>
        /// 秒数格式化为时长文本（时:分:秒），不是数字的原样返回
        /// </summary>
        public static string TimeFormat(string seconds)
        {
            double value;
            if (!double.TryParse(seconds, out value))
            {
                return seconds;
            }
            TimeSpan span = TimeSpan.FromSeconds(Math.Round(value));
            return string.Format("{0:00}:{1:00}:{2:00}", (long)span.TotalHours, span.Minutes, span.Seconds);
        }

        /// <summary>
        /// Base64文本解码为UTF-8字符串
        /// </summary>
        public static string Base64Decode(this string text)
        {
            return string.IsNullOrEmpty(text) ? string.Empty : System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(text));
        }

        /// <summary>
        /// 消息的扩展信息（other，JSON对象）中的值，没有时取消息本身的值
        /// </summary>
        static string MsgExtendInfo(SybeTec.Code.Models.MessageItem msg, string key, string value)
        {
            if (!string.IsNullOrEmpty(msg.other) && msg.other.TrimStart().StartsWith("{"))
            {
                JToken token = JObject.Parse(msg.other)[key];
                if (token != null) return Check_String(token);
            }
            return value;
        }

        /// <summary>
        /// 消息所属的会话编号
        /// </summary>
        public static long GetIsSessionIdMsgExtendInfo(SybeTec.Code.Models.MessageItem msg)
        {
            return Check_Long(MsgExtendInfo(msg, "sessionid", msg.sessionid));
        }

        /// <summary>
        /// 消息发出时访客的状态
        /// </summary>
        public static int GetStatusMsgExtendInfo(SybeTec.Code.Models.MessageItem msg)
        {
            return Check_Int(MsgExtendInfo(msg, "status", null));
        }

        /// <summary>
        /// 访客编号（收到的消息由访客发出）
        /// </summary>
        public static string GetVCodeMsgExtendInfo(SybeTec.Code.Models.MessageItem msg)
        {
            return MsgExtendInfo(msg, "visitorid", msg.sender);
        }

        /// <summary>
        /// 访客名称
        /// </summary>
        public static string GetVNameMsgExtendInfo(SybeTec.Code.Models.MessageItem msg)
        {
            return MsgExtendInfo(msg, "visitorname", msg.sendername);
        }

        /// <summary>
        /// 消息编号
        /// </summary>
        public static string GetHposendMsgMID(SybeTec.Code.Models.MessageItem msg)
        {
            return msg.msgid;
        }

        /// <summary>
        /// 客服编号（收到的消息的接收者）
        /// </summary>
        public static string GetHMsgAMAdminCode(SybeTec.Code.Models.MessageItem msg)
        {
            return msg.receiver;
        }

        /// <summary>
        /// 客服名称
        /// </summary>
        public static string GetHMsgAMAdminName(SybeTec.Code.Models.MessageItem msg)
        {
            return msg.receivername;
        }

        /// <summary>
        /// 消息时间
        /// </summary>
        public static DateTime GetMsgBodyMsgItemMessageBodyTime(SybeTec.Code.Models.MessageItem msg)
        {
            return msg.createtime;
        }

        /// <summary>
        /// 消息正文
        /// </summary>
        public static string GetMsgBodyMsgItemMessageBodyMessage(SybeTec.Code.Models.MessageItem msg)
        {
            return msg.content;
        }

        /// <summary>
        /// 数据表转为JSON数组文本（每行一个对象）
        /// </summary>
        public static string DataTableToJsondata(this DataTable dt)
        {
            return Newtonsoft.Json.JsonConvert.SerializeObject(dt);
        }
    }
}
