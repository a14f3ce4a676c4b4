using System;
using System.Data;
using System.Linq;
using SybeTec.Code.Models;

namespace SybeTec.Code.DS
{
    /// <summary>
    /// 操作员缓存：操作员、角色、分组和通用情况四张表，列取自各自的实体
    /// </summary>
    public partial class DSOperatorCache
    {
        public OperatorsDataTable Operators { get; } = new OperatorsDataTable();
        public OperatorRolesDataTable OperatorRoles { get; } = new OperatorRolesDataTable();
        public OperatorGroupsDataTable OperatorGroups { get; } = new OperatorGroupsDataTable();
        public GeneralItemsDataTable GeneralItems { get; } = new GeneralItemsDataTable();

        public DSOperatorCache()
        {
            DataSetName = "DSOperatorCache";
            Tables.Add(Operators);
            Tables.Add(OperatorRoles);
            Tables.Add(OperatorGroups);
            Tables.Add(GeneralItems);
        }

        /// <summary>
        /// 按实体的公共属性建列，key为主键
        /// </summary>
        internal static void AddModelColumns(DataTable table, string key, params Type[] models)
        {
            foreach (var property in models.SelectMany(m => m.GetProperties()))
            {
                if (!table.Columns.Contains(property.Name))
                {
                    table.Columns.Add(property.Name, Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType);
                }
            }
            table.PrimaryKey = new[] { table.Columns[key] };
        }

        public partial class OperatorsDataTable
        {
            public event OperatorsRowChangeEventHandler OperatorsRowChanged;
            public event OperatorsRowChangeEventHandler OperatorsRowChanging;
            public event OperatorsRowChangeEventHandler OperatorsRowDeleted;
            public event OperatorsRowChangeEventHandler OperatorsRowDeleting;

            public OperatorsDataTable()
            {
                TableName = "Operators";
                InitClass();
            }

            public OperatorsRow FindByoperatorid(long operatorid)
            {
                return (OperatorsRow)Rows.Find(operatorid);
            }
        }

        public delegate void OperatorsRowChangeEventHandler(object sender, OperatorsRowChangeEvent e);

        public class OperatorsRow : DataRow
        {
            internal OperatorsRow(DataRowBuilder rb) : base(rb)
            {
            }
        }

        public class OperatorsRowChangeEvent : EventArgs
        {
            public OperatorsRowChangeEvent(OperatorsRow row, DataRowAction action)
            {
                Row = row;
                Action = action;
            }

            public OperatorsRow Row { get; }
            public DataRowAction Action { get; }
        }

        public class OperatorRolesDataTable : DataTable
        {
            public OperatorRolesDataTable() : base("OperatorRoles")
            {
                AddModelColumns(this, "roleid", typeof(RoleItem));
            }

            public DataRow FindByroleid(long roleid)
            {
                return Rows.Find(roleid);
            }
        }

        public class OperatorGroupsDataTable : DataTable
        {
            public OperatorGroupsDataTable() : base("OperatorGroups")
            {
                AddModelColumns(this, "groupid", typeof(OperatorGroupItem));
            }

            public DataRow FindBygroupid(long groupid)
            {
                return Rows.Find(groupid);
            }
        }

        public class GeneralItemsDataTable : DataTable
        {
            public GeneralItemsDataTable() : base("GeneralItems")
            {
                AddModelColumns(this, "generalid", typeof(GeneralItem));
            }

            public DataRow FindBygeneralid(long generalid)
            {
                return Rows.Find(generalid);
            }
        }
    }
}
