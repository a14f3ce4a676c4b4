/*
 * Converts between permission bit masks stored as long and the names of EnumOperatorPermission and
 * EnumAccountPermission members. A mask becomes a comma-terminated list of names by walking every
 * member of the enum. An operator name list becomes a mask again by OR-ing each named member in.
 * Adding, removing and checking are plain bitwise OR, AND-NOT and any-shared-bit tests on the long
 * value, so they keep no state and can be combined in any order. The member named all is left out
 * of both the name lists and the parsed operator mask.
 */
using System;
using System.Runtime.CompilerServices;

namespace SybeTec.Code
{
    /// <summary>
    /// 权限处理类
    /// </summary>
    public class PermissionHelper
    {
        /// <summary>
        /// 获取账号权限的描述
        /// </summary>
        /// <param name="value">账号权限</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetAccountPermissionString(long value)
        {
            // Starts empty, so a value with no matching bits returns an empty string. Each match
            // appends its name plus a comma, so two matching members give two names, each followed
            // by a comma, including a trailing one.
            string str = string.Empty;
            foreach (var item in typeof(EnumAccountPermission).GetEnumValues())
            {
                EnumAccountPermission permission = (EnumAccountPermission)item;
                // A member matches when it shares any bit with value, not all of its bits. A
                // member that combines several flags is therefore listed as soon as one of them is
                // set.
                if ((permission & (EnumAccountPermission)value) > 0)
                {
                    // all is skipped after the overlap test, so it never appears in the result
                    // even when every bit is set.
                    if (permission == EnumAccountPermission.all) continue;
                    str += permission.ToString() + ",";
                }
            }
            return str;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetOperatorPermissionString(long value)
        {
            string str = string.Empty;
            // Same walk as the account version, over the operator enum. The names come from
            // ToString, which GetTarget(string) parses back, so the result can be fed into
            // GetOperatorPermission.
            foreach (var item in typeof(EnumOperatorPermission).GetEnumValues())
            {
                EnumOperatorPermission permission = (EnumOperatorPermission)item;
                if ((permission & (EnumOperatorPermission)value) > 0)
                {
                    if (permission == EnumOperatorPermission.all) continue;
                    str += permission.ToString() + ",";
                }
            }
            return str;
        }

        /// <summary>
        /// 获取操作员权限，逗号分隔组合的权限转成权限值
        /// </summary>
        /// <param name="permissionstr">权限集合,逗号分隔</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static long GetOperatorPermission(string permissionstr)
        {
            long permission = 0;
            // Empty entries are dropped, so the trailing comma produced by
            // GetOperatorPermissionString, or doubled commas, add nothing.
            var permissionnames = permissionstr.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (var item in permissionnames)
            {
                // A name that is not a member makes Enum.Parse throw, which aborts the whole
                // conversion rather than skipping that entry.
                EnumOperatorPermission p = GetTarget(item);
                // Members with value zero would add no bits, so they are skipped.
                if ((long)p == 0)
                {
                    continue;
                }
                // all is never added. A member is also skipped when it shares any bit with the
                // mask so far, so a combined member that overlaps an earlier one contributes none
                // of its other bits.
                if (p != EnumOperatorPermission.all && !CheckPermission(permission, p))
                {
                    permission = AddPermission(permission, p);
                }
            }
            return permission;

        }

        /// <summary>
        /// 根据枚举名称获取枚举对象
        /// </summary>
        /// <param name="name">枚举名称</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static EnumOperatorPermission GetTarget(string name)
        { 
            Type enumType = typeof(EnumOperatorPermission);
            // Enum.Parse is case-sensitive with this overload. It also accepts a numeric string or
            // a comma-separated list of names and returns their combined value.
            EnumOperatorPermission @param = (EnumOperatorPermission)Enum.Parse(enumType, name);
            return @param;
        }

        /// <summary>
        /// 根据枚举值获取枚举对象
        /// </summary>
        /// <param name="value">枚举值</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static EnumOperatorPermission GetTarget(long value)
        {
            // There is no range check: any long becomes an enum value, even if no member has that
            // value.
            return (EnumOperatorPermission)value;
        }

        /// <summary>
        /// 移除权限
        /// </summary>
        /// <param name="value">当前的权限</param>
        /// <param name="permission">待移除的权限</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static long RemovePermission(long value, EnumOperatorPermission permission)
        {
            // Clears every bit of permission in value, and bits already clear stay clear. For
            // example, 0b0110 with 0b0011 removed gives 0b0100.
            return value & ~(long)permission;
        }

        /// <summary>
        /// 移除权限
        /// </summary>
        /// <param name="value">当前的权限</param>
        /// <param name="permission">待移除的权限</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static long RemovePermission(long value, long permission)
        {
            return value & ~permission;
        }

        /// <summary>
        /// 添加权限
        /// </summary>
        /// <param name="value">当前的权限</param>
        /// <param name="permission">待添加的权限</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static long AddPermission(long value, EnumOperatorPermission permission)
        {
            // OR is idempotent, so adding a flag already present returns value unchanged. For
            // example, 0b0100 plus 0b0110 gives 0b0110.
            return value | (long)permission;
        }

        /// <summary>
        /// 添加权限
        /// </summary>
        /// <param name="value">当前的权限</param>
        /// <param name="permission">待添加的权限</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static long AddPermission(long value, long permission)
        {
            return value | permission;
        }

        /// <summary>
        /// 检测权限是否被包含
        /// </summary>
        /// <param name="value">当前权限</param>
        /// <param name="permission">待检测的权限</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool CheckPermission(long value, EnumOperatorPermission permission)
        {
            // True when any bit overlaps, not only when all of permission is present, so 0b0100
            // checked against 0b0110 is true. A zero permission always yields false.
            return (value & (long)permission) > 0;
        }

        /// <summary>
        /// 检测权限是否被包含
        /// </summary>
        /// <param name="value">当前权限</param>
        /// <param name="permission">待检测的权限</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool CheckPermission(EnumOperatorPermission value, EnumOperatorPermission permission)
        {
            return ((long)value & (long)permission) > 0;
        }

        /// <summary>
        /// 检测权限是否被包含
        /// </summary>
        /// <param name="value">当前权限</param>
        /// <param name="permission">待检测的权限</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool CheckAccountPermission(EnumAccountPermission value, EnumAccountPermission permission)
        {
            // Same any-bit rule as CheckPermission, applied to account flags.
            return (value & permission) > 0;
        }

        /// <summary>
        /// 检测权限是否被包含
        /// </summary>
        /// <param name="value">当前权限</param>
        /// <param name="permission">待检测的权限</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool CheckAccountPermission(long value, EnumAccountPermission permission)
        {
            return (value & (long)permission) > 0;
        }
    }
}
