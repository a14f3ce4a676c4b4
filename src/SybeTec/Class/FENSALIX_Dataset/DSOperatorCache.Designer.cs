#pragma warning disable 1591

namespace SybeTec.Code.DS {
    
    
    /// <summary>
    ///Represents a strongly typed in-memory cache of data.
    ///</summary>
    [global::System.Serializable()]
    [global::System.ComponentModel.DesignerCategoryAttribute("code")]
    [global::System.ComponentModel.ToolboxItem(true)]
    [global::System.Xml.Serialization.XmlSchemaProviderAttribute("GetTypedDataSetSchema")]
    [global::System.Xml.Serialization.XmlRootAttribute("DSOperatorCache")]
    [global::System.ComponentModel.Design.HelpKeywordAttribute("vs.data.DataSet")]
    public partial class DSOperatorCache : global::System.Data.DataSet {
        
        /// <summary>
        ///Represents the strongly named DataTable class.
        ///</summary>
        [global::System.Serializable()]
        [global::System.Xml.Serialization.XmlSchemaProviderAttribute("GetTypedTableSchema")]
        public partial class OperatorsDataTable : global::System.Data.TypedTableBase<OperatorsRow> {
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            private void InitClass() {
                this.columnID_ = new global::System.Data.DataColumn("ID_", typeof(long), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnID_);
                this.columnOprCode = new global::System.Data.DataColumn("OprCode", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnOprCode);
                this.columnOprName = new global::System.Data.DataColumn("OprName", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnOprName);
                this.columnOprCardPwd = new global::System.Data.DataColumn("OprCardPwd", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnOprCardPwd);
                this.columnCompanyId = new global::System.Data.DataColumn("CompanyId", typeof(long), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnCompanyId);
                this.columnOprCardSnr = new global::System.Data.DataColumn("OprCardSnr", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnOprCardSnr);
                this.columnOprAuthority = new global::System.Data.DataColumn("OprAuthority", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnOprAuthority);
                this.columnOprAuthString = new global::System.Data.DataColumn("OprAuthString", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnOprAuthString);
                this.columnShortCut = new global::System.Data.DataColumn("ShortCut", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnShortCut);
                this.columnHardwareCode = new global::System.Data.DataColumn("HardwareCode", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnHardwareCode);
                this.columnExtInfo = new global::System.Data.DataColumn("ExtInfo", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnExtInfo);
                this.columnCachedPwd = new global::System.Data.DataColumn("CachedPwd", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnCachedPwd);
                this.columnBltInformation = new global::System.Data.DataColumn("BltInformation", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnBltInformation);
                this.columnIdentifier = new global::System.Data.DataColumn("Identifier", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnIdentifier);
                this.columnPasswdState = new global::System.Data.DataColumn("PasswdState", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnPasswdState);
                this.columnOprEnabled = new global::System.Data.DataColumn("OprEnabled", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnOprEnabled);
                this.columnExtText1 = new global::System.Data.DataColumn("ExtText1", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnExtText1);
                this.columnExtText2 = new global::System.Data.DataColumn("ExtText2", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnExtText2);
                this.columnDeptId = new global::System.Data.DataColumn("DeptId", typeof(long), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnDeptId);
                this.columnLocked = new global::System.Data.DataColumn("Locked", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnLocked);
                this.columnLastAccessTime = new global::System.Data.DataColumn("LastAccessTime", typeof(global::System.DateTime), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnLastAccessTime);
                this.columnExtText3 = new global::System.Data.DataColumn("ExtText3", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnExtText3);
                this.columnExtText4 = new global::System.Data.DataColumn("ExtText4", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnExtText4);
                this.columnExtFlag1 = new global::System.Data.DataColumn("ExtFlag1", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnExtFlag1);
                this.columnExtId1 = new global::System.Data.DataColumn("ExtId1", typeof(long), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnExtId1);
                this.columnExtText5 = new global::System.Data.DataColumn("ExtText5", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnExtText5);
                this.columnExtText6 = new global::System.Data.DataColumn("ExtText6", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnExtText6);
                this.columnExtText7 = new global::System.Data.DataColumn("ExtText7", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnExtText7);
                this.columnExtId2 = new global::System.Data.DataColumn("ExtId2", typeof(long), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnExtId2);
                this.columnExtTime1 = new global::System.Data.DataColumn("ExtTime1", typeof(global::System.DateTime), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnExtTime1);
                this.columnExtText8 = new global::System.Data.DataColumn("ExtText8", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnExtText8);
                this.columnExtFlag2 = new global::System.Data.DataColumn("ExtFlag2", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnExtFlag2);
                this.Constraints.Add(new global::System.Data.UniqueConstraint("constraint1", new global::System.Data.DataColumn[] {
                                this.columnID_}, true));
                this.columnID_.AllowDBNull = false;
                this.columnID_.Unique = true;
                this.columnLocked.DefaultValue = ((int)(0));
                this.columnExtFlag1.DefaultValue = ((int)(0));
                this.columnExtId2.DefaultValue = ((long)(0));
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            public OperatorsRow NewOperatorsRow() {
                return ((OperatorsRow)(this.NewRow()));
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            protected override global::System.Data.DataRow NewRowFromBuilder(global::System.Data.DataRowBuilder builder) {
                return new OperatorsRow(builder);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            protected override global::System.Type GetRowType() {
                return typeof(OperatorsRow);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            protected override void OnRowChanged(global::System.Data.DataRowChangeEventArgs e) {
                base.OnRowChanged(e);
                if ((this.OperatorsRowChanged != null)) {
                    this.OperatorsRowChanged(this, new OperatorsRowChangeEvent(((OperatorsRow)(e.Row)), e.Action));
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            protected override void OnRowChanging(global::System.Data.DataRowChangeEventArgs e) {
                base.OnRowChanging(e);
                if ((this.OperatorsRowChanging != null)) {
                    this.OperatorsRowChanging(this, new OperatorsRowChangeEvent(((OperatorsRow)(e.Row)), e.Action));
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            protected override void OnRowDeleted(global::System.Data.DataRowChangeEventArgs e) {
                base.OnRowDeleted(e);
                if ((this.OperatorsRowDeleted != null)) {
                    this.OperatorsRowDeleted(this, new OperatorsRowChangeEvent(((OperatorsRow)(e.Row)), e.Action));
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            protected override void OnRowDeleting(global::System.Data.DataRowChangeEventArgs e) {
                base.OnRowDeleting(e);
                if ((this.OperatorsRowDeleting != null)) {
                    this.OperatorsRowDeleting(this, new OperatorsRowChangeEvent(((OperatorsRow)(e.Row)), e.Action));
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            public void RemoveOperatorsRow(OperatorsRow row) {
                this.Rows.Remove(row);
            }
        }
    }
}
#pragma warning restore 1591
