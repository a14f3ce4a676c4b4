/*
 * Defines the columns of the chat session table nested in the DSSessionCache data set. InitClass
 * builds each column as a stored DataColumn of type string, int, long or DateTime. It keeps each
 * column in its own field and also appends it to the table's Columns collection, so the order of
 * the steps fixes each column's ordinal. Once all columns exist, it makes the first column the
 * table's primary key and gives four int columns a default of zero. Column names come from the
 * Cl3I8GFq0 and bHeR3BsSRiNB0GKAmYLv helpers, so any lookup by column name depends on what those
 * helpers return.
 */
namespace SybeTec.Code.DS {
    using System;
    
    
    /// <summary>
    ///Represents a strongly typed in-memory cache of data.
    ///</summary>
    public partial class DSSessionCache : global::System.Data.DataSet {
        /// <summary>
        ///Represents the strongly named DataTable class.
        ///</summary>
        public partial class ChatSessionDataTable : global::System.Data.TypedTableBase<ChatSessionRow> {
            /// <summary>
            /// Builds the table's schema in a fixed order: all columns first, then the constraint,
            /// then column properties. The constraint must come after the columns because a
            /// UniqueConstraint can only be added to a table whose Columns already hold the columns
            /// it names. DebuggerNonUserCode makes a debugger that uses Just My Code step over this
            /// method.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            private void InitClass() {
                // Each DataColumn is created with a null expression, so it stores values instead
                // of computing them. MappingType.Element makes DataSet XML write its value as a
                // child element rather than an attribute. This first column is the one made the
                // unique, non-null primary key further down.
                this.wLZrD6o6Ec = new global::System.Data.DataColumn(Cl3I8GFq0("CgcOVQE0HAMeFBw5DRMCHQUx"), typeof(string), null, global::System.Data.MappingType.Element);
                // Columns.Add assigns ordinals in call order. This column gets ordinal 0,
                // PU7rkOLCu6 gets 1, and so on up to mtnCJiUgOT at 53. Moving one create-and-add
                // pair shifts the ordinals of every column between its old and new place. Add
                // throws DuplicateNameException if a helper returns a name that the table already
                // uses.
                base.Columns.Add(this.wLZrD6o6Ec);
                this.PU7rkOLCu6 = new global::System.Data.DataColumn(Cl3I8GFq0("CxMCHRc="), typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.PU7rkOLCu6);
                this.tYLrhdCw3p = new global::System.Data.DataColumn(Cl3I8GFq0("BREZHiI="), typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.tYLrhdCw3p);
                this.GeXrS2KrZr = new global::System.Data.DataColumn(Cl3I8GFq0("AxwCVS4wEBcAEQ=="), typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.GeXrS2KrZr);
                // Some names come from bHeR3BsSRiNB0GKAmYLv, called with an integer argument. Its
                // result is cast to string, so a result of any other type throws
                // InvalidCastException here, while the schema is still half built.
                this.tnMrva47on = new global::System.Data.DataColumn(((string)(bHeR3BsSRiNB0GKAmYLv(39102))), typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.tnMrva47on);
                this.e9CrKWak4y = new global::System.Data.DataColumn(Cl3I8GFq0("AxE6BhY5IwkGEQ=="), typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.e9CrKWak4y);
                this.QqQrPm1yv3 = new global::System.Data.DataColumn(((string)(bHeR3BsSRiNB0GKAmYLv(133310))), typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.QqQrPm1yv3);
                // This is the first of the four int columns that the end of InitClass gives a
                // DefaultValue of 0. In a new row they start at 0 instead of DBNull.
                this.TDUr3ne2ow = new global::System.Data.DataColumn(Cl3I8GFq0("BAMMBSs3HRI="), typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.TDUr3ne2ow);
                this.kIfrT20fE8 = new global::System.Data.DataColumn(Cl3I8GFq0("EhsvHx0dBD8HBgseCA=="), typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.kIfrT20fE8);
                this.Nkkrpb7Xkl = new global::System.Data.DataColumn(Cl3I8GFq0("HhwGBCs6OwcGEQ=="), typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.Nkkrpb7Xkl);
                this.D9urdiWSvT = new global::System.Data.DataColumn(Cl3I8GFq0("HhYZBhYXGwI="), typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.D9urdiWSvT);
                this.bqgr8WIP5E = new global::System.Data.DataColumn(Cl3I8GFq0("AxwKGRchGQ=="), typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.bqgr8WIP5E);
                this.ghSrwT3nNv = new global::System.Data.DataColumn(Cl3I8GFq0("CxEIHBs="), typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.ghSrwT3nNv);
                this.MImrUTob7o = new global::System.Data.DataColumn(Cl3I8GFq0("GhsNJBc3HAUXGQ0="), typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.MImrUTob7o);
                // Values set through the untyped row indexer are converted to the column's
                // DataType. For this long column, the string "42" is stored as the long 42, while
                // text that does not parse as a number throws ArgumentException.
                this.pHurZwSnDZ = new global::System.Data.DataColumn(Cl3I8GFq0("HhYZIxwdFg=="), typeof(long), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.pHurZwSnDZ);
                this.fmgrGi0hS0 = new global::System.Data.DataColumn(Cl3I8GFq0("HR0GGggX"), typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.fmgrGi0hS0);
                this.uqZr1UPIcE = new global::System.Data.DataColumn(Cl3I8GFq0("BxcFBhU5Hx0DEQAhCAoY"), typeof(long), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.uqZr1UPIcE);
                // The DateTime columns keep the default DateTimeMode, UnspecifiedLocal, because
                // nothing in InitClass sets it. This shapes how their values are written when the
                // data set is serialized.
                this.eiBr0cjnR7 = new global::System.Data.DataColumn(Cl3I8GFq0("HBskFhMeBzM="), typeof(global::System.DateTime), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.eiBr0cjnR7);
                this.yQSrnBJ6dn = new global::System.Data.DataColumn(Cl3I8GFq0("AxwEBhs/JhEBEQ=="), typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.yQSrnBJ6dn);
                this.x7DrrxpXO9 = new global::System.Data.DataColumn(Cl3I8GFq0("AxgaHhkXFiwqIR0dAA41FRscGA=="), typeof(global::System.DateTime), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.x7DrrxpXO9);
                this.Ud5rCvip6F = new global::System.Data.DataColumn(Cl3I8GFq0("AxE5Dho5DBY="), typeof(global::System.DateTime), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.Ud5rCvip6F);
                // Like every other column here, this one gets no MaxLength, ReadOnly or
                // AutoIncrement setting, so it takes the DataColumn defaults for those properties.
                this.RWsrMU1xec = new global::System.Data.DataColumn(Cl3I8GFq0("HhYZGhkNHRAhHxw/Bgw="), typeof(long), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.RWsrMU1xec);
                this.C4BrfdHvbq = new global::System.Data.DataColumn(Cl3I8GFq0("AAcXBg=="), typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.C4BrfdHvbq);
                this.polrEK4OuV = new global::System.Data.DataColumn(Cl3I8GFq0("AxkqHQseGQk5ARsFAzMXBhc="), typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.polrEK4OuV);
                this.sZ5rH3uOCk = new global::System.Data.DataColumn(Cl3I8GFq0("CRsmHRciHhcHERwXFgs="), typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.sZ5rH3uOCk);
                this.gxEro6qCvK = new global::System.Data.DataColumn(Cl3I8GFq0("FhskBCs6OwcGEQ=="), typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.gxEro6qCvK);
                this.UfVrYEc068 = new global::System.Data.DataColumn(((string)(bHeR3BsSRiNB0GKAmYLv(133440))), typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.UfVrYEc068);
                this.QW4r9cbH1q = new global::System.Data.DataColumn(Cl3I8GFq0("GhsUChcRIx0U"), typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.QW4r9cbH1q);
                this.zbJrjsuDWH = new global::System.Data.DataColumn(((string)(bHeR3BsSRiNB0GKAmYLv(133472))), typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.zbJrjsuDWH);
                this.yvIrmgq3Ws = new global::System.Data.DataColumn(Cl3I8GFq0("BhcLGSswHBc8BBEXDA=="), typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.yvIrmgq3Ws);
                this.SgCrLFTdEV = new global::System.Data.DataColumn(Cl3I8GFq0("AxwCIx0USBc="), typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.SgCrLFTdEV);
                this.KhTrxY38WX = new global::System.Data.DataColumn(Cl3I8GFq0("BhEAETsxHBMGFA41CAAHABs/JhEBEQ=="), typeof(long), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.KhTrxY38WX);
                this.jDVrWMs3lN = new global::System.Data.DataColumn(Cl3I8GFq0("FRchEiwqAQw/Fg0="), typeof(global::System.DateTime), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.jDVrWMs3lN);
                this.MZ2rIMcVqw = new global::System.Data.DataColumn(Cl3I8GFq0("FzwXBhkNCwYMPAMVGE4HEAAMPB8kGgscGR41CTglFik="), typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.MZ2rIMcVqw);
                this.XbsrAjRAas = new global::System.Data.DataColumn(Cl3I8GFq0("BBEXBxkUAzscBRst"), typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.XbsrAjRAas);
                this.Rlvr7VNEVm = new global::System.Data.DataColumn(Cl3I8GFq0("AREbEhY="), typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.Rlvr7VNEVm);
                this.pXFrtB45Bx = new global::System.Data.DataColumn(Cl3I8GFq0("BBsUEjEbGg=="), typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.pXFrtB45Bx);
                this.Cj9reLDLXW = new global::System.Data.DataColumn(Cl3I8GFq0("CxccAxc="), typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.Cj9reLDLXW);
                this.oB4rXOeAbI = new global::System.Data.DataColumn(Cl3I8GFq0("FRskGQseFiMRAwo="), typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.oB4rXOeAbI);
                this.bSFr6JLyW6 = new global::System.Data.DataColumn(((string)(bHeR3BsSRiNB0GKAmYLv(121758))), typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.bSFr6JLyW6);
                this.kICrbWpavQ = new global::System.Data.DataColumn(Cl3I8GFq0("HhYZIxAXBgw5NAInFiM="), typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.kICrbWpavQ);
                // This DateTime column has no DefaultValue, so a new row holds DBNull here until
                // code assigns a time.
                this.Ancr56Aydt = new global::System.Data.DataColumn(Cl3I8GFq0("DQYbByEbHBcHFQ=="), typeof(global::System.DateTime), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.Ancr56Aydt);
                this.vA8rgxlBXM = new global::System.Data.DataColumn(((string)(bHeR3BsSRiNB0GKAmYLv(133554))), typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.vA8rgxlBXM);
                this.Ygers75WL0 = new global::System.Data.DataColumn(Cl3I8GFq0("AxwCIwseGQk5ARsFAzMcFxYMZgkxBhk="), typeof(global::System.DateTime), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.Ygers75WL0);
                this.qIlrVLOwHe = new global::System.Data.DataColumn(((string)(bHeR3BsSRiNB0GKAmYLv(119264))), typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.qIlrVLOwHe);
                this.Ls5rRhEE9j = new global::System.Data.DataColumn(Cl3I8GFq0("GQYOMjwXAx8KGw=="), typeof(long), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.Ls5rRhEE9j);
                this.lyur4O5aCx = new global::System.Data.DataColumn(Cl3I8GFq0("HAcXExchFg8AEhcMMhYaEhw="), typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.lyur4O5aCx);
                this.N7mriSi30b = new global::System.Data.DataColumn(Cl3I8GFq0("HhYxHQseCBcXGw=="), typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.N7mriSi30b);
                this.ivBrOqhvND = new global::System.Data.DataColumn(Cl3I8GFq0("GRYaFSs6OwcGEQ=="), typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.ivBrOqhvND);
                this.qXSrqEO2ji = new global::System.Data.DataColumn(Cl3I8GFq0("AwwXFDw="), typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.qXSrqEO2ji);
                this.LPqru9s3jx = new global::System.Data.DataColumn(Cl3I8GFq0("FRsdASwqAQw/Fg0="), typeof(global::System.DateTime), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.LPqru9s3jx);
                this.yiDrzJBvZG = new global::System.Data.DataColumn(((string)(bHeR3BsSRiNB0GKAmYLv(133618))), typeof(global::System.DateTime), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.yiDrzJBvZG);
                this.P7KCNh52Gx = new global::System.Data.DataColumn(Cl3I8GFq0("EwsKHhM5FxAmEQ=="), typeof(global::System.DateTime), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.P7KCNh52Gx);
                // This is the last column and takes ordinal 53. Any column added to the table
                // after InitClass gets a later ordinal and leaves these 54 unchanged.
                this.mtnCJiUgOT = new global::System.Data.DataColumn(Cl3I8GFq0("HA8EGhEGEzkAHA=="), typeof(global::System.DateTime), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.mtnCJiUgOT);
                // The constraint covers only wLZrD6o6Ec and passes true for isPrimaryKey, so it
                // also becomes the table's PrimaryKey, which lets Rows.Find look a row up by that
                // value. While EnforceConstraints is on, a second row with an equal key throws
                // ConstraintException. Because the table's CaseSensitive setting defaults to
                // false, the keys "A" and "a" also clash.
                this.Constraints.Add(new global::System.Data.UniqueConstraint(((string)(bHeR3BsSRiNB0GKAmYLv(129112))), new global::System.Data.DataColumn[] {
                                this.wLZrD6o6Ec}, true));
                // Once this is set, adding a row whose key is null or DBNull throws
                // NoNullAllowedException.
                this.wLZrD6o6Ec.AllowDBNull = false;
                // The constraint above already makes this column unique. The setter sees no change
                // and adds no second constraint.
                this.wLZrD6o6Ec.Unique = true;
                // With DefaultValue 0, NewRow fills this column with 0 instead of DBNull. Code
                // that reads a fresh row before setting the column then gets 0 without checking
                // for DBNull.
                this.TDUr3ne2ow.DefaultValue = ((int)(0));
                this.kIfrT20fE8.DefaultValue = ((int)(0));
                this.Nkkrpb7Xkl.DefaultValue = ((int)(0));
                // This is the last of the four int columns given a default. Every column not
                // listed in these four lines, including all the string, long and DateTime columns,
                // starts each new row as DBNull.
                this.sZ5rH3uOCk.DefaultValue = ((int)(0));
            }
        }
    }
}
#pragma warning restore 1591
