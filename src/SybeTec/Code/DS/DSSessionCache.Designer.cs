#pragma warning disable 1591

namespace SybeTec.Code.DS {
    
    
    /// <summary>
    ///Represents a strongly typed in-memory cache of data.
    ///</summary>
    [global::System.Serializable()]
    [global::System.ComponentModel.DesignerCategoryAttribute("code")]
    [global::System.ComponentModel.ToolboxItem(true)]
    [global::System.Xml.Serialization.XmlSchemaProviderAttribute("GetTypedDataSetSchema")]
    [global::System.Xml.Serialization.XmlRootAttribute("DSSessionCache")]
    [global::System.ComponentModel.Design.HelpKeywordAttribute("vs.data.DataSet")]
    public partial class DSSessionCache : global::System.Data.DataSet {
        
        [global::System.Serializable()]
        [global::System.Xml.Serialization.XmlSchemaProviderAttribute("GetTypedTableSchema")]
        public partial class ChatSessionDataTable : global::System.Data.TypedTableBase<ChatSessionRow> {


            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            public event ChatSessionRowChangeEventHandler ChatSessionRowDeleted;
            /// <summary>
            ///Adds a ChatSessionRow row to the ChatSession table.
            ///</summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            public void AddChatSessionRow(ChatSessionRow row) {
                this.Rows.Add(row);
            }
            /// <summary>
            ///Adds a ChatSessionRow row to the ChatSession table.
            ///</summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            public ChatSessionRow AddChatSessionRow(string sessionid, string visitorid, string visitorname, string telphone, string province, string city, string isp, int calltimes, int callingtimes, int calledtimes, int sex, string email, string remark, int groupid, long operatorid, string tags, long lastoperatorid, System.DateTime createtime, int firstaccessmode, System.DateTime firstcalltime, System.DateTime lastcalltime, long ticks, string seatnum, string generalnum, int startmode, int endmode, string recordefileurl, int totaltime, int ivrtime, int dir, int callstatus, long sessionticks, System.DateTime endtime, string operatorids, string wechat, string qq, int category, string notes, string description, int intention, string area, System.DateTime edittime, int ansCode, System.DateTime starttime, int callway, long creator, int responsestatus, int outcallmode, int isivr, string companyname, System.DateTime seatanswertime, System.DateTime seathanguptime, System.DateTime useranswertime, System.DateTime userhanguptime) {
                ChatSessionRow rowChatSessionRow = ((ChatSessionRow)(this.NewRow()));
                object[] columnValuesArray = new object[] {
                        sessionid,
                        visitorid,
                        visitorname,
                        telphone,
                        province,
                        city,
                        isp,
                        calltimes,
                        callingtimes,
                        calledtimes,
                        sex,
                        email,
                        remark,
                        groupid,
                        operatorid,
                        tags,
                        lastoperatorid,
                        createtime,
                        firstaccessmode,
                        firstcalltime,
                        lastcalltime,
                        ticks,
                        seatnum,
                        generalnum,
                        startmode,
                        endmode,
                        recordefileurl,
                        totaltime,
                        ivrtime,
                        dir,
                        callstatus,
                        sessionticks,
                        endtime,
                        operatorids,
                        wechat,
                        qq,
                        category,
                        notes,
                        description,
                        intention,
                        area,
                        edittime,
                        ansCode,
                        starttime,
                        callway,
                        creator,
                        responsestatus,
                        outcallmode,
                        isivr,
                        companyname,
                        seatanswertime,
                        seathanguptime,
                        useranswertime,
                        userhanguptime};
                rowChatSessionRow.ItemArray = columnValuesArray;
                this.Rows.Add(rowChatSessionRow);
                return rowChatSessionRow;
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            public ChatSessionRow FindBysessionid(string sessionid) {
                return ((ChatSessionRow)(this.Rows.Find(new object[] {
                            sessionid})));
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            public override global::System.Data.DataTable Clone() {
                ChatSessionDataTable cln = ((ChatSessionDataTable)(base.Clone()));
                cln.InitVars();
                return cln;
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            protected override global::System.Data.DataTable CreateInstance() {
                return new ChatSessionDataTable();
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            internal void InitVars() {
                this.columnsessionid = base.Columns["sessionid"];
                this.columnvisitorid = base.Columns["visitorid"];
                this.columnvisitorname = base.Columns["visitorname"];
                this.columntelphone = base.Columns["telphone"];
                this.columnprovince = base.Columns["province"];
                this.columncity = base.Columns["city"];
                this.columnisp = base.Columns["isp"];
                this.columncalltimes = base.Columns["calltimes"];
                this.columncallingtimes = base.Columns["callingtimes"];
                this.columncalledtimes = base.Columns["calledtimes"];
                this.columnsex = base.Columns["sex"];
                this.columnemail = base.Columns["email"];
                this.columnremark = base.Columns["remark"];
                this.columngroupid = base.Columns["groupid"];
                this.columnoperatorid = base.Columns["operatorid"];
                this.columntags = base.Columns["tags"];
                this.columnlastoperatorid = base.Columns["lastoperatorid"];
                this.columncreatetime = base.Columns["createtime"];
                this.columnfirstaccessmode = base.Columns["firstaccessmode"];
                this.columnfirstcalltime = base.Columns["firstcalltime"];
                this.columnlastcalltime = base.Columns["lastcalltime"];
                this.columnticks = base.Columns["ticks"];
                this.columnseatnum = base.Columns["seatnum"];
                this.columngeneralnum = base.Columns["generalnum"];
                this.columnstartmode = base.Columns["startmode"];
                this.columnendmode = base.Columns["endmode"];
                this.columnrecordefileurl = base.Columns["recordefileurl"];
                this.columntotaltime = base.Columns["totaltime"];
                this.columnivrtime = base.Columns["ivrtime"];
                this.columndir = base.Columns["dir"];
                this.columncallstatus = base.Columns["callstatus"];
                this.columnsessionticks = base.Columns["sessionticks"];
                this.columnendtime = base.Columns["endtime"];
                this.columnoperatorids = base.Columns["operatorids"];
                this.columnwechat = base.Columns["wechat"];
                this.columnqq = base.Columns["qq"];
                this.columncategory = base.Columns["category"];
                this.columnnotes = base.Columns["notes"];
                this.columndescription = base.Columns["description"];
                this.columnintention = base.Columns["intention"];
                this.columnarea = base.Columns["area"];
                this.columnedittime = base.Columns["edittime"];
                this.columnansCode = base.Columns["ansCode"];
                this.columnstarttime = base.Columns["starttime"];
                this.columncallway = base.Columns["callway"];
                this.columncreator = base.Columns["creator"];
                this.columnresponsestatus = base.Columns["responsestatus"];
                this.columnoutcallmode = base.Columns["outcallmode"];
                this.columnisivr = base.Columns["isivr"];
                this.columncompanyname = base.Columns["companyname"];
                this.columnseatanswertime = base.Columns["seatanswertime"];
                this.columnseathanguptime = base.Columns["seathanguptime"];
                this.columnuseranswertime = base.Columns["useranswertime"];
                this.columnuserhanguptime = base.Columns["userhanguptime"];
            }
        }
    }
}

#pragma warning restore 1591
